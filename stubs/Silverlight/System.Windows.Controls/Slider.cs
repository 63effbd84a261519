// Stand-in for Silverlight's Slider (System.Windows.Controls): a RangeBase with Maximum 10 by default;
// while enabled, the arrow keys move Value by SmallChange (Left/Down lower it, Right/Up raise it) and
// Home/End go to Minimum/Maximum. The thumb and track are the template's; there is no dragging
// without layout.
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class Slider : RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Slider), new PropertyMetadata(Orientation.Horizontal));

        public Slider()
        {
            DefaultStyleKey = typeof(Slider);
            InitializeMaximum(10.0);
        }

        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || !IsEnabled)
                return;
            double step = SmallChange;
            switch (e.Key)
            {
                case Key.Left:
                case Key.Down:
                    Value -= step;
                    break;
                case Key.Right:
                case Key.Up:
                    Value += step;
                    break;
                case Key.Home:
                    Value = Minimum;
                    break;
                case Key.End:
                    Value = Maximum;
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }
    }
}
