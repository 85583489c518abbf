using System;
using System.Timers;

namespace MELTAZA.LANLEBEX.Core.Timer
{
    /// <summary>
    /// Raises Elapsed every Interval while IsEnabled is true, on a pool thread.
    /// </summary>
    public class OBTimer
    {
        private readonly System.Timers.Timer timer = new System.Timers.Timer { AutoReset = true };

        public OBTimer()
        {
            timer.Elapsed += (sender, e) => Elapsed?.Invoke(this, e);
        }

        public event EventHandler<ElapsedEventArgs> Elapsed;

        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(1);

        public bool IsEnabled
        {
            get => timer.Enabled;
            set
            {
                if (value)
                {
                    timer.Interval = Interval.TotalMilliseconds;
                }

                timer.Enabled = value;
            }
        }

        /// <summary>
        /// Starts the current interval anew; a running timer keeps running.
        /// </summary>
        public void Reset()
        {
            var running = timer.Enabled;
            timer.Stop();
            if (running)
            {
                timer.Interval = Interval.TotalMilliseconds;
                timer.Start();
            }
        }
    }
}
