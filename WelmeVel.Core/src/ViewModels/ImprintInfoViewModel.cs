/*
 * Gathers what the imprint page shows and opens the bundled PDF documents. Build version, article
 * number, UDI and country are read once in the constructor; the build fields are auto-properties
 * whose change is announced by hand. Device fields come from InitUserData, which runs on every
 * resume and on each change of the online-and-initialized state while the page is active. PDFs are
 * found among embedded resources by file name, UI language and a version string, with English as
 * fallback, and handed to the system service. Both data methods report failures to analytics and
 * crash tracking instead of letting them propagate.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelmeVel.Api;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;
using Xamarin.Forms;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Imprint page: app and build data, device data when online, country, and bundled PDF
    /// documents.
    /// </summary>
    public class ImprintInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// Used only by AppLanguage, which asks the service on every read.
        /// </summary>
        private readonly IAppLanguageService appLanguageService;

        private readonly IOBNavigationService navService;

        private readonly IMyonicDeviceService deviceService;

        private readonly IOBDialogService dialogService;

        /// <summary>
        /// Supplies the build version and opens the PDF streams.
        /// </summary>
        private readonly ISystemService systemService;

        private readonly ITranslationService translationService;

        /// <summary>
        /// Only SelectedCountryCode is read, once, in the constructor.
        /// </summary>
        private readonly ISettingsService settingsService;

        private string fwTerminalVersion;

        private string fwMasterVersion;

        private string productName;

        private string serialNumber;

        /// <summary>
        /// Created on first read of ShowOpenSourceLicenses and cached.
        /// </summary>
        private AsyncCommand showOpenSourceLicenses;

        /// <summary>
        /// Stays "-" when the selected country code has no entry in the list.
        /// </summary>
        private string appCountry = "-";

        public ImprintInfoViewModel(IAppLanguageService appLanguageService, IOBNavigationService navService, IMyonicDeviceService deviceService,
            IOBDialogService dialogService, ITranslationService translationService, ISystemService systemService, ISettingsService settingsService,
            ITrace trace) : base(dialogService, trace)
        {
            this.appLanguageService = appLanguageService;
            this.navService = navService;
            this.deviceService = deviceService;
            this.dialogService = dialogService;
            this.systemService = systemService;
            this.translationService = translationService;
            this.settingsService = settingsService;


            // Build data and country are read once, here. Device data is refreshed in OnResume and
            // on connection-state changes.
            UpdateImprintInformation();
            // Runs after the build data, and only once; a later change of the selected country is
            // not picked up by this instance.
            GetCountryName();
        }

        public string AppCountry
        {
            get => appCountry;

            set => Set(ref appCountry, value);
        }

        /// <summary>
        /// Computed on each read and never announced, so bindings see a new language only when they
        /// read again.
        /// </summary>
        public string AppLanguage => appLanguageService.GetAppLanguage();

        /// <summary>
        /// Set only by UpdateImprintInformation, which also raises its change notification.
        /// </summary>
        public string BuildVersion { get; set; }

        public string FwTerminalVersion
        {
            get => fwTerminalVersion;
            set
            {
                // Equal values return early, so no redundant change notification is raised.
                if (fwTerminalVersion == value)
                {
                    return;
                }

                fwTerminalVersion = value;
                RaisePropertyChanged(nameof(FwTerminalVersion));
            }
        }

        public string FwMasterVersion
        {
            get => fwMasterVersion;
            set
            {
                // Same early return as FwTerminalVersion, so repeated "none" texts do not notify
                // again.
                if (fwMasterVersion == value)
                {
                    return;
                }

                fwMasterVersion = value;
                RaisePropertyChanged(nameof(FwMasterVersion));
            }
        }

        /// <summary>
        /// The three document commands are created on first read and cached in the fields declared
        /// between them.
        /// </summary>
        public ICommand OpenHelpFilesCommand => openHelpFilesCommand ?? (openHelpFilesCommand = new RelayCommand(OpenHelpFile));

        public ICommand OpenTermsOfUseCommand => openTermsOfUseCommand ?? (openTermsOfUseCommand = new RelayCommand(OpenTermsOfUse));

        private ICommand openTermsOfUseCommand;

        public ICommand OpenPrivacyNoticeCommand => openPrivacyNoticeCommand ?? (openPrivacyNoticeCommand = new RelayCommand(OpenPrivacyNotice));

        private ICommand openPrivacyNoticeCommand;

        private ICommand openHelpFilesCommand;

        public string ProductName
        {
            get => productName;
            set
            {
                if (productName == value)
                {
                    return;
                }

                productName = value;
                RaisePropertyChanged(nameof(ProductName));
            }
        }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                if (serialNumber == value)
                {
                    return;
                }

                serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        /// <summary>
        /// Typed as AsyncCommand rather than ICommand; exceptions from navigation go to
        /// DebugExceptionHelper.OnException.
        /// </summary>
        public AsyncCommand ShowOpenSourceLicenses => showOpenSourceLicenses ?? (showOpenSourceLicenses =
                                                          new AsyncCommand(ExecuteShowOsl, null, DebugExceptionHelper.OnException));

        /// <summary>
        /// Holds "-" on platforms other than iOS and Android, or when reading the build data fails.
        /// </summary>
        public string ArticleNumber { get; set; }

        public string AppVersion { get; set; }

        public string BuildDate { get; set; }

        public string Udi { get; set; }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribed on resume and removed on suspend. Both must stay paired, or the handler
            // would be attached more than once.
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;
            // Called after subscribing, so the page shows current values at once and the event
            // covers later changes.
            InitUserData();
        }

        public override void OnSuspend()
        {
            base.OnSuspend();

            // Unsubscribed after the base suspend, so no device updates reach this page while it
            // is hidden.
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged -= DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;
        }

        private async Task ExecuteShowOsl()
        {
            await navService.NavigateTo("OpenSourceLicenses");
        }

        private void GetCountryName()
        {
            // Compared against the keys of the translated country list.
            var countryCode = settingsService.SelectedCountryCode;

            // When no key matches, FirstOrDefault yields a default entry whose Value is null,
            // which the check below relies on.
            var country =
                translationService.GetCountryList().FirstOrDefault(x => x.Key == countryCode);

            // Example: a code missing from the list gives a default pair with a null Value, so
            // AppCountry keeps "-".
            if (country.Value != null)
            {
                AppCountry = country.Value;
            }
        }

        private string GetSerialNumber()
        {
            // Example: "OB_X[2]_SN1234" gives Serial "1234" and BtVersion "2". If no digits follow
            // "_SN", Serial is an empty string.
            var regex = new Regex(@"OB_(?<Type>.*?)(\[(?<BtVersion>[0-9])\])*_SN(?<Serial>[0-9]*)");
            // Called only from InitUserData after the online check, and its catch reports any
            // exception thrown here.
            var match = regex.Match(deviceService.SelectedDevice.DiscoveredName);

            if (match.Success)
            {
                // A group that did not take part in the match has an empty Value.
                var serial = match.Groups["Serial"].Value;
                var btVersion = match.Groups["BtVersion"].Value;

                if (!btVersion.Equals(""))
                {
                    int.Parse(btVersion);
                }

                return serial;
            }

            // Returned when the discovered name does not match the pattern.
            return "—";
        }

        private void DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged(object sender, bool e)
        {
            // The bool argument is not used; InitUserData reads the state from the service again.
            InitUserData();
        }

        private void InitUserData()
        {
            try
            {
                // While offline or uninitialized, all device fields show the "none" translation.
                if (!deviceService.AppIsOnlineAndDriverIsInitialized)
                {
                    // While offline, all four device fields show the same "none" text.
                    ProductName = translationService.Translate("imprint_none");
                    SerialNumber = translationService.Translate("imprint_none");
                    FwMasterVersion = translationService.Translate("imprint_none");
                    FwTerminalVersion = translationService.Translate("imprint_none");
                    return;
                }

                // An exception at any step below keeps the values already set and leaves the rest
                // unchanged. Trim removes surrounding white space from the stored name.
                ProductName = deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name.Trim();

                // A missing hand or a missing hand version both show "none".
                if (deviceService.Driver.Prosthesis.ProstheticHand == null)
                {
                    FwTerminalVersion = translationService.Translate("imprint_none");
                }
                else if (deviceService.Driver.Prosthesis.ProstheticHand.Version != null)
                {
                    // Format is "cp number, firmware version".
                    FwTerminalVersion = $"{deviceService.Driver.Prosthesis.ProstheticHand.Version?.CpNumber}, {deviceService.Driver.Prosthesis.ProstheticHand.Version?.FirmwareVersion}";
                }
                else
                {
                    FwTerminalVersion = translationService.Translate("imprint_none");
                }

                // Format is "cp-hardware, firmware".
                FwMasterVersion =
                    $"{deviceService.Driver.Prosthesis.MyoPlusMaster.CpNumber}-{deviceService.Driver.Prosthesis.MyoPlusMaster.HardwareVersion}, {deviceService.Driver.Prosthesis.MyoPlusMaster.FirmwareVersion}";

                // Set last, so it reflects the device only when every earlier read succeeded.
                SerialNumber = GetSerialNumber();
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("InitUserData ImprintInfoViewModel " + ex.Message);
                Crashes.TrackError(ex);
            }
        }

        private void OpenLocalPdf(string fileName, string version)
        {
            // The PDFs are embedded in this assembly, so its manifest is searched.
            var assembly = Assembly.GetExecutingAssembly();

            // Two-letter code of the UI culture, for example "de" for German.
            var languageCode = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            // Norwegian Bokmål and Nynorsk both map to "no", the code used in the resource names.
            if (languageCode == "nb" || languageCode == "nn")
            {
                languageCode = "no";
            }

            // Example: "How_to_Myo_Plus" with language "de" looks for
            // "How_to_Myo_Plus-de-<version>.pdf".
            var pdfName = fileName + "-" + languageCode + "-" + version + ".pdf";

            // EndsWith is used because manifest resource names carry a namespace prefix.
            var resourcePath = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(pdfName));

            if (resourcePath == null)
            {
                // Falls back to the English file when none exists for the UI language.
                pdfName = fileName + "-en-" + version + ".pdf";

                resourcePath = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(pdfName));
            }

            // Opens the resource found in either lookup.
            var stream = assembly.GetManifestResourceStream(resourcePath);

            // pdfName is the English name when the fallback was taken, so the name matches the
            // file opened.
            systemService.OpenPdf(pdfName, stream);
        }

        private void OpenPrivacyNotice()
        {
            // The second argument is matched literally as the last part of the resource name.
            OpenLocalPdf("PN_MyoPlus_App", "2023-04-03");
        }

        private void OpenTermsOfUse()
        {
            OpenLocalPdf("T_MyoPlus_App", "2023-04-03");
        }

        private void OpenHelpFile()
        {
            OpenLocalPdf("How_to_Myo_Plus", "2023-03-15");
        }

        private void UpdateImprintInformation()
        {
            try
            {
                BuildVersion = systemService.BuildVersion;
                BuildDate = "2023";

                string[] buildSplit = systemService.BuildVersion.Split('.');

                string merge = buildSplit[0] + "." + buildSplit[1] + "." + buildSplit[2];
                AppVersion = merge;

                // Article number and UDI depend on the platform, and the UDI ends with the
                // three-part version.
                switch (Device.RuntimePlatform)
                {
                    // Each platform has its own article number and UDI prefix; only the version
                    // suffix is shared.
                    case Device.iOS:

                        ArticleNumber = "560X18-1=IOS";
                        Udi = "(01)04064411004350(8012)V" + merge;

                        break;
                    case Device.Android:

                        ArticleNumber = "560X18-1=ANDR";
                        Udi = "(01)04064411004343(8012)V" + merge;

                        break;
                    // Any other platform shows "-" for both fields.
                    default:
                        ArticleNumber = "-";
                        Udi = "-";

                        break;
                }
            }
            catch (Exception e)
            {
                // The failure is recorded as an analytics event with the message and as a crash
                // report, then all five fields fall back to "-".
                Analytics.TrackEvent("UpdateImprintInformation ImprintInfoViewModel " + e.Message);
                Crashes.TrackError(e);
                BuildVersion = "-";
                BuildDate = "-";
                AppVersion = "-";
                ArticleNumber = "-";
                Udi = "-";
            }

            // These are auto-properties that raise no notification themselves, so the change is
            // announced here.
            RaisePropertyChanged(() => BuildVersion);
            // Raised after the try and the catch alike, so bindings also see the "-" fallbacks.
            RaisePropertyChanged(() => BuildDate);
            RaisePropertyChanged(() => AppVersion);
            RaisePropertyChanged(() => ArticleNumber);
            RaisePropertyChanged(() => Udi);
        }
    }
}
