using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Storage.Core;
using Vienna.Core.Entities;
using WelmeVel.Core.Entities;

namespace WelmeVel.Services
{
    /// <summary>
    /// Opens the app database with its encryption provider and creates the tables that the start
    /// reads before anything is written to them.
    /// </summary>
    public static class DatabaseConfiguration
    {
        public static async Task ConfigureDatabase()
        {
            var storageService = SimpleIoc.Default.GetInstance<IStorageService>();
            storageService.Database.SetEncryptionProvider(SimpleIoc.Default.GetInstance<IDatabaseSecurityService>());
            await storageService.Initialize();

            // The device list is read with a plain table query while the device service starts, and
            // the log upload lists its unsynchronized logs before the first log is stored.
            await storageService.Database.CreateTableAsync<ObDeviceEntity>();
            await storageService.Database.CreateTableAsync<LocalDeviceData>();
        }
    }
}
