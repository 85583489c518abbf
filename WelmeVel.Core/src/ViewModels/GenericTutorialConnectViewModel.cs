/*
 * Drives a connection screen: when started, it asks the device driver to connect to a terminal
 * device and polls until a prosthesis hand reports its firmware version and initializes, while a
 * one-second timer counts down from 15. OnResume resets the screen texts and re-evaluates whether
 * the start command is enabled. StartCounter switches to the connecting state and launches both
 * the connect call and the polling loop. Each timer tick updates the countdown and either restores
 * the initial screen on timeout or, once a hand is attached, stops everything and navigates to
 * "User Training".
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Vienna.Core.Services;

namespace WelmeVel.Core.ViewModels
{
    public class GenericTutorialConnectViewModel : ReconnectionBaseViewModel
    {
        private readonly IMyonicDeviceService deviceService;
        private readonly IOBNavigationService navigationService;
        private readonly ITranslationService translationService;
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// Countdown start in timer ticks; with the 1000 ms interval below this is 15 seconds.
        /// </summary>
        private const int COUNTER = 15;
        private readonly System.Timers.Timer timer = new System.Timers.Timer(1000);
        /// <summary>
        /// Static, so it is shared by every instance of this view model; it is reset by OnResume
        /// and StartCounter and decremented by each timer tick.
        /// </summary>
        private static int countDown;
        private const byte TIMER_INTERVAL_IN100_MS = 150;
        /// <summary>
        /// Replaced on each StartCountdown after the previous source is cancelled, so only the
        /// latest polling loop keeps running.
        /// </summary>
        private CancellationTokenSource checkForProthesisHandCancellationTokenSource;
        private ICommand closePageCommand;
        private string countDownText;
        private bool infoIconTextIsVisible = true;
        private string infoIconText;
        private bool isConnecting;
        /// <summary>
        /// Written by the polling loop and read by the timer tick; StartCounter resets it to false
        /// before a new attempt.
        /// </summary>
        private bool prothesisHandAttached;
        private string title;
        private string titleImage;

        public GenericTutorialConnectViewModel(ITrace trace, IOBNavigationService navigationService,
            IMyonicDeviceService deviceService, ITranslationService translationService, IDispatcherService dispatcherService, INavigationServiceExtension navigationServiceExtension, IOBDialogService dialogService) : base(navigationServiceExtension, deviceService, dispatcherService, trace, dialogService)
        {
            this.navigationService = navigationService;
            this.deviceService = deviceService;
            this.translationService = translationService;
            this.dispatcherService = dispatcherService;
            // The command is enabled only while the driver is initialized. This is not re-queried
            // automatically, which is why OnResume raises CanExecuteChanged.
            StartCounterCommand =
                new RelayCommand(StartCounter, CanConnect);
        }

        public ICommand ClosePageCommand
        {
            get
            {
                // Created lazily on first access and then cached. Exceptions thrown by CloseDialog
                // are routed to DebugExceptionHelper.OnException.
                return closePageCommand ?? (closePageCommand =
                    new AsyncCommand(CloseDialog, null,
                        DebugExceptionHelper.OnException));
            }
        }

        public string CountDownText
        {
            get => countDownText;
            set => Set(ref countDownText, value);
        }


        public string InfoIconText
        {
            get => infoIconText;
            set => Set(ref infoIconText, value);
        }

        public bool InfoIconTextIsVisible
        {
            get => infoIconTextIsVisible;
            set => Set(ref infoIconTextIsVisible, value);
        }

        public bool IsConnecting
        {
            get => isConnecting;
            set => Set(ref isConnecting, value);
        }

        private bool CanConnect()
        {
            return deviceService.Driver.IsInitialized;
        }

        public RelayCommand StartCounterCommand { get; }
   

        public string Title
        {
            get => title;
            set => Set(ref title, value);
        }

        public string TitleImage
        {
            get => titleImage;
            set => Set(ref titleImage, value);
        }

        public async Task CloseDialog()
        {
            // The loop and timer are stopped before navigating, so a pending tick cannot trigger a
            // second navigation.
            StopCheckForProthesisHandLoop();
            StopCountDown();
            await navigationService.NavigateTo("User Training");
        }

        public override void OnResume()
        {
            base.OnResume();
            // Raised through the dispatcher so controls bound to the command refresh on the UI
            // thread.
            dispatcherService.InvokeOnUiThread(() => { StartCounterCommand.RaiseCanExecuteChanged(); });
            countDown = COUNTER;
            CountDownText = $" {countDown} seconds";
            IsConnecting = false;
            InfoIconTextIsVisible = true;
            Title = translationService.Translate("tutorial_myocuff_establish_connection");
            InfoIconText =  translationService.Translate("tutorial_myocuff_establish_connection_info_text");
            TitleImage = "Konus_mit_Manschette_Freigestellt.png";
        }

        public override void OnSuspend()
        {
            base.OnSuspend();
            StopCheckForProthesisHandLoop();
            StopCountDown();
        }

        /// <summary>
        /// Runs fire-and-forget. Each pass awaits the firmware query, and only a successful query
        /// leads to InitializeAsync. The loop ends when initialization succeeds or the token is
        /// cancelled.
        /// </summary>
        private async void CheckForProthesisHand(CancellationToken token)
        {
            while (!prothesisHandAttached && !token.IsCancellationRequested)
            {
                var taskResult = await deviceService.Driver.Prosthesis.GetAttachedProsthesisHandFirmwareVersionAsync();

                if (taskResult.ResultType == TaskResultType.Success)
                {
                    var initSuccess = await deviceService.Driver.Prosthesis.InitializeAsync();

                    if (initSuccess)
                    {
                        prothesisHandAttached = true;
                    }
                }
            }
        }

        private async Task ConnectToTerminalDevice()
        {
            await deviceService.Driver.Prosthesis.ConnectToTerminalDeviceAsync(TIMER_INTERVAL_IN100_MS);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. Starting from 15, the ticks
        /// show 14, 13 and so on; the fifteenth tick reaches 0.
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            countDown--;
            CountDownText = $"{countDown} seconds";

            // Timeout without a hand stops the attempt and restores the texts shown before
            // StartCounter, letting the user retry.
            if (!prothesisHandAttached && countDown <= 0)
            {
                StopCountDown();
                StopCheckForProthesisHandLoop();
                IsConnecting = false;
                InfoIconTextIsVisible = true;
                Title = translationService.Translate("tutorial_myocuff_establish_connection");
                TitleImage = "Konus_mit_Manschette_Freigestellt.png";
            }

            // Checked independently of the timeout branch, which requires no hand, so at most one
            // of the two branches runs per tick. Navigation is marshalled to the UI thread.
            if (prothesisHandAttached)
            {
                StopCountDown();
                StopCheckForProthesisHandLoop();

                dispatcherService.InvokeOnUiThread(() => { navigationService.NavigateTo("User Training"); });
            }
        }

        private void StartCountdown()
        {
            // StopCountDown removes this handler, so each start/stop pair leaves at most one
            // subscription and one tick per second.
            timer.Elapsed += OnTimedEvent;
            timer.AutoReset = true;
            timer.Enabled = true;

            // Cancels any earlier loop before creating the new token source.
            StopCheckForProthesisHandLoop();
            checkForProthesisHandCancellationTokenSource = new CancellationTokenSource();
            CheckForProthesisHand(checkForProthesisHandCancellationTokenSource.Token);
        }
   
        private void StartCounter()
        {
            if (deviceService != null)
            {
                IsConnecting = true;
                InfoIconTextIsVisible = false;
                countDown = COUNTER;
                CountDownText = $"{countDown} seconds";
                Title = translationService.Translate("tutorial_myocuff_establish_connection_text");
                TitleImage = "Turn_battery_on.png";
                prothesisHandAttached = false;
                // The connect request is not awaited; its exceptions go to OnException, and the
                // polling loop starts alongside it.
                ConnectToTerminalDevice().SafeFireAndForget(DebugExceptionHelper.OnException);
                StartCountdown();
            }
        }

        private void StopCheckForProthesisHandLoop()
        {
            checkForProthesisHandCancellationTokenSource?.Cancel();
        }

        private void StopCountDown()
        {
            // The timer is disabled before unsubscribing, so the timer itself is reused on the
            // next start.
            timer.Enabled = false;
            timer.Elapsed -= OnTimedEvent;
        }
    }
}
