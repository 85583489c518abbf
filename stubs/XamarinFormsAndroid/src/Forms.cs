// Stand-in for Xamarin.Forms.Forms and AndroidTitleBarVisibility (Xamarin.Forms.Platform.Android):
// Init installs the platform services, device info and system resources on the Android UI thread.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public enum AndroidTitleBarVisibility
    {
        Never = 1,
    }

    public static class Forms
    {
        private static string[] flags = new string[0];

        public static Context Context { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Forms.flags = flags;
        }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>(flags));
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            // No renderers stand here; this registers the exported effects.
            Registrar.RegisterAll(new Type[0]);
            TextScreen.SubscribeToAlerts();
        }

        public static void SetTitleBarVisibility(Activity activity, AndroidTitleBarVisibility visibility)
        {
            if (visibility == AndroidTitleBarVisibility.Never)
                activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
        }
    }
}
