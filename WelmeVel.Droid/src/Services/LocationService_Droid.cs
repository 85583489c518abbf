using Android.Content;
using Android.Locations;
using Android.Provider;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Droid.Services
{
    /// <summary>
    /// Android's location setting, which Bluetooth scanning needs before Android 12.
    /// </summary>
    public class LocationService_Droid : ILocationService
    {
        public bool IsLocationProviderEnabled()
        {
            var locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
            return locationManager.IsProviderEnabled(LocationManager.GpsProvider) || locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
        }

        public void OpenLocationProviderSettings()
        {
            var intent = new Intent(Settings.ActionLocationSourceSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
