// Stand-in for Silverlight's DoubleAnimation (System.Windows.Media.Animation): moves a double
// property from From (or its value when the storyboard begins) to To, through its easing function.
namespace System.Windows.Media.Animation
{
    public sealed class DoubleAnimation : Timeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double?), typeof(DoubleAnimation), null);
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double?), typeof(DoubleAnimation), null);
        public static readonly DependencyProperty EasingFunctionProperty = DependencyProperty.Register("EasingFunction", typeof(IEasingFunction), typeof(DoubleAnimation), null);

        public double? From { get => (double?)GetValue(FromProperty); set => SetValue(FromProperty, value); }
        public double? To { get => (double?)GetValue(ToProperty); set => SetValue(ToProperty, value); }
        public IEasingFunction EasingFunction { get => (IEasingFunction)GetValue(EasingFunctionProperty); set => SetValue(EasingFunctionProperty, value); }

        internal override object GetAnimatedValue(object startValue, TimeSpan local)
        {
            double start = AnimatedValues.ToDouble(startValue);
            double from = From ?? start;
            // Silverlight's DoubleAnimation also has a By property, which this stub lacks. Without
            // To, the end value here is simply the start value.
            double to = To ?? start;
            TimeSpan? natural = NaturalDuration;
            double progress = natural == null ? 0.0 : natural.Value <= TimeSpan.Zero ? 1.0 : Math.Min(1.0, local.Ticks / (double)natural.Value.Ticks);
            if (EasingFunction != null)
                progress = EasingFunction.Ease(progress);
            return progress == 1.0 ? to : from + (to - from) * progress;
        }
    }
}
