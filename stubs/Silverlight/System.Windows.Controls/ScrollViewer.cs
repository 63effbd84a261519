// Stand-in for Silverlight's ScrollViewer and ScrollBarVisibility (System.Windows.Controls). The
// viewport is the viewer's own size (ActualWidth/ActualHeight); the extent is the size its content
// asks for when measured (without limit in a direction that is not Disabled); the scrollable size is
// what the extent exceeds the viewport by. ScrollToHorizontalOffset/ScrollToVerticalOffset store the
// offset clamped to the scrollable size. Nothing moves on screen.
using System.Windows.Automation;

namespace System.Windows.Controls
{
    public enum ScrollBarVisibility { Disabled = 0, Auto = 1, Hidden = 2, Visible = 3 }

    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollViewer), null);
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), null);
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Hidden));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));

        /// <summary>The step of a small scroll (a line), in pixels.</summary>
        internal const double LineStep = 16;

        public ScrollViewer()
        {
            DefaultStyleKey = typeof(ScrollViewer);
        }

        public double HorizontalOffset => (double)GetValue(HorizontalOffsetProperty);
        public double VerticalOffset => (double)GetValue(VerticalOffsetProperty);

        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element) => (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty);
        public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value) => element.SetValue(HorizontalScrollBarVisibilityProperty, value);
        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element) => (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty);
        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value) => element.SetValue(VerticalScrollBarVisibilityProperty, value);

        /// <summary>
        /// In Silverlight the viewport is the area the content presenter is given, which leaves out
        /// any scroll bar that is shown. Here it is the whole ActualWidth/ActualHeight, whether or
        /// not a scroll bar is visible.
        /// </summary>
        public double ViewportWidth => ActualWidth;
        public double ViewportHeight => ActualHeight;
        /// <summary>
        /// Silverlight's ExtentWidth/ExtentHeight hold values stored by the last layout pass. Here
        /// every read measures the content again through Extent, so reading
        /// ScrollableWidth/ScrollableHeight or calling a ScrollTo method also measures it.
        /// </summary>
        public double ExtentWidth => Extent().Width;
        public double ExtentHeight => Extent().Height;
        public double ScrollableWidth => Math.Max(0, ExtentWidth - ViewportWidth);
        public double ScrollableHeight => Math.Max(0, ExtentHeight - ViewportHeight);

        public void ScrollToHorizontalOffset(double offset)
        {
            SetValueCore(HorizontalOffsetProperty, Clamp(offset, ScrollableWidth));
        }

        public void ScrollToVerticalOffset(double offset)
        {
            SetValueCore(VerticalOffsetProperty, Clamp(offset, ScrollableHeight));
        }

        static double Clamp(double offset, double scrollable) => double.IsNaN(offset) ? 0 : Math.Max(0, Math.Min(offset, scrollable));

        /// <summary>The size the content asks for: measured free in each direction that can scroll.</summary>
        Size Extent()
        {
            bool horizontal = HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled;
            bool vertical = VerticalScrollBarVisibility != ScrollBarVisibility.Disabled;
            UIElement content = Content as UIElement ?? Presenter?.Child;
            if (content == null)
                return new Size(horizontal ? 0 : ViewportWidth, vertical ? 0 : ViewportHeight);
            content.Measure(new Size(horizontal ? double.PositiveInfinity : ViewportWidth, vertical ? double.PositiveInfinity : ViewportHeight));
            Size desired = content.DesiredSize;
            return new Size(horizontal ? desired.Width : ViewportWidth, vertical ? desired.Height : ViewportHeight);
        }

        /// <summary>Scrolls by the automation amounts: a line (16 pixels) or a page (the viewport).</summary>
        internal void ScrollBy(ScrollAmount horizontal, ScrollAmount vertical)
        {
            if (horizontal != ScrollAmount.NoAmount)
                ScrollToHorizontalOffset(HorizontalOffset + Step(horizontal, ViewportWidth));
            if (vertical != ScrollAmount.NoAmount)
                ScrollToVerticalOffset(VerticalOffset + Step(vertical, ViewportHeight));
        }

        static double Step(ScrollAmount amount, double viewport)
        {
            switch (amount)
            {
                case ScrollAmount.SmallDecrement: return -LineStep;
                case ScrollAmount.SmallIncrement: return LineStep;
                case ScrollAmount.LargeDecrement: return -viewport;
                case ScrollAmount.LargeIncrement: return viewport;
                default: return 0;
            }
        }
    }
}
