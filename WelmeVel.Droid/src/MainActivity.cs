/*
 * Hosts the Xamarin.Forms app in one Android activity. OnCreate initializes Xamarin.Essentials and
 * Forms, stores the screen size in density-independent units on App, and loads App, passing
 * InitIoc for App to call. InitIoc registers Android service implementations in SimpleIoc and
 * creates the Bluetooth adapter service that this activity keeps in a field. The permission and
 * activity-result callbacks forward to that field, so they rely on InitIoc having run first.
 * Destroying the activity ends the whole process.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Droid.Timer;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;
using WelmeVel.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Droid.Services;
using Android.Runtime;
using Vienna.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth.Droid;
using MELTAZA.LANLEBEX.StandardControls.Droid;
using Syncfusion.XForms.Android.PopupLayout;
using Java.Lang;

namespace WelmeVel.Droid
{
    /// <summary>
    /// SingleTask keeps one instance of this activity in its task. The listed configuration changes
    /// (orientation, locale, screen size) are handled by the running activity instead of recreating
    /// it.
    /// </summary>
    [Activity(Label = "Myo Plus", Icon = "@mipmap/icon", Theme = "@style/MainTheme",
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.Locale | Android.Content.PM.ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait, Name = "com.evvodor.myoplus.MainActivity", LaunchMode = LaunchMode.SingleTask, MainLauncher = false)]
    public class MainActivity : FormsAppCompatActivity
    {
        private BluetoothAdapterService_Droid bluetoothAdapterServiceDroid;

        /// <summary>
        /// Results go to Xamarin.Essentials first, so its pending permission requests complete, and
        /// then to the Bluetooth adapter service created in InitIoc.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            bluetoothAdapterServiceDroid.OnRequestPermissionsResultCallback(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void
            OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            bluetoothAdapterServiceDroid.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);

            // KeepScreenOn stops the display from sleeping while this activity is visible.
            Window?.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            // Forms flags must be set before Forms.Init for the experimental CarouselView to be
            // enabled.
            global::Xamarin.Forms.Forms.SetFlags(new string[] { "CarouselView_Experimental" });
            global::Xamarin.Forms.Forms.Init(this, bundle);
            Forms.SetTitleBarVisibility(this, AndroidTitleBarVisibility.Never);

            MELTAZA.LANLEBEX.StandardControls.Droid.Main.Init();
            if (Resources?.DisplayMetrics != null)
            {
                // Pixels divided by density give dp, and the cast truncates: 2400 px at density
                // 3.0 gives 800.
                App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
                App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
                // Reads the system status_bar_height dimension and converts it the same way: 72 px
                // at density 3.0 gives 24.
                int identifier = Resources.GetIdentifier("status_bar_height", "dimen", "android");
                App.OsStatusBarHeight = (int)(Resources.GetDimensionPixelSize(identifier) / Resources.DisplayMetrics.Density);
            }

            SfPopupLayoutRenderer.Init();
            LoadApplication(new App(InitIoc));

            SetTheme(Resource.Style.MainTheme);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // FinishAffinity closes this task's activities. JavaSystem.Exit(0) then ends the
            // process, so the next launch starts with an empty IoC container.
            this.FinishAffinity();
            JavaSystem.Exit(0);
        }

        private void InitIoc()
        {
            // use android implementation
            SimpleIoc.Default.Register<ITrace, OBTrace_Droid>();
            SimpleIoc.Default.Register<IMetronomeFactory, OBMetronomeFactory>();
            SimpleIoc.Default.Register<IDatabaseConnection, DatabaseConnectionService_Droid>();
            SimpleIoc.Default.Register<IBluetoothManager, BluetoothClassicManager_Droid>();
            SimpleIoc.Default.Register<IDispatcherService, DispatcherService_Droid>();
            // The factory captures this activity, so the system service is built with the activity
            // context.
            SimpleIoc.Default.Register<ISystemService>(() => new SystemService(this));
            SimpleIoc.Default.Register<IPlatformService, PlattformService>();
            SimpleIoc.Default.Register<ILocationService, LocationService_Droid>();
            SimpleIoc.Default.Register<IBluetoothPermissionService, BluetoothPermissionService_Droid>();

            // A new adapter service is created only when none is registered yet. The factory
            // returns the same field, so the container and the result callbacks share one
            // instance.
            if (!SimpleIoc.Default.IsRegistered<IBluetoothAdapterService>())
            {
                bluetoothAdapterServiceDroid = new BluetoothAdapterService_Droid(this);
                SimpleIoc.Default.Register<IBluetoothAdapterService>(() => this.bluetoothAdapterServiceDroid);
            }

            // Any existing file service registration is kept.
            if (!SimpleIoc.Default.IsRegistered<IFileService>())
            {
                SimpleIoc.Default.Register<IFileService, FileService_Droid>();
            }

            // disable global logging
            SimpleIoc.Default.GetInstance<ITrace>().SetIsLoggingGloballyEnabled(false);
        }
    }
}
