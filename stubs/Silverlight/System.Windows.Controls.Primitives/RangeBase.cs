// Stand-in for Silverlight's RangeBase, ScrollBar and Thumb (System.Windows.Controls.Primitives).
// RangeBase keeps Maximum at or above Minimum and Value between them, remembering the value asked for
// so that it comes back when the range widens again, as Silverlight does; OnMinimumChanged,
// OnMaximumChanged and OnValueChanged (which raises ValueChanged) run once per effective change.
// NaN and infinite values are refused with ArgumentException.
namespace System.Windows.Controls.Primitives
{
    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnRangePropertyChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0, OnRangePropertyChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnRangePropertyChanged));
        /// <summary>
        /// This stub stores any SmallChange and LargeChange, whereas Silverlight's RangeBase throws
        /// ArgumentException for a negative, NaN or infinite one.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(RangeBase), new PropertyMetadata(0.1));
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));

        double requestedMaximum = 1.0;
        double requestedValue;
        double reportedMinimum;
        double reportedMaximum = 1.0;
        double reportedValue;
        bool coercing;

        protected RangeBase() { }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double SmallChange { get => (double)GetValue(SmallChangeProperty); set => SetValue(SmallChangeProperty, value); }
        public double LargeChange { get => (double)GetValue(LargeChangeProperty); set => SetValue(LargeChangeProperty, value); }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum) { }

        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum) { }

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue) { OriginalSource = this });
        }

        /// <summary>Sets a range default of a derived control (Slider's Maximum of 10) without reporting it.</summary>
        internal void InitializeMaximum(double maximum)
        {
            requestedMaximum = reportedMaximum = maximum;
            coercing = true;
            SetValueCore(MaximumProperty, maximum);
            coercing = false;
        }

        static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var range = (RangeBase)d;
            if (range.coercing)
                return;
            double value = (double)e.NewValue;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                range.coercing = true;
                range.SetValueCore(e.Property, e.OldValue);
                range.coercing = false;
                throw new ArgumentException(e.Property.Name + " cannot be NaN or infinite.");
            }
            if (e.Property == MaximumProperty)
                range.requestedMaximum = value;
            else if (e.Property == ValueProperty)
                range.requestedValue = value;
            range.Coerce();
        }

        /// <summary>Brings Maximum and Value back into range, then reports what changed.</summary>
        void Coerce()
        {
            coercing = true;
            try
            {
                double maximum = Math.Max(requestedMaximum, Minimum);
                if (Maximum != maximum)
                    SetValueCore(MaximumProperty, maximum);
                double value = Math.Min(Math.Max(requestedValue, Minimum), Maximum);
                if (Value != value)
                    SetValueCore(ValueProperty, value);
            }
            finally
            {
                coercing = false;
            }
            if (Minimum != reportedMinimum)
            {
                double old = reportedMinimum;
                reportedMinimum = Minimum;
                OnMinimumChanged(old, reportedMinimum);
            }
            if (Maximum != reportedMaximum)
            {
                double old = reportedMaximum;
                reportedMaximum = Maximum;
                OnMaximumChanged(old, reportedMaximum);
            }
            if (Value != reportedValue)
            {
                double old = reportedValue;
                reportedValue = Value;
                OnValueChanged(old, reportedValue);
            }
        }
    }

    /// <summary>
    /// Only Orientation is modeled here. Silverlight's ScrollBar also has ViewportSize and raises
    /// Scroll, and neither exists in this stub, where nothing but code moves Value.
    /// </summary>
    public sealed class ScrollBar : RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ScrollBar), new PropertyMetadata(Orientation.Vertical));

        public ScrollBar()
        {
            DefaultStyleKey = typeof(ScrollBar);
        }

        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
    }

    /// <summary>
    /// This Thumb is an empty control. Silverlight's Thumb has IsDragging and raises DragStarted,
    /// DragDelta and DragCompleted, none of which this stub has.
    /// </summary>
    public sealed class Thumb : Control
    {
        public Thumb()
        {
            DefaultStyleKey = typeof(Thumb);
        }
    }
}
