using System.IO;
using MELTAZA.LANLEBEX.Storage.Core;

namespace WelmeVel.Droid.Services
{
    /// <summary>
    /// Keeps the database files in the app's private files folder.
    /// </summary>
    public class DatabaseConnectionService_Droid : BaseDatabaseConnection
    {
        protected override string ComposePathInternal(string databaseName)
        {
            return Path.Combine(Android.App.Application.Context.FilesDir.Path, databaseName);
        }
    }
}
