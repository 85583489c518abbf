using System.Threading.Tasks;
using Android.Content;
using Android.Provider;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Droid.Services
{
    /// <summary>
    /// On Android the Bluetooth permissions are runtime permissions, requested by the adapter
    /// service; there is no separate Bluetooth permission to check.
    /// </summary>
    public class BluetoothPermissionService_Droid : IBluetoothPermissionService
    {
        public bool HasBluetoothPermission()
        {
            return true;
        }

        public Task OpenAppSettings()
        {
            var context = Android.App.Application.Context;
            var intent = new Intent(Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + context.PackageName));
            intent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return Task.CompletedTask;
        }
    }
}
