/*
 * Drives the calibration recording screen by pairing a Stateless state machine with live signal
 * events from the prosthesis. The state machine object is built by CalibrationRecording, and
 * SetupStateMachine plugs this class's async methods into it as the start, prepare, pause, abort,
 * finish and idle actions. Each MyoSignalsReceived frame compares the device's remaining classes
 * and times with the current state and fires the matching trigger, then publishes the normalized
 * signals. A 50 ms local timer animates preparation progress between frames. OnResume must run
 * before a recording starts, because it rebuilds the machine, sets CurrentRecording and attaches
 * the device handlers; OnSuspend aborts and detaches them.
 */
namespace WelmeVel.Core.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using AsyncAwaitBestPractices.MVVM;

    using GalaSoft.MvvmLight;

    using WelmeVel.Core.Common;
    using WelmeVel.Core.Helper;
    using WelmeVel.Core.Services.Interfaces;

    using BrivaNex;
    using BrivaNex.Enumerations;
    using BrivaNex.Prosthesis.Hand;
    using BrivaNex.Prosthesis.MyoPlusMaster;
    using BrivaNex.Recordings;

    using MELTAZA.LANLEBEX.Core.Services;
    using MELTAZA.LANLEBEX.Core.Services.Dialogs;
    using MELTAZA.LANLEBEX.Core.Timer;
    using MELTAZA.LANLEBEX.Core.Trace;

    using Stateless;

    using Vienna.Core.Services;

    public class CalibrationRecordingViewModel : ViewModelBase
    {
        /// <summary>
        /// Passed to the state machine as its FinishAsyncAction, so the caller decides what happens
        /// when all classes are recorded.
        /// </summary>
        private readonly Func<Task> calibrationFinishedAction;
        /// <summary>
        /// Translated once in the constructor and reused by StartCalibration's failure dialog.
        /// </summary>
        private readonly string calibrationError;
        private readonly string calibrationFailed;
        private readonly WelmeVel.Core.Services.Interfaces.ICalibrationService calibrationService;
        private readonly WelmeVel.Core.Services.Interfaces.IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;
        private readonly IDispatcherService dispatcherService;
        private readonly IOBNavigationService navigationService;
        private readonly OBTimer preparationTimer;
        private readonly string stringOk;
        private readonly ITrace trace;
        private readonly ITranslationService translationService;
        private readonly IUserManagementService userManagementService;
        private readonly WelmeVel.Core.Services.Interfaces.IAppStateService appStateService;
        private float contractionProgress;
        /// <summary>
        /// Starts at 1 and is set back to 1 by ResetForIdle; it is used as a key into the motion
        /// class resource dictionary.
        /// </summary>
        private int currentMotionClassIndex = 1;
        private int i;
        private bool isPlayPauseAvailable = true;
        /// <summary>
        /// Eight zeros until the first signal frame arrives, so CurrentContraction and Signals work
        /// before any data.
        /// </summary>
        private float[] signalsInVolt = new float[8];
        private bool viewSpiderInContractionPlot;
        private string buttonRecordingText;

        /// <summary>
        /// Gate for the motion class handler: StartCalibration sets it and ResetForIdle clears it,
        /// so recognitions outside a calibration are ignored.
        /// </summary>
        internal bool listenToChangedMotionClasses;
        private float preparationProgress;
        private float remainingPrepTime;
        private float remainingRecTime;
        /// <summary>
        /// Replaced each time SetupStateMachine runs, so any reference held elsewhere goes stale
        /// after OnResume.
        /// </summary>
        internal StateMachine<CalibrationRecording.State, CalibrationRecording.Trigger> stateMachine;
        private ICommand cancelCommand;
        private ICommand togglePausePlayCommand;
        private ICommand toggleToViewSpiderCommand;
        private AsyncCommand showRecordingInfoDialogCommand;

        public CalibrationRecordingViewModel(WelmeVel.Core.Services.Interfaces.IMyonicDeviceService deviceService, ICalibrationService calibrationService,
                                             IOBDialogService dialogService, IDispatcherService dispatcherService, IOBNavigationService navigationService,
                                             ITranslationService translationService, IUserManagementService userManagementService,
                                             WelmeVel.Core.Services.Interfaces.IAppStateService appStateService, ITrace trace, Func<Task> calibrationFinishedAction)
        {
            this.deviceService = deviceService;
            this.trace = trace;
            this.calibrationFinishedAction = calibrationFinishedAction;
            this.calibrationService = calibrationService;
            this.dialogService = dialogService;
            this.dispatcherService = dispatcherService;
            this.navigationService = navigationService;
            this.translationService = translationService;
            this.userManagementService = userManagementService;
            this.appStateService = appStateService;
            this.preparationTimer = new OBTimer();
            // The tick length also sets the progress step in PreparationProgressTimerElapsed,
            // which divides by Interval.Milliseconds.
            this.preparationTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            this.preparationTimer.Elapsed += this.PreparationProgressTimerElapsed;
            this.stringOk = translationService.Translate("stringOK");
            this.calibrationError = translationService.Translate("calibration_error");
            this.calibrationFailed = translationService.Translate("calibration_failed");
            // Builds the first state machine and runs ResetForIdle, so all displayed values are
            // set before the view binds.
            this.SetupStateMachine();
        }

        public int ActiveInputsTVM => this.deviceService.Driver.Prosthesis.MyoPlusMaster.ActiveElectrodes;

        public bool CalibrationIsPausedOrStopped => this.stateMachine.IsInState(CalibrationRecording.State.Paused)
                                                    || this.stateMachine.IsInState(CalibrationRecording.State.Idle);

        public int ChannelMaskTVM => this.deviceService.Driver.Prosthesis.MyoPlusMaster.ElectrodeSignalNoiseMask;

        /// <summary>
        /// Uses the device's proportional value when it is positive; otherwise it falls back to the
        /// largest normalized signal clamped to 0..1, so a maximum of 1.4 shows as 1 and an
        /// all-negative frame shows as 0.
        /// </summary>
        public float CurrentContraction
        {
            get
            {
                var proportion = this.deviceService.Driver.Prosthesis.MyoPlusMaster.CurrentProportion;
                return proportion > 0
                           ? proportion
                           : Math.Max(0, Math.Min(this.signalsInVolt.Max(), 1));
            }
        }

        public int CurrentMotionClassIndex
        {
            get => this.currentMotionClassIndex;
            private set => this.Set(ref this.currentMotionClassIndex, value);
        }

        /// <summary>
        /// A fresh StringKeys is built on each read and the current index is looked up in its
        /// dictionary; an index without an entry throws KeyNotFoundException from the dictionary.
        /// </summary>
        public string CurrentMotionClass
        {
            get
            {
                var motionClassIdToResourceString = new StringKeys();
                return this.translationService.Translate(
                    motionClassIdToResourceString.MotionClassIdToResourceStringDictionary[this.CurrentMotionClassIndex]);
            }
        }

        internal Recording CurrentRecording { get; set; }

        public bool IsBeBionic => this.deviceService.Driver.Prosthesis.ProstheticHand is BebionicHand;

        public bool IsInitialized => this.deviceService.Driver.IsInitialized;

        public bool IsPlayPauseAvailable
        {
            get => this.isPlayPauseAvailable;
            private set => this.Set(ref this.isPlayPauseAvailable, value);
        }

        public bool IsRightHand =>
            this.deviceService.Driver.Prosthesis.AmputationSide == AmputationSide.Right;

        public byte NumberOfElectrodes => (byte)this.deviceService.NumberOfElectrodes;

        public float PreparationProgress
        {
            get => this.preparationProgress;
            private set => this.Set(ref this.preparationProgress, value);
        }

        public float RemainingPrepTime
        {
            get => this.remainingPrepTime;
            private set => this.Set(ref this.remainingPrepTime, value);
        }

        public float RemainingRecTime
        {
            get => this.remainingRecTime;
            private set => this.Set(ref this.remainingRecTime, value);
        }

        public float ContractionProgress
        {
            get => this.contractionProgress;
            private set => this.Set(ref this.contractionProgress, value);
        }

        /// <summary>
        /// Returns a copy, so a binding cannot change the array that the signal handler replaces on
        /// each frame.
        /// </summary>
        public float[] Signals => this.signalsInVolt.ToArray();

        public bool ViewSpiderInContractionPlot
        {
            get => this.viewSpiderInContractionPlot;
            set => this.Set(ref this.viewSpiderInContractionPlot, value);
        }

        public string ButtonRecordingText 
        {
            get => this.buttonRecordingText;

            set => this.Set(ref this.buttonRecordingText, value);
        }

        /// <summary>
        /// Aborts only after the user confirms; the Abort trigger runs the wired abort action
        /// before navigation back is queued on the UI thread.
        /// </summary>
        public ICommand CancelCommand => this.cancelCommand ?? (this.cancelCommand =
                    new AsyncCommand(async () =>
                    {
                        var result = await this.dialogService.ShowConfirmDialog(this.translationService.Translate("recording_page_cancel_title"), null, 
                                         this.translationService.Translate("recording_page_cancel"),
                                         this.translationService.Translate("recording_page_continue"), false);
                        if (result == DialogResult.Ok)
                        {
                            await this.stateMachine.FireAsync(CalibrationRecording.Trigger.Abort);
                            this.dispatcherService.InvokeOnUiThread(() => this.navigationService.GoBack());
                        }
                    }, null, DebugExceptionHelper.OnException));

        public ICommand TogglePausePlayCommand => this.togglePausePlayCommand ?? (this.togglePausePlayCommand =
                    new AsyncCommand(async () =>
                    {
                        this.trace.LogInfo("Execute", $"{nameof(this.TogglePausePlayCommand)}");
                        this.trace.LogInfo($"StatMachine state {this.stateMachine.State}", $"{nameof(this.TogglePausePlayCommand)}");
                        // The preparation timer is stopped before any transition; StartPrepare
                        // turns it on again when the machine re-enters Prepare.
                        this.preparationTimer.IsEnabled = false;
                        if (this.stateMachine.State == CalibrationRecording.State.Prepare)
                        {
                            // Presses during the last half unit of preparation are ignored, so no
                            // pause is started just as the device switches to recording.
                            if (this.RemainingPrepTime >= 0.5f)
                            {
                                await this.stateMachine.FireAsync(CalibrationRecording.Trigger.ButtonPressed);
                            }
                        }
                        else
                        {
                            await this.stateMachine.FireAsync(CalibrationRecording.Trigger.ButtonPressed);
                        }

                        // CalibrationIsPausedOrStopped is computed from the state machine, so its
                        // change is raised by hand after the text is chosen from the new state.
                        this.ButtonRecordingText = this.CalibrationIsPausedOrStopped ? this.translationService.Translate("recording_page_continue") : this.translationService.Translate("recording_page_pause_recording");

                        this.RaisePropertyChanged(() => this.CalibrationIsPausedOrStopped);
                    }, _ => this.IsPlayPauseAvailable, DebugExceptionHelper.OnException));

        public AsyncCommand ShowRecordingInfoDialogCommand => this.showRecordingInfoDialogCommand ?? (this.showRecordingInfoDialogCommand =
            new AsyncCommand(this.ShowRecordingInfoDialog, null, DebugExceptionHelper.OnException));

        private async Task ShowRecordingInfoDialog()
        {
            await this.dialogService.ShowInfoIconDialog(this.translationService.Translate("recording_page_info_title"),
                                                        this.translationService.Translate("recording_page_info_text"),
                                                        this.translationService.Translate("lbl_HelpCloseButton"),
                                                        true,
                                                        true);
        }

        /// <summary>
        /// The button id is a string parameter: "1" shows the spider plot, "0" hides it, and any
        /// other value or a repeat press leaves it as it is.
        /// </summary>
        public ICommand ToggleToViewSpiderCommand => this.toggleToViewSpiderCommand ?? (this.toggleToViewSpiderCommand =
                                                         new AsyncCommand<string>(async pButtonId =>
                                                         {
                                                             if (pButtonId == "1" && this.ViewSpiderInContractionPlot == false)
                                                             {
                                                                 this.ViewSpiderInContractionPlot = true;
                                                             }
                                                             else if (pButtonId == "0" && this.ViewSpiderInContractionPlot)
                                                             {
                                                                 this.ViewSpiderInContractionPlot = false;
                                                             }
                                                         }, null, DebugExceptionHelper.OnException));

        /// <summary>
        /// Rebuilding the state machine resets everything to Idle for the new recording. Each
        /// handler is removed before it is added, so repeated resumes never attach it twice.
        /// </summary>
        public void OnResume(Recording currentRecording)
        {
            this.SetupStateMachine();
            this.CurrentRecording = currentRecording;
            this.i = 0;
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.MyoSignalsReceived -= this.MyoPlusMaster_OnMyoSignalsReceived;
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.RecognizedMotionClassChanged -= this.MyoPlusMaster_OnRecognizedMotionClassChanged;
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.MyoSignalsReceived += this.MyoPlusMaster_OnMyoSignalsReceived;
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.RecognizedMotionClassChanged += this.MyoPlusMaster_OnRecognizedMotionClassChanged;
            this.ButtonRecordingText = this.translationService.Translate("recording_page_start_recording");
            // The flag is a static on StringKeys, so every instance, including the ones
            // CurrentMotionClass builds, sees the hand type of the connected prosthesis.
            StringKeys.IsBebionic = this.IsBeBionic;
        }

        public async Task OnSuspend()
        {
            // Firing Abort here runs the same abort path as the cancel button before the timer and
            // device handlers are released.
            await this.stateMachine.FireAsync(CalibrationRecording.Trigger.Abort);
            this.preparationTimer.Reset();
            this.preparationTimer.IsEnabled = false;
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.MyoSignalsReceived -= this.MyoPlusMaster_OnMyoSignalsReceived;
            this.deviceService.Driver.Prosthesis.MyoPlusMaster.RecognizedMotionClassChanged -= this.MyoPlusMaster_OnRecognizedMotionClassChanged;
        }

        /// <summary>
        /// Wired as the abort action: the service stops the calibration first, and only then does
        /// AbortFinished let the machine leave the aborting state.
        /// </summary>
        private async Task AbortRecording()
        {
            await this.calibrationService.StopCalibrationAsync(this.CurrentRecording);
            this.stateMachine.Fire(CalibrationRecording.Trigger.AbortFinished);
        }

        /// <summary>
        /// Wired as the pause action; after the service pauses, the preparation display is cleared
        /// until StartPrepare runs again on continue.
        /// </summary>
        private async Task PauseCalibration()
        {
            var typ = (await this.calibrationService.PauseRecordingAsync(this.CurrentRecording)).ResultType;
            // Only with an attached debugger, and only when less than 4 remains, does execution
            // stop here.
            if (this.RemainingRecTime < 4 && System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }

            this.PreparationProgress = 0;
            this.RemainingPrepTime = this.calibrationService.RecordingTime;
        }

        private void PreparationProgressTimerElapsed(object sender, EventArgs e)
        {
            // Each tick adds Interval.Milliseconds / (PreparationTime / 10 * 1000). With
            // PreparationTime 30 that is 50 / 3000, so progress reaches 1 after 60 ticks (3 s at
            // 50 ms) and RemainingPrepTime falls from 30 toward 0.
            this.PreparationProgress +=
                this.preparationTimer.Interval.Milliseconds / (this.calibrationService.PreparationTime / 10f * 1000f);
            this.RemainingPrepTime = Math.Max(0, this.calibrationService.PreparationTime * (1 - this.PreparationProgress));
            // Once preparation has run out, the timer stops and play/pause is disabled, because
            // the device is about to begin recording the class.
            if (this.PreparationProgress >= 1 && this.RemainingPrepTime == 0)
            {
                this.preparationTimer.IsEnabled = false;
                this.IsPlayPauseAvailable = false;
            }
        }

        /// <summary>
        /// Wired as the idle action and also called directly from SetupStateMachine. It stops
        /// listening for motion classes and returns every counter to its start value.
        /// </summary>
        private void ResetForIdle()
        {
            this.listenToChangedMotionClasses = false;
            this.IsPlayPauseAvailable = true;
            this.CurrentMotionClassIndex = 1;
            this.RaisePropertyChanged(nameof(this.CurrentMotionClass));
            this.PreparationProgress = 0;
            this.RemainingPrepTime = this.calibrationService.PreparationTime;
            this.ContractionProgress = 0;
            // The recording time is shown divided by 10, the same scaling StartPrepare uses, e.g.
            // 40 shows as 4.
            this.RemainingRecTime = this.calibrationService.RecordingTime / 10f;
            // An empty property name tells bindings that every property may have changed, which
            // refreshes computed values such as CurrentContraction.
            this.RaisePropertyChanged(string.Empty);
        }

        private void SetupStateMachine()
        {
            var stateMachineEx = new CalibrationRecording.CalibrationRecording();
            this.stateMachine = stateMachineEx.CalibrationStateMachine;
            this.stateMachine.OnTransitioned(transition =>
            {
                this.trace.LogInfo(
                    $"State machine transitioned from {transition.Source} to {transition.Destination}  initiated by {transition.Trigger}");
            });
            // With this handler set, a trigger the current state does not accept is logged instead
            // of raising Stateless's default exception, so stray signal frames cannot break the
            // flow.
            this.stateMachine.OnUnhandledTrigger(
                (state, trigger) => { this.trace.LogInfo($"State machine unhandled trigger {trigger} in state {state}."); });
            stateMachineEx.FinishAsyncAction = this.calibrationFinishedAction;
            stateMachineEx.StartAsyncAction = this.StartCalibration;
            stateMachineEx.StartPrepareAsyncAction = this.StartPrepare;
            stateMachineEx.PauseAsyncAction = this.PauseCalibration;
            stateMachineEx.AbortAsyncAction = this.AbortRecording;
            stateMachineEx.StartRecordingAction = this.StartRecording;
            stateMachineEx.SetupIdleAction = this.ResetForIdle;
            this.ResetForIdle();
        }

        /// <summary>
        /// Wired as the start action. An ErrorCode of 0 counts as success; any other code shows the
        /// failure dialog and then leaves the page on the UI thread.
        /// </summary>
        private async Task StartCalibration()
        {
            this.listenToChangedMotionClasses = true;
            var calibrationStartResult = await this.calibrationService.StartCalibrationAsync(this.CurrentRecording);
            if (calibrationStartResult.ErrorCode == 0)
            {
                return;
            }

            await this.dialogService.ShowInfoDialog(this.calibrationFailed, this.calibrationError, this.stringOk, true, true, 0.8);
            this.dispatcherService.InvokeOnUiThread(() => this.navigationService.GoBack());
        }

        /// <summary>
        /// Wired as the prepare action and given the transition, so it can tell a resume from
        /// Paused, which continues the recording on the device, apart from the start of a new
        /// class.
        /// </summary>
        private async Task StartPrepare(StateMachine<CalibrationRecording.State, CalibrationRecording.Trigger>.Transition transition)
        {
            if (transition.Source == CalibrationRecording.State.Paused)
            {
                await this.calibrationService.ContinueRecordingAsync(this.CurrentRecording);
                this.preparationTimer.IsEnabled = true;
            }

            this.IsPlayPauseAvailable = true;
            this.PreparationProgress = 0;
            this.RemainingPrepTime = this.calibrationService.PreparationTime;
            // With no preparation time configured, the machine is sent straight on to recording
            // without waiting for a device frame.
            if (this.RemainingPrepTime <= 0)
            {
                this.stateMachine.Fire(CalibrationRecording.Trigger.RemainingPreparationTimeZero);
            }

            this.ContractionProgress = 0;
            this.RemainingRecTime = this.calibrationService.RecordingTime / 10f;

            // This final assignment decides the timer: it is off whenever PreparationTime is 0 or
            // less, even after the Paused branch above turned it on.
            this.preparationTimer.IsEnabled = this.calibrationService.PreparationTime > 0;
        }

        private void StartRecording()
        {
        }

        /// <summary>
        /// The contraction bar spans 4 seconds of recording: 1 second left gives 1 - 1/4 = 0.75,
        /// and 4 seconds left gives 0. The time label is seconds divided by 10, so 1 second shows
        /// as 0.1.
        /// </summary>
        private void UpdateRecordProgress(TimeSpan remainingRecordingTime)
        {
            this.ContractionProgress = (float)(1 - (remainingRecordingTime.TotalSeconds / 4));
            this.RemainingRecTime = (float)(remainingRecordingTime.TotalSeconds / 10);
        }

        /// <summary>
        /// Called for every device frame. The current state decides which device values can move
        /// the machine on; after that, every frame updates the plot data and the times.
        /// </summary>
        private async void MyoPlusMaster_OnMyoSignalsReceived(
            object sender,
            float[] myoSignals,
            TimeSpan remainingRecordingTime,
            TimeSpan remainingPreparationTime,
            byte electrodeSignalNoiseMask,
            byte activeElectrodes,
            byte remainingClassesToRecord)
        {
            this.i++;

            switch (this.stateMachine.State)
            {
                case CalibrationRecording.State.Idle:
                    break;
                case CalibrationRecording.State.Starting:
                    // In Starting, the first frame that reports classes still to record moves the
                    // machine into the recording cycle.
                    if (remainingClassesToRecord > 0)
                    {
                        await this.stateMachine.FireAsync(
                            CalibrationRecording.Trigger.RemainingClassesToRecordNotZero);
                    }

                    break;
                case CalibrationRecording.State.Prepare:
                    if (remainingPreparationTime.TotalSeconds <= 0)
                    {
                        this.stateMachine.Fire(CalibrationRecording.Trigger.RemainingPreparationTimeZero);
                    }

                    break;
                case CalibrationRecording.State.Recording:
                    // Zero remaining classes ends the calibration. Otherwise, preparation time
                    // reappearing means the device has moved on to the next class's preparation;
                    // if there is none, the contraction progress is updated.
                    if (remainingClassesToRecord == 0)
                    {
                        await this.stateMachine.FireAsync(
                            CalibrationRecording.Trigger.RemainingClassesToRecordZero);
                    }
                    else
                    {
                        if (remainingPreparationTime.TotalSeconds > 0)
                        {
                            await this.stateMachine.FireAsync(
                                CalibrationRecording.Trigger.RemainingPreparationTimeNotZero);
                        }
                        else
                        {
                            this.UpdateRecordProgress(remainingRecordingTime);
                        }
                    }

                    break;
            }

            // The frame's signals are normalized by the device service before plotting, and the
            // reference is replaced rather than changed in place.
            this.signalsInVolt = this.deviceService.NormalizeCurve(myoSignals);
            this.RaisePropertyChanged(nameof(this.Signals));
            // These raw second values are published on every frame, in every state, and replace
            // the scaled values set earlier in the same frame.
            this.RemainingRecTime = (float)remainingRecordingTime.TotalSeconds;
            this.RemainingPrepTime = (float)remainingPreparationTime.TotalSeconds;
        }

        private void MyoPlusMaster_OnRecognizedMotionClassChanged(
            object sender,
            byte previousmotionclassid,
            byte newmotionclassid)
        {
            if (!this.listenToChangedMotionClasses)
            {
                return;
            }

            // The index is read from the device's current recognition rather than from the event
            // arguments, then all bindings are refreshed so the motion class label follows.
            this.CurrentMotionClassIndex = this.deviceService.Driver.Prosthesis.MyoPlusMaster.CurrentlyRecognizedMotionClassId;
            this.RaisePropertyChanged(string.Empty);
        }
    }
}
