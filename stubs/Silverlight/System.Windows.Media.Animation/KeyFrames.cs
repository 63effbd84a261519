// Stand-in for Silverlight's key-frame animations (System.Windows.Media.Animation): KeyTime,
// DoubleAnimationUsingKeyFrames with spline (here linear: no KeySpline is used) key frames, and
// ObjectAnimationUsingKeyFrames with discrete key frames. A frame's value holds from its key time on
// (object) or is reached at its key time from the previous frame's value (double).
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    public struct KeyTime
    {
        TimeSpan timeSpan;

        public TimeSpan TimeSpan => timeSpan;

        public static KeyTime FromTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(timeSpan));
            return new KeyTime { timeSpan = timeSpan };
        }

        public static implicit operator KeyTime(TimeSpan timeSpan) => FromTimeSpan(timeSpan);

        public override string ToString() => timeSpan.ToString();
    }

    public abstract class DoubleKeyFrame : DependencyObject
    {
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register("KeyTime", typeof(KeyTime), typeof(DoubleKeyFrame), null);
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DoubleKeyFrame), null);

        internal DoubleKeyFrame() { }

        public KeyTime KeyTime { get => (KeyTime)GetValue(KeyTimeProperty); set => SetValue(KeyTimeProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>The value at <paramref name="progress"/> (0..1) of the way from the previous frame.</summary>
        internal abstract double Interpolate(double previous, double progress);
    }

    /// <summary>A frame reached along a key spline; the default spline, the only one used, is a straight line.</summary>
    public sealed class SplineDoubleKeyFrame : DoubleKeyFrame
    {
        /// <summary>
        /// Unlike Silverlight's SplineDoubleKeyFrame, this class declares no KeySpline property, so
        /// a spline cannot even be set on a frame.
        /// </summary>
        internal override double Interpolate(double previous, double progress) => previous + (Value - previous) * progress;
    }

    public sealed class DoubleKeyFrameCollection : PresentationFrameworkCollection<DoubleKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleKeyFrameCollection KeyFrames { get; } = new DoubleKeyFrameCollection();

        internal override TimeSpan? AutomaticDuration => KeyFrames.Count == 0 ? TimeSpan.Zero : KeyFrames.Max(f => f.KeyTime.TimeSpan);

        internal override object GetAnimatedValue(object startValue, TimeSpan local)
        {
            double previous = AnimatedValues.ToDouble(startValue);
            TimeSpan previousTime = TimeSpan.Zero;
            foreach (DoubleKeyFrame frame in KeyFrames.OrderBy(f => f.KeyTime.TimeSpan))
            {
                TimeSpan time = frame.KeyTime.TimeSpan;
                if (local < time)
                    return frame.Interpolate(previous, (local - previousTime).Ticks / (double)(time - previousTime).Ticks);
                previous = frame.Value;
                previousTime = time;
            }
            return previous;
        }
    }

    public abstract class ObjectKeyFrame : DependencyObject
    {
        public static readonly DependencyProperty KeyTimeProperty = DependencyProperty.Register("KeyTime", typeof(KeyTime), typeof(ObjectKeyFrame), null);
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ObjectKeyFrame), null);

        internal ObjectKeyFrame() { }

        public KeyTime KeyTime { get => (KeyTime)GetValue(KeyTimeProperty); set => SetValue(KeyTimeProperty, value); }
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }

    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }

    public sealed class ObjectKeyFrameCollection : PresentationFrameworkCollection<ObjectKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        public ObjectKeyFrameCollection KeyFrames { get; } = new ObjectKeyFrameCollection();

        internal override TimeSpan? AutomaticDuration => KeyFrames.Count == 0 ? TimeSpan.Zero : KeyFrames.Max(f => f.KeyTime.TimeSpan);

        internal override object GetAnimatedValue(object startValue, TimeSpan local)
        {
            object value = startValue;
            TimeSpan reached = TimeSpan.MinValue;
            foreach (ObjectKeyFrame frame in KeyFrames)
                if (frame.KeyTime.TimeSpan <= local && frame.KeyTime.TimeSpan >= reached)
                {
                    value = frame.Value;
                    reached = frame.KeyTime.TimeSpan;
                }
            return value;
        }
    }
}
