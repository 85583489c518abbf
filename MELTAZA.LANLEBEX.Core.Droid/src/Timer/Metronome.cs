/*
 * Wraps a System.Timers.Timer so that each of its ticks is raised again as an Elapsing event
 * carrying the tick's signal time. Run sets the interval and starts ticking, and HoldOn stops it.
 * Disposal detaches the handler and releases the timer, after which Run and HoldOn do nothing.
 */
using System;
using System.Timers;

namespace MELTAZA.LANLEBEX.Core.Droid.Timer
{
    using Core.Timer;
    using Core.Utilities;

    internal sealed class Metronome : IMetronome
    {
        //// Members

        public event EventHandler<ElapsingEventArgs> Elapsing;

        private System.Timers.Timer Timer { get; } = new System.Timers.Timer();

        //// Construction

        public Metronome()
        {
            Timer.Elapsed += Timer_Elapsed;
        }

        ~Metronome()
        {
            Dispose(false);
        }

        //// Implementation of IDisposedAware

        public bool IsDisposed { get; private set; }

        //// Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The explicit Dispose() passes true and the finalizer passes false, so only the explicit
        /// path stops and unhooks the timer.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (isDisposing)
            {
                Timer.Stop();

                Timer.Elapsed -= Timer_Elapsed;

                Timer.Close();
            }

            Timer.Dispose();

            IsDisposed = true;
        }

        //// Implementation of IMetronome

        public void HoldOn()
        {
            if (IsDisposed)
            {
                return;
            }

            Timer.Stop();
        }

        private void RaiseElapsing(DateTime signalTime)
        {
            Elapsing?.Invoke(this, new ElapsingEventArgs(signalTime));
        }

        public void Run(TimeSpan interval)
        {
            // Only an exactly zero span is rejected, and the check runs before the disposed check.
            // A negative span passes here, and Duration() makes it positive, so -2 s becomes 2000
            // ms.
            if (interval.Equals(TimeSpan.Zero))
            {
                throw new ArgumentException("The duration of the elapsing-interval must exceed 0 seconds", nameof(interval));
            }

            if (IsDisposed)
            {
                return;
            }

            Timer.Interval = interval.Duration().TotalMilliseconds;

            Timer.Start();
        }

        //// Event handlers

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Falls back to the current local time when no event args are supplied.
            RaiseElapsing(e?.SignalTime ?? DateTime.Now);
        }
    }
}
