/*
 * Settings page view model that mirrors classifier, speed, hand-mode, Bluetooth and name settings
 * of the connected prosthesis and writes user changes back through the device driver. Values flow
 * in from the driver in OnDriverInitialized and OnResume, which both end in
 * UpdateSettingsFromDriver, and flow out through lazily created commands that call the driver's
 * asynchronous write methods. The name entry is validated on every change but only written to the
 * device when the page is suspended, falling back to a default name if the stored name is blank.
 * Reset commands confirm with a dialog before overwriting values, and the factory reset command
 * can only run while OT mode is active.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Ioc;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Prosthesis.Hand;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Bound properties use Set so the view refreshes on change, while driver-derived properties
    /// are refreshed by explicit RaisePropertyChanged calls because they have no backing field that
    /// could notify.
    /// </summary>
    public class SettingsViewModel : ReconnectionBaseViewModel
    {
        private readonly string advanced;
        private readonly WelmeVel.Core.Services.Interfaces.IMyonicDeviceService deviceService;
        private readonly MELTAZA.LANLEBEX.Core.Services.Dialogs.IOBDialogService dialogService;
        private readonly MELTAZA.LANLEBEX.Core.Services.IOBNavigationService navigationService;
        /// <summary>
        /// Translated button labels and titles are resolved once in the constructor and reused by
        /// the dialogs below.
        /// </summary>
        private readonly string sNo;
        private readonly string sOk;
        private readonly string sSettings;
        private readonly string sYes;
        private readonly Vienna.Core.Services.ITranslationService translationService;
        private readonly WelmeVel.Core.Services.Interfaces.IUserManagementService userManagementService;
        private bool hasErrorTextEntryProsthesisName;
        private string helperTextEntryProsthesisName;
        private bool isDirectControl;
        /// <summary>
        /// Mirrors userManagementService.IsOtMode and decides whether FactoryResetCommand can
        /// execute.
        /// </summary>
        private bool isOTMode;
        private byte majorityVote;
        /// <summary>
        /// Scratch field that holds the most recently translated dialog text in the reset commands.
        /// </summary>
        private string message;
        private byte minContraction;
        private int noiseRecognitionLimit;
        private string prosthesisName;
        /// <summary>
        /// Text the user is editing, kept apart from the name stored on the device until OnSuspend
        /// writes it.
        /// </summary>
        private string prothesisNameEntry;
        /// <summary>
        /// Each command field is filled on first access of its property and reused afterwards, so
        /// the view always binds to the same command instance.
        /// </summary>
        private System.Windows.Input.ICommand setGripperSpeedCommand;
        private System.Windows.Input.ICommand setRotatorSpeedCommand;
        private System.Windows.Input.ICommand resetToDefaultOTSetsCommand;
        private System.Windows.Input.ICommand toggleSwitchDirectControlCommand;
        private System.Windows.Input.ICommand toggleSwitchGloveModeCommand;
        private System.Windows.Input.ICommand toggleSwitchBluetoothCommand;
        private System.Windows.Input.ICommand setMajorityVotingCommand;
        private System.Windows.Input.ICommand setNoiseRecognitionLimitCommand;
        private System.Windows.Input.ICommand setMinContractionCommand;
        private System.Windows.Input.ICommand resetToDefaultValuesCommand;
        private AsyncAwaitBestPractices.MVVM.AsyncCommand factoryResetCommand;
        private System.Windows.Input.ICommand showUserExpertiseInfoDialogCommand;
        private System.Windows.Input.ICommand showInterferenceFilterInfoDialogCommans;
        private System.Windows.Input.ICommand showThresholdValueInfoDialogCommand;
        private System.Windows.Input.ICommand showControlBebionicHandInfoDialogCommand;
        public SettingsViewModel(
            IOBDialogService dialogService,
            IOBNavigationService navigationService,
            ITranslationService translationService,
            IMyonicDeviceService deviceService,
            IUserManagementService userManagementService,
            INavigationServiceExtension navigationServiceExtension,
            IDispatcherService dispatcherService,
            ITrace trace)
            : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.deviceService = deviceService;
            this.userManagementService = userManagementService;
            
            // Every label is looked up once here, so these strings keep the language that was
            // active when the view model was built.
            this.advanced = translationService.Translate("advanced_settings_page");
            this.sSettings = translationService.Translate("settings_page");
            this.sOk = translationService.Translate("stringOK");
            this.sYes = translationService.Translate("lbl_Yes");
            this.sNo = translationService.Translate("lbl_No");
        }

        /// <summary>
        /// Names of the two direct-control buttons; the string parameter of
        /// ToggleSwitchDirectControlCommand is parsed against these names.
        /// </summary>
        private enum Buttons
        {
            MovementPatternMode,
            OpenOpenMode
        }

        /// <summary>
        /// Written to the device when the stored name turns out empty after trimming, padded to
        /// MAX_CHARSOF_PROSTHESISNAME like any other name.
        /// </summary>
        private static readonly string defaultProthesisName = "My_MyoPlus";

        /// <summary>
        /// Returns an empty string when no device is selected; it is also shown as helper text
        /// under a name entry of valid length.
        /// </summary>
        public string BluetoothName => deviceService.SelectedDevice == null ? "" : deviceService.SelectedDevice.DiscoveredName;

        /// <summary>
        /// Holds the percentage shown on the gripper slider; SetGripperSpeedCommand converts it to
        /// a raw value and then replaces it with the percentage the hand reports.
        /// </summary>
        public int GripperSpeed { get; set; }

        public bool HasErrorTextEntryProsthesisName
        {
            get => hasErrorTextEntryProsthesisName;
            set
            {
                this.Set(ref hasErrorTextEntryProsthesisName, value);
            }
        }

        public string HelperTextEntryProsthesisName
        {
            get => helperTextEntryProsthesisName;
            set
            {
                this.Set(ref helperTextEntryProsthesisName, value);
            }
        }

        /// <summary>
        /// Read straight from the driver, so it only changes in the view after RaisePropertyChanged
        /// is called for it.
        /// </summary>
        public bool IsBeBionic =>
            deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand;

        public bool IsDirectControl
        {
            get => isDirectControl;
            set
            {
                this.Set(ref isDirectControl, value);
            }
        }

        /// <summary>
        /// False both when glove grip is disabled and when the attached hand is not a BebionicHand.
        /// </summary>
        public bool IsGloveModeActive => (deviceService.Driver.Prosthesis.ProstheticHand as BebionicHand)?.IsGloveGripEnabled ?? false;

        public bool IsBluetoothEnabled => deviceService.Driver.Prosthesis.MyoPlusMaster.IsBluetoothEnabled;

        public bool IsOTMode
        {
            get => isOTMode;
            set
            {
                // Set returns true only when the value actually changed, so CanExecuteChanged is
                // raised only then and the factory reset button re-evaluates its IsOTMode
                // condition.
                if (this.Set(ref isOTMode, value))
                    FactoryResetCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsRotationSwitchEnabled
        {
            // Inverts the stored RotationIsDeactivated flag; the setter ignores assigned values,
            // so the switch state always comes from the device.
            get => !deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated;
            set { }
        }

        /// <summary>
        /// Holds the setting value that MajorityVoting maps to a pool size and minimum occurrences
        /// when it is written.
        /// </summary>
        public byte MajorityVote
        {
            get => majorityVote;
            set =>this.Set(ref majorityVote, value);
        }

        public byte MinContraction
        {
            get => minContraction;
            set
            {
                this.Set(ref minContraction, value);
            }
        }

        public int NoiseRecognitionLimit
        {
            get => noiseRecognitionLimit;
            set
            {
                this.Set(ref noiseRecognitionLimit, value);
            }
        }

        /// <summary>
        /// The device stores the name padded with spaces up to MAX_CHARSOF_PROSTHESISNAME, so Trim
        /// restores the text the user typed; before the driver is initialized it returns an empty
        /// string.
        /// </summary>
        public string ProthesisName
        {
            get
            {
                if (!deviceService.Driver.IsInitialized)
                    return string.Empty;

                return deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name.Trim();
            }
        }

        public string ProthesisNameEntry
        {
            get => prothesisNameEntry;
            set
            {
                this.Set(ref prothesisNameEntry, value);
                // Validation runs on every assignment, including the one in OnResume, so the error
                // flag and helper text always match the current entry.
                ValidateProthesisNameEntry();
            }
        }

        public int RotatorSpeed { get; set; }
        /// <summary>
        /// Read from the driver on every access; OnDriverInitialized raises its change so the
        /// rotator slider appears once the driver knows whether a rotator is attached.
        /// </summary>
        public bool RotatorSpeedIsVisible => deviceService.Driver.Prosthesis.MyoPlusMaster.IsRotatorAttached;

        /// <summary>
        /// Refreshes every driver-derived property once the driver has finished initializing, then
        /// reloads the classifier values through UpdateSettingsFromDriver.
        /// </summary>
        protected override void OnDriverInitialized()
        {
            RaisePropertyChanged(() => IsBeBionic);

            GripperSpeed = (int) deviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling.Percentage;
            RaisePropertyChanged(() => GripperSpeed);

            // Without a rotator, RotatorSpeed keeps its previous value, but the change is still
            // raised so the view reads it again.
            if (deviceService.Driver.Prosthesis.Rotator != null) RotatorSpeed = (int) deviceService.Driver.Prosthesis.Rotator.SpeedScaling.Percentage;
            RaisePropertyChanged(() => RotatorSpeed);

            RaisePropertyChanged(() => IsRotationSwitchEnabled);

            RaisePropertyChanged(() => IsGloveModeActive);

            RaisePropertyChanged(() => ProthesisName);

            // Direct control corresponds to the open-open mode flag of the master unit, so the
            // switch shows the device state rather than the last tap.
            IsDirectControl = deviceService.Driver.Prosthesis.MyoPlusMaster.IsOpenOpenModeActive;
            RaisePropertyChanged(() => IsDirectControl);

            RaisePropertyChanged(() => ProthesisNameEntry);

            RaisePropertyChanged(() => RotatorSpeedIsVisible);

            UpdateSettingsFromDriver();
        }

        /// <summary>
        /// Copies the classifier settings into the slider properties and raises changes for
        /// properties computed from the driver; OnDriverInitialized and OnResume both call it last.
        /// </summary>
        private void UpdateSettingsFromDriver()
        {
            BrivaNex.Classifier.Classifier classifier = deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier;
            // The device stores a pool size, which FromPoolSize converts back to the slider
            // setting; WriteMajorityVotingToDriverAsync performs the reverse mapping when writing.
            MajorityVote = MajorityVoting.FromPoolSize(classifier.PoolSizeForMajorityVoting).Setting;

            NoiseRecognitionLimit = classifier.NoiseRecognitionThreshold;

            MinContraction = classifier.NoMoveDecisionThreshold;

            // Assigning through the property also refreshes the factory reset button whenever the
            // OT mode value changes.
            IsOTMode = userManagementService.IsOtMode;

            RaisePropertyChanged(() => IsRotationSwitchEnabled);

            RaisePropertyChanged(() => IsGloveModeActive);

            RaisePropertyChanged(() => ProthesisName);

            RaisePropertyChanged(() => IsBeBionic);

            RaisePropertyChanged(() => IsBluetoothEnabled);
        }

        /// <summary>
        /// Re-reads the name, both speeds, the Bluetooth name, the direct-control flag and the
        /// classifier values every time the page becomes visible again.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // Assigning the property triggers validation; if the driver is not initialized,
            // ProthesisName is empty and the entry is flagged with the invalid name helper text.
            ProthesisNameEntry = ProthesisName; //After device name update from any other page - eg Device list,so update on OnResume
            trace?.LogLine("Resuming SettingsViewModel: " + DateTime.Now.ToString("hh:mm:ss.fff"));
            if (deviceService.Driver.Prosthesis.Rotator != null) RotatorSpeed = (int) deviceService.Driver.Prosthesis.Rotator.SpeedScaling.Percentage;
            // Unlike the rotator branch, this also checks SpeedScaling for null before reading the
            // percentage.
            if (deviceService.Driver.Prosthesis.ProstheticHand != null && deviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling != null)
                GripperSpeed = (int) deviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling.Percentage;
            RaisePropertyChanged(() => GripperSpeed);
            RaisePropertyChanged(() => RotatorSpeed);
            RaisePropertyChanged(() => BluetoothName);
            IsDirectControl = deviceService.Driver.Prosthesis.MyoPlusMaster.IsOpenOpenModeActive;
            RaisePropertyChanged(() => IsDirectControl);

            UpdateSettingsFromDriver();
            trace?.LogLine("Resumed SettingsViewModel: " + DateTime.Now.ToString("hh:mm:ss.fff"));
        }

        /// <summary>
        /// Writes the pending name entry to the device when the user leaves the page.
        /// </summary>
        public override async void OnSuspend()
        {
            base.OnSuspend();

            // The name is written to the prosthesis first and the custom device name is updated
            // afterwards, so the second call runs after the device name write has finished.
            await WriteProthesisNameToDevice();
            await deviceService.UpdateAndStoreCustomDeviceNameAsync();

            // Clearing the flag after the write keeps a stale error message from showing when the
            // page is opened again.
            HasErrorTextEntryProsthesisName = false;
            trace?.LogLine("Suspending SettingsViewModel: " + DateTime.Now.ToString("hh:mm:ss.fff"));
        }

        /// <summary>
        /// Converts a percentage to the raw speed byte by dividing by 3.125 and rounding, then
        /// writes it to the hand. For example, 100 gives 32 and 50 gives 16, while 10 gives 3.2,
        /// which rounds to 3. Returns false without writing when no hand is attached, otherwise the
        /// success flag of the write.
        /// </summary>
        public async Task<bool> SetGripperSpeedAsync(int value)
        {
            if (deviceService.Driver.Prosthesis.ProstheticHand != null)
            {
                // A new SpeedScaling object replaces the old one before the write, so the hand's
                // in-memory value changes even when the write reports failure.
                deviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling = new BrivaNex.Prosthesis.SpeedScaling
                {
                    RawValue = (byte) Math.Round((value / 3.125))
                };

                var result = await deviceService.Driver.Prosthesis.ProstheticHand.WriteSpeedScalingAsync();
                return result.IsSuccess;
            }

            return false;
        }

        /// <summary>
        /// Same conversion as SetGripperSpeedAsync, applied to the rotator; for example, 75 gives
        /// 24. Returns false when no rotator is attached.
        /// </summary>
        public async Task<bool> SetRotatorSpeedAsync(int value)
        {
            if (deviceService.Driver.Prosthesis.Rotator != null)
            {
                deviceService.Driver.Prosthesis.Rotator.SpeedScaling = new BrivaNex.Prosthesis.SpeedScaling
                {
                    RawValue = (byte) Math.Round((value / 3.125))
                };
                var result = await deviceService.Driver.Prosthesis.Rotator.WriteSpeedScalingAsync();
                return result.IsSuccess;
            }

            return false;
        }

        /// <summary>
        /// Writes the slider value, then reloads the percentage from the hand, so the slider snaps
        /// to the value derived from the rounded raw byte rather than the exact number the user
        /// chose.
        /// </summary>
        public ICommand SetGripperSpeedCommand =>
            setGripperSpeedCommand = setGripperSpeedCommand
                                     ?? new AsyncCommand(async () =>
                                         {
                                             await SetGripperSpeedAsync(GripperSpeed);
                                             if (deviceService.Driver.Prosthesis.ProstheticHand != null)
                                                 GripperSpeed = (int) deviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling.Percentage;
                                             RaisePropertyChanged(() => GripperSpeed);
                                         },
                                         onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Rotator counterpart of SetGripperSpeedCommand, with the same write-then-reload order.
        /// </summary>
        public ICommand SetRotatorSpeedCommand =>
            setRotatorSpeedCommand = setRotatorSpeedCommand
                                     ?? new AsyncCommand(async () =>
                                         {
                                             await SetRotatorSpeedAsync(RotatorSpeed);
                                             if (deviceService.Driver.Prosthesis.Rotator != null)
                                                 RotatorSpeed = (int) deviceService.Driver.Prosthesis.Rotator.SpeedScaling.Percentage;
                                             RaisePropertyChanged(() => RotatorSpeed);
                                         },
                                         onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Defaults restored by ResetToDefaultValuesCommand; the two 100 percent speeds become raw
        /// value 32 through SetGripperSpeedAsync and SetRotatorSpeedAsync.
        /// </summary>
        private const byte DEFAULT_MAJORITY_VOTE = 1;
        private const byte DEFAULT_NO_MOVE_THRESHOLD = 15;
        private const int DEFAULT_NOISE_RECOGNITION_LIMIT = 60;
        private const int DEFAULT_GRIPPER_SPEED = 100;
        private const int DEFAULT_ROTATOR_SPEED = 100;

        /// <summary>
        /// After confirmation, deletes all user recordings from the master unit, reports success or
        /// failure, and then, in either case, writes default noise, voting and speed values.
        /// </summary>
        public ICommand ResetToDefaultOTSetsCommand =>
            resetToDefaultOTSetsCommand = resetToDefaultOTSetsCommand
                                          ?? new AsyncCommand(async () =>
                                              {
                                                  // Resolves the dialog service from the container
                                                  // here instead of using the injected dialogService
                                                  // field.
                                                  IOBDialogService dlgDialogService = SimpleIoc.Default.GetInstance<IOBDialogService>();
                                                  message = translationService.Translate("want_to_reset_to_OT_sets");
                                                  DialogResult result = await dlgDialogService.ShowConfirmDialog(sSettings, new List<string>
                                                  {
                                                      message
                                                  }, sYes, sNo, true);

                                                  if (result == DialogResult.Ok)
                                                  {
                                                      // The loader covers the recording deletion and is
                                                      // hidden in both branches before the result dialog
                                                      // appears.
                                                      ShowLoader();

                                                      var deleteUserRecordingsResult = await deviceService.Driver.Prosthesis.MyoPlusMaster.DeleteAllUserRecordingsAsync();

                                                      if (deleteUserRecordingsResult.ResultType == BrivaNex.TaskHandling.TaskResultType.Success)
                                                      {
                                                          HideLoader();
                                                          message = translationService.Translate("success_reset_to_OT_sets");
                                                          await dlgDialogService.ShowInfoDialog(sSettings, message, sOk, true, true, 0.8);
                                                      }
                                                      else
                                                      {
                                                          HideLoader();
                                                          message = translationService.Translate("failed_reset_to_OT_sets");
                                                          await dlgDialogService.ShowInfoDialog(sSettings, message, sOk, true, true, 0.8);
                                                      }

                                                      //Reset settings to the default values
                                                      await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.WriteNoiseRecognitionThresholdAsync(DEFAULT_NOISE_RECOGNITION_LIMIT);
                                                      // Writes the pool size and minimum occurrences
                                                      // directly rather than through MajorityVoting. The
                                                      // bound MajorityVote and NoiseRecognitionLimit
                                                      // properties are not changed here;
                                                      // UpdateSettingsFromDriver reloads them from the
                                                      // classifier on the next resume.
                                                      await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.WriteMajorityVotingAsync(11, 6);
                                                      // The speed writes run after the result dialog is
                                                      // closed, and each slider is then reloaded from the
                                                      // device, as in the speed commands.
                                                      await SetGripperSpeedAsync(DEFAULT_GRIPPER_SPEED);
                                                      if (deviceService.Driver.Prosthesis.ProstheticHand != null)
                                                          GripperSpeed = (int) deviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling.Percentage;
                                                      RaisePropertyChanged(() => GripperSpeed);

                                                      await SetRotatorSpeedAsync(DEFAULT_ROTATOR_SPEED);
                                                      if (deviceService.Driver.Prosthesis.Rotator != null)
                                                          RotatorSpeed = (int) deviceService.Driver.Prosthesis.Rotator.SpeedScaling.Percentage;
                                                      RaisePropertyChanged(() => RotatorSpeed);
                                                  }
                                              },
                                              onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Switches between movement pattern mode and open-open mode on a BebionicHand, acting only
        /// when the pressed button differs from the current mode.
        /// </summary>
        public ICommand ToggleSwitchDirectControlCommand =>
            toggleSwitchDirectControlCommand = toggleSwitchDirectControlCommand
                                               ?? new AsyncCommand<string>(async pButtonId =>
                                                   {
                                                       // If the parameter matches no Buttons name, TryParse
                                                       // leaves button at its default, MovementPatternMode,
                                                       // so an unknown id is treated as that button.
                                                       Enum.TryParse(pButtonId, out Buttons button);

                                                       if (button == Buttons.OpenOpenMode && !IsDirectControl)
                                                       {
                                                           var bebionicHand = deviceService.Driver.Prosthesis.ProstheticHand as BebionicHand;
                                                           if (bebionicHand != null)
                                                           {
                                                               var result = await bebionicHand.WriteOpenOpenModeAsync(true);
                                                               // The switch changes only when the write returns
                                                               // error code 0; a null result or any other code
                                                               // leaves IsDirectControl as it was, so the view
                                                               // keeps showing the device state.
                                                               if (result?.ErrorCode == 0) IsDirectControl = true;
                                                           }
                                                       }
                                                       else if (button == Buttons.MovementPatternMode && IsDirectControl)
                                                       {
                                                           var bebionicHand = deviceService.Driver.Prosthesis.ProstheticHand as BebionicHand;
                                                           if (bebionicHand != null)
                                                           {
                                                               var result = await bebionicHand.WriteOpenOpenModeAsync(false);
                                                               if (result?.ErrorCode == 0) IsDirectControl = false;
                                                           }
                                                       }
                                                   },
                                                   onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Writes the negation of the command parameter as the glove mode, then raises
        /// IsGloveModeActive so the switch shows the state read back from the hand. A hand that is
        /// not a BebionicHand is ignored.
        /// </summary>
        public ICommand ToggleSwitchGloveModeCommand =>
            toggleSwitchGloveModeCommand = toggleSwitchGloveModeCommand
                                           ?? new AsyncCommand<bool>(async e =>
                                               {
                                                   var bebionicHand = deviceService.Driver.Prosthesis.ProstheticHand as BebionicHand;
                                                   if (bebionicHand != null)
                                                   {
                                                       await bebionicHand.WriteGloveMode(!e);
                                                       RaisePropertyChanged(() => IsGloveModeActive);
                                                   }
                                               },
                                               onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Writes the negation of the command parameter as the Bluetooth mode and refreshes
        /// IsBluetoothEnabled from the master unit afterwards.
        /// </summary>
        public ICommand ToggleSwitchBluetoothCommand =>
            toggleSwitchBluetoothCommand = toggleSwitchBluetoothCommand
                                           ?? new AsyncCommand<bool>(async e =>
                                               {
                                                   await deviceService.Driver.Prosthesis.MyoPlusMaster.WriteBluetoothModeAsync(!e);
                                                   RaisePropertyChanged(() => IsBluetoothEnabled);
                                               },
                                               onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Empty entries, and entries shorter than MIN_CHARSOF_PROSTHESISNAME, set the error flag.
        /// A valid length checks the characters instead. An entry longer than the maximum shows the
        /// helper text and sets the error flag.
        /// </summary>
        private void ValidateProthesisNameEntry()
        {
            // This check comes first so an empty entry gets the invalid name text without running
            // the length or character checks.
            if (prothesisNameEntry.Length == 0)
            {
                HasErrorTextEntryProsthesisName = true;
                var currentHelperText = translationService.Translate("invalid_device_name");
                HelperTextEntryProsthesisName = currentHelperText;
                return;
            }

            // With MIN 3 and MAX 20, lengths 3 through 20 are accepted here; for example, "ab" (2)
            // and a 21-character entry both go to the else branch.
            if (MIN_CHARSOF_PROSTHESISNAME <= prothesisNameEntry.Length &&
                prothesisNameEntry.Length <= MAX_CHARSOF_PROSTHESISNAME)
            {
                // In the accepted range, the helper text shows the Bluetooth name, so an entry
                // that fails the character check has no translated error text.
                HelperTextEntryProsthesisName = BluetoothName;

                // Matches a forward slash, a backslash, a space, or any character from U+0128 to
                // U+FFFF. For example, "Arm 1" matches on the space and is flagged, while "Arm_1"
                // does not match and clears the flag.
                var regex = new Regex(@"[\/\\\ \u0128-\uFFFF]");

                HasErrorTextEntryProsthesisName = regex.IsMatch(prothesisNameEntry);
            }
            else
            {
                HasErrorTextEntryProsthesisName = true;
                var currentHelperText = translationService.Translate("invalid_device_name");
                HelperTextEntryProsthesisName = currentHelperText;
            }

        }

        /// <summary>
        /// Called from OnSuspend; it returns without writing before the driver is initialized,
        /// because ProsthesisName lives in the driver's transparent memory.
        /// </summary>
        private async Task WriteProthesisNameToDevice()
        {
            if (!deviceService.Driver.IsInitialized)
                return;

            if (!HasErrorTextEntryProsthesisName)
            {
                // The name is padded with spaces to MAX_CHARSOF_PROSTHESISNAME before writing; for
                // example, "Hand1" is stored as "Hand1" followed by 15 spaces, and ProthesisName
                // trims it back.
                deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name =
                    prothesisNameEntry.PadRight(MAX_CHARSOF_PROSTHESISNAME);
                var result = await deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.WriteAsync();
                // ProthesisName is raised only after a write returns error code 0.
                if (result.ErrorCode == 0)
                    RaisePropertyChanged(() => ProthesisName);
            }

            // This check runs even when the entry had an error and was not written, so a stored
            // name that trims to empty is replaced with defaultProthesisName.
            if (ProthesisName.Length == 0)
            {
                deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name =
                    defaultProthesisName.PadRight(MAX_CHARSOF_PROSTHESISNAME);
                var result1 = await deviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.WriteAsync();
                if (result1.ErrorCode == 0)
                    RaisePropertyChanged(() => ProthesisName);
            }
        }

        /// <summary>
        /// Upper length bound for a valid entry and the width every written name is padded to.
        /// </summary>
        private const int MAX_CHARSOF_PROSTHESISNAME = 20;
        private const int MIN_CHARSOF_PROSTHESISNAME = 3;

        /// <summary>
        /// Writes the current MajorityVote slider setting to the classifier.
        /// </summary>
        public ICommand SetMajorityVotingCommand =>
            setMajorityVotingCommand = setMajorityVotingCommand
                                       ?? new AsyncCommand(WriteMajorityVotingToDriverAsync,
                                           onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// MajorityVoting turns the one-byte setting into the pool size and minimum occurrences
        /// that the classifier write expects.
        /// </summary>
        private async Task WriteMajorityVotingToDriverAsync()
        {
            var classifier = deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier;
            var majorityVoting = new MajorityVoting {Setting = MajorityVote};
            await classifier.WriteMajorityVotingAsync(majorityVoting.PoolSize, majorityVoting.MinimumOccurences);
        }

        public ICommand SetNoiseRecognitionLimitCommand =>
            setNoiseRecognitionLimitCommand = setNoiseRecognitionLimitCommand
                                              ?? new AsyncCommand(WriteNoiseRecognitionLimitToDriverAsync,
                                                  onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Writes the value in the backing field, so callers must assign NoiseRecognitionLimit
        /// before calling it, as ResetToDefaultValuesCommand does.
        /// </summary>
        private async Task WriteNoiseRecognitionLimitToDriverAsync()
        {
            await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier
                               .WriteNoiseRecognitionThresholdAsync(noiseRecognitionLimit);
        }

        public ICommand SetMinContractionCommand =>
            setMinContractionCommand = setMinContractionCommand
                                       ?? new AsyncCommand(WriteMinContractionToDriverAsync,
                                           onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Writes minContraction as the classifier's no-move decision threshold; it is the reverse
        /// of the read in UpdateSettingsFromDriver.
        /// </summary>
        private async Task WriteMinContractionToDriverAsync()
        {
            await deviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.WriteNoMoveDecisionThresholdAsync(minContraction);
        }

        /// <summary>
        /// After confirmation, each slider value is set before its write method runs, because those
        /// methods read the backing fields. Speed sliders are set to the default only when the
        /// speed write succeeds, so a missing hand or rotator leaves its slider unchanged.
        /// </summary>
        public ICommand ResetToDefaultValuesCommand =>
            resetToDefaultValuesCommand = resetToDefaultValuesCommand
                                          ?? new AsyncCommand(async () =>
                                              {
                                                  var response = await dialogService.ShowConfirmDialog(
                                                      translationService.Translate(
                                                          "msg_settings_reset_slider"),
                                                      null,
                                                      translationService.Translate(
                                                          "bt_settings_reset_slider"),
                                                      translationService.Translate("bt_cancel"));

                                                  if (response == DialogResult.Ok)
                                                  {
                                                      MajorityVote = DEFAULT_MAJORITY_VOTE;
                                                      await WriteMajorityVotingToDriverAsync();
                                                      NoiseRecognitionLimit = DEFAULT_NOISE_RECOGNITION_LIMIT;
                                                      await WriteNoiseRecognitionLimitToDriverAsync();
                                                      MinContraction = DEFAULT_NO_MOVE_THRESHOLD;
                                                      await WriteMinContractionToDriverAsync();
                                                      if (await SetGripperSpeedAsync(DEFAULT_GRIPPER_SPEED))
                                                      {
                                                          GripperSpeed = DEFAULT_GRIPPER_SPEED;
                                                          RaisePropertyChanged(() => GripperSpeed);
                                                      }

                                                      if (await SetRotatorSpeedAsync(DEFAULT_ROTATOR_SPEED))
                                                      {
                                                          RotatorSpeed = DEFAULT_ROTATOR_SPEED;
                                                          RaisePropertyChanged(() => RotatorSpeed);
                                                      }

                                                      // The info dialog appears after all writes, whether
                                                      // or not the speed writes succeeded.
                                                      await dialogService.ShowInfoDialog(
                                                          translationService.Translate(
                                                              "lbl_settings_reset_slider_done"), "",
                                                          translationService.Translate("lbl_HelpCloseButton"));
                                                  }
                                              },
                                              onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Exposed as AsyncCommand rather than ICommand so the IsOTMode setter can call
        /// RaiseCanExecuteChanged on it.
        /// </summary>
        public AsyncCommand FactoryResetCommand =>
            factoryResetCommand = factoryResetCommand
                                  ?? new AsyncCommand(async () =>
                                      {
                                          var response = await dialogService.ShowConfirmDialog(
                                              translationService.Translate(
                                                  "lbl_settings_reset_factory_settings"),
                                              null,
                                              translationService.Translate("bt_settings_reset_factory_settings"),
                                              translationService.Translate("bt_cancel"));

                                          if (response == DialogResult.Ok)
                                          {
                                              // Navigation to the device list happens before the
                                              // factory reset, so the settings page is not left on
                                              // screen while its device is reset and removed.
                                              await navigationService.NavigateTo("DevicesPage");

                                              await deviceService.Driver.FactoryResetAsync();
                                              try
                                              {
                                                  // Any exception from removing the device is caught
                                                  // and ignored, so the completion dialog is shown
                                                  // even if the removal fails.
                                                  await deviceService.DeleteDeviceAsync(deviceService.SelectedDevice);
                                              }
                                              catch (Exception)
                                              {
                                              }

                                              await dialogService.ShowInfoDialog(
                                                  translationService.Translate(
                                                      "lbl_settings_reset_factory_settings_done"),
                                                  "", translationService.Translate("lbl_HelpCloseButton"));
                                          }
                                          else
                                          {
                                              // When the user cancels, the loader is hidden and
                                              // the translated text is stored in message, and no
                                              // dialog is shown.
                                              HideLoader();
                                              message = translationService.Translate("factory_reset_failed");
                                          }
                                      }, parameter => IsOTMode, onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Each info command opens an icon dialog with a translated title, explanatory text and
        /// close label, and none of them change any state.
        /// </summary>
        public ICommand ShowUserExpertiseInfoDialogCommand =>
            showUserExpertiseInfoDialogCommand = showUserExpertiseInfoDialogCommand
                                                 ?? new AsyncCommand(async () =>
                                                     {
                                                         await dialogService.ShowInfoIconDialog(
                                                             translationService.Translate(
                                                                 "lbl_help_settings_user_expertise"),
                                                             translationService.Translate(
                                                                 "lbl_help_settings_user_expertise_info_text"),
                                                             translationService.Translate(
                                                                 "lbl_HelpCloseButton"));
                                                     },
                                                     onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Shows the interference filter help that belongs to the noise recognition slider.
        /// </summary>
        public ICommand ShowInterferenceFilterInfoDialogCommand =>
            showInterferenceFilterInfoDialogCommans = showInterferenceFilterInfoDialogCommans
                                                      ?? new AsyncCommand(async () =>
                                                          {
                                                              await dialogService.ShowInfoIconDialog(
                                                                  translationService.Translate(
                                                                      "lbl_help_settings_interference_filter"),
                                                                  translationService.Translate(
                                                                      "lbl_help_settings_interference_filter_info_text"),
                                                                  translationService.Translate(
                                                                      "lbl_HelpCloseButton"));
                                                          },
                                                          onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Shows the contraction limit help that belongs to the MinContraction slider.
        /// </summary>
        public ICommand ShowThresholdValueInfoDialogCommand =>
            showThresholdValueInfoDialogCommand = showThresholdValueInfoDialogCommand
                                                  ?? new AsyncCommand(async () =>
                                                      {
                                                          await dialogService.ShowInfoIconDialog(
                                                              translationService.Translate(
                                                                  "lbl_help_advanced_settings_contractionlimit"),
                                                              translationService.Translate(
                                                                  "lbl_help_advanced_settings_contractionlimit_info_text"),
                                                              translationService.Translate(
                                                                  "lbl_HelpCloseButton"));
                                                      },
                                                      onException: DebugExceptionHelper.OnException);

        /// <summary>
        /// Shows the help text for the BebionicHand control options.
        /// </summary>
        public ICommand ShowControlBebionicHandInfoDialogCommand =>
            showControlBebionicHandInfoDialogCommand = showControlBebionicHandInfoDialogCommand
                                                       ?? new AsyncCommand(async () =>
                                                           {
                                                               await dialogService.ShowInfoIconDialog(
                                                                   translationService.Translate(
                                                                       "lbl_help_settings_control_bebionic"),
                                                                   translationService.Translate(
                                                                       "lbl_help_settings_control_bebionic_info_text"),
                                                                   translationService.Translate(
                                                                       "lbl_HelpCloseButton"));
                                                           },
                                                           onException: DebugExceptionHelper.OnException);
    }
}
