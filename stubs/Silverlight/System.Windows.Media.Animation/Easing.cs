// Stand-in for Silverlight's easing functions (System.Windows.Media.Animation): the curves a
// DoubleAnimation's progress runs through, ease in, out, or in and out.

namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public static readonly DependencyProperty EasingModeProperty = DependencyProperty.Register("EasingMode", typeof(EasingMode), typeof(EasingFunctionBase), new PropertyMetadata(EasingMode.EaseOut));

        /// <summary>
        /// The constructor and EaseInCore are internal here, so code outside this assembly cannot
        /// derive its own easing function. In Silverlight both are protected, and custom eases
        /// derive from this class.
        /// </summary>
        internal EasingFunctionBase() { }

        public EasingMode EasingMode { get => (EasingMode)GetValue(EasingModeProperty); set => SetValue(EasingModeProperty, value); }

        /// <summary>Maps the progress (0..1) through the curve in the easing mode.</summary>
        public double Ease(double normalizedTime)
        {
            switch (EasingMode)
            {
                case EasingMode.EaseIn:
                    return EaseInCore(normalizedTime);
                case EasingMode.EaseOut:
                    return 1.0 - EaseInCore(1.0 - normalizedTime);
                default:
                    return normalizedTime < 0.5
                        ? EaseInCore(normalizedTime * 2.0) * 0.5
                        : (1.0 - EaseInCore((1.0 - normalizedTime) * 2.0)) * 0.5 + 0.5;
            }
        }

        /// <summary>The ease-in curve, 0 at 0 and 1 at 1.</summary>
        internal abstract double EaseInCore(double normalizedTime);
    }

    public sealed class CubicEase : EasingFunctionBase
    {
        internal override double EaseInCore(double t) => t * t * t;
    }

    public sealed class ExponentialEase : EasingFunctionBase
    {
        public static readonly DependencyProperty ExponentProperty = DependencyProperty.Register("Exponent", typeof(double), typeof(ExponentialEase), new PropertyMetadata(2.0));

        public double Exponent { get => (double)GetValue(ExponentProperty); set => SetValue(ExponentProperty, value); }

        internal override double EaseInCore(double t)
        {
            double exponent = Exponent;
            return Math.Abs(exponent) < 1e-9 ? t : (Math.Exp(exponent * t) - 1.0) / (Math.Exp(exponent) - 1.0);
        }
    }
}
