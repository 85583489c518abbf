/*
 * Runs one user calibration recording and then saves it. A nested CalibrationRecordingViewModel
 * does the recording, and this class handles the finish step through the private
 * CalibrationFinished callback. OnResume builds a new user Recording from the movements chosen in
 * calibrationService.DesiredMovements. When recording finishes, the calibration is stored, the
 * recording is added to the user set and the classifier is rebuilt. On success the recording state
 * machine fires FinishedSuccessful. On failure it fires FinishedWithError, the user sees an error
 * dialog, and then it fires Reset. Every finish path, and every driver reinitialization, ends by
 * navigating back on the UI thread.
 */
using System;
using WelmeVel.Core.Helper;
using WelmeVel.Core.ViewModels.CalibrationRecording;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.Prosthesis;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;
using BrivaNex.Enumerations;

namespace WelmeVel.Core.ViewModels
{
    public class UserCalibrationViewModel : ReconnectionBaseViewModel
    {
        private readonly IAppStateService appStateService;

        private readonly string calibrationError;

        private readonly string calibrationFailed;

        private readonly ICalibrationService calibrationService;

        private readonly IMyonicDeviceService deviceService;

        private readonly IDispatcherService dispatcherService;

        private readonly IOBDialogService dlgDialogService;

        private readonly string finalizeText;

        private readonly IOBNavigationService navigationService;

        private readonly string stringOk;

        public UserCalibrationViewModel(
            IDispatcherService dispatcherService,
            IAppStateService appStateService,
            IUserManagementService userManagementService,
            ICalibrationService calibrationService,
            IMyonicDeviceService deviceService,
            IOBDialogService dialogService,
            ITranslationService translationService,
            IOBNavigationService navigationService,
            INavigationServiceExtension navigationServiceExtension,
            ITrace trace) : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.dispatcherService = dispatcherService;

            this.appStateService = appStateService;

            this.calibrationService = calibrationService;

            this.deviceService = deviceService;

            this.navigationService = navigationService;

            dlgDialogService = dialogService;

            // CalibrationFinished is private, so passing it here gives the recording view model
            // its only route to the finish logic shown in this class.
            CalibrationRecordingViewModel = new CalibrationRecordingViewModel(deviceService, calibrationService,
                dialogService, dispatcherService, navigationService, translationService, userManagementService,
                appStateService, trace, CalibrationFinished);

            // These dialog and loader texts are translated once at construction and reused by
            // every later CalibrationFinished run.
            finalizeText = translationService.Translate("finalizingCalibration");
            stringOk = translationService.Translate("stringOK");
            calibrationError = translationService.Translate("calibration_error");
            calibrationFailed = translationService.Translate("calibration_failed");
        }

        public CalibrationRecordingViewModel CalibrationRecordingViewModel { get; set; }

        /// <summary>
        /// The recording is suspended before navigating back, so the recording view model is
        /// stopped before the screen is left.
        /// </summary>
        protected override async void OnDriverInitialized()
        {
            await CalibrationRecordingViewModel.OnSuspend();
            dispatcherService.InvokeOnUiThread(() => navigationService.GoBack());
        }

        private async Task CalibrationFinished()
        {
            trace.LogInfo("[>>Finishing<<]Finishing calibration.");
            // Turned off before the loader appears and before the store and classifier steps run.
            CalibrationRecordingViewModel.listenToChangedMotionClasses = false;

            ShowLoader(finalizeText);

            var storeResult = await calibrationService.StoreCalibrationAsync(CalibrationRecordingViewModel.CurrentRecording);
            trace.LogInfo($"[>>Finishing<<]StoreCalibrationAsync-Result = {storeResult.ResultType}");
            // When storing fails, the recording is never added to the user set, so nothing has to
            // be rolled back. The error is logged, tracked through App Center, and the state
            // machine moves to FinishedWithError. Reset fires only after the user dismisses the
            // dialog.
            if (!storeResult.IsSuccess)
            {
                trace.LogInfo($"[>>Finishing-UserCalibration<<]StoreCalibrationAsync-Error = {storeResult.ErrorCode}");
                Crashes.TrackError(
                    new Exception($"[>>Finishing-UserCalibration<<]StoreCalibrationAsync-Error = {storeResult.ErrorCode}"));

                CalibrationRecordingViewModel.stateMachine
                    .Fire(CalibrationRecording.Trigger.FinishedWithError);

                await dlgDialogService.ShowInfoDialog(calibrationFailed, calibrationError, stringOk);
                HideLoader();
                CalibrationRecordingViewModel.stateMachine
                    .Fire(CalibrationRecording.Trigger.Reset);
                dispatcherService.InvokeOnUiThread(() => navigationService.GoBack());
            }
            else
            {
                // The recording is added to the user set before the classifier is rebuilt. If the
                // rebuild fails, the branch below removes the recording from the set and deletes
                // it from the device, which returns the user set to its earlier contents.
                deviceService.Driver.Prosthesis.MyoPlusMaster.UserSet.AddRecording(CalibrationRecordingViewModel
                    .CurrentRecording);

                // Create a new classifier
                var result = await deviceService.UpdateClassifierAsync();
                // This check compares ResultType with Success, whereas the store step above uses
                // IsSuccess.
                if (result.ResultType != TaskResultType.Success)
                {
                    CalibrationRecordingViewModel.stateMachine
                        .Fire(CalibrationRecording.Trigger.FinishedWithError);

                    trace.LogInfo($"[>>Finishing-UserCalibration<<]Create**SetAsync-Error = {result.ErrorCode}");
                    Crashes.TrackError(new Exception($"[>>Finishing-UserCalibration<<]Create**SetAsync-Error = {result.ErrorCode}"));

                    deviceService.Driver.Prosthesis.MyoPlusMaster.UserSet.RemoveRecording(
                        CalibrationRecordingViewModel.CurrentRecording);

                    // DeleteRecordingsAsync takes a sequence of ids, so the single id is wrapped
                    // in an array.
                    await deviceService.Driver.Prosthesis.MyoPlusMaster.DeleteRecordingsAsync(new int[]
                    {
                        CalibrationRecordingViewModel.CurrentRecording.Id
                    });
                    await dlgDialogService.ShowInfoDialog(calibrationFailed, calibrationError, stringOk);
                    CalibrationRecordingViewModel.stateMachine
                        .Fire(CalibrationRecording.Trigger.Reset);
                }
                else
                {
                    CalibrationRecordingViewModel.stateMachine
                        .Fire(CalibrationRecording.Trigger.FinishedSuccessful);
                }

                // Both outcomes of the classifier step hide the loader and go back. On failure
                // this happens only after the error dialog has closed.
                HideLoader();
                dispatcherService.InvokeOnUiThread(() => navigationService.GoBack());
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // A new recording is built on every resume from the current DesiredMovements. The
            // overview screen may clear that set in its own OnResume unless the remember-selection
            // option is on.
            var recording
                = new Recording(HandPosition.Dummy, calibrationService.DesiredMovements, 0, Issuer.User);
            CalibrationRecordingViewModel.OnResume(recording);
        }

        public override async void OnSuspend()
        {
            base.OnSuspend();
            // The loader is hidden first, so one left by an unfinished CalibrationFinished is
            // removed before the recording view model suspends.
            HideLoader();
            await CalibrationRecordingViewModel.OnSuspend();
        }
    }
}
