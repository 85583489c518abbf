/*
 * Lets the user connect to a table-top prosthesis and shows a live countdown on the button while
 * the connection attempt runs. A click starts the asynchronous connect call and keeps it in
 * connectTask, then starts a 450 ms timer. On each tick the timer either updates the button label
 * or, once the call has finished or the count runs out, stops itself, restores the button and
 * navigates to "User Training" on success. connectTask must be set before the timer starts,
 * because the tick handler reads it.
 */
using WelmeVel.Core.Services;
using BrivaNex.TaskHandling;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Timer;
using MELTAZA.LANLEBEX.Core.Trace;
using System;
using System.Threading.Tasks;
using System.Timers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Ioc;

namespace WelmeVel.Views.BraceMode
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BraceModeView : BasicView
    {
        private readonly OBTimer countDownConnectionTimer;
        private int countDownValue;
        /// <summary>
        /// Passed to the connect call and also read as tenths of a second in CountDownStart, so 150
        /// gives 15 s.
        /// </summary>
        private static readonly byte TIMER_INTERVAL_IN100ms = 150;
        private string hstring;
        private readonly IOBNavigationService navigationService;
        private ITrace trace;

        public BraceModeView ()
        {

            InitializeComponent ();
            navigationService = SimpleIoc.Default.GetInstance<IOBNavigationService>();
            deviceService = SimpleIoc.Default.GetInstance<IMyonicDeviceService>();
            countDownConnectionTimer = new OBTimer();
            trace = SimpleIoc.Default.GetInstance<ITrace>();
        }

        /// <summary>
        /// Set while a connection attempt and its countdown are running, so further clicks are
        /// ignored.
        /// </summary>
        private bool buttonConnectionPending = false;

        private Task<TaskResult> connectTask;

        private IMyonicDeviceService deviceService = null;

        /// <summary>
        /// Methode CountDownStart startet Timer.
        /// </summary>
        private void CountDownStart()
        {
            countDownConnectionTimer.Interval = new TimeSpan(0, 0, 0, 0, 450);
            // Subscribed on each start and removed when the countdown ends, so only one handler
            // stays attached.
            countDownConnectionTimer.Elapsed += new EventHandler<ElapsedEventArgs>(CountTimeoutTimerElapsed);
            countDownConnectionTimer.IsEnabled = true;
            // 150 / 10 = 15 s, and 15 / 0.45 ≈ 33.3, which rounds to 33 ticks of 450 ms, about
            // 14.85 s.
            countDownValue = (int) Math.Round(TIMER_INTERVAL_IN100ms / 10d / 0.45);
            // The original label is saved before the countdown overwrites it, so it can be
            // restored later.
            buText = controlConnect2TableTopProsthesisButton.Text;
        }

        string buText = "";

        private void CountTimeoutTimerElapsed(Object sender, EventArgs e)
        {
            // The prosthesis is present once the connect call has been answered with success.
            bool prosthesisPresend = connectTask.Status == TaskStatus.RanToCompletion
                && connectTask.Result.ResultType == TaskResultType.Success;

            // The countdown goes on while the connect call has no answer. Post-decrement tests the
            // value before decrementing, so with 33 the first label shows 32 * 0.45 = 14.4,
            // truncated to 14 s.
            if (!connectTask.IsCompleted && countDownValue-- > 0)
            {
                // The label shows the saved text, "...", and the whole seconds left.
                hstring = String.Format (" {0}...{1:D} s", buText, (int) (countDownValue * 0.45));

                Device.BeginInvokeOnMainThread(() =>
                {
                    controlConnect2TableTopProsthesisButton.Text = hstring;
                });

                return;
            }

            countDownConnectionTimer.Reset();
            countDownConnectionTimer.IsEnabled = false;
            // A new delegate for the same method on this instance compares equal, so this removes
            // the subscription added in CountDownStart.
            countDownConnectionTimer.Elapsed -= new EventHandler<ElapsedEventArgs>(CountTimeoutTimerElapsed);


            // Cleared before the button is re-enabled, so the next click is accepted.
            buttonConnectionPending = false;
            Device.BeginInvokeOnMainThread(() =>
            {
                controlConnect2TableTopProsthesisButton.Text = buText;
                controlConnect2TableTopProsthesisButton.IsEnabled = true;

                // Navigation happens only if the connect call succeeded.
                if (prosthesisPresend)
                {
                    this.navigationService.NavigateTo("User Training");
                }
            });
        }


        private void Connect2TableTopProsthesisButton_Clicked(object sender, EventArgs e)
        {
            if (true == buttonConnectionPending)
            {
                return;
            }

            controlConnect2TableTopProsthesisButton.IsEnabled = false;

            buttonConnectionPending = true;


            if (deviceService != null)
            {
                // connectTask must be assigned before CountDownStart, because the tick handler
                // reads its status.
                connectTask = deviceService.Driver.Prosthesis.ConnectToTerminalDeviceAsync(TIMER_INTERVAL_IN100ms);//cancel after 15 sec

                CountDownStart();

            }
        }
    }
}
