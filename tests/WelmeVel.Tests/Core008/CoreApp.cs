using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using ApiServer;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Bluetooth;
using MELTAZA.LANLEBEX.Bluetooth.Droid;
using MELTAZA.LANLEBEX.Bluetooth.Droid.Classic;
using MELTAZA.LANLEBEX.Core.Droid.Services;
using MELTAZA.LANLEBEX.Core.Droid.Timer;
using MELTAZA.LANLEBEX.Core.Droid.Trace;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Security;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.StandardControls.Services;
using MELTAZA.LANLEBEX.Storage.Core;
using OBApiClients.ConsentService;
using OBApiClients.Core;
using OBApiClients.Core.Interfaces;
using Prosthesis;
using Vienna.Core.Services;
using WelmeVel.Api.ActivityDataService;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.DeviceDataService;
using WelmeVel.Api.Persistence;
using WelmeVel.Api.RestService;
using WelmeVel.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using WelmeVel.Tests.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelmeVel.Tests.Core008
{
    /// <summary>
    /// The app's container as MainActivity.InitIoc and App.InitializeServicesAsync fill it, on the
    /// Android and Forms stand-ins, with the simulated prosthesis in Bluetooth range and the backend
    /// stand-in as WELMEVEL_API_URL. Parts of the app head that are not in the build yet (the
    /// Droid database connection and system service, the translation service and the dialog
    /// views) are stood in for here.
    /// </summary>
    internal sealed class CoreApp : IDisposable
    {
        public const string Pin = "4711";
        private static int deviceCount;

        private CoreApp(string address)
        {
            Address = address;
            Prosthesis = new SimulatedProsthesis("MyoPlus_CORE" + address.Substring(address.Length - 2), Pin);
        }

        public string Address { get; }

        public SimulatedProsthesis Prosthesis { get; }

        public BackendServer Server { get; private set; }

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "welmevel-core-" + Guid.NewGuid().ToString("N"));

        public static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public static async Task<CoreApp> StartAsync()
        {
            var app = new CoreApp($"00:80:25:00:08:{Interlocked.Increment(ref deviceCount):X2}");
            Directory.CreateDirectory(app.Folder);
            app.Server = BackendServer.Start();
            Environment.SetEnvironmentVariable("WELMEVEL_API_URL", app.Server.BaseUrl);
            BluetoothRadio.Add(app.Address, app.Prosthesis.Name, BluetoothDeviceType.Classic,
                (input, output) => app.Prosthesis.ServeAsync(input, output).GetAwaiter().GetResult());
            var activity = StartActivity();

            SimpleIoc.Default.Reset();

            // MainActivity.InitIoc
            SimpleIoc.Default.Register<ITrace, OBTrace_Droid>();
            SimpleIoc.Default.Register<IMetronomeFactory, OBMetronomeFactory>();
            SimpleIoc.Default.Register<IDatabaseConnection>(() => new FolderConnection(app.Folder));
            SimpleIoc.Default.Register<IBluetoothManager>(() => new BluetoothClassicManager_Droid(Get<ITrace>()) { ScanningDuration = TimeSpan.FromMilliseconds(800) });
            SimpleIoc.Default.Register<IDispatcherService, DispatcherService_Droid>();
            SimpleIoc.Default.Register<ISystemService, SystemService>();
            SimpleIoc.Default.Register<IPlatformService, PlattformService>();
            var adapterService = new BluetoothAdapterService_Droid(activity);
            SimpleIoc.Default.Register<IBluetoothAdapterService>(() => adapterService);

            // App.InitializeServicesAsync: database, localization and settings
            SimpleIoc.Default.Register<IDatabaseService, OBDatabaseService>();
            SimpleIoc.Default.Register<IDatabaseSecurityService, DatabaseSecurityService>();
            SimpleIoc.Default.Register<IStorageService, OBStorageService>();
            SimpleIoc.Default.Register<IPersistenceService, PersistenceService>();
            await Get<IStorageService>().Initialize();
            await Get<IPersistenceService>().InitializeAsync();
            var localizer = new Localizer();
            localizer.LanguagListSet(new[] { "de", "en" });
            SimpleIoc.Default.Register<ILocalize>(() => localizer);
            SimpleIoc.Default.Register<ITranslationService, KeyTranslation>();
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            await Get<ISettingsService>().LoadSettingsAsync();

            // dialogs, with the keys of the app's DialogConfiguration
            var dialogService = new OBDialogService();
            dialogService.RegisterDialog("GenericConsentDialog", typeof(AnswerDialog));
            dialogService.RegisterDialog("GenericInfoDialog", typeof(AnswerDialog));
            dialogService.RegisterDialog("infodialog", typeof(AnswerDialog));
            dialogService.RegisterDialog("SimpleLoadingDialog", typeof(LoadingDialog));
            SimpleIoc.Default.Register<IOBDialogService>(() => dialogService);

            // API
            SimpleIoc.Default.Register<IRestClientFactory, RestClientFactory>();
            SimpleIoc.Default.Register<IAuthenticationConfig, AuthenticationConfig>();
            SimpleIoc.Default.Register<IAuthService, AuthenticationService>();
            SimpleIoc.Default.Register<IDeviceDataServiceConfig, DeviceDataServiceConfig>();
            SimpleIoc.Default.Register<IDeviceDataService, DeviceDataService>();
            SimpleIoc.Default.Register<IActivityDataServiceConfig, ActivityDataServiceConfig>();
            SimpleIoc.Default.Register<IActivityDataService, ActivityDataService>();
            SimpleIoc.Default.Register<ITokenProvider, MyonicTokenProvider>();
            SimpleIoc.Default.Register<IConsentApiClient>(() => new ConsentApiClient(new System.Net.Http.HttpClient
            {
                BaseAddress = new Uri(WelmeVel.Api.ApiOrigin.Apply("https://consent-api.example")),
            }, new StaticApiKeyProvider(string.Empty), Get<ITokenProvider>()));

            // app services
            SimpleIoc.Default.Register<IAppStateService, AppStateService>();
            SimpleIoc.Default.Register<ITextParsingService, TextParsingService>();
            SimpleIoc.Default.Register<IObDeviceDbService, ObDeviceDbService>();
            var lifeCycle = new AppLifeCycleService(Get<ITrace>());
            SimpleIoc.Default.Register<IAppLifeCycleService>(() => lifeCycle);
            SimpleIoc.Default.Register<IUnlockPinService, UnlockPinService>();
            SimpleIoc.Default.Register<ICalibrationService, CalibrationService>();
            SimpleIoc.Default.Register<IUserManagementService, UserManagementService>();
            SimpleIoc.Default.Register<IDeviceDataHelperService, DeviceDataHelperService>();
            SimpleIoc.Default.Register<IMyonicDeviceService, MyonicDeviceService>();
            SimpleIoc.Default.Register<ISecurityUserLoginManagementService, SecurityUserLoginManagementService>();
            SimpleIoc.Default.Register<IConsentHandlingService, ConsentHandlingService>();
            SimpleIoc.Default.Register<IOBNavigationService, OBNavigationService>();
            SimpleIoc.Default.Register<IFeaturesManagerService, FeaturesManagerService>(true);
            SimpleIoc.Default.Register<IBackgroundService, BackgroundService>(true);
            SimpleIoc.Default.Register<IWebSyncService, WebSyncService>(true);
            await Get<IMyonicDeviceService>().InitializeAsync();
            _ = new ViewModelLocator();
            return app;
        }

        /// <summary>
        /// Pairs with the simulated prosthesis the way the pairing pages do: scan, then connect
        /// with the PIN.
        /// </summary>
        public async Task<IMyonicDeviceService> ConnectProsthesisAsync()
        {
            var deviceService = Get<IMyonicDeviceService>();
            deviceService.StartDeviceScan();
            var deadline = DateTime.Now.AddSeconds(10);
            while (deviceService.ScannedDevices.All(d => d.BluetoothAddress != Address) && DateTime.Now < deadline)
            {
                await Task.Delay(50);
            }

            var device = deviceService.ScannedDevices.First(d => d.BluetoothAddress == Address);
            deviceService.StopDeviceScan();
            Xunit.Assert.Equal(DeviceService.ConnectToDeviceResult.Success, await deviceService.ConnectToDeviceAsync(device, Pin, false));
            return deviceService;
        }

        public void Dispose()
        {
            Get<IMyonicDeviceService>().SetSelectedDevice(null).Wait(5000);
            BluetoothRadio.Remove(Address);
            Server.Dispose();
        }

        /// <summary>As Android starts the app: the main looper, then the activity loading a Forms application.</summary>
        private static Activity StartActivity()
        {
            AndroidApp.Install();
            if (Looper.MainLooper == null)
            {
                using (var prepared = new ManualResetEventSlim())
                {
                    new Thread(() => { Looper.PrepareMainLooper(); prepared.Set(); Looper.Loop(); }) { IsBackground = true }.Start();
                    prepared.Wait();
                }
            }

            var activity = new HostActivity();
            using (var started = new ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    new Instrumentation().CallActivityOnCreate(activity, null);
                    started.Set();
                });
                started.Wait();
            }

            return activity;
        }

        private class HostActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                Xamarin.Forms.Forms.Init(this, savedInstanceState);
                LoadApplication(new Xamarin.Forms.Application { MainPage = new NavigationPage(new ContentPage()) });
            }
        }

        /// <summary>The open dialogs, top last.</summary>
        public static IReadOnlyList<View> OpenDialogs => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack
            .Select(p => ((ContentPage)p).Content).ToList();

        /// <summary>Stands in for the app's dialog views: answers when the test taps.</summary>
        public class AnswerDialog : ContentView, IOBDialog
        {
            public AnswerDialog() { }

            public AnswerDialog(object configuration) { }

            public event DialogResultEventHandler DialogResultAvailable;

            public void OnDialogResultAvailable(DialogResult result) => DialogResultAvailable?.Invoke(result);
        }

        /// <summary>Stands in for the app's loading dialog: closes when its view model's LoadingDialogResult is set.</summary>
        private class LoadingDialog : AnswerDialog
        {
            public static readonly BindableProperty ResultProperty = BindableProperty.Create("Result", typeof(DialogResult?), typeof(LoadingDialog),
                propertyChanged: (b, o, n) => { if (n != null) ((LoadingDialog)b).OnDialogResultAvailable((DialogResult)n); });

            public LoadingDialog(string text, string hint) => SetBinding(ResultProperty, new Binding("LoadingDialogResult"));
        }

        private sealed class FolderConnection : BaseDatabaseConnection
        {
            private readonly string folder;

            public FolderConnection(string folder) => this.folder = folder;

            protected override string ComposePathInternal(string databaseName) => Path.Combine(folder, databaseName + ".db3");
        }

        /// <summary>Stands in for the app's translation service: the key is the text.</summary>
        private sealed class KeyTranslation : ITranslationService
        {
            public string CurrentLanguage => "en";

            public string Translate(string textItemId) => textItemId;

            public Dictionary<string, string> GetCountryList() => new Dictionary<string, string>();
        }

        /// <summary>Stands in for the Droid system service.</summary>
        private sealed class SystemService : ISystemService
        {
            public bool OnIdleSettingIsApplied { get; set; }
            public string BuildNumber => "1";
            public string BuildVersion => "1.1.67.1";
            public string BundleIdentifier => "com.evvodor.myoplus";
            public string ApplicationName => "WelmeVel";
            public void MoveTaskToBackground(bool nonRoot) { }
            public void OpenUrlWithBrowser(string url) { }
            public bool OpenPdf(string filePath, Stream stream = null) => false;
            public string SaveStreamToFile(string filePath, Stream stream) => filePath;
            public void ShowToast(string message, bool shortDuration = false) { }
        }
    }
}
