/*
 * Runs the operator-side calibration recording screen for one basis-set entry. On each resume it
 * builds a new Recording from the set that the calibration service has selected and passes it to a
 * nested CalibrationRecordingViewModel. That child receives CalibrationFinished as a callback. The
 * callback stores the recording on the device and drives the child's state machine to error or
 * success. On success it also adds the recording to the prosthesis basis set, rebuilds the
 * classifier and lets the user choose where to navigate next. Suspending, or a driver
 * re-initialization reported by the base class, suspends the child; the latter also navigates
 * back.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    using MELTAZA.LANLEBEX.Core.Trace;

    /// <summary>
    /// The base class gets the navigation extension, device, dispatcher, trace and dialog services
    /// and calls OnDriverInitialized on this class.
    /// </summary>
    public class OTCalibrationViewModel : ReconnectionBaseViewModel
    {
        private readonly IAppStateService appStateService;
        private readonly string calibrationErrorTooManyRecordings;
        private readonly ICalibrationService calibrationService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBDialogService dialogService;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Used as a format string, with Set as its only argument, for the loader shown while a
        /// calibration is being stored.
        /// </summary>
        private readonly string finalizeText;
        private readonly string hintText;
        private readonly IOBNavigationService navigationService;
        private readonly string stringOk;
        private readonly string calibrationError;
        private readonly string calibrationFailed;
        private readonly string msgBasissetOptionsTitle;
        private readonly string msgBasissetOptionsMessage;
        private readonly string msgBasissetOptionsAddRecording;
        private readonly string msgBasissetOptionsShowSpiderPlot;

        public OTCalibrationViewModel(IDispatcherService dispatcherService,
                                      IMyonicDeviceService deviceService,
                                      IAppStateService appStateService,
                                      ICalibrationService calibrationService,
                                      IUserManagementService userManagementService,
                                      IOBNavigationService navigationService,
                                      ITranslationService translationService,
                                      IOBDialogService dialogService,
                                      INavigationServiceExtension navigationServiceExtension,
                                      ITrace trace)
            : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.dispatcherService = dispatcherService;
            this.deviceService = deviceService;
            this.appStateService = appStateService;
            this.calibrationService = calibrationService;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            // CalibrationFinished is private and is referenced only here, so the storing and
            // navigation logic runs only when the child invokes this delegate.
            this.CalibrationRecordingViewModel = new CalibrationRecordingViewModel(deviceService,
                                                                                   calibrationService,
                                                                                   dialogService,
                                                                                   dispatcherService,
                                                                                   navigationService,
                                                                                   translationService,
                                                                                   userManagementService,
                                                                                   appStateService,
                                                                                   trace,
                                                                                   CalibrationFinished);

            // All texts are translated once here, so a language change after construction does not
            // reach this view model.
            this.stringOk = translationService.Translate("stringOK");
            this.finalizeText = translationService.Translate("finalizingOTCalibration");
            this.hintText = translationService.Translate("connecting_dialog_detail");
            this.calibrationError = translationService.Translate("calibration_error");
            this.calibrationFailed = translationService.Translate("calibration_failed");
            this.calibrationErrorTooManyRecordings = translationService.Translate("calibration_error_too_many_recordings");

            this.msgBasissetOptionsTitle = translationService.Translate("msg_BasissetOptions_Title");
            this.msgBasissetOptionsMessage = translationService.Translate("msg_BasissetOptions_Message");
            this.msgBasissetOptionsAddRecording = translationService.Translate("msg_BasissetOptions_AddRecording");
            this.msgBasissetOptionsShowSpiderPlot = translationService.Translate("msg_BasissetOptions_ShowSpiderPlot");
        }

        public CalibrationRecordingViewModel CalibrationRecordingViewModel { get; }

        /// <summary>
        /// Read only when formatting the finalizing text; it stays 0 unless a caller assigns it.
        /// </summary>
        public int Set { get; set; }

        /// <summary>
        /// Because this is async void, the base class cannot await it. Navigation back happens only
        /// after the child has finished suspending.
        /// </summary>
        protected override async void OnDriverInitialized()
        {
            await this.CalibrationRecordingViewModel.OnSuspend();
            this.dispatcherService.InvokeOnUiThread(() => { this.navigationService.GoBack(); });
        }

        public override void OnResume()
        {
            base.OnResume();
            // A fresh Recording is created on every resume. The rotation flag is negated, so
            // RotationIsDeactivated = true passes false to GetMovementPatternsForRecording, and
            // false passes true.
            var recording = new Recording(this.calibrationService.GetHandPositionForSelectedSetToCalibrate(),
                                          BasicSet.GetMovementPatternsForRecording(!this.deviceService.Driver.Prosthesis.MyoPlusMaster
                                                                                                      .TransparentMemory
                                                                                                      .CustomInformation
                                                                                                      .RotationIsDeactivated),
                                          this.calibrationService.SelectedSetToCalibrateIndex,
                                          Issuer.OT);
            // The child starts working on this recording; CurrentRecording later refers to what
            // CalibrationFinished stores.
            this.CalibrationRecordingViewModel.OnResume(recording);
        }

        public override async void OnSuspend()
        {
            // The base runs first. The loader is then hidden so that a finalizing loader does not
            // outlive the page. The child is suspended last.
            base.OnSuspend();
            this.HideLoader();
            await this.CalibrationRecordingViewModel.OnSuspend();
        }

        /// <summary>
        /// Order of steps: stop the child's motion-class listening, show the loader, store, hide
        /// the loader, then branch on ErrorCode. Each branch fires a state-machine trigger before
        /// showing its dialog, and each branch ends in exactly one navigation.
        /// </summary>
        private async Task CalibrationFinished()
        {
            trace.LogInfo("CalibrationFinished");
            // Turned off before storing starts, and never turned back on in this method.
            CalibrationRecordingViewModel.listenToChangedMotionClasses = false;
            this.ShowLoader(string.Format(this.finalizeText, this.Set), this.hintText); // Display some dialog while storing the calibration

            trace.LogInfo($"Storing CalibrationAsync Position:{CalibrationRecordingViewModel.CurrentRecording.Position} HandPosition:{CalibrationRecordingViewModel.CurrentRecording.HandPosition}");

            // store the recording as a calibration on the device
            TaskResult calibrationResult = await this.calibrationService.StoreCalibrationAsync(
                CalibrationRecordingViewModel.CurrentRecording);

            trace.LogInfo($"Stored CalibrationAsync Result:{calibrationResult.ResultType} Id:{CalibrationRecordingViewModel.CurrentRecording.Id}");

            // Only ErrorCode selects the branch; ResultType is only logged. For example, ErrorCode
            // 0 takes the success path and any other value takes the error path.
            int errorCode = calibrationResult.ErrorCode;
            // The loader is hidden before any dialog appears, so the two never overlap.
            this.HideLoader();

            if (errorCode != 0)
            {
                // FinishedWithError fires first; Reset fires only after the user has dismissed the
                // dialog. The method then falls through to the final GoBack.
                this.CalibrationRecordingViewModel.stateMachine.Fire(CalibrationRecording.Trigger.FinishedWithError);

                await DialogServiceExtension.ShowInfoDialog(
                    this.dialogService,
                    this.calibrationFailed,
                    this.calibrationError,
                    this.stringOk,
                    true,
                    true,
                    0.8);

                this.CalibrationRecordingViewModel.stateMachine.Fire(CalibrationRecording.Trigger.Reset);
            }
            else
            {
                this.CalibrationRecordingViewModel.stateMachine.Fire(CalibrationRecording.Trigger.FinishedSuccessful);

                // The cast below requires the device's BasicSet to be a CalibrationSet; any other
                // type throws InvalidCastException before the classifier update.
                trace.LogInfo($"Add recording to basis set Position:{CalibrationRecordingViewModel.CurrentRecording.Position} HandPosition:{CalibrationRecordingViewModel.CurrentRecording.HandPosition}");

                ((CalibrationSet)this.deviceService.Driver.Prosthesis.MyoPlusMaster.BasicSet).AddRecording(
                    CalibrationRecordingViewModel.CurrentRecording);
                // Runs only after the calibration has been stored on the device and added to the
                // local basis set; neither step is undone if this call fails.
                TaskResult taskResult = await this.deviceService.UpdateClassifierAsync();

                // On failure the user sees a fixed-text info dialog, the page navigates back, and
                // the option dialog is skipped.
                if (!(taskResult.IsSuccess))
                {
                    await DialogServiceExtension.ShowInfoDialog(
                        this.dialogService,
                        $"Dummy fehler",
                        "Speichern hat funktionioert aber ein neuer klassifier wurde nicht erstellt.",
                        this.stringOk,
                        true,
                        true,
                        0.8);
                    this.dispatcherService.InvokeOnUiThread(() => { this.navigationService.GoBack(); });
                    return;
                }

                // ShowSpiderPlot is passed as the first button and AddRecording as the second.
                var result = await DialogServiceExtension.ShowConfirmDialog(
                    this.dialogService,
                    this.msgBasissetOptionsTitle,
                    new System.Collections.Generic.List<string> { this.msgBasissetOptionsMessage },
                    this.msgBasissetOptionsShowSpiderPlot,
                    this.msgBasissetOptionsAddRecording,
                                                       true);
                // Button2 (AddRecording) goes back. Any other result, including the first button,
                // opens "User Training".
                if (result == DialogResult.Button2)
                {
                    this.dispatcherService.InvokeOnUiThread(() => { this.navigationService.GoBack(); });
                }
                else
                {
                    this.dispatcherService.InvokeOnUiThread(async () => { await this.navigationService.NavigateTo("User Training"); });
                }

                // Prevents the success path from also reaching the GoBack below, so exactly one
                // navigation happens.
                return;
            }

            // Reached only from the error branch, after the state machine has been reset.
            this.dispatcherService.InvokeOnUiThread(() => { this.navigationService.GoBack(); });
        }
    }
}
