using System;
using System.Threading;
using MELTAZA.LANLEBEX.Core.Timer;
using Xunit;

namespace WelmeVel.Tests.Core
{
    public class TimerTests
    {
        [Fact]
        public void OBTimerElapsesWhileEnabledAndStopsWhenDisabled()
        {
            var timer = new OBTimer { Interval = TimeSpan.FromMilliseconds(20) };
            var ticks = 0;
            var ticked = new ManualResetEventSlim();
            timer.Elapsed += (s, e) => { if (Interlocked.Increment(ref ticks) == 3) ticked.Set(); };

            timer.IsEnabled = true;
            Assert.True(ticked.Wait(TimeSpan.FromSeconds(5)));
            timer.Reset();
            Assert.True(timer.IsEnabled);
            timer.IsEnabled = false;

            Thread.Sleep(60);
            var stopped = Volatile.Read(ref ticks);
            Thread.Sleep(100);
            Assert.Equal(stopped, Volatile.Read(ref ticks));
        }

        [Fact]
        public void OBTimerResetRestartsTheInterval()
        {
            var timer = new OBTimer { Interval = TimeSpan.FromMilliseconds(300) };
            var ticks = 0;
            timer.Elapsed += (s, e) => Interlocked.Increment(ref ticks);

            timer.IsEnabled = true;
            for (var i = 0; i < 4; i++)
            {
                Thread.Sleep(150);
                timer.Reset();
            }

            Assert.Equal(0, Volatile.Read(ref ticks));
            timer.IsEnabled = false;
        }
    }
}
