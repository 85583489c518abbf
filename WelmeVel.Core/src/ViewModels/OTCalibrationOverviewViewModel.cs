/*
 * Backs a calibration overview page that shows six basic recording slots from the prosthesis, lets
 * the user select or re-record them, and builds a test classifier or final set from the selection.
 * OnResume drives the refresh: after mode and classifier checks it rebuilds the basicSets field
 * from the device's basic set with UpdateBasicSet, then re-raises every computed property with
 * UpdateAssignedSets. That re-raise is needed because the Set1–Set6 getters and the enable flags
 * are all derived from basicSets and never notify on their own. SetStateCommand toggles a slot,
 * SetActionCommand stores the chosen slot index on the calibration service and navigates to the
 * recording page, and the two create commands send the user set's recordings plus the selected
 * basic recordings to the device service. IsNavigating is set when a recording navigation starts
 * and cleared in OnSuspend; while it is true, the set-related commands and enable flags stay off.
 */
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using WelmeVel.Core.Helper;
using Newtonsoft.Json;
using Vienna.Core.Services;
using Xamarin.Forms;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// The view model holds no recordings of its own beyond basicSets; device-backed properties
    /// read the driver's prosthesis object on every get, so they are only as current as the last
    /// property-change notification.
    /// </summary>
    public class OTCalibrationOverviewViewModel : ReconnectionBaseViewModel
    {
        public bool OldNewSetToggled { get; set; } = true;
        
        
        private readonly IAppStateService appStateService;
        /// <summary>
        /// Every string field below is translated once in the constructor, so dialogs keep the
        /// texts of the language that was active when this view model was created.
        /// </summary>
        private readonly string calibrationFailed;

        private readonly ICalibrationService calibrationService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IDispatcherService dispatcherService;
        private readonly IOBDialogService dlgDialogService;
        private readonly string errorInvalidIDgiven;
        private readonly string errorTooManyIDs;
        private readonly string finalSetFailedTitle;
        private readonly string finalSetFailedMessage;
        private readonly string finalSetSuccessMessage;
        private readonly string finalSetSuccessTitle;

        private readonly string msgTitle;
        private readonly string msgHint;
        private readonly string msgBasissetOptionsAddRecording;
        private readonly string msgBasissetOptionsShowSpiderPlot;
        private readonly string msgBasissetRerecordCancel;
        private readonly string msgBasissetRerecordMessage;
        private readonly string msgBasissetRerecordReRecorde;
        private readonly string msgBasissetRerecordTitle;


        private readonly IOBNavigationService navigationService;
        private readonly string standardClassifier;
        private readonly string standardClassifierActive;
        private readonly string stringOk;
        private readonly string testSetFailedTitle;
        private readonly string testSetFailedMessage;
        private readonly string testSetSuccessMessage;

        private readonly string testSetSuccessTitle;
        private readonly ITranslationService translationService;
        private readonly IUserManagementService userManagementService;
        private readonly string msgTitleInfoDialog;
        private readonly string msgInfoDialog;
        private bool isRerecorded;
        private bool isTranshumeralAmputation;
        /// <summary>
        /// The command fields start null and are filled on first access of the matching public
        /// property, which then returns the same instance every time.
        /// </summary>
        private ICommand openInfoDialogCommand;
        private ICommand openPauseTimeDialogCommand;
        private RelayCommand<string> setStateCommand;
        private IAsyncCommand<string> setActionCommand;
        private IAsyncCommand createTestSetCommand;
        private IAsyncCommand createFinalSetCommand;
        /// <summary>
        /// Replaced as a whole by UpdateBasicSet; every Set1–Set6 getter, both enable flags and
        /// GetSelectedRecordings read through this field, so they must be re-raised after it
        /// changes.
        /// </summary>
        private BasicSets basicSets;

        public OTCalibrationOverviewViewModel(IDispatcherService dispatcherService,
            IMyonicDeviceService deviceService,
            ITranslationService translationService,
            IOBDialogService dialogService,
            IOBNavigationService navigationService,
            IUserManagementService userManagementService,
            IAppStateService appStateService,
            ICalibrationService calibrationService,
            ITrace trace, 
            INavigationServiceExtension navigationServiceExtension) : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.dispatcherService = dispatcherService;
            this.deviceService = deviceService;
            this.userManagementService = userManagementService;
            this.appStateService = appStateService;
            this.navigationService = navigationService;
            this.dlgDialogService = dialogService;
            this.translationService = translationService;
            this.calibrationService = calibrationService;

            // These lookups run once here rather than on each dialog, so each dialog shows the
            // cached text.
            standardClassifier = translationService.Translate("lbl_standard_classifier");
            standardClassifierActive = translationService.Translate("lbl_standard_classifier_active");
            calibrationFailed = translationService.Translate("calibration_failed");
            errorInvalidIDgiven = translationService.Translate("errorInvalidIDgiven");
            stringOk = translationService.Translate("stringOK");
            errorTooManyIDs = translationService.Translate("calibration_error_too_many_recordings");

            testSetFailedTitle = translationService.Translate("testRecordingFailed");
            testSetFailedMessage = translationService.Translate("testSetFailed");
            testSetSuccessMessage = translationService.Translate("testRecordingSuccess");
            testSetSuccessTitle = translationService.Translate("bu_create_test_set");

            finalSetFailedTitle = translationService.Translate("finalRecordingFailed");
            finalSetFailedMessage = translationService.Translate("finalSetFailed");
            finalSetSuccessTitle = translationService.Translate("bu_create_final_set");
            finalSetSuccessMessage = translationService.Translate("finalRecordingSuccess");

            msgTitle = translationService.Translate("dlg_ot_title");
            msgHint = translationService.Translate("dlg_ot_hint");

            msgBasissetRerecordTitle = translationService.Translate("msg_BasissetRerecord_Title");
            msgBasissetRerecordMessage = translationService.Translate("msg_BasissetRerecord_Message");
            msgBasissetRerecordCancel = translationService.Translate("msg_BasissetRerecord_Cancel");
            msgBasissetRerecordReRecorde = translationService.Translate("msg_BasissetRerecord_ReRecorde");

            msgBasissetOptionsAddRecording = translationService.Translate("msg_BasissetOptions_AddRecording");
            msgBasissetOptionsShowSpiderPlot = translationService.Translate("msg_BasissetOptions_ShowSpiderPlot");

            msgTitleInfoDialog = translationService.Translate("basic_set_arm_position_text");
            msgInfoDialog = translationService.Translate("basic_set_arm_position_info_text");

            // An empty BasicSets is created so the Set getters have something to read before
            // OnResume loads the device's recordings; those getters index [0] and [1] directly, so
            // this default must already hold two entries per position list.
            basicSets = new BasicSets();
        }
        public bool IsCreatingSetPanelVisible => deviceService.Driver.Prosthesis.MyoPlusMaster.RecordingsDoExist;

        /// <summary>
        /// True only when all six slots are OkGreen or OkGreenStar and no navigation is running;
        /// for example five green slots and one in any other state keeps final set creation
        /// disabled.
        /// </summary>
        public bool IsFinalSetGenerationEnabled => ((Set1State == SetData.SetStates.OkGreen ||
                                                     Set1State == SetData.SetStates.OkGreenStar) &&
                                                    (Set2State == SetData.SetStates.OkGreen ||
                                                     Set2State == SetData.SetStates.OkGreenStar) &&
                                                    (Set3State == SetData.SetStates.OkGreen ||
                                                     Set3State == SetData.SetStates.OkGreenStar) &&
                                                    (Set4State == SetData.SetStates.OkGreen ||
                                                     Set4State == SetData.SetStates.OkGreenStar) &&
                                                    (Set5State == SetData.SetStates.OkGreen ||
                                                     Set5State == SetData.SetStates.OkGreenStar) &&
                                                    (Set6State == SetData.SetStates.OkGreen ||
                                                     Set6State == SetData.SetStates.OkGreenStar)) && 
                                                     !IsNavigating;

        public bool IsMayMove
        {
            get => !deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.IsInDontMoveState;
            set { }
        }

        /// <summary>
        /// Set to true in SetActionCommand just before navigating away and reset only in OnSuspend,
        /// so the page's set commands stay disabled until the next suspend and resume.
        /// </summary>
        public bool IsNavigating { get; private set; }

        public bool IsRerecorded
        {
            get => isRerecorded;
            set => Set(ref isRerecorded, value);
        }

        public bool IsRightHand => deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;

        /// <summary>
        /// True when at least one of the six slots is OkGreen or OkGreenStar and no navigation is
        /// running; a single selected slot is enough to build a test classifier.
        /// </summary>
        public bool IsTestSetGenerationEnabled => ((Set1State == SetData.SetStates.OkGreen ||
                                                    Set1State == SetData.SetStates.OkGreenStar ||
                                                    (Set2State == SetData.SetStates.OkGreen ||
                                                     Set2State == SetData.SetStates.OkGreenStar) ||
                                                    (Set3State == SetData.SetStates.OkGreen ||
                                                     Set3State == SetData.SetStates.OkGreenStar) ||
                                                    (Set4State == SetData.SetStates.OkGreen ||
                                                     Set4State == SetData.SetStates.OkGreenStar) ||
                                                    (Set5State == SetData.SetStates.OkGreen ||
                                                     Set5State == SetData.SetStates.OkGreenStar) ||
                                                    (Set6State == SetData.SetStates.OkGreen ||
                                                     Set6State == SetData.SetStates.OkGreenStar))) && !IsNavigating;

        public bool IsTranshumeralAmputation
        {
            get => isTranshumeralAmputation;
            set => Set(ref isTranshumeralAmputation, value);
        }

        public byte PreparationTime
        {
            // The service stores ten times the value shown here, and the getter uses integer
            // division: a stored 35 reads back as 3, and setting 3 writes 30.
            get => (byte)(calibrationService.PreparationTime / 10);
            set => calibrationService.PreparationTime = value*10;
        }

        /// <summary>
        /// Slots 1–2 map to the neutral arm position list, 3–4 to the arm bend list and 5–6 to the
        /// extended arm list, each at index 0 then 1; SetStateCommand uses the same mapping.
        /// </summary>
        public string Set1DateTime => basicSets.NeutralArmPositionRecordings[0].SetDateTime;
        public SetData.SetStates Set1State => basicSets.NeutralArmPositionRecordings[0].State;

        public bool Set1HasRecordings => basicSets.NeutralArmPositionRecordings[0].ActiveRecording != null;
        public string Set2DateTime => basicSets.NeutralArmPositionRecordings[1].SetDateTime;
        public SetData.SetStates Set2State => basicSets.NeutralArmPositionRecordings[1].State;
        public bool Set2HasRecordings => basicSets.NeutralArmPositionRecordings[1].ActiveRecording != null;

        public string Set3DateTime => basicSets.ArmBendPositionRecordings[0].SetDateTime;
        public SetData.SetStates Set3State => basicSets.ArmBendPositionRecordings[0].State;
        public bool Set3HasRecordings => basicSets.ArmBendPositionRecordings[0].ActiveRecording != null;
        public string Set4DateTime => basicSets.ArmBendPositionRecordings[1].SetDateTime;
        public SetData.SetStates Set4State => basicSets.ArmBendPositionRecordings[1].State;
        public bool Set4HasRecordings => basicSets.ArmBendPositionRecordings[1].ActiveRecording != null;

        public string Set5DateTime => basicSets.ExtendedArmPositionRecordings[0].SetDateTime;
        public SetData.SetStates Set5State => basicSets.ExtendedArmPositionRecordings[0].State;
        public bool Set5HasRecordings => basicSets.ExtendedArmPositionRecordings[0].ActiveRecording != null;
        public string Set6DateTime => basicSets.ExtendedArmPositionRecordings[1].SetDateTime;
        public SetData.SetStates Set6State => basicSets.ExtendedArmPositionRecordings[1].State;
        public bool Set6HasRecordings => basicSets.ExtendedArmPositionRecordings[1].ActiveRecording != null;
        /// <summary>
        /// Casts the user set to CalibrationSet, so a user set of any other type throws
        /// InvalidCastException here instead of returning false.
        /// </summary>
        public bool AdditionalRecordingsExist => ((CalibrationSet)deviceService.Driver.Prosthesis.MyoPlusMaster.UserSet).Recordings.Any();
        public bool IsTestClassifierActive => deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierType ==
                                              ClassifierType.TestClassifier;

        /// <summary>
        /// Only re-raises notifications for the current basicSets without reloading it from the
        /// device; the work is sent to the UI thread because the notifications update bound
        /// controls.
        /// </summary>
        protected override void OnDriverInitialized()
        {
            dispatcherService.InvokeOnUiThread(() => UpdateAssignedSets());
        }

        private List<Recording> GetSelectedRecordings()
        {
            // Keeps slots whose state is OkGreen or OkGreenStar and returns their active
            // recordings, materialised as a list so later toggles do not change it.
            return basicSets.AllRecordings.Where(s => s != null && (s.State == SetData.SetStates.OkGreen || s.State == SetData.SetStates.OkGreenStar))
                .Select(rwb => rwb.ActiveRecording)
                .ToList();
        }

        /// <summary>
        /// Because this is async void, the caller does not wait for it and cannot catch its
        /// exceptions; each await lets the page show before the steps after it finish.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            // Refreshed on every resume so the flag follows the prosthesis currently attached to
            // the driver.
            IsTranshumeralAmputation = deviceService.Driver.Prosthesis.AmputationLevel == AmputationLevel.Transhumeral;

            // The navigation to Login is only queued on the UI thread; the rest of this method
            // still runs.
            if (!userManagementService.IsOtMode)
            {
                dispatcherService.InvokeOnUiThread(() => { navigationService.NavigateTo("Login"); });
            }

            // When the standard classifier is active, the user is told so, and the classifier is
            // then loaded from the device behind a loader that is hidden once LoadAsync returns.
            if (deviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive)
            {
                if (!userManagementService.IsOtMode)
                {
                    dispatcherService.InvokeOnUiThread(() => { navigationService.GoBack(); });
                }

                await dlgDialogService.ShowInfoDialog(standardClassifier, standardClassifierActive, translationService.Translate("stringOK"), true, true, 0.8);
                ShowLoader(); //Loading Classifiers take a few seconds
                await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.LoadAsync();
                HideLoader();
            }

            // The default motion mapping is written only when the mapping could be read first; the
            // side flag passes true for a right-side amputation.
            if ((await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping.ReadAsync())
                .ResultType == TaskResultType.Success)
            {
                await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MotionMapping
                    .WriteDefaultMappingAsync(
                        deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right, 
                        true, true);
            }

            // Order matters: UpdateBasicSet replaces basicSets, and UpdateAssignedSets must run
            // after it so the raised properties read the new slots.
            UpdateBasicSet();
            UpdateAssignedSets();
        }

        private void UpdateBasicSet()
        {
            // Rebuilds all six slots from the recordings in the device's basic set, discarding any
            // selection toggled on the previous instance.
            basicSets = BasicSets.FromRecordings(((CalibrationSet)deviceService.Driver.Prosthesis.MyoPlusMaster.BasicSet).Recordings);

            // While a test classifier is active, the slot states are compared with the recording
            // ids the device reports as used for that classifier.
            if(IsTestClassifierActive)
            {
                var usedIds = deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory
                    .UsedRecordingIdsForTestClassifier.UsedRecordingIds
                    .OrderBy(x => x)
                    .ToList();

                // Only slots with an active set contribute a key; slots without one are never
                // toggled here.
                var currentIds = basicSets.AllRecordings
                    .Where(x => x.ActiveSet != null)
                    .Select(x => x.ActiveSet.Key)
                    .OrderBy(x => x)
                    .ToList();

                // Keys present on the slots but absent from the used list; for example used ids
                // {3, 5} and current keys {3, 5, 7} give {7}, and Except also removes duplicates.
                var setsToSelect = currentIds
                    .Except(usedIds)
                    .ToList();

                // Each remaining key toggles only the first slot with that key; a key with no
                // matching slot is skipped by the null-conditional call.
                foreach (var ind in setsToSelect)
                {
                    basicSets.AllRecordings
                        .FirstOrDefault(x => x.ActiveSet != null && x.ActiveSet.Key == ind)
                        ?.ToggleState();
                }
            }
        }
        
        private void UpdateAssignedSets()
        {
            // Marks the page as re-recorded when any slot holds a temporary recording alongside
            // its stored one.
            IsRerecorded = basicSets.AllRecordings.Any(rwb => rwb.TemporaryRecording != null);

            // IsNavigating has no notifying setter, so this is the only place besides the set
            // commands that tells bindings about its current value, including the reset done in
            // OnSuspend.
            RaisePropertyChanged(() => IsNavigating);
            RaisePropertyChanged(() => IsMayMove);
            RaisePropertyChanged(() => AdditionalRecordingsExist);

            RaisePropertyChanged(() => Set1DateTime);
            RaisePropertyChanged(() => Set2DateTime);
            RaisePropertyChanged(() => Set3DateTime);
            RaisePropertyChanged(() => Set4DateTime);
            RaisePropertyChanged(() => Set5DateTime);
            RaisePropertyChanged(() => Set6DateTime);
            
            RaisePropertyChanged(() => Set1State);
            RaisePropertyChanged(() => Set2State);
            RaisePropertyChanged(() => Set3State);
            RaisePropertyChanged(() => Set4State);
            RaisePropertyChanged(() => Set5State);
            RaisePropertyChanged(() => Set6State);

            RaisePropertyChanged(() => Set1HasRecordings);
            RaisePropertyChanged(() => Set2HasRecordings);
            RaisePropertyChanged(() => Set3HasRecordings);
            RaisePropertyChanged(() => Set4HasRecordings);
            RaisePropertyChanged(() => Set5HasRecordings);
            RaisePropertyChanged(() => Set6HasRecordings);
            
            RaisePropertyChanged(() => IsTestSetGenerationEnabled);
            RaisePropertyChanged(() => IsFinalSetGenerationEnabled);
            RaisePropertyChanged(() => IsCreatingSetPanelVisible);
            RaisePropertyChanged(() => IsTestClassifierActive);

            // Accessing the properties, not the fields, creates the commands on first use, so the
            // refresh works even before any command was bound.
            CreateFinalSetCommand.RaiseCanExecuteChanged();
            CreateTestSetCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Hides any loader left from a command and clears IsNavigating so the set commands can run
        /// again after the page returns; bindings learn of the reset on the next
        /// UpdateAssignedSets.
        /// </summary>
        public override void OnSuspend()
        {
            base.OnSuspend();

            HideLoader();
            IsNavigating = false;
        }

        /// <summary>
        /// Shows the arm position help dialog; exceptions from the dialog go to
        /// DebugExceptionHelper.OnException instead of the caller.
        /// </summary>
        public ICommand OpenInfoDialogCommand => openInfoDialogCommand
                                                 ?? (openInfoDialogCommand =
                                                     new AsyncCommand(async () => 
                                                         await dlgDialogService.ShowInfoIconDialog(msgTitleInfoDialog, msgInfoDialog, 
                                                             translationService.Translate("lbl_HelpCloseButton"), true, true),
                                                         onException: DebugExceptionHelper.OnException));
        public ICommand OpenPauseTimeDialogCommand => openPauseTimeDialogCommand
                                                      ?? (openPauseTimeDialogCommand =
                                                          new AsyncCommand(async () =>
                                                          {
                                                              // Only an OK result re-raises PreparationTime so the
                                                              // page reads the service value again; any other
                                                              // result leaves the display as it was.
                                                              var result = await dlgDialogService.ShowCustomDialog("PauseTimeDialog");
                                                              if (result == DialogResult.OK)
                                                              {
                                                                  RaisePropertyChanged(nameof(PreparationTime));
                                                              }

                                                          }, onException: DebugExceptionHelper.OnException));

         /// <summary>
         /// The string parameter must be an exact SetData.Sets name such as Set3; anything that
         /// does not parse toggles nothing and raises no slot notification.
         /// </summary>
         public RelayCommand<string> SetStateCommand => setStateCommand ?? (setStateCommand =
                                                            new RelayCommand<string>(pSetId =>
                                                                {
                                                                    if (Enum.TryParse(pSetId, out SetData.Sets set))
                                                                    {
                                                                        switch (set)
                                                                        {
                                                                            case SetData.Sets.Set1:
                                                                                basicSets.NeutralArmPositionRecordings[0].ToggleState();
                                                                                break;
                                                                            case SetData.Sets.Set2:
                                                                                basicSets.NeutralArmPositionRecordings[1].ToggleState();
                                                                                break;
                                                                            case SetData.Sets.Set3:
                                                                                basicSets.ArmBendPositionRecordings[0].ToggleState();
                                                                                break;
                                                                            case SetData.Sets.Set4:
                                                                                basicSets.ArmBendPositionRecordings[1].ToggleState();
                                                                                break;
                                                                            case SetData.Sets.Set5:
                                                                                basicSets.ExtendedArmPositionRecordings[0].ToggleState();
                                                                                break;
                                                                            case SetData.Sets.Set6:
                                                                                basicSets.ExtendedArmPositionRecordings[1].ToggleState();
                                                                                break;
                                                                        }

                                                                        // Builds the property name from the enum value plus
                                                                        // one, so Set1 must have numeric value 0 for a
                                                                        // toggle of Set1 to raise Set1State.
                                                                        RaisePropertyChanged($"Set{(int) set + 1}State");

                                                                        RaisePropertyChanged(() => IsTestSetGenerationEnabled);
                                                                        RaisePropertyChanged(() => IsFinalSetGenerationEnabled);
                                                                    }

                                                                    createFinalSetCommand.RaiseCanExecuteChanged();
                                                                    createTestSetCommand.RaiseCanExecuteChanged();
                                                                }, pSetId => !IsNavigating));

        /// <summary>
        /// Opens the recording flow for one slot, or shows an error dialog when the slot name is
        /// invalid or the device has no recordings left.
        /// </summary>
        public IAsyncCommand<string> SetActionCommand



        {
            get
            {
                return setActionCommand ?? (setActionCommand = new AsyncCommand<string>(async pSetId =>
                    {
                        // Repeats the can-execute check inside the body, so a call made while a
                        // navigation is already under way returns without any dialog.
                        if (IsNavigating)
                        {
                            return;
                        }

                        // The parse result can be overridden below, so the recording limit takes
                        // precedence over a valid slot name.
                        var setResult = Enum.TryParse(pSetId, out SetData.Sets set);
                        string errorMessage;

                        // The error text is chosen before the result is checked: no remaining
                        // recordings gives the too-many message even for a valid name, while a bad
                        // name with recordings left gives the invalid-id message.
                        if (deviceService.Driver.Prosthesis.MyoPlusMaster.RemainingRecordingCount <= 0)
                        {
                            setResult = false;
                            errorMessage = errorTooManyIDs;
                        }
                        else
                        {
                            errorMessage = errorInvalidIDgiven;
                        }

                        // For example "Set3" with two recordings remaining parses to enum value 2,
                        // gets displayNumber 3 and continues; "Set3" with zero remaining goes to
                        // the error dialog.
                        if (setResult)
                        {
                            var displayNumber = (int) set + 1;
                            // AllRecordings is indexed by the enum value, so its order must match
                            // Set1 to Set6; a slot that already has a recording needs the user to
                            // confirm re-recording, and Cancel leaves everything unchanged.
                            if (basicSets.AllRecordings[(int) set].ActiveRecording != null)
                            {
                                var rerecordResult = await dlgDialogService.ShowConfirmDialog(
                                    string.Format(msgBasissetRerecordTitle, displayNumber),
                                    new List<string> {msgBasissetRerecordMessage},
                                    msgBasissetRerecordReRecorde, msgBasissetRerecordCancel, true);

                                if (rerecordResult == DialogResult.Cancel)
                                {
                                    return;
                                }
                            }

                            // IsNavigating is raised together with both enable flags because those
                            // flags include it and would otherwise show stale values.
                            IsNavigating = true;
                            RaisePropertyChanged(() => IsNavigating);
                            RaisePropertyChanged(() => IsTestSetGenerationEnabled);
                            RaisePropertyChanged(() => IsFinalSetGenerationEnabled);

                            // The calibration service carries the zero-based slot index to the
                            // recording page, while the navigation parameter is the one-based
                            // display number.
                            calibrationService.SelectedSetToCalibrateIndex = (int)set;
                            dispatcherService.InvokeOnUiThread(async () => { await navigationService.NavigateTo("OT Calibration", displayNumber); });

                        }
                        else
                        {

                            await dlgDialogService.ShowInfoDialog(calibrationFailed, errorMessage, stringOk, true, true, 0.8);
                        }
                    },
                    parameter => !IsNavigating,
                    onException: DebugExceptionHelper.OnException));
            }
        }

        /// <summary>
        /// Enabled through IsTestSetGenerationEnabled, so at least one selected slot and no running
        /// navigation are required.
        /// </summary>
        public IAsyncCommand CreateTestSetCommand =>
            createTestSetCommand ?? (createTestSetCommand = new AsyncCommand(async () =>
                {
                    // The loader stays up during classifier creation and is hidden in each branch
                    // before any dialog opens.
                    ShowLoader(msgTitle, msgHint);

                    // User set recordings come first, followed by the selected basic recordings;
                    // the false argument is passed unchanged to CreateClassifierAsync.
                    var recordings = GetSelectedAndUserRecordingsCombined();

                    var result = await deviceService.CreateClassifierAsync(recordings, false);

                    // Raised whatever the outcome, so the active classifier type shown on the page
                    // is read again after every attempt.
                    RaisePropertyChanged(nameof(IsTestClassifierActive));

                    if (result.ResultType == TaskResultType.Success)
                    {
                        HideLoader();

                        var dialogResult = await dlgDialogService.ShowConfirmDialog(
                            testSetSuccessTitle,
                            new List<string> { testSetSuccessMessage },
                            msgBasissetOptionsShowSpiderPlot, msgBasissetOptionsAddRecording, true);

                        // Cancel keeps the user on this page; any other result opens User Training
                        // on the UI thread.
                        if (dialogResult == DialogResult.Cancel)
                        {
                            return;
                        }

                        dispatcherService.InvokeOnUiThread(async () => { await navigationService.NavigateTo("User Training"); });
                    }
                    else
                    {
                        HideLoader();
                        var errorText = testSetFailedMessage;
                        // Error code 99 swaps the generic failure text for the too-many-recordings
                        // text; every other code shows the generic test set message.
                        if (result.ErrorCode == 99)
                        {
                            errorText = errorTooManyIDs;
                        }

                        await dlgDialogService.ShowInfoDialog(testSetFailedTitle, errorText, 
                            stringOk, true, true, 0.8);
                    }
                }, parameter => IsTestSetGenerationEnabled, onException: DebugExceptionHelper.OnException));



        /// <summary>
        /// Enabled through IsFinalSetGenerationEnabled, so all six slots must be selected and no
        /// navigation may be running; it uses the same combined recording list as the test set.
        /// </summary>
        public IAsyncCommand CreateFinalSetCommand => createFinalSetCommand ?? (createFinalSetCommand = new AsyncCommand(
            async () =>
            {
                ShowLoader(msgTitle, msgHint);
               
                var recordings = GetSelectedAndUserRecordingsCombined();
                var result = await deviceService.CreateFinalSetAsync(recordings);

                if (result.ResultType == TaskResultType.Success)
                {
                    HideLoader();

                    // After a successful final set, the six slot states and the classifier type
                    // are re-raised so the page reads them again from basicSets and the device.
                    RaisePropertyChanged(() => Set1State);
                    RaisePropertyChanged(() => Set2State);
                    RaisePropertyChanged(() => Set3State);
                    RaisePropertyChanged(() => Set4State);
                    RaisePropertyChanged(() => Set5State);
                    RaisePropertyChanged(() => Set6State);
                    RaisePropertyChanged(() => IsTestClassifierActive);

                    var dialogResult = await dlgDialogService.ShowConfirmDialog(
                        finalSetSuccessTitle,
                        new List<string> { finalSetSuccessMessage },
                        msgBasissetOptionsShowSpiderPlot, msgBasissetOptionsAddRecording, true);

                    if (dialogResult == DialogResult.Cancel)
                    {
                        return;
                    }

                    dispatcherService.InvokeOnUiThread(async () => { await navigationService.NavigateTo("User Training"); });

                }
                else
                {
                    HideLoader();
                    var errorText = finalSetFailedMessage;
                    // Here error code 99 shows the general calibration-failed text instead of the
                    // final set message; any other code keeps the final set failure text.
                    if (result.ErrorCode == 99)
                    {
                        errorText = calibrationFailed;
                    }

                    await dlgDialogService.ShowInfoDialog(finalSetFailedTitle, 
                        errorText, 
                        stringOk, 
                        true, true, 0.8);
                }
            }, parameter => IsFinalSetGenerationEnabled, 
            onException: DebugExceptionHelper.OnException));

        /// <summary>
        /// Combines the user set's recordings with the selected basic recordings in one sequence
        /// that both create commands pass on to the device service.
        /// </summary>
        private IEnumerable<Recording> GetSelectedAndUserRecordingsCombined()
        {
            var customsets= deviceService.Driver.Prosthesis.MyoPlusMaster.UserSet;
            var selectedsets = GetSelectedRecordings();

            // Concat is deferred, so the user set's recordings are enumerated only when the device
            // service reads the sequence, while the selected list was fixed when
            // GetSelectedRecordings ran.
            var allsets = ((CalibrationSet)customsets).Recordings.Concat(selectedsets);

            return allsets;
        }
    }
}
