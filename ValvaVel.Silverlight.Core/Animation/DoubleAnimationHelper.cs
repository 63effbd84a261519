using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace ValvaVel.Silverlight.Core.Animation
{
    /// <summary>
    /// Animates double dependency properties frame by frame on a DispatcherTimer, without
    /// storyboards. An animation starts from the property's value when its delay is over, follows
    /// its interpolator, ends by setting exactly the target value and then calls its completed
    /// handler with the animated object as sender. A new animation of the same object and
    /// property replaces the running one, whose completed handler is then never called.
    /// </summary>
    public static class DoubleAnimationHelper
    {
        /// <summary>
        /// Maps the elapsed fraction of the duration (0 to 1) to the fraction of the way from the
        /// start value to the target (0 at the start, 1 at the end).
        /// </summary>
        public delegate double Interpolator(double progress);

        /// <summary>
        /// About 60 frames a second. Elapsed time is counted in frames, so animations follow the
        /// dispatcher's clock.
        /// </summary>
        private static readonly TimeSpan FrameInterval = TimeSpan.FromMilliseconds(1000.0 / 60.0);

        private static readonly List<RunningAnimation> animations = new List<RunningAnimation>();
        private static readonly List<DependencyObject> stopping = new List<DependencyObject>();
        private static DispatcherTimer frameTimer;
        private static TimeSpan clock;

        #region Interpolations

        /// <summary>
        /// Constant speed.
        /// </summary>
        public static double LinearInterpolation(double progress)
        {
            return progress;
        }

        /// <summary>
        /// Eases in and out: slow at both ends, fastest in the middle.
        /// </summary>
        public static double SmoothInterpolation(double progress)
        {
            return progress * progress * (3 - 2 * progress);
        }

        /// <summary>
        /// Starts slowly and speeds up.
        /// </summary>
        public static double SlowInterpolation(double progress)
        {
            return progress * progress;
        }

        /// <summary>
        /// Starts fast and slows down towards the end.
        /// </summary>
        public static double FastInterpolation(double progress)
        {
            double rest = 1 - progress;
            return 1 - rest * rest;
        }

        /// <summary>
        /// Starts fast and glides into place, slowing more sharply than FastInterpolation.
        /// </summary>
        public static double SlidingInterpolation(double progress)
        {
            double rest = 1 - progress;
            return 1 - rest * rest * rest;
        }

        #endregion Interpolations

        #region Animate

        public static void Animate(DependencyObject target, DependencyProperty property, double to, double duration, Interpolator interpolator)
        {
            Animate(target, property, to, 0, duration, interpolator, null);
        }

        public static void Animate(DependencyObject target, DependencyProperty property, double to, double duration, Interpolator interpolator, EventHandler completed)
        {
            Animate(target, property, to, 0, duration, interpolator, completed);
        }

        public static void Animate(DependencyObject target, DependencyProperty property, double to, double delay, double duration, Interpolator interpolator)
        {
            Animate(target, property, to, delay, duration, interpolator, null);
        }

        /// <summary>
        /// Animates property of target to the value to, after delay seconds, over duration
        /// seconds. With no delay and no duration the value is set, and completed called, at once.
        /// A null interpolator is linear.
        /// </summary>
        public static void Animate(DependencyObject target, DependencyProperty property, double to, double delay, double duration, Interpolator interpolator, EventHandler completed)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            if (property == null)
                throw new ArgumentNullException("property");

            Remove(target, property);

            var animation = new RunningAnimation
                                {
                                    Target = target,
                                    Property = property,
                                    To = to,
                                    Begin = clock + TimeSpan.FromSeconds(Math.Max(delay, 0)),
                                    Duration = Math.Max(duration, 0),
                                    Interpolator = interpolator ?? LinearInterpolation,
                                    Completed = completed
                                };

            if (delay <= 0 && duration <= 0)
            {
                animation.Finish();
                return;
            }

            animations.Add(animation);
            if (frameTimer == null)
            {
                frameTimer = new DispatcherTimer { Interval = FrameInterval };
                frameTimer.Tick += frameTimer_Tick;
            }
            frameTimer.Start();
        }

        #endregion Animate

        /// <summary>
        /// Stops the animation of property on target, if any, without calling its completed
        /// handler, and sets the property to currentValue. While that value is set,
        /// IsInsidedAnimationStop(target) is true.
        /// </summary>
        public static void CancelAnimation(DependencyObject target, DependencyProperty property, double currentValue)
        {
            Remove(target, property);

            stopping.Add(target);
            try
            {
                target.SetValue(property, currentValue);
            }
            finally
            {
                stopping.Remove(target);
            }
        }

        /// <summary>
        /// True while CancelAnimation is setting a property of target, so change handlers can
        /// tell a stop from a real change.
        /// </summary>
        public static bool IsInsidedAnimationStop(DependencyObject target)
        {
            return stopping.Contains(target);
        }

        /// <summary>
        /// Fades element to toOpacity over duration seconds and, if collapseWhenDone, collapses it
        /// once the fade is over.
        /// </summary>
        public static void Hide(FrameworkElement element, double toOpacity, double duration, Interpolator interpolator, bool collapseWhenDone)
        {
            Animate(element, UIElement.OpacityProperty, toOpacity, duration, interpolator, (s, e) =>
            {
                if (collapseWhenDone)
                    element.Visibility = Visibility.Collapsed;
            });
        }

        private static void Remove(DependencyObject target, DependencyProperty property)
        {
            animations.RemoveAll(a => a.Target == target && a.Property == property);
        }

        private static void frameTimer_Tick(object sender, EventArgs e)
        {
            clock += FrameInterval;

            foreach (RunningAnimation animation in animations.ToArray())
            {
                // An earlier animation's handler may have replaced or cancelled this one.
                if (!animations.Contains(animation))
                    continue;

                double elapsed = (clock - animation.Begin).TotalSeconds;
                if (elapsed < 0)
                    continue;

                if (elapsed >= animation.Duration)
                {
                    animations.Remove(animation);
                    animation.Finish();
                }
                else
                {
                    animation.Step(elapsed);
                }
            }

            if (animations.Count == 0)
                frameTimer.Stop();
        }

        private class RunningAnimation
        {
            public DependencyObject Target;
            public DependencyProperty Property;
            public double To;
            public TimeSpan Begin;
            public double Duration;
            public Interpolator Interpolator;
            public EventHandler Completed;

            private bool started;
            private double from;

            public void Step(double elapsed)
            {
                if (!started)
                {
                    // The start value is read on the first frame, after the delay.
                    started = true;
                    from = Convert.ToDouble(Target.GetValue(Property));
                    if (double.IsNaN(from) || double.IsInfinity(from))
                        from = To;
                }

                double fraction = Interpolator(elapsed / Duration);
                Target.SetValue(Property, from + (To - from) * fraction);
            }

            public void Finish()
            {
                Target.SetValue(Property, To);
                if (Completed != null)
                    Completed(Target, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Coasting after a fling: from start, moving at velocity (units per second) and slowing
        /// down at a constant rate until it stops, or until it reaches min or max, where it stops.
        /// timeToQuiet is that rate, in units per second per second: the coast lasts
        /// |velocity| / timeToQuiet seconds. Pass CalculatedTarget and CalculatedDuration (seconds)
        /// to Animate, with Interpolate as the interpolator.
        /// </summary>
        public class InertialInterpolator
        {
            private readonly double speed;
            private readonly double deceleration;
            private readonly double distance;
            /// <summary>
            /// Set when the coast cannot be followed, as when start lies beyond the edge it is
            /// moving to; the way back into range is then an ease-out.
            /// </summary>
            private readonly bool easeOut;

            public InertialInterpolator(double start, double min, double max, double velocity, double timeToQuiet)
            {
                speed = Math.Abs(velocity);
                deceleration = timeToQuiet;

                if (speed == 0 || deceleration <= 0)
                {
                    CalculatedTarget = Math.Min(Math.Max(start, min), max);
                    CalculatedDuration = 0;
                    easeOut = true;
                    return;
                }

                // Free coasting covers v^2 / 2a units in v / a seconds.
                double target = start + Math.Sign(velocity) * speed * speed / (2 * deceleration);
                double duration = speed / deceleration;

                double clamped = Math.Min(Math.Max(target, min), max);
                if (clamped != target)
                {
                    double toEdge = (clamped - start) * Math.Sign(velocity);
                    if (toEdge > 0)
                        // Reaches the edge while still moving: solve toEdge = v t - a t^2 / 2.
                        duration = (speed - Math.Sqrt(speed * speed - 2 * deceleration * toEdge)) / deceleration;
                    else
                        easeOut = true;
                    target = clamped;
                }

                CalculatedTarget = target;
                CalculatedDuration = duration;
                distance = Math.Abs(target - start);
            }

            public double CalculatedTarget { get; private set; }

            public double CalculatedDuration { get; private set; }

            /// <summary>
            /// The fraction of the way covered at the given fraction of CalculatedDuration.
            /// </summary>
            public double Interpolate(double progress)
            {
                if (progress >= 1 || distance == 0)
                    return 1;
                if (easeOut)
                    return FastInterpolation(progress);

                double t = progress * CalculatedDuration;
                return Math.Min((speed * t - deceleration * t * t / 2) / distance, 1);
            }
        }
    }
}
