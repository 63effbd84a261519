/*
 * Runs AutoStopTimer and Timer against HostClock, which the constructor resets, and counts ticks
 * as the clock is advanced.
 */
using System;
using System.Windows.Threading;
using ValvaVel.Silverlight.Core;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class TimerTests
    {
        public TimerTests()
        {
            HostClock.Reset();
        }

        [Fact]
        public void AutoStopTimer_TicksOnceForEachStart()
        {
            var timer = new AutoStopTimer { Interval = TimeSpan.FromMilliseconds(100) };
            int ticks = 0;
            timer.Tick += (s, e) => ticks++;

            timer.Start();
            HostClock.Advance(TimeSpan.FromMilliseconds(90));
            Assert.Equal(0, ticks);
            // A full second spans ten intervals, yet there is one tick: the timer stops itself
            // after ticking and stays stopped until Start is called again.
            HostClock.Advance(TimeSpan.FromSeconds(1));
            Assert.Equal(1, ticks);

            timer.Start();
            HostClock.Advance(TimeSpan.FromSeconds(1));
            Assert.Equal(2, ticks);
        }

        [Fact]
        public void Timer_TicksEveryIntervalUntilStopped()
        {
            ITimer timer = new Timer { Interval = TimeSpan.FromMilliseconds(100) };
            int ticks = 0;
            // Stopping from the third tick's handler leaves 3 ticks, where a timer that kept
            // running would reach 10 within the advanced second.
            timer.Tick += (s, e) => { if (++ticks == 3) timer.Stop(); };

            timer.Start();
            HostClock.Advance(TimeSpan.FromSeconds(1));

            Assert.Equal(3, ticks);
        }
    }
}
