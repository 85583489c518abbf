/*
 * Boots the Xamarin.Forms application. On start it rebuilds the SimpleIoc container and runs the
 * platform's own registrations. It then prepares the database, localization, settings, dialogs,
 * API clients and device services, builds the slide-out menu and picks the first page. OnStart
 * drives the chain InitializeAppAsync → InitializeServicesAsync → InitializeSlideMenu, then starts
 * App Center analytics and crash reporting, while OnSleep and OnResume forward lifecycle changes
 * to AppLifeCycleService. Registration order matters because some services are created eagerly and
 * later steps resolve what earlier steps registered.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using OBApiClients.ConsentService;
using OBApiClients.Core;
using OBApiClients.Core.Interfaces;
using ObteZa.Core;
using MELTAZA.LANLEBEX.Core;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Security;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using MELTAZA.LANLEBEX.Storage.Core;
using WelmeVel.Api.ActivityDataService;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.DeviceDataService;
using WelmeVel.Api.Persistence;
using WelmeVel.Api.RestService;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Services;
using WelmeVel.Views.AccountManagement;
using WelmeVel.Views.AccountSettings;
using WelmeVel.Views.Devices;
using WelmeVel.Views.Devices.DeviceBindingWizard;
using WelmeVel.Views.Devices.ReconnectionView;
using WelmeVel.Views.DataTestPage;
using WelmeVel.Views.DeleteAccount;
using WelmeVel.Views.ForgotPassword;
using WelmeVel.Views.GenericConsent;
using WelmeVel.Views.ClinicianSettings;
using WelmeVel.Views.ImprintInfo;
using WelmeVel.Views.Login;
using WelmeVel.Views.ManualControl;
using WelmeVel.Views.MovementQuality;
using WelmeVel.Views.MyEvvodorLogin;
using WelmeVel.Views.OpenSourceLicenses;
using WelmeVel.Views.OrganisationConsent;
using WelmeVel.Views.OTCalibration;
using WelmeVel.Views.OTCalibrationOverview;
using WelmeVel.Views.Settings;
using WelmeVel.Views.SignUp;
using WelmeVel.Views.SelectCountry;
using WelmeVel.Views.UserCalibration;
using WelmeVel.Views.UserCalibrationOverview;
using WelmeVel.Views.UserStatistics;
using WelmeVel.Views.TestInterfacePage;
using WelmeVel.Views.Training;
using WelmeVel.Views.TutorialDemoProsthesis;
using Vienna.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;
using Label = Xamarin.Forms.Label;
using Syncfusion.Licensing;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Sharpnado.Shades;
using WelmeVel.Views.AcceptEula;

namespace WelmeVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : MasterDetailApplication
    {
        /// <summary>
        /// Backing field for the lazy AppLifeCycleService property; once created, the same instance
        /// is used by the lifecycle handlers and registered in the container.
        /// </summary>
        private AppLifeCycleService appLifeCycleService;
        private IMyonicDeviceService deviceService;
        private ISettingsService settingsService;
        /// <summary>
        /// Assigned only inside InitializeLocalization when ITranslationService is not yet
        /// registered; InitializeSlideMenu reads it for every menu caption.
        /// </summary>
        private TranslationService translationService;
        /// <summary>
        /// Shared by all App instances and created on first access through the static
        /// ViewModelLocator property.
        /// </summary>
        private static ViewModelLocator viewModelLocator;

        /// <summary>
        /// Platform-specific registrations; held here and run only by InitializeIocContainer, after
        /// the container reset, so they are not wiped.
        /// </summary>
        private readonly Action initializePlatformIoc;
        /// <summary>
        /// Stays null until the end of InitializeServicesAsync, which is why every use goes through
        /// the null-conditional operator.
        /// </summary>
        private ITrace trace;

        public App(Action initIoc)
        {
            InitializeComponent();

            // The inner call turns off Disappearing events on pause and returns the Android
            // configuration; the outer call then turns off Appearing events on resume for the same
            // configuration.
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application.SendAppearingEventOnResume(
            Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat.Application.SendDisappearingEventOnPause(Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>(),
            false), false);

            Initializer.Initialize(false);

            // Syncfusion requires the license to be registered before any of its controls are
            // created, so this runs in the constructor.
            SyncfusionLicenseProvider.RegisterLicense("<syncfusion-license-key>");

            // Only stored here; invoking it now would be undone by SimpleIoc.Default.Reset later.
            this.initializePlatformIoc = initIoc;
        }

        /// <summary>
        /// Services must exist before the menu, because the menu reads translations, settings and
        /// the device service. InitializeSlideMenu returns void, so this task completes without
        /// waiting for the menu navigation to finish.
        /// </summary>
        private async Task InitializeAppAsync()
        {
            await InitializeServicesAsync();
            InitializeSlideMenu();
        }

        /// <summary>
        /// Created on first use, which may be OnSleep, OnResume, OnStart or the registration during
        /// service setup. It resolves ITrace at that moment, so ITrace must already be registered
        /// in the container.
        /// </summary>
        private AppLifeCycleService AppLifeCycleService =>
            appLifeCycleService ?? (appLifeCycleService = new AppLifeCycleService(SimpleIoc.Default.GetInstance<ITrace>()));

        /// <summary>
        /// Resolved once and cached. The first read happens in GetStartupPageKey or at the end of
        /// InitializeServicesAsync, after MyonicDeviceService has been registered.
        /// </summary>
        private IMyonicDeviceService DeviceService => deviceService ?? (deviceService = SimpleIoc.Default.GetInstance<IMyonicDeviceService>());

        /// <summary>
        /// Resolved once and cached. The first read is in GetStartupPageKey, after
        /// InitializeSettingsAsync has registered the service and loaded its values.
        /// </summary>
        private ISettingsService SettingsService => settingsService ?? (settingsService = SimpleIoc.Default.GetInstance<ISettingsService>());

        /// <summary>
        /// Static so any code can read these values without an App reference; nothing in this class
        /// assigns them.
        /// </summary>
        public static int OsStatusBarHeight { get; set; }
        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }

        public static ViewModelLocator ViewModelLocator =>
            viewModelLocator ?? (viewModelLocator = new ViewModelLocator());

        /// <summary>
        /// async void lifecycle override: the platform does not wait for it, so OnSleep or OnResume
        /// can fire before initialization finishes.
        /// </summary>
        protected override async void OnStart()
        {
            base.OnStart();
            await InitializeAppAsync();

            // trace is assigned during InitializeAppAsync, so after the await this normally logs;
            // the null check covers a failed resolution.
            trace?.LogInfo("App.OnStart()");
            AppLifeCycleService.AppEnterModeStart();

            // App Center is started only after the whole service setup has finished, so failures
            // during startup happen before crash reporting is active.
            AppCenter.Start("ios=<ios-app-secret>; android=<android-app-secret>;", typeof(Analytics), typeof(Crashes));
            AppCenter.LogLevel = LogLevel.Info;

            // Attaches fixed identifying strings to every App Center report from this session.
            var p = new CustomProperties()
                .Set("BundleIdentifier", "com.evvodor.myoplus")
                .Set("Version", "V1.1")
                .Set("Build", "1.1.67-droid/1.1.76-iOS");
            
            AppCenter.SetCustomProperties(p);
            // Crash reports are sent without asking the user each time.
            Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend);
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            trace?.LogInfo("App.OnSleep()");
            // Null-conditional logging matters here because sleep can occur before OnStart's
            // initialization has set trace.
            AppLifeCycleService.AppEnterModeSleeping();
        }

        protected override void OnResume()
        {
            base.OnResume();

            trace?.LogInfo("App.OnResume()");
            AppLifeCycleService.AppEnterModeResuming();
        }

        private void InitializePageNavigation()
        {
            // Skips building a second navigation service if one is already registered, for example
            // by the platform action.
            if (!SimpleIoc.Default.IsRegistered<IOBNavigationService>())
            {

                // Pages maps string keys to page types. GetStartupPageKey and every AddPage call
                // in InitializeSlideMenu must use exactly these keys, spaces and case included.
                // For example, "User Training" resolves to TrainingPage.
                var navigationService = new MyonicNavigationService(SimpleIoc.Default.GetInstance<IDispatcherService>(), SimpleIoc.Default.GetInstance<Api.AuthService.IAuthService>())
                {
                    Pages = new Dictionary<string, Type>
                    {
                        { "DevicesPage", typeof(DevicesPage) },
                        { "Calibration", typeof(UserCalibrationPage) },
                        { "Calibration Overview", typeof(UserCalibrationOverviewPage) },
                        { "Prosthesis configuration", typeof(ClinicianSettingsPage) },
                        { "OT Calibration Overview", typeof(OTCalibrationOverviewPage) },
                        { "OT Calibration", typeof(OTCalibrationPage) },
                        { "Manual Control", typeof(ManualControlPage) },
                        { "Settings", typeof(SettingsPage) },
                        { "User Training", typeof(TrainingPage) },
                        { "Login", typeof(LoginPage) },
                        { "Imprint", typeof(ImprintInfoPage) },
                        { "Movement Quality", typeof(MovementQualityPage) },
                        { "OpenSourceLicenses", typeof(OpenSourceLicensesPage) },
                        { "SignUp", typeof(SignUpPage) },
                        { "MyEvvodor Login", typeof(MyEvvodorLoginPage) },
                        { "Account Management", typeof(AccountManagementPage) },
                        { "Data Sharing Agreement Page", typeof(OrganisationConsentPage) },
                        { "Generic Consent Page", typeof(GenericConsentPage) },
                        { "Account Settings Page", typeof(AccountSettingsPage) },
                        { "User gripping statistics", typeof(UserStatisticsPage) },
                        { "TestInterfacePage", typeof(TestInterfacePage) },
                        { "DataTestPage", typeof(DataTestPage) },
                        { "Delete Account Page", typeof(DeleteAccountPage) },
                        { "TutorialDemoProsthesis", typeof(TutorialDemoProsthesisPage) },
                        { "ConnectDemoProsthesis", typeof(GenericTutorialConnectPage) },
                        { "ScanForDevicesPage", typeof(ScanForDevicesPage) },
                        { "EnterPinCodePage", typeof(EnterPinCodePage) },
                        { "ReconnectionPage", typeof(ReconnectionPage) },
                        { "AcceptEulaPage", typeof(AcceptEulaPage) },
                        { "SelectCountryPage", typeof(SelectCountryPage) },
                        { "ProsthesisConfigurationPage", typeof(ProsthesisConfigurationPage) },
                        { "Forgot Password Page", typeof(ForgotPasswordPage) },
                    }
                };            
                    // The same object is registered under both contracts, so both resolve to one
                    // navigation state.
                    RegisterInstanceOfContractOnce<IOBNavigationService>(navigationService);
                    RegisterInstanceOfContractOnce<INavigationServiceExtension>(navigationService);
                }
            }

        private void InitializeLocalization()
        {
            if (!SimpleIoc.Default.IsRegistered<ILocalize>())
            {
                // ISO 639-1 codes
                var localizer = new Localizer();
                // Fourteen ISO 639-1 codes define the languages the localizer offers.
                localizer.LanguagListSet(new[] { "de", "en", "fr",
                                                 "it", "es", "pt",
                                                 "nl", "sv", "da",
                                                 "nb", "fi", "tr",
                                                 "ru", "ja" });
                // The factory captures one localizer instance, so every resolution returns the
                // same object.
                SimpleIoc.Default.Register<ILocalize>(() => localizer);
            }

            if (!SimpleIoc.Default.IsRegistered<ITranslationService>())
            {
                translationService = new TranslationService();
                RegisterInstanceOfContractOnce<ITranslationService>(translationService);

                // Reached only when ITranslationService was just registered; translationService
                // then also serves IAppLanguageService as the same object.
                if (!SimpleIoc.Default.IsRegistered<IAppLanguageService>())
                {
                    RegisterInstanceOfContractOnce<IAppLanguageService>(translationService);
                }
            }
        }

        private bool IsLastConnectedDeviceExisting()
        {
            // Returns true when the device service reports a previously connected device, and
            // false when it returns null.
            var target = DeviceService.GetLatestConnectedDevice();

            return target != null;
        }
        /// <summary>
        /// Choices are applied in increasing priority. The default is "DevicesPage"; a known device
        /// gives "User Training"; an unaccepted EULA overrides both. Example: a known device with
        /// EulaAccepted false yields "AcceptEulaPage".
        /// </summary>
        private string GetStartupPageKey()
        {
            var startupPageKey = "DevicesPage";

            //STARTUP PAGE
            if (IsLastConnectedDeviceExisting())
            {
                startupPageKey = "User Training";
            }

            // Checked last so that the EULA page wins over any device-based choice.
            if (!SettingsService.EulaAccepted)
            {
                startupPageKey = "AcceptEulaPage";
            }

            return startupPageKey;
        }

        private async void InitializeSlideMenu()
        {
            // No home page key is set, and the menu closes itself after a selection.
            var navigation = new MasterDetailNavigation
            {
                HideMenuAfterItemSelection = true,
                StartupPageKey = GetStartupPageKey(),
                HomePageKey = null
            };

            // Sections appear in the order they are added: device, the MYEVVODOR_SECTION group,
            // clinician and general.
            var navigationSections = new List<NavigationSection>();
            navigation.NavigationSections = navigationSections;

            // Translate takes resource keys, while AddPage's first argument must match a key in
            // the navigation service's Pages dictionary.
            var deviceNavigationSection = new NavigationSection(translationService.Translate("device"));
            deviceNavigationSection.AddPage("User Training", translationService.Translate("user_training"));
            deviceNavigationSection.AddPage("Calibration Overview", translationService.Translate("user_calibration"));
            deviceNavigationSection.AddPage("Manual Control", translationService.Translate("man_hand_control"));
            deviceNavigationSection.AddPage("Settings", translationService.Translate("settings_page"));
            deviceNavigationSection.AddPage("Movement Quality", translationService.Translate("movement_quality_page"));
            deviceNavigationSection.AddPage("DevicesPage", translationService.Translate("passteile_verwalten"));

            navigationSections.Add(deviceNavigationSection);
            // The second constructor argument is a string identifier for the section, separate
            // from its translated caption.
            var evvodorSection = new NavigationSection(translationService.Translate("menu_myevvodor"), "MYEVVODOR_SECTION");

            evvodorSection.AddPage("Account Management", translationService.Translate("nav_account_management"));

            evvodorSection.AddPage("User gripping statistics", translationService.Translate("user_statistics"));
            navigationSections.Add(evvodorSection);

            var clinicianNavigationSection = new NavigationSection(translationService.Translate("ot_mode"), "CLINICIAN_SECTION");
            clinicianNavigationSection.AddPage("Login", translationService.Translate("change_mode"));
            clinicianNavigationSection.AddPage("OT Calibration Overview", translationService.Translate("ot_calibration"));
            clinicianNavigationSection.AddPage("Prosthesis configuration", translationService.Translate("clinican_settings"));
            clinicianNavigationSection.AddPage("TutorialDemoProsthesis", translationService.Translate("tutorial_menu"));
            navigationSections.Add(clinicianNavigationSection);

            var generalNavigationSection = new NavigationSection(translationService.Translate("general"));
            generalNavigationSection.AddPage("Imprint", translationService.Translate("lbl_about_app_manufacturer"));
            navigationSections.Add(generalNavigationSection);

            // Resolves the service registered by InitializePageNavigation, which runs earlier in
            // InitializeServicesAsync.
            var navigationService = SimpleIoc.Default.GetInstance<IOBNavigationService>();

            // FlowDirection and the layout changes below run only after this awaited navigation
            // setup completes.
            await InitializeMasterDetailNavigation(navigation, navigationService);

            MainPage.FlowDirection = FlowDirection.LeftToRight;

            AdjustMasterPageLayout();
        }

        private void AdjustMasterPageLayout()
        {
            // Both casts throw InvalidCastException if MainPage is not a MasterDetailPage or its
            // Master is not a MasterPage.
            var currentPage = (MasterPage)((MasterDetailPage)Application.Current.MainPage).Master;

            // The pattern match skips the logo and separator when the master content is not a
            // StackLayout or its first child is not a StackLayout.
            if ((((ContentPage)currentPage).Content as StackLayout)?.Children[0] is StackLayout menuStackLayout)
            {
                // Inserting at index 0 puts the logo above all existing menu entries.
                menuStackLayout.Children.Insert(0, (new Image
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = FileImageSource.FromFile("logo.png")
                }));

                //Custom line separator
                var lineStackLayout = new BoxView
                {
                    Style = (Style)Resources["DelimiterStyle"],
                    Margin = new Thickness(20, 0, 20, 0),
                };

                // Index 1 places the separator directly below the logo inserted above.
                menuStackLayout.Children.Insert(1, lineStackLayout);
            }

            // Style values come from the application's resources; the ResourceDictionary indexer
            // throws if a key such as "DarkGray" or "StandardFont" is missing.
            foreach (var masterPageSelectionLine in currentPage.SelectionLines)
            {
                masterPageSelectionLine.Padding = 0;
                masterPageSelectionLine.Button.TextColor = (Color)Resources["DarkGray"];
                masterPageSelectionLine.Button.FontFamily = (string)Resources["StandardFont"];
                masterPageSelectionLine.Button.HeightRequest = 40;
            }

            // Section captions are limited to one line and truncated at the end, so long
            // translations cannot wrap.
            foreach (var masterPageSectionLabel in currentPage.SectionLabels)
            {
                masterPageSectionLabel.TextColor = (Color)Resources["DarkGray"];
                masterPageSectionLabel.FontFamily = (string)Resources["SpecialFont"];
                masterPageSectionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                masterPageSectionLabel.MaxLines = 1;
                masterPageSectionLabel.HorizontalOptions = LayoutOptions.Fill;
            }
        }

        /// <summary>
        /// Order matters: the service locator is pointed at SimpleIoc first. Reset then clears any
        /// earlier registrations, and only after that is the platform action run so its
        /// registrations survive.
        /// </summary>
        private void InitializeIocContainer()
        {
            ServiceLocator.SetLocatorProvider(() => new SimpleIocServiceLocator());
            DIProvider.Init(new DependencyInjectionContainer());
            SimpleIoc.Default.Reset();
            initializePlatformIoc();
        }

        /// <summary>
        /// These registrations must exist before ConfigureDatabase and before IPersistenceService
        /// is resolved below.
        /// </summary>
        private async Task InitializeDatabaseAsync()
        {
            // Database ..
            RegisterServiceIfNotRegistered<IDatabaseService, OBDatabaseService>();
            RegisterServiceIfNotRegistered<IDatabaseSecurityService, DatabaseSecurityService>();
            RegisterServiceIfNotRegistered<IStorageService, OBStorageService>();
            
            RegisterServiceIfNotRegistered<IPersistenceService, PersistenceService>();

            // Database configuration ..
            await DatabaseConfiguration.ConfigureDatabase();

            // Register EF database ..
            var persistence = SimpleIoc.Default.GetInstance<IPersistenceService>();
            // The persistence service is resolved only after the database configuration has been
            // awaited.
            await persistence.InitializeAsync();
        }

        private async Task InitializeSettingsAsync()
        {
            RegisterServiceIfNotRegistered<ISettingsService, SettingsService>();
            // Settings are loaded here, before InitializeSlideMenu calls GetStartupPageKey, which
            // reads EulaAccepted.
            await SimpleIoc.Default.GetInstance<ISettingsService>().LoadSettingsAsync();
        }

        private void InitializeDialogService()
        {
            var dialogService = new OBDialogService();
            // The dialog service is registered first; the configuration built from it is then
            // registered under its own concrete type.
            RegisterInstanceOfContractOnce<IOBDialogService>(dialogService);

            var dialogConfiguration = new DialogConfiguration(dialogService);
            // Dialogs are configured on the same service instance that other code will resolve.
            dialogConfiguration.ConfigureDialogs();
            RegisterInstanceOfContractOnce<DialogConfiguration>(dialogConfiguration);
        }

        /// <summary>
        /// Steps run strictly in this order. Database, localization and settings come first because
        /// later services and the menu depend on them. The device service is initialized near the
        /// end, and trace is resolved last.
        /// </summary>
        private async Task InitializeServicesAsync()
        {
            // Base things ..
            InitializeIocContainer();

            // Awaited so that the persistence layer is ready before settings are loaded.
            await InitializeDatabaseAsync();

            // Localization & Settings ..
            InitializeLocalization();
            await InitializeSettingsAsync();

            // Dialogs ..
            InitializeDialogService();

            // API ..
            RegisterServiceIfNotRegistered<IRestClientFactory, RestClientFactory>();
            // Each API service is registered together with its matching config contract.
            RegisterServiceIfNotRegistered<IAuthenticationConfig, AuthenticationConfig>();
            RegisterServiceIfNotRegistered<IAuthService, AuthenticationService>();
            RegisterServiceIfNotRegistered<IDeviceDataServiceConfig, DeviceDataServiceConfig>();
            RegisterServiceIfNotRegistered<IDeviceDataService, DeviceDataService>();
            RegisterServiceIfNotRegistered<IActivityDataServiceConfig, ActivityDataServiceConfig>();
            RegisterServiceIfNotRegistered<IActivityDataService, ActivityDataService>();


            RegisterServiceIfNotRegistered<ITokenProvider, MyonicTokenProvider>();
            // Registered unconditionally, unlike the surrounding services. The factory runs when
            // IConsentApiClient is first resolved and reads ITokenProvider from the container at
            // that point.
            SimpleIoc.Default.Register<IConsentApiClient>(() =>
            {
                var consentApiClient = new ConsentApiClient(new System.Net.Http.HttpClient()
                {
                    BaseAddress = new Uri(WelmeVel.Api.ApiOrigin.Apply("https://consent-api.example")),
                }, new StaticApiKeyProvider(string.Empty), SimpleIoc.Default.GetInstance<ITokenProvider>());

                return consentApiClient;
            });

            // App ..
            RegisterServiceIfNotRegistered<IAppStateService, AppStateService>();

            RegisterServiceIfNotRegistered<ITextParsingService, TextParsingService>();

            // Device service ..
            RegisterServiceIfNotRegistered<IObDeviceDbService, ObDeviceDbService>();

            // App lifecycle handling ..
            RegisterInstanceOfContractOnce<IAppLifeCycleService>(AppLifeCycleService);

            // Security ..
            RegisterServiceIfNotRegistered<IUnlockPinService, UnlockPinService>();

            RegisterServiceIfNotRegistered<ICalibrationService, CalibrationService>();
            RegisterServiceIfNotRegistered<IUserManagementService, UserManagementService>();
            RegisterServiceIfNotRegistered<IDeviceDataHelperService, DeviceDataHelperService>();
            RegisterServiceIfNotRegistered<IMyonicDeviceService, MyonicDeviceService>();
            RegisterServiceIfNotRegistered<ISecurityUserLoginManagementService, SecurityUserLoginManagementService>();
            RegisterServiceIfNotRegistered<ILocalize, Localizer>();
            RegisterServiceIfNotRegistered<IConsentHandlingService, ConsentHandlingService>();
            // Passing true makes SimpleIoc construct the instance during registration, so any
            // contract its constructor needs must already be registered above.
            RegisterServiceIfNotRegistered<IAppMenuService, AppMenuService>(true);

            // Page navigation & masterpage ..
            InitializePageNavigation();

            // These three are also created immediately, after page navigation is available.
            RegisterServiceIfNotRegistered<IFeaturesManagerService, FeaturesManagerService>(true);
            RegisterServiceIfNotRegistered<IBackgroundService, BackgroundService>(true);

            RegisterServiceIfNotRegistered<IWebSyncService, WebSyncService>(true);

			RegisterServiceIfNotRegistered<IScreenshotService, ScreenshotService>();
			RegisterServiceIfNotRegistered<IShareService, ShareService>();

            // First access to DeviceService resolves and caches MyonicDeviceService; its
            // initialization is awaited before GetStartupPageKey queries the last connected
            // device.
            await DeviceService.InitializeAsync();

            // Resolved last, so the lifecycle handlers log only after the whole service setup has
            // finished.
            trace = SimpleIoc.Default.GetInstance<ITrace>();
        }

        /// <summary>
        /// Registration is skipped when TInterface already has one, so platform or earlier
        /// registrations take precedence over the defaults given here.
        /// </summary>
        private static void RegisterServiceIfNotRegistered<TInterface, TClass>(bool createInstanceImmediately = false)
            where TInterface : class
            where TClass : class, TInterface
        {
            if (!SimpleIoc.Default.IsRegistered<TInterface>())
            {
                // With createInstanceImmediately true, SimpleIoc builds the instance now rather
                // than on first resolution.
                SimpleIoc.Default.Register<TInterface, TClass>(createInstanceImmediately);
            }
        }

        /// <summary>
        /// Does nothing for a null instance or for a contract that is already registered.
        /// </summary>
        private static void RegisterInstanceOfContractOnce<TContract>(TContract instance)
            where TContract : class
        {
            if (!SimpleIoc.Default.IsRegistered<TContract>()
                && instance != null)
            {
                // The factory closes over the given object, so every resolution returns that same
                // instance.
                SimpleIoc.Default.Register<TContract>(() => instance);
            }
        }
    }
}
