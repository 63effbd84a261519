/*
 * Checks DoubleAnimationHelper on the test clock: stepping each frame, landing exactly on the
 * target, and delays that take their start value when they end. It also covers replacing an
 * animation of the same object and property, zero-length animations, cancelling, and the inertial
 * interpolator. The constructor resets the clock, and xUnit makes a new instance for each test, so
 * every test starts at time zero.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using ValvaVel.Silverlight.Core.Animation;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class AnimationTests
    {
        private class Probe : DependencyObject
        {
            public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register("Value", typeof(double), typeof(Probe), new PropertyMetadata(0.0));

            public double Value
            {
                get { return (double)GetValue(ValueProperty); }
            }
        }

        public AnimationTests()
        {
            HostClock.Reset();
        }

        private static void Advance(double seconds)
        {
            HostClock.Advance(TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void Animate_MovesFrameByFrameAndEndsExactlyOnTheTargetBeforeCompleting()
        {
            var probe = new Probe();
            double valueAtCompletion = double.NaN;
            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, 0.3, 0.5, DoubleAnimationHelper.SmoothInterpolation,
                (s, e) => valueAtCompletion = ((Probe)s).Value);

            Advance(0.25);
            Assert.InRange(probe.Value, 0.01, 0.29);
            Assert.True(double.IsNaN(valueAtCompletion));

            // 0.55 s in all passes the 0.5 s duration, and the value is exactly 0.3. The
            // completion handler already sees 0.3, so the final value is set before it runs.
            Advance(0.3);
            Assert.Equal(0.3, probe.Value);
            Assert.Equal(0.3, valueAtCompletion);
        }

        [Fact]
        public void Animate_WaitsForItsDelayAndStartsFromTheValueThen()
        {
            var probe = new Probe();
            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, 10, 1.0, 0.5, DoubleAnimationHelper.LinearInterpolation);

            // The asserts fit a start at 1.0 s lasting 0.5 s. At 0.95 s the value is still the 4
            // set by hand, at 1.25 s linear halfway from 4 to 10 is 7, and by 1.75 s it sits on
            // 10.
            Advance(0.5);
            probe.SetValue(Probe.ValueProperty, 4.0);
            Advance(0.45);
            Assert.Equal(4.0, probe.Value);

            Advance(0.3);
            Assert.InRange(probe.Value, 4.5, 9.9);
            Advance(0.5);
            Assert.Equal(10, probe.Value);
        }

        [Fact]
        public void Animate_OfTheSameObjectAndPropertyReplacesTheRunningAnimation()
        {
            var probe = new Probe();
            bool firstCompleted = false, secondCompleted = false;
            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, 100, 1, null, (s, e) => firstCompleted = true);
            Advance(0.2);

            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, -5, 0.5, DoubleAnimationHelper.FastInterpolation, (s, e) => secondCompleted = true);
            // Once replaced, the first animation's completion never runs, while the second ends on
            // -5.
            Advance(2);

            Assert.Equal(-5, probe.Value);
            Assert.False(firstCompleted);
            Assert.True(secondCompleted);
        }

        [Fact]
        public void Animate_WithNoDelayAndNoDurationSetsTheValueAtOnce()
        {
            var probe = new Probe();
            bool completed = false;

            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, 2.5, 0, null, (s, e) => completed = true);

            Assert.Equal(2.5, probe.Value);
            Assert.True(completed);
        }

        [Fact]
        public void CancelAnimation_StopsWhereItIsToldAndMarksTheStop()
        {
            var probe = new Probe();
            bool insideStop = false;
            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, 50, 1, null);
            Advance(0.5);
            double reached = probe.Value;

            var watcher = new Probe();
            DependencyProperty watched = DependencyProperty.Register("Watched", typeof(double), typeof(Probe),
                new PropertyMetadata(0.0, (d, e) => insideStop = DoubleAnimationHelper.IsInsidedAnimationStop(d)));
            // The watcher has no running animation, yet cancelling still sets its value to 1. The
            // change callback sees IsInsidedAnimationStop true during that set and false
            // afterwards.
            DoubleAnimationHelper.CancelAnimation(watcher, watched, 1);
            DoubleAnimationHelper.CancelAnimation(probe, Probe.ValueProperty, reached);
            Advance(1);

            Assert.True(insideStop);
            Assert.False(DoubleAnimationHelper.IsInsidedAnimationStop(watcher));
            Assert.Equal(reached, probe.Value);
        }

        [Fact]
        public void InertialInterpolator_CoastsToAStopOrToTheEdgeItReachesFirst()
        {
            // The numbers fit a start of 10 moving at 20 per second and slowing by 10 per second
            // squared. It stops after 20/10 = 2 s, having gone 20, so it ends at 30. At half the
            // time it has covered 1 - 0.5² = 0.75 of the way.
            var free = new DoubleAnimationHelper.InertialInterpolator(10, 0, 100, 20, 10);
            Assert.Equal(30, free.CalculatedTarget, 9);
            Assert.Equal(2, free.CalculatedDuration, 9);
            Assert.Equal(0.75, free.Interpolate(0.5), 9);

            // From 90 it would coast to 110 but reaches the edge 100 first. Under that model, 20t
            // - 5t² = 10 gives t = 2 - √2, about 0.59 s.
            var clamped = new DoubleAnimationHelper.InertialInterpolator(90, 0, 100, 20, 10);
            Assert.Equal(100, clamped.CalculatedTarget);
            Assert.InRange(clamped.CalculatedDuration, 0.1, 1.99);

            var probe = new Probe();
            probe.SetValue(Probe.ValueProperty, 90.0);
            DoubleAnimationHelper.Animate(probe, Probe.ValueProperty, clamped.CalculatedTarget, clamped.CalculatedDuration, clamped.Interpolate);
            Advance(clamped.CalculatedDuration / 2);
            Assert.InRange(probe.Value, 90.1, 99.9);
            Advance(clamped.CalculatedDuration);
            Assert.Equal(100, probe.Value);
        }
    }
}
