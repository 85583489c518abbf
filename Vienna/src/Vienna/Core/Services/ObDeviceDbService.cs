/*
 * Persists devices by converting them to ObDeviceEntity rows and back through a generic database
 * service. Every public method first makes sure the table exists. Save and delete find the row by
 * matching Bluetooth address, so the address serves as the lookup key while the auto-increment Id
 * stays internal. Saving updates the found row or inserts a new one.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;
using Vienna.Core.Entities;
using Vienna.Core.Model;

namespace Vienna.Core.Services
{
    public class ObDeviceDbService : IObDeviceDbService
    {
        private readonly IDatabaseService databaseService;
        
        public ObDeviceDbService(IDatabaseService databaseService, ITrace trace)
        {
            this.databaseService = databaseService;
        }
        
        public async Task<ObservableCollection<ObDevice>> GetDevicesAsync()
        {
            await EnsureTableAsync();
            // Each stored row is mapped through ObDevice.FromEntity; an empty table yields an
            // empty collection.
            return new ObservableCollection<ObDevice>((await databaseService.GetAllAsync<ObDeviceEntity>()).ToList().Select(ObDevice.FromEntity));
        }

        public async Task SaveDeviceAsync(ObDevice device)
        {
            await EnsureTableAsync();
            var deviceEntity = await GetEntityForDeviceAsync(device);
            if (deviceEntity != null)
            {
                // The existing row keeps its Id, so UpdateAsync writes over that same row instead
                // of adding another.
                deviceEntity.UpdateFromDevice(device);
                await databaseService.UpdateAsync(deviceEntity);
            }
            else
            {
                await databaseService.InsertAsync(ObDeviceEntity.FromDevice(device));
            }
        }

        public async Task<bool> DeleteDeviceAsync(ObDevice device)
        {
            await EnsureTableAsync();
            var deviceEntity = await GetEntityForDeviceAsync(device);
            // When no row matches the address, the && short-circuits, DeleteAsync is never called
            // and the result is false.
            return deviceEntity != null && await databaseService.DeleteAsync<ObDeviceEntity>(deviceEntity);
        }

        // Creates the device table if the open database lacks it (also after the database was recreated).
        private Task<bool> EnsureTableAsync()
        {
            return databaseService.CreateTableAsync<ObDeviceEntity>();
        }

        private async Task<ObDeviceEntity> GetEntityForDeviceAsync(ObDevice device)
        {
            // Matches on exact, case-sensitive string equality of the stored and given Bluetooth
            // addresses.
            return await databaseService.GetAsync<ObDeviceEntity>(entity => entity.BluetoothAddress.Equals(device.BluetoothAddress));
        }
    }
}
