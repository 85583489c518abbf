// Stand-in for Android.OS.Build, Android.Provider.Settings and Android.Locations (Mono.Android):
// the stand-in plays a phone on Android 13 whose location setting is on.
using Android.Content;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        internal static LocationManager Instance { get; } = new LocationManager();

        /// <summary>The user's location setting.</summary>
        public bool IsLocationEnabled { get; set; } = true;

        public bool IsProviderEnabled(string provider) => IsLocationEnabled && (provider == GpsProvider || provider == NetworkProvider);
    }
}
