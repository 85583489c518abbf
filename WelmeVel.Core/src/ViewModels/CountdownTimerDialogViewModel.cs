/*
 * Drives a dialog that counts down from 30, updating a translated countdown text once per second
 * and setting Result to Timeout when it reaches zero. SetupDialog resets the state and starts a
 * background loop. That loop waits one second per pass and runs each decrement on the UI thread
 * through the dispatcher. App sleep and resume events, subscribed in the constructor, stop the
 * loop and then start a new one that carries on from the current count. Start and stop share one
 * cancellation token source: starting cancels any previous one first, and stopping cancels and
 * clears it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;

namespace   WelmeVel.Core.ViewModels
{
    public class CountdownTimerDialogViewModel : BaseViewModel
    {
        private const int COUNT_DOWN_START = 30;
        private const int TIME_TO_WAIT_IN_MILLISECONDS = 1000;
        private readonly IAppLifeCycleService appLifeCycleService;
        private readonly IDispatcherService dispatcherService;
        private readonly ITranslationService translationService;

        private int countDown;
        private CancellationTokenSource countDownCancellationTokenSource;

        private DialogResult? result;

        public CountdownTimerDialogViewModel(IDispatcherService dispatcherService, IAppLifeCycleService appLifeCycleService, ITrace trace, ITranslationService translationService, IOBDialogService dialogService) : base(dialogService, trace)
        {
            this.dispatcherService = dispatcherService;
            this.appLifeCycleService = appLifeCycleService;
            this.translationService = translationService;

            appLifeCycleService.AppEnteringModeResume += AppLifeCycleService_AppEnteringModeResume;
            appLifeCycleService.AppEnteringModeSleep += AppLifeCycleService_AppEnteringModeSleep;

            // Goes through the property so that CountDownText has a value before SetupDialog runs.
            CountDown = COUNT_DOWN_START;
        }

        public int CountDown
        {
            get => countDown;
            // CountDownText is derived from this value, so its change notification is raised here
            // as well.
            set
            {
                Set(ref countDown, value);
                RaisePropertyChanged(nameof(CountDownText));
            }
        }

        public string TitleImage => "Error_Cross.png";

        /// <summary>
        /// Inserts CountDown into the translated template and trims the result; a CountDown of 12
        /// fills the template's placeholder with "12".
        /// </summary>
        public string CountDownText => string.Format(translationService.Translate("lbl_login_timer_additional") , CountDown).Trim();
        public DialogResult? Result
        {
            get => result;
            set => Set(ref result, value);
        }

        /// <summary>
        /// Clearing Result to null marks the dialog as open again. The countdown is reset to 30
        /// before the loop starts.
        /// </summary>
        public virtual void SetupDialog()
        {
            Result = null;
            CountDown = COUNT_DOWN_START;
            StartCountdown();
        }

        /// <summary>
        /// Virtual so that subclasses can react to the outcome; the base class only stores it.
        /// </summary>
        protected virtual void ConcludeDialog(DialogResult dialogResult)
        {
            Result = dialogResult;
        }

        private void AppLifeCycleService_AppEnteringModeResume(object sender, EventArgs e)
        {
            ResumeCountdown();
        }

        private void AppLifeCycleService_AppEnteringModeSleep(object sender, EventArgs e)
        {
            PauseCountdown();
        }

        private void CancelDialog()
        {
            ConcludeDialog(DialogResult.Cancel);
        }

        /// <summary>
        /// Runs on the UI thread. When the count reaches zero, the loop stops and Result becomes
        /// Timeout. The backing field is then reset to 30 directly, so no change notification is
        /// raised for that reset.
        /// </summary>
        private void DecreaseCountDownCounter()
        {
            CountDown--;
            if (CountDown <= 0)
            {
                StopCountDown();
                ConcludeDialog(DialogResult.Timeout);
                countDown = COUNT_DOWN_START;
            }
        }

        private void PauseCountdown()
        {
            StopCountDown();
        }

        private void ResumeCountdown()
        {
            StartCountdown();
        }

        /// <summary>
        /// Cancels and disposes any previous token source first, so a resume or a repeated setup
        /// does not leave two loops running.
        /// </summary>
        private async void StartCountdown()
        {
            if (countDownCancellationTokenSource != null)
            {
                countDownCancellationTokenSource.Cancel();
                countDownCancellationTokenSource.Dispose();
                countDownCancellationTokenSource = null;
            }

            countDownCancellationTokenSource = new CancellationTokenSource();
            await StartCountDownTask(countDownCancellationTokenSource.Token);
        }

        /// <summary>
        /// When the token is cancelled, Task.Delay throws TaskCanceledException. The catch swallows
        /// it, and the while check then ends the loop. The token is also passed to Task.Run.
        /// </summary>
        private Task StartCountDownTask(CancellationToken token)
        {
            return Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(TIME_TO_WAIT_IN_MILLISECONDS, token);
                        dispatcherService.InvokeOnUiThread(DecreaseCountDownCounter);
                    }
                    catch (TaskCanceledException) { }
                }
            }, token);
        }

        /// <summary>
        /// Does nothing when no loop is running, so pausing twice is harmless.
        /// </summary>
        private void StopCountDown()
        {
            if (countDownCancellationTokenSource == null)
            {
                return;
            }

            countDownCancellationTokenSource.Cancel();
            countDownCancellationTokenSource.Dispose();
            countDownCancellationTokenSource = null;
        }
    }
}
