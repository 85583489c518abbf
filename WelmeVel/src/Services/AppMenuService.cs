/*
 * Keeps the app's flyout menu in step with device, login, settings and lifecycle state. The
 * constructor subscribes to events on the injected services, and every handler funnels into
 * UpdateBurgerMenu. That method reads the current state on the UI thread and recomputes which
 * entries and sections are shown or enabled. Entries are found by page key among the selection
 * lines of the running MasterDetailApplication, and sections through the master page of its
 * MasterDetailPage. Each change therefore does nothing when the app is not of that shape or a key
 * has no line. The public setters let other code change a single entry's title, visibility or
 * enabled state in the same way.
 */
using System;
using System.Linq;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.ViewCells;
using Vienna.Core.Model;
using Vienna.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelmeVel.Services
{
    public class AppMenuService : IAppMenuService
    {
        /// <summary>
        /// Section keys passed to the master page to show or hide whole groups of lines; the
        /// clinician section follows driver readiness and the other follows the MyEvvodor flag.
        /// </summary>
        public const string CLINICIAN_SECTION_IDENTIFIER = "CLINICIAN_SECTION";
        public const string MYEVVODOR_SECTION_IDENTIFIER = "MYEVVODOR_SECTION";

        private readonly IAppLifeCycleService appLifeCycleService;
        private readonly ISettingsService settingsService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IDispatcherService dispatcherService;
        private readonly ITranslationService translationService;
        private readonly IUserManagementService userManagementService;

        /// <summary>
        /// The prosthesis handler is attached to the MyoPlusMaster reached through the driver at
        /// construction time, so the driver and its prosthesis must already exist when this runs.
        /// </summary>
        public AppMenuService(ISettingsService settingsService, IAppLifeCycleService appLifeCycleService, IMyonicDeviceService deviceService,
            ITranslationService translationService, IUserManagementService userManagementService, IDispatcherService dispatcherService)
        {
            userManagementService.LoginStateChanged += UserManagementService_OnLoginStateChanged;
            deviceService.AppIsOnlineAndDriverIsInitializedStateChanged += DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged;
            deviceService.SelectedDeviceChanged += DeviceService_OnSelectedDeviceChanged;
            deviceService.ClassifierUpdated += DeviceService_OnClassifierUpdated;
            appLifeCycleService.AppEnteringModeStart += AppLifeCycleService_OnAppEnteringModeStart;            
            settingsService.MyEvvodorFeatureEnabled += SettingsService_OnMyEvvodorFeatureEnabled;
            deviceService.Driver.Prosthesis.MyoPlusMaster.IsDigitalHandAttachedChanged += Prosthesis_OnIsDigitalHandAttachedChanged;

            this.settingsService = settingsService;
            this.deviceService = deviceService;
            this.translationService = translationService;
            this.userManagementService = userManagementService;
            this.dispatcherService = dispatcherService;
        }

        private void SettingsService_OnMyEvvodorFeatureEnabled(object sender, bool e)
        {
            UpdateBurgerMenu();
        }

        public void SetMenuEntryTitle(string pageKey, string title)
        {
            // Menu lines are UI elements, so both the lookup and the change run through the
            // dispatcher; an unknown key changes nothing.
            dispatcherService.InvokeOnUiThread(() =>
            {
                var menuLine = GetMenuLineByPageKey(pageKey);
                if (menuLine != null)
                {
                    menuLine.Title = title;
                }
            });
        }

        public void SetMenuEntryVisibility(string pageKey, bool isVisible)
        {
            dispatcherService.InvokeOnUiThread(() =>
            {
                var menuLine = GetMenuLineByPageKey(pageKey);
                if (menuLine != null)
                {
                    menuLine.IsVisible = isVisible;
                }
            });
        }

        public void SetMenuEntryEnabled(string pageKey, bool enabled)
        {
            dispatcherService.InvokeOnUiThread(() =>
            {
                var menuLine = GetMenuLineByPageKey(pageKey);
                if (menuLine != null)
                {
                    menuLine.LineIsEnabled = enabled;

                    // The enabled state is mirrored in the button text colour; both resource keys
                    // must exist in the application resources and hold Color values, or the cast
                    // fails.
                    menuLine.Button.TextColor = enabled ? (Color)Application.Current.Resources["DarkGray"]
                        : (Color)Application.Current.Resources["DisabledGray"];
                }
            });
        }

        private void AppLifeCycleService_OnAppEnteringModeStart(object sender, EventArgs e)
        {
            UpdateBurgerMenu();
        }

        private void DeviceService_OnAppIsOnlineAndDriverIsInitializedStateChanged(
            object sender, bool e)
        {
            UpdateBurgerMenu();
        }

        private void DeviceService_OnClassifierUpdated(object sender, EventArgs args)
        {
            UpdateBurgerMenu();
        }

        private void DeviceService_OnSelectedDeviceChanged(object sender, ObDevice selectedDevice)
        {
            UpdateBurgerMenu();
        }

        private void Prosthesis_OnIsDigitalHandAttachedChanged(object sender, bool e)
        {
            UpdateBurgerMenu();
        }

        private MasterPage GetMasterPage()
        {
            return ((Xamarin.Forms.Application.Current as MasterDetailApplication)?.MainPage as MasterDetailPage)
                ?.Master as MasterPage;
        }

        /// <summary>
        /// Matches by exact page key and returns the first hit, so with duplicate keys only the
        /// first line is affected; null when the app is not a MasterDetailApplication, has no
        /// selection lines, or no line matches.
        /// </summary>
        private MasterPageSelectionLineView GetMenuLineByPageKey(string pageKey)
        {
            if (Xamarin.Forms.Application.Current is MasterDetailApplication application)
            {
                return application.SelectionLines
                    ?.FirstOrDefault(line => line.PageKey == pageKey);
            }

            return null;
        }

        private void SetSectionVisible(string sectionIdentifier, bool isVisible)
        {
            var menuSection = GetMasterPage();
            menuSection?.MasterPageSectionIsVisible(sectionIdentifier, isVisible);
            // On showing, the section's first element is taken to be a StackLayout whose first
            // child is a Label; invalidating that label's measure makes it lay out again once the
            // section is visible.
            if (menuSection != null && isVisible)
            {
                ((Label)((StackLayout)menuSection.SectionElementList[sectionIdentifier].First()).Children[0])
                    .InvalidateMeasureNonVirtual(InvalidationTrigger.HorizontalOptionsChanged);
            }
        }

        private void UpdateBurgerMenu()
        {
            dispatcherService.InvokeOnUiThread(() =>
            {
                bool appIsOnlineAndDriverIsInitialized = deviceService.AppIsOnlineAndDriverIsInitialized;
                bool deviceIsAvailable = deviceService.SelectedDevice != null;
                // The MyEvvodor entries ignore the device: they show whenever the feature is
                // active and the user is not in OT mode.
                bool showMyevvodorLine = !userManagementService.IsOtMode
                                          && settingsService.MyEvvodorFeaturesActive;

                bool prosteṕsisEnabled = false;
                bool showCalibrationOverview = false;
                bool showTutorialDemoProsthesis = false;
                bool showOTOptions = false;

                // Everything that reads the prosthesis is guarded by driver readiness; offline,
                // all four flags stay false, which hides the calibration, settings and OT entries
                // and disables them.
                if (appIsOnlineAndDriverIsInitialized)
                {
                    prosteṕsisEnabled = !deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;
                    // Example: online, standard classifier inactive, 3 classifier classes, OT mode
                    // off gives both flags true, so Calibration Overview, Movement Quality and
                    // Settings show while the OT entries stay hidden.
                    showCalibrationOverview = prosteṕsisEnabled
                                                 && deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierClasses.Count > 0;
                    showTutorialDemoProsthesis = !deviceService.Driver.Prosthesis.MyoPlusMaster.IsDigitalHandAttached;
                    showOTOptions = userManagementService.IsOtMode;
                }

                // User Training and Manual Control depend only on a device being selected, not on
                // driver readiness.
                SetMenuEntryVisibility("User Training", deviceIsAvailable);
                SetMenuEntryVisibility("Calibration Overview", showCalibrationOverview);
                SetMenuEntryVisibility("Movement Quality", showCalibrationOverview);
                SetMenuEntryVisibility("Manual Control", deviceIsAvailable);
                SetMenuEntryVisibility("Settings", showOTOptions || showCalibrationOverview);

                SetSectionVisible(CLINICIAN_SECTION_IDENTIFIER, appIsOnlineAndDriverIsInitialized);
                SetMenuEntryVisibility("Login", appIsOnlineAndDriverIsInitialized);
                SetMenuEntryVisibility("Prosthesis configuration", showOTOptions);
                SetMenuEntryVisibility("OT Calibration Overview", showOTOptions);
                // The tutorial demo entry is hidden while a digital hand is attached, even in OT
                // mode.
                SetMenuEntryVisibility("TutorialDemoProsthesis", showOTOptions && showTutorialDemoProsthesis);
                SetMenuEntryEnabled("Prosthesis configuration", prosteṕsisEnabled);
                SetMenuEntryEnabled("OT Calibration Overview", prosteṕsisEnabled);
                SetMenuEntryEnabled("TutorialDemoProsthesis", prosteṕsisEnabled);
                SetMenuEntryEnabled("Settings", prosteṕsisEnabled);
                SetMenuEntryEnabled("Movement Quality", prosteṕsisEnabled);

                SetSectionVisible(MYEVVODOR_SECTION_IDENTIFIER, showMyevvodorLine);
                SetMenuEntryVisibility("Account Management", showMyevvodorLine);
                SetMenuEntryVisibility("User gripping statistics", showMyevvodorLine);
            });
        }

        private void UserManagementService_OnLoginStateChanged(object sender, bool isLoggedIn)
        {
            // The login entry's title comes from one of two translation keys chosen by the new
            // login state; the whole menu is then recomputed.
            string loginField = isLoggedIn
                ? translationService.Translate("change_mode_to_user")
                : translationService.Translate("change_mode");

            SetMenuEntryTitle("Login", loginField);
            UpdateBurgerMenu();
        }
    }
}
