/*
 * Exposes the live state of a connected prosthesis controller to a bound training screen:
 * electrode signals, the recognized motion class, movement-template overlays and the classifier
 * switches. Most properties are computed on every read from
 * deviceService.Driver.Prosthesis.MyoPlusMaster, so the view only sees new values after a
 * PropertyChanged notification. OnResume subscribes to the controller's signal and motion-class
 * events and OnSuspend removes those same handlers. The handlers and UpdateUi queue their
 * notifications onto the UI thread through dispatcherService. Commands write to the device and
 * then raise notifications for the properties they change, while a flag keeps the classifier
 * switch from being overwritten during a toggle.
 */
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Common;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Enumerations;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.Prosthesis.MyoPlusMaster;
using BrivaNex.TransparentMemory.PhantomMovementDescription;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// The constructor hands the navigation, device, dispatcher, trace and dialog services to
    /// ReconnectionBaseViewModel, and ShowLoader, HideLoader, trace and the OnDriverInitialized
    /// hook used below are reached through that base class.
    /// </summary>
    public class TrainingViewModel : ReconnectionBaseViewModel
    {
        #region Fields

        private readonly IAppMenuService appMenuService;
        private readonly IAppStateService appStateService;
        private readonly IObDeviceDbService deviceDbService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;
        private readonly IOBNavigationService navigationService;
        private readonly ISettingsService settingsService;
        private readonly ITranslationService translationService;
        private readonly IUserManagementService userManagementService;
        private readonly ISystemService systemService;
        private readonly IAppLifeCycleService appLifeCycleService;
        private readonly IDispatcherService dispatcherService;

        /// <summary>
        /// While true, the UseStandardClassifier setter drops every write, so the periodic re-reads
        /// in UpdateUi and the signal handler cannot flip the switch during a toggle; only
        /// ToggleStandardClassifier sets and clears it.
        /// </summary>
        private bool toggleStandardClassifierIsPerformed = false;
        /// <summary>
        /// Backing value for the classifier switch, kept in step with the device's
        /// IsStandardClassifierActive by the constructor, UpdateUi, the signal handler and the
        /// toggle.
        /// </summary>
        private bool useStandardClassifier;
        private bool movementDisplayIsVisible;
        private ICommand toggleToViewSpiderCommand;

        #endregion Fields

        #region Constructor

        public TrainingViewModel(IAppMenuService appMenuService,
                                 IAppStateService appStateService,
                                 IUserManagementService userManagementService,
                                 ITranslationService translationService,
                                 ISettingsService settingsService,
                                 IOBDialogService dialogService,
                                 IObDeviceDbService deviceDbService,
                                 IOBNavigationService navigationService,
                                 IMyonicDeviceService deviceService,
                                 MELTAZA.LANLEBEX.Core.Trace.ITrace trace,
                                 ISystemService systemService,
                                 IAppLifeCycleService appLifeCycleService,
                                 INavigationServiceExtension navigationServiceExtension,
                                 IDispatcherService dispatcherService)
            : base(navigationServiceExtension: navigationServiceExtension, deviceService: deviceService, dispatcherService: dispatcherService, trace: trace, dialogService: dialogService)
        {
            this.appMenuService = appMenuService;
            this.appStateService = appStateService;
            this.userManagementService = userManagementService;
            this.translationService = translationService;
            this.settingsService = settingsService;
            this.dialogService = dialogService;
            this.deviceDbService = deviceDbService;
            this.navigationService = navigationService;
            this.deviceService = deviceService;
            this.systemService = systemService;
            this.appLifeCycleService = appLifeCycleService;
            this.dispatcherService = dispatcherService;
            // Reads the driver chain at construction, so deviceService.Driver, its Prosthesis and
            // MyoPlusMaster must already exist; the flag is still false here, so the setter
            // accepts the value.
            UseStandardClassifier = deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;
        }

        #endregion Constructor

        #region Properties

        public int ActiveInputsTVM => deviceService.Driver.Prosthesis.MyoPlusMaster.ActiveElectrodes;

        public int ChannelMaskTVM => deviceService.Driver.Prosthesis.MyoPlusMaster.ElectrodeSignalNoiseMask;

        public float CurrentContraction => deviceService.CurrentContraction;

        /// <summary>
        /// A new StringKeys is built on every read, and the recognized id is used directly as the
        /// key into its motion-class dictionary before the resource key is translated.
        /// </summary>
        public string CurrentMotionClass => translationService.Translate(new StringKeys().MotionClassIdToResourceStringDictionary[deviceService.Driver.Prosthesis.MyoPlusMaster.CurrentlyRecognizedMotionClassId]);

        public int CurrentMotionClassIndex => deviceService.Driver.Prosthesis.MyoPlusMaster.CurrentlyRecognizedMotionClassId;

        public bool IsBeBionic => deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand;

        public bool IsInitialized
        {
            get { return deviceService.Driver.IsInitialized; }
        }

        public bool IsBraceMode
        {
            get { return deviceService.Driver.Prosthesis.MyoPlusMaster.IsMyoCuff; }
        }

        public bool IsMayMove
        {
            // True only when the motion mapping is not in its don't-move state and the controller
            // is not a cuff; in brace mode this is always false.
            get { return !deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.IsInDontMoveState && !IsBraceMode; }
        }

        public bool IsMayMoveEnabled
        {
            // The may-move switch is enabled only when a custom (non-standard) classifier is
            // active and the controller is not in brace mode.
            get { return IsNotStandardClassifier && !IsBraceMode; }
        }

        public bool IsNotStandardClassifier
        {
            get { return !deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive; }
        }

        public bool IsOTMode
        {
            get { return userManagementService.IsOtMode; }
        }

        public bool IsRightHand => deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;

        public bool IsToScale
        {
            // True only when NormScale is exactly 0.2f; ToggleToScaleCommand changes the scale
            // through SwitchNormScale and then raises this property.
            get { return deviceService.NormScale == 0.2f; }
        }

        /// <summary>
        /// OverlaySelection is indexed by motion class id with nullable entries: a null entry hides
        /// the control, false shows it unselected and true shows it selected, so State uses == true
        /// and Visible uses HasValue.
        /// </summary>
        public bool Movement2State => deviceService.OverlaySelection[2] == true;

        public bool Movement2Visible => deviceService.OverlaySelection[2].HasValue;

        public bool Movement3State => deviceService.OverlaySelection[3] == true;

        public bool Movement3Visible => deviceService.OverlaySelection[3].HasValue;

        public bool Movement4State => deviceService.OverlaySelection[4] == true;

        /// <summary>
        /// Slot 4 drives two different controls depending on the hand type: when the slot has a
        /// value, exactly one of Movement4Visible and Movement4VisibleHandClose is true.
        /// </summary>
        public bool Movement4Visible => deviceService.OverlaySelection[4].HasValue && IsBeBionic;

        public bool Movement4VisibleHandClose => deviceService.OverlaySelection[4].HasValue && !IsBeBionic;

        public bool Movement5State => deviceService.OverlaySelection[5] == true;

        public bool Movement5Visible => deviceService.OverlaySelection[5].HasValue;

        public bool Movement6State => deviceService.OverlaySelection[6] == true;

        public bool Movement6Visible => deviceService.OverlaySelection[6].HasValue;

        public bool Movement7State => deviceService.OverlaySelection[7] == true;

        public bool Movement7Visible => deviceService.OverlaySelection[7].HasValue;

        public bool Movement8State => deviceService.OverlaySelection[8] == true;

        /// <summary>
        /// Slots 8 and 9 are also hidden when rotation is marked deactivated in the controller's
        /// transparent-memory custom information, even if the overlay slot has a value.
        /// </summary>
        public bool Movement8Visible => !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated
                    && !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated
                    && deviceService.OverlaySelection[8].HasValue;

        public bool Movement9State => deviceService.OverlaySelection[9] == true;

        public bool Movement9Visible => !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated
                    && !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated
                    && deviceService.OverlaySelection[9].HasValue;

        public byte NumberOfElectrodes
        {
            get { return (byte)deviceService.NumberOfElectrodes; }
        }

        public string SelectedMovementDescription
        {
            get
            {
                // Returns empty text unless exactly one overlay slot is true.
                string descriotion = string.Empty;
                //Count Selected Template
                if (deviceService.OverlaySelection.Count(o => o != null && o == true) == 1)
                {
                    int selectedMotionClassIndex = -1;
                    // The search starts at index 2, so if the single true slot is 0 or 1 the index
                    // stays -1 and the result is empty; with [null, null, false, true, …] the
                    // index found is 3.
                    for (int i = 2; i < deviceService.OverlaySelection.Length; i++)
                    {
                        if (deviceService.OverlaySelection[i] != null && deviceService.OverlaySelection[i] == true)
                        {
                            selectedMotionClassIndex = i;
                        }
                    }
                    if (selectedMotionClassIndex > -1)
                    {
                        // For index 3 the text becomes the translated "selected template" label, a
                        // space, then the translated name of class 3.
                        descriotion = descriotion + translationService.Translate("training_view_selected_template") + " ";
                        descriotion = descriotion + translationService.Translate(new StringKeys().MotionClassIdToResourceStringDictionary[selectedMotionClassIndex]);

                        // The phantom movement description is taken by position in the collection,
                        // using the same index as the overlay slot rather than a key lookup.
                        PhantomMovementDescriptionItem item = deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CombinedPhantomMovementDescriptions.PhantomMovementDescriptions.ElementAtOrDefault(selectedMotionClassIndex).Value;
                        if (!string.IsNullOrEmpty(item.Description))
                        {
                            // The stored description is appended after a comma only when it is
                            // non-empty, e.g. "…, " followed by that text.
                            descriotion = descriotion + ", " + item.Description;
                        }
                    }
                }
                return descriotion;
            }
        }

        /// <summary>
        /// ToArray hands the binding a fresh copy on each read, so the view is not holding the
        /// service's own collection when the next signals arrive.
        /// </summary>
        public float[] Signals => deviceService.Signals.ToArray();

        public float[][] Templates => deviceService.OverlaysFiltered.ToArray();

        public bool UseStandardClassifier
        {
            get { return useStandardClassifier; }
            set
            {
                // Skips writes while a toggle is running and when the value is unchanged, so
                // PropertyChanged fires only on a real change.
                if (toggleStandardClassifierIsPerformed || useStandardClassifier == value)
                    return;

                useStandardClassifier = value;
                RaisePropertyChanged(nameof(UseStandardClassifier));
            }
        }

        /// <summary>
        /// Movement controls are shown only for a test or stored classifier and only while the
        /// standard classifier is not active.
        /// </summary>
        public bool ShowMovements { get => (deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierType == ClassifierType.TestClassifier || deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierType == ClassifierType.StoredClassifier) && IsNotStandardClassifier; }

        public bool MovementDisplayIsVisible { get { return this.movementDisplayIsVisible; } set { Set(ref movementDisplayIsVisible, value); } }

        public ICommand ToggleToViewSpiderCommand
        {
            get
            {
                // Built once on first access and reused afterwards.
                return toggleToViewSpiderCommand ??
                       (toggleToViewSpiderCommand = new RelayCommand<string>(
                           pButtonId =>
                           {
                               // The parameter is a button id string: "1" switches to the spider
                               // display, "0" to the multi-line display, and any other value,
                               // including null, does nothing.
                               switch (pButtonId)
                               {
                                   //Show spider
                                   case "1":
                                       // Setting the same value again is skipped, so no
                                       // notification is raised when the spider view is already
                                       // shown.
                                       if (!MovementDisplayIsVisible)
                                       {
                                           MovementDisplayIsVisible = true;
                                           return;
                                       }
                                       return;

                                   // Show Multi Line
                                   case "0":
                                       if (MovementDisplayIsVisible)
                                       {
                                           MovementDisplayIsVisible = false;
                                       }
                                       return;
                               }
                           }));
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Calls the base first, then attaches the two controller event handlers that OnSuspend
        /// detaches, and refreshes every bound property so the view matches the device when the
        /// screen returns.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            deviceService.Driver.Prosthesis.MyoPlusMaster.MyoSignalsReceived += MyoPlusMaster_OnMyoSignalsReceived;
            deviceService.Driver.Prosthesis.MyoPlusMaster.RecognizedMotionClassChanged += MyoPlusMaster_OnRecognizedMotionClassChanged;
            UpdateUi();
        }

        /// <summary>
        /// Overrides the base hook so that all bound properties are refreshed once the driver
        /// reports it is initialized.
        /// </summary>
        protected override void OnDriverInitialized()
        {
            UpdateUi();
        }

        private void UpdateUi()
        {
            // IsBebionic is a static flag shared by every StringKeys instance; it is set on the
            // calling thread before the notifications are queued.
            StringKeys.IsBebionic = IsBeBionic;
            dispatcherService.InvokeOnUiThread(() =>
            {
                this.RaisePropertyChanged(() => IsBeBionic);
                this.RaisePropertyChanged(() => IsOTMode);
                this.RaisePropertyChanged(() => IsRightHand);
                this.RaisePropertyChanged(() => IsMayMove);
                this.RaisePropertyChanged(() => NumberOfElectrodes);
                this.RaisePropertyChanged(() => IsMayMoveEnabled);
                this.RaisePropertyChanged(() => IsNotStandardClassifier);
                this.RaisePropertyChanged(() => ShowMovements);
                this.RaisePropertyChanged(() => Templates);
                // Re-reads the classifier switch from the device; the setter ignores this while
                // ToggleStandardClassifier has its flag set.
                UseStandardClassifier = deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;
                this.RaisePropertyChanged(() => Movement2State);
                this.RaisePropertyChanged(() => Movement3State);
                this.RaisePropertyChanged(() => Movement4State);
                this.RaisePropertyChanged(() => Movement5State);
                this.RaisePropertyChanged(() => Movement6State);
                this.RaisePropertyChanged(() => Movement7State);
                this.RaisePropertyChanged(() => Movement8State);
                this.RaisePropertyChanged(() => Movement9State);
                this.RaisePropertyChanged(() => Movement2Visible);
                this.RaisePropertyChanged(() => Movement4VisibleHandClose);
                this.RaisePropertyChanged(() => Movement3Visible);
                this.RaisePropertyChanged(() => Movement4Visible);
                this.RaisePropertyChanged(() => Movement5Visible);
                this.RaisePropertyChanged(() => Movement6Visible);
                this.RaisePropertyChanged(() => Movement7Visible);
                this.RaisePropertyChanged(() => Movement8Visible);
                this.RaisePropertyChanged(() => Movement9Visible);
                this.RaisePropertyChanged(() => IsInitialized);
            });
        }

        /// <summary>
        /// Events are ignored until the driver is initialized; the motion class ids passed in are
        /// not used, because both properties re-read the current id from the controller.
        /// </summary>
        private void MyoPlusMaster_OnRecognizedMotionClassChanged(object sender, byte previousmotionclassid, byte newmotionclassid)
        {
            if (!IsInitialized)
                return;

            dispatcherService.InvokeOnUiThread(() =>
                 {
                     this.RaisePropertyChanged(() => CurrentMotionClass);
                     this.RaisePropertyChanged(() => CurrentMotionClassIndex);
                 });
        }

        /// <summary>
        /// Runs for each batch of myo signals; the arguments are not used, since every raised
        /// property reads its value again from deviceService.
        /// </summary>
        private void MyoPlusMaster_OnMyoSignalsReceived(object sender, float[] myosignals, TimeSpan remainingrecordingtime, TimeSpan remainingpreparationtime, byte electrodesignalnoisemask, byte activeelectrodes, byte remainingClassesToRecord)
        {
            if (!IsInitialized)
                return;

            dispatcherService.InvokeOnUiThread(() =>
                {
                    this.RaisePropertyChanged(() => Signals);
                    this.RaisePropertyChanged(() => CurrentContraction);
                    this.RaisePropertyChanged(() => ActiveInputsTVM);
                    this.RaisePropertyChanged(() => ChannelMaskTVM);
                    this.RaisePropertyChanged(() => IsMayMoveEnabled);
                    // Classifier-related properties are refreshed with every signal batch, so a
                    // classifier change on the device reaches the view with the next batch.
                    this.RaisePropertyChanged(() => IsNotStandardClassifier);
                    this.RaisePropertyChanged(() => ShowMovements);
                    UseStandardClassifier = deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;
                });
        }

        /// <summary>
        /// Hides any loader that is still showing, e.g. from an unfinished classifier toggle,
        /// before detaching the same handlers OnResume attached.
        /// </summary>
        public override void OnSuspend()
        {
            base.OnSuspend();
            HideLoader();
            deviceService.Driver.Prosthesis.MyoPlusMaster.MyoSignalsReceived -= MyoPlusMaster_OnMyoSignalsReceived;
            deviceService.Driver.Prosthesis.MyoPlusMaster.RecognizedMotionClassChanged -= MyoPlusMaster_OnRecognizedMotionClassChanged;
        }

        #endregion Methods

        #region Commands

        #region SwitchMovementTemplateFilterCommand

        /// <summary>
        /// The parameter is a motion class index; notifications are raised only when
        /// SwitchMovementStateAsync returns true, with names built from the index, so 5 raises
        /// "Movement5Visible" and "Movement5State" before Templates; it can execute only while the
        /// driver is initialized.
        /// </summary>
        public ICommand SwitchMovementTemplateFilterCommand => switchMovementTemplateFilterCommand ?? (switchMovementTemplateFilterCommand = new AsyncCommand<int>(async (motionClassIndex) => { if (await deviceService.SwitchMovementStateAsync(motionClassIndex)) { RaisePropertyChanged("Movement" + motionClassIndex + "Visible"); RaisePropertyChanged("Movement" + motionClassIndex + "State"); RaisePropertyChanged(() => Templates); } }, (e) => IsInitialized));
        private ICommand switchMovementTemplateFilterCommand;

        #endregion SwitchMovementTemplateFilterCommand

        #region ToggleToScaleCommand

        /// <summary>
        /// Passes the negation of the parameter to SwitchNormScale, so true calls
        /// SwitchNormScale(false), and then refreshes IsToScale and the scaled Templates.
        /// </summary>
        public ICommand ToggleToScaleCommand => toggleToScaleCommand ?? (toggleToScaleCommand = new RelayCommand<bool>((e) =>
        {
            deviceService.SwitchNormScale(!e);
            RaisePropertyChanged(() => IsToScale);
            RaisePropertyChanged(() => Templates);
        },
                          (e) => IsInitialized));
        private ICommand toggleToScaleCommand;

        #endregion ToggleToScaleCommand

        #region ToggleMayMoveCommand

        /// <summary>
        /// A false parameter writes the default motion mapping for the current amputation side,
        /// while true disables all movements; IsMayMove is raised afterwards, and exceptions go to
        /// DebugExceptionHelper.OnException.
        /// </summary>
        public ICommand ToggleMayMoveCommand => toggleMayMoveCommand ?? (toggleMayMoveCommand = new AsyncCommand<bool>(async (bool e) =>
        {
            if (!e)
                await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.WriteDefaultMappingAsync(deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right, true, false);
            else
                await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.DisableAllMovementsAsync(false);
            RaisePropertyChanged(() => IsMayMove);
        }, (e) => IsInitialized
           , DebugExceptionHelper.OnException));
        private ICommand toggleMayMoveCommand;

        #endregion ToggleMayMoveCommand

        #region ToggleStandardClassifierCommand

        /// <summary>
        /// Can execute only while the driver is initialized; exceptions that escape the task are
        /// passed to DebugExceptionHelper.OnException.
        /// </summary>
        public ICommand ToggleStandardClassifierCommand => toggleStandardClassifierCommand ?? (toggleStandardClassifierCommand = new AsyncCommand<bool>(ToggleStandardClassifier, (e) => IsInitialized, DebugExceptionHelper.OnException));
        private ICommand toggleStandardClassifierCommand;

        /// <summary>
        /// The parameter is inverted before it reaches the device, so b == true calls
        /// EnableStandardClassifierAsync(false).
        /// </summary>
        internal protected async Task ToggleStandardClassifier(bool b)
        {
            try
            {
                // The flag is raised before the first await so that signal events arriving while
                // the device is switched cannot change the switch.
                toggleStandardClassifierIsPerformed = true;

                ShowLoader(translationService.Translate("lbl_spinner_text"));
                await deviceService.EnableStandardClassifierAsync(!b);
                // UpdateUi refreshes every bound property, but its own re-read of the switch is
                // dropped while the flag is still set.
                UpdateUi();
                HideLoader();
                toggleStandardClassifierIsPerformed = false;
                // The flag must be cleared before this re-read, otherwise the setter would ignore
                // it and the switch could disagree with the device.
                UseStandardClassifier = deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;
            }
            catch (Exception e)
            {
                // On failure the loader is hidden, the flag is reset, the switch is re-read from
                // the device and the exception logged.
                HideLoader();
                toggleStandardClassifierIsPerformed = false;
                UseStandardClassifier = deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;
                // The exception is logged and not rethrown, so DebugExceptionHelper.OnException
                // never sees failures from this method.
                trace.LogException(e);
            }
        }

        private AsyncAwaitBestPractices.MVVM.AsyncCommand showSpiderplotInfoDialogCommand;

        /// <summary>
        /// Built once on first access; no can-execute delegate is passed, so the info dialog can be
        /// opened even before the driver is initialized.
        /// </summary>
        public AsyncCommand ShowSpiderplotInfoDialogCommand => showSpiderplotInfoDialogCommand ?? (showSpiderplotInfoDialogCommand = new AsyncCommand(ShowSpiderPlotInfoDialog, onException: DebugExceptionHelper.OnException));

        private async Task ShowSpiderPlotInfoDialog()
        {
            // Shows the training page title and info text, both translated, with the translated
            // close-button label.
            await dialogService.ShowInfoIconDialog(translationService.Translate(textItemId: "trainings_page"),
                                                   translationService.Translate(textItemId: "trainings_page_info_text"),
                                                   translationService.Translate(textItemId: "lbl_HelpCloseButton"),
                                                   true,
                                                   true);
        }

        #endregion ToggleStandardClassifierCommand

        #endregion Commands
    }
}
