// Stand-in for Silverlight's ToolTip and ToolTipService (System.Windows.Controls): the tooltip an
// element carries (a ToolTip or any content, returned as it was set) and the ToolTip's placement and
// offsets, stored. Nothing pops up without a pointer; the host can print an element's tooltip.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public sealed class ToolTip : ContentControl
    {
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ToolTip), null);
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ToolTip), null);
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(ToolTip), new PropertyMetadata(PlacementMode.Mouse));

        public ToolTip()
        {
            DefaultStyleKey = typeof(ToolTip);
        }

        public double HorizontalOffset { get => (double)GetValue(HorizontalOffsetProperty); set => SetValue(HorizontalOffsetProperty, value); }
        public double VerticalOffset { get => (double)GetValue(VerticalOffsetProperty); set => SetValue(VerticalOffsetProperty, value); }
        public PlacementMode Placement { get => (PlacementMode)GetValue(PlacementProperty); set => SetValue(PlacementProperty, value); }
    }

    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), null);

        public static object GetToolTip(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            return element.GetValue(ToolTipProperty);
        }

        public static void SetToolTip(DependencyObject element, object value)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            element.SetValue(ToolTipProperty, value);
        }
    }
}
