using System.Linq;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Extensions;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.TransparentMemory;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using WelmeVel.Core.ViewModels.CalibrationRecording;
using BrivaNex.Enumerations;
using BrivaNex.MovementPatterns.Hand;
using BrivaNex.MovementPatterns.Rotator;
using BrivaNex.Prosthesis;
using BrivaNex.Recordings;
using Vienna.Core.Services;
using BrivaNex.MovementPatterns;
using BrivaNex.Prosthesis.Hand;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Overview screen: the user picks which movements to record, edits their descriptions, and
    /// deletes or locks stored recordings before starting a recording.
    /// </summary>
    public class UserCalibrationOverviewViewModel : ReconnectionBaseViewModel
    {
        private readonly ICalibrationService calibrationService;

        private readonly IMyonicDeviceService deviceService;

        private readonly IOBDialogService dialogService;

        private readonly IDispatcherService dispatcherService;

        private readonly IOBNavigationService navigationService;

        private readonly ITranslationService translationService;

        private readonly IUserManagementService userManagementService;

        public ObservableCollection<RecordingViewModel> Recordings { get; set; } = new ObservableCollection<RecordingViewModel>();

        public UserCalibrationOverviewViewModel(
            IDispatcherService dispatcherService,
            IUserManagementService userManagementService,
            ICalibrationService calibrationService,
            IMyonicDeviceService deviceService,
            IOBDialogService dialogService,
            IOBNavigationService navigationService,
            INavigationServiceExtension navigationServiceExtension,
            ITranslationService translationService,
            ITrace trace)
            : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.dispatcherService = dispatcherService;
            this.userManagementService = userManagementService;
            this.calibrationService = calibrationService;
            this.deviceService = deviceService;
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.translationService = translationService;

            DeleteSelectedRecordingsCommand = new AsyncCommand(DeleteSelectedRecordingsAsync, onException: DebugExceptionHelper.OnException, continueOnCapturedContext: false);
        }

        /// <summary>
        /// Gets the delete selected recordings command.
        /// </summary>
        /// <value>
        /// The delete selected recordings command.
        /// </value>
        public ICommand DeleteSelectedRecordingsCommand { get; set; }

        /// <summary>
        /// Gets the description maximum length.
        /// </summary>
        /// <value>
        /// The description maximum length.
        /// </value>
        public int DescriptionMaxLength => 80;

        /// <summary>
        /// Gets the description minimum length.
        /// </summary>
        /// <value>
        /// The description minimum length.
        /// </value>
        public int DescriptionMinLength => 3;

        /// <summary>
        /// Gets a value indicating whether this instance is be bionic.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is be bionic; otherwise, <c>false</c>.
        /// </value>
        public bool IsBeBionic => deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand;

        /// <summary>
        /// Gets a value indicating whether this instance is calibration enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is calibration enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsCalibrationEnabled =>
            (Movement2State == true || Movement3State == true || Movement4State == true || Movement5State == true
             || Movement6State == true || Movement7State == true || Movement8State == true || Movement9State == true)
            && RemainingRecords > 0 && !IsNavigating;

        /// <summary>
        /// Gets a value indicating whether this instance can delete recordigns.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can delete recordigns; otherwise, <c>false</c>.
        /// </value>
        public bool CanDeleteRecordings => Recordings.Any(x => x.IsSelected);

        /// <summary>
        /// Gets a value indicating whether this instance is navigating.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is navigating; otherwise, <c>false</c>.
        /// </value>
        public bool IsNavigating { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is right hand.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is right hand; otherwise, <c>false</c>.
        /// </value>
        public bool IsRightHand =>
            deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;

        /// <summary>
        /// Inverts the stored flag, so the rotation movements count as active unless the
        /// transparent memory marks rotation as deactivated.
        /// </summary>
        public bool IsRotationIsActivated => !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory
            .CustomInformation.RotationIsDeactivated;

        /// <summary>
        /// Gets or sets the movement2 description.
        /// </summary>
        /// <value>
        /// The movement2 description.
        /// </value>
        public string Movement2Description
        {
            // Movement2 through Movement9 each map one fixed movement type to its description; the
            // number in the name is the ClassId used by the matching MovementNState.
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(OpenHand), deviceService, translationService);
            // The setter only changes the in-memory description; the change reaches the device
            // when DescriptionChangedCommand writes the descriptions.
            set => UpdateMovementDescription(typeof(OpenHand), value);
        }

        /// <summary>
        /// Gets the movement2 state.
        /// </summary>
        /// <value>
        /// The movement2 state.
        /// </value>
        public bool? Movement2State => IsDesiredMovement(2);

        /// <summary>
        /// Gets or sets the movement3 description.
        /// </summary>
        /// <value>
        /// The movement3 description.
        /// </value>
        public string Movement3Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(TripodGrip), deviceService, translationService);
            set => UpdateMovementDescription(typeof(TripodGrip), value);
        }

        /// <summary>
        /// Gets the movement3 state.
        /// </summary>
        /// <value>
        /// The movement3 state.
        /// </value>
        public bool? Movement3State => IsDesiredMovement(3);

        /// <summary>
        /// Gets or sets the movement4 description.
        /// </summary>
        /// <value>
        /// The movement4 description.
        /// </value>
        public string Movement4Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(CloseHand), deviceService, translationService);
            set => UpdateMovementDescription(typeof(CloseHand), value);
        }

        /// <summary>
        /// Gets the movement4 state.
        /// </summary>
        /// <value>
        /// The movement4 state.
        /// </value>
        public bool? Movement4State => IsDesiredMovement(4);

        /// <summary>
        /// Gets or sets the movement5 description.
        /// </summary>
        /// <value>
        /// The movement5 description.
        /// </value>
        public string Movement5Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(ActiveIndex), deviceService, translationService);
            set => UpdateMovementDescription(typeof(ActiveIndex), value);
        }

        /// <summary>
        /// Gets the movement5 state.
        /// </summary>
        /// <value>
        /// The movement5 state.
        /// </value>
        public bool? Movement5State => IsDesiredMovement(5);

        /// <summary>
        /// Gets or sets the movement6 description.
        /// </summary>
        /// <value>
        /// The movement6 description.
        /// </value>
        public string Movement6Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(PrecisionOpen), deviceService, translationService);
            set => UpdateMovementDescription(typeof(PrecisionOpen), value);
        }

        /// <summary>
        /// Gets the movement6 state.
        /// </summary>
        /// <value>
        /// The movement6 state.
        /// </value>
        public bool? Movement6State => IsDesiredMovement(6);

        /// <summary>
        /// Gets or sets the movement7 description.
        /// </summary>
        /// <value>
        /// The movement7 description.
        /// </value>
        public string Movement7Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(PrecisionClose), deviceService, translationService);
            set => UpdateMovementDescription(typeof(PrecisionClose), value);
        }

        /// <summary>
        /// Gets the movement7 state.
        /// </summary>
        /// <value>
        /// The movement7 state.
        /// </value>
        public bool? Movement7State => IsDesiredMovement(7);

        /// <summary>
        /// Gets or sets the movement8 description.
        /// </summary>
        /// <value>
        /// The movement8 description.
        /// </value>
        public string Movement8Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(PalmDown), deviceService, translationService);
            set => UpdateMovementDescription(typeof(PalmDown), value);
        }

        /// <summary>
        /// Gets the movement8 state.
        /// </summary>
        /// <value>
        /// The movement8 state.
        /// </value>
        public bool? Movement8State => IsDesiredMovement(8);

        /// <summary>
        /// Gets or sets the movement9 description.
        /// </summary>
        /// <value>
        /// The movement9 description.
        /// </value>
        public string Movement9Description
        {
            get => MovementDescriptionExtension.GetMovementDescriptionOrDefault(typeof(PalmUp), deviceService, translationService);
            set => UpdateMovementDescription(typeof(PalmUp), value);
        }

        /// <summary>
        /// Gets the movement9 state.
        /// </summary>
        /// <value>
        /// The movement9 state.
        /// </value>
        public bool? Movement9State => IsDesiredMovement(9);

        /// <summary>
        /// Gets the remaining records.
        /// </summary>
        /// <value>
        /// The remaining records.
        /// </value>
        public int RemainingRecords => deviceService.Driver.Prosthesis.MyoPlusMaster.RemainingRecordingCount;

        /// <summary>
        /// Gets a value indicating whether [remember movement selection].
        /// </summary>
        /// <value>
        /// <c>true</c> if [remember movement selection]; otherwise, <c>false</c>.
        /// </value>
        public bool RememberMovementSelection => deviceService.Driver.Prosthesis.MyoPlusMaster
            .TransparentMemory.CustomInformation.RememberUserMovementSelection;

        /// <summary>
        /// Gets or sets the user preparation time.
        /// </summary>
        /// <value>
        /// The user preparation time.
        /// </value>
        public byte UserPreparationTime
        {
            // The service keeps ten times the value shown to the user, so 1000 reads as 100 and a
            // setting of 10 stores 100; values above 2550 would wrap when cast to byte.
            get => (byte)(calibrationService.PreparationTime / 10); // get 1000 -> 100
            set => calibrationService.PreparationTime = value * 10; // 10 -> 100
        }

        /// <summary>
        /// An empty property name tells the bindings that every property may have changed, because
        /// all device-backed values may differ after the driver re-initializes.
        /// </summary>
        protected override void OnDriverInitialized()
        {
            // Reset all bindings
            RaisePropertyChanged(string.Empty);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Unless the user asked to remember it, clearing the selection here means it does not
            // carry over when the user comes back from the recording screen.
            if (!RememberMovementSelection)
            {
                calibrationService.DesiredMovements.Clear();
            }
            // Refreshes all bindings once the selection is cleared, so every movement toggle and
            // IsCalibrationEnabled are re-read, and with them the start command.
            RaisePropertyChanged(string.Empty);
            ((AsyncCommand)StartCalibrationCommand).RaiseCanExecuteChanged();
            // Only OT mode lets the user lock recordings; the same flag decides in OnSuspend
            // whether locks are written back.
            ParseRecordings(userManagementService.IsOtMode);
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            // Resets the guard set by StartCalibrationCommand, so commands are enabled again when
            // the screen returns.
            IsNavigating = false;
            if (userManagementService.IsOtMode)
            {
                // Called without awaiting because the method is async void; an exception from the
                // write cannot be caught here.
                SaveLockedIdsToTransparentMemory();
            }
        }

        /// <summary>
        /// Deletes the selected recordings.
        /// </summary>
        /// <returns>Returns the result of the operation as an awaitable object.</returns>
        private async Task DeleteSelectedRecordingsAsync()
        {
            // Materialised with ToList because the loop below removes items from Recordings while
            // walking this list.
            var selectedRecordings = Recordings.Where(x => x.IsSelected).ToList();
            if (selectedRecordings.Count == 0)
            {
                return;
            }

            // Asks for confirmation before anything on the device is changed; any result other
            // than Ok aborts with no side effects.
            var result = await dialogService.ShowCustomDialogWithViewModel("GenericInfoDialog",
                new GenericInfoDialogViewModel
                {
                    CancelButtonText = translationService.Translate("bt_cancel"),
                    OkButtonText = translationService.Translate("btn_delete"),
                    PageTitle = translationService.Translate("delete_recordings_dialog_title")
                });

            if (result != DialogResult.Ok)
            {
                return;
            }

            // Delete recordings in MyoPlusMaster
            var recordingsToDelete = selectedRecordings.Select(rvm => rvm.Recording).ToList();

            // The classifier is rebuilt from the recordings that remain before any deletion, so a
            // failed rebuild leaves the recordings on the device untouched.
            var remainingRecordings = deviceService.GetIdsOfAllUserAndBasicRecordings().Except(recordingsToDelete);
            var answer = await deviceService.UpdateClassifierAsync(remainingRecordings);
            // A failed rebuild returns silently, with no dialog, and keeps the selection as it
            // was.
            if (!answer.IsSuccess)
            {
                return;
            }

            // Deletes on the device only after the classifier no longer depends on these
            // recordings.
            await deviceService.Driver.Prosthesis.MyoPlusMaster
                .DeleteRecordingsAsync(recordingsToDelete.Select(x => x.Id));

            // Update UserSet
            foreach (var item in selectedRecordings)
            {
                // The local user set and the list are updated only after the device calls, so they
                // keep matching the device.
                deviceService.Driver.Prosthesis.MyoPlusMaster.UserSet.RemoveRecording(item.Recording);
                Recordings.Remove(item);
            }

            RaisePropertyChanged(nameof(CanDeleteRecordings));
            // Deleting frees recording slots, so the remaining count and IsCalibrationEnabled may
            // change.
            RaisePropertyChanged(nameof(RemainingRecords));
        }

        /// <summary>
        /// The number is cast straight to ClassId, so 2 to 9 must match the ClassId values of the
        /// movements listed above.
        /// </summary>
        private bool IsDesiredMovement(int movementId) =>
            calibrationService.DesiredMovements.Contains((ClassId) movementId);

        /// <summary>
        /// Rebuilds the list newest first, marking which recordings are locked; locking is allowed
        /// only when canLockRecording is true.
        /// </summary>
        private void ParseRecordings(bool canLockRecording)
        {
            var userSet = deviceService.Driver.Prosthesis.MyoPlusMaster.UserSet;
            var lockedRecordingIds =
                deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.LockedRecordingIds;

            foreach (var recording in Recordings)
            {
                // Unhooks the old items first, so discarded view models do not keep this screen
                // alive or raise stale change events.
                recording.PropertyChanged -= RecordingViewModel_OnPropertyChanged;
            }

            Recordings.Clear();

            foreach (var recording in userSet.Recordings.OrderByDescending(r => r.StoredDate))
            {
                var recordingViewModel = RecordingViewModel.FromRecording(recording, lockedRecordingIds,
                    canLockRecording, IsRightHand, IsBeBionic);
                recordingViewModel.PropertyChanged += RecordingViewModel_OnPropertyChanged;
                Recordings.Add(recordingViewModel);
            }

            RaisePropertyChanged(nameof(CanDeleteRecordings));
        }

        private void RecordingViewModel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RecordingViewModel.IsSelected))
            {
                RaisePropertyChanged(nameof(CanDeleteRecordings));
            }
        }

        /// <summary>
        /// async void: the caller cannot await the write, and the locked ids are rebuilt from
        /// scratch from the current IsLocked flags.
        /// </summary>
        private async void SaveLockedIdsToTransparentMemory()
        {
            var item = deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation;
            item.LockedRecordingIds.Clear();
            //add locked recording ids
            foreach (var recordingViewModel in Recordings)
            {
                if (recordingViewModel.IsLocked)
                {
                    item.LockedRecordingIds.Add(recordingViewModel.Id);
                }
            }
            // Writes the whole custom information block to the device with a 6000 timeout.
            await item.WriteAsync(6000);
        }

        private void UpdateMovementDescription(Type movementType, string description)
        {
            // Assigns only when the text differs, so setting the same value does not mark the
            // description as changed.
            if (deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CombinedPhantomMovementDescriptions.PhantomMovementDescriptions[movementType].Description != description)
                deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CombinedPhantomMovementDescriptions.PhantomMovementDescriptions[movementType].Description = description;
        }

        /// <summary>
        /// Created on first use and then reused, like the other commands below.
        /// </summary>
        private AsyncCommand _showAddPatternInfoDialogCommand;
        public AsyncCommand ShowAddPatternInfoDialogCommand => _showAddPatternInfoDialogCommand ?? (_showAddPatternInfoDialogCommand = new AsyncCommand(ShowAddPatternInfoDialog));

        private async Task ShowAddPatternInfoDialog()
        {
            await this.dialogService.ShowInfoIconDialog(this.translationService.Translate("title_add_patter_info_dialog"),
                this.translationService.Translate("body_add_patter_info_dialog"),
                this.translationService.Translate("lbl_HelpCloseButton"), true, true);
        }

        #region Commands

        private ICommand toggleRememberMovementSelectionCommand;

        /// <summary>
        /// Gets the toggle remember movement selection command.
        /// </summary>
        /// <value>
        /// The toggle remember movement selection command.
        /// </value>
        public ICommand ToggleRememberMovementSelectionCommand =>
            toggleRememberMovementSelectionCommand ?? (toggleRememberMovementSelectionCommand =
                new AsyncCommand<bool>(async remember =>
                {
                    // Does nothing when the value is unchanged, so the device write and loader are
                    // skipped.
                    if (remember != RememberMovementSelection)
                    {
                        ShowLoader();
                        deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation
                            .RememberUserMovementSelection = remember;
                        if (!remember)
                        {
                            // Turning the option off also drops the current selection.
                            calibrationService.DesiredMovements.Clear();
                        }

                        // If the write throws, HideLoader is not reached and the exception goes to
                        // DebugExceptionHelper.
                        await deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation
                            .WriteAsync(6000);
                        RaisePropertyChanged(nameof(RememberMovementSelection));
                        HideLoader();
                    }
                }, e => !IsNavigating, continueOnCapturedContext: false, onException: DebugExceptionHelper.OnException));

        private ICommand switchMovementStateCommand;

        /// <summary>
        /// Gets the switch movement state command.
        /// </summary>
        /// <value>
        /// The switch movement state command.
        /// </value>
        public ICommand SwitchMovementStateCommand =>
            switchMovementStateCommand ?? (switchMovementStateCommand = new RelayCommand<int>(movementId =>
            {
                // Toggles the movement: it is removed if already selected and added otherwise.
                if (calibrationService.DesiredMovements.Contains((ClassId) movementId))
                {
                    calibrationService.DesiredMovements.Remove((ClassId) movementId);
                }
                else
                {
                    calibrationService.DesiredMovements.Add((ClassId) movementId);
                }

                // The property name is built from the id, so it only matches Movement2State to
                // Movement9State.
                RaisePropertyChanged($"Movement{movementId}State");
                // IsCalibrationEnabled depends on the movement states, so it is refreshed after
                // every toggle, and so is the start command that it enables.
                RaisePropertyChanged(() => IsCalibrationEnabled);
                ((AsyncCommand)StartCalibrationCommand).RaiseCanExecuteChanged();
            }, movementId => !IsNavigating));

        private ICommand descriptionChangedCommand;

        /// <summary>
        /// Gets the description changed command.
        /// </summary>
        /// <value>
        /// The description changed command.
        /// </value>
        public ICommand DescriptionChangedCommand =>
            descriptionChangedCommand ?? (descriptionChangedCommand = new AsyncCommand<int>(async motionClassIndex =>
                    await this.deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory
                        .CombinedPhantomMovementDescriptions
                        .WriteAsync()
                , movementId => !IsNavigating, onException: DebugExceptionHelper.OnException));

        private ICommand startCalibrationCommand;

        /// <summary>
        /// Gets the start calibration command.
        /// </summary>
        /// <value>
        /// The start calibration command.
        /// </value>
        public ICommand StartCalibrationCommand =>
            startCalibrationCommand ?? (startCalibrationCommand = new AsyncCommand(async () =>
                {
                    // Guards against a second tap before navigation finishes; IsNavigating stays
                    // set until OnSuspend.
                    if (IsNavigating)
                    {
                        return;
                    }

                    // Setting IsNavigating turns off IsCalibrationEnabled and the other commands'
                    // can-execute checks.
                    IsNavigating = true;
                    RaisePropertyChanged(() => IsNavigating);
                    RaisePropertyChanged(() => IsCalibrationEnabled);
                    await this.navigationService.NavigateTo("Calibration");
                }, parameter => IsCalibrationEnabled, continueOnCapturedContext: false,
                onException: DebugExceptionHelper.OnException));

        #endregion
    }
}
