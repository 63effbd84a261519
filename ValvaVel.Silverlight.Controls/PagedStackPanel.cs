/*
 * Lays every child out at the panel's full size, one after another vertically or horizontally, and
 * shows one page at a time by shifting them all by a page offset. Setting PageIndex animates a
 * private attached double, AnimatedPage, toward the new index; each change of it invalidates
 * arrange, so the pages slide. With AutomaticVisibility on, ArrangeOverride makes visible any
 * collapsed page within one page of the animated position, and the animation's callback collapses
 * every page but the current one. GoToPage selects a page by element name.
 */
using System.Windows;
using System.Windows.Controls;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Silverlight.Controls
{
    public class PagedStackPanel : Panel
    {
        /// <summary>
        /// Registered without metadata; the getters pass their defaults to GetDependencyProperty,
        /// which uses them when GetValue yields null.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PagedStackPanel), null);
        public Orientation Orientation
        {
            get { return GetDependencyProperty<Orientation>(this, OrientationProperty, Orientation.Vertical); }
            set { this.SetValue(OrientationProperty, value); }
        }

        public static readonly DependencyProperty TransitionDurationProperty = DependencyProperty.Register("TransitionDuration", typeof(double), typeof(PagedStackPanel), null);
        public double TransitionDuration
        {
            get { return GetDependencyProperty<double>(this, TransitionDurationProperty, 0); }
            set { this.SetValue(TransitionDurationProperty, value); }
        }

        public static readonly DependencyProperty AutomaticVisibilityProperty = DependencyProperty.Register("AutomaticVisibility", typeof(bool), typeof(PagedStackPanel), null);
        public bool AutomaticVisibility
        {
            get { return GetDependencyProperty<bool>(this, AutomaticVisibilityProperty, true); }
            set { this.SetValue(AutomaticVisibilityProperty, value); }
        }

        /// <summary>
        /// Each child counts as one page.
        /// </summary>
        public int PageCount
        {
            get { return Children.Count; }
        }

        /// <summary>
        /// Values are not clamped: index 5 with three pages arranges all of them outside the
        /// panel's bounds.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(PagedStackPanel), new PropertyMetadata(0, PageIndexPropertyChanged));
        public int PageIndex
        {
            get { return GetDependencyProperty<int>(this, PageIndexProperty, 0); }
            set { this.SetValue(PageIndexProperty, value); }
        }

        private static void PageIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PagedStackPanel pagedStackPanel = d as PagedStackPanel;
            // Passes the new index, TransitionDuration and a sliding interpolation to the helper,
            // with a callback that calls HandleAutomaticVisibility.
            DoubleAnimationHelper.Animate(pagedStackPanel, AnimatedPageProperty, (int)e.NewValue, pagedStackPanel.TransitionDuration, DoubleAnimationHelper.SlidingInterpolation, (_s, _e) =>
            {
                pagedStackPanel.HandleAutomaticVisibility();
            });
        }

        /// <summary>
        /// Picks the first child whose Name matches; children that aren't FrameworkElements are
        /// skipped, and no match leaves PageIndex unchanged.
        /// </summary>
        public void GoToPage(string page)
        {
            foreach (UIElement child in Children)
            {
                FrameworkElement element = child as FrameworkElement;
                if (element != null && element.Name == page)
                {
                    // Setting PageIndex to its current value raises no change callback, so no
                    // animation starts.
                    PageIndex = Children.IndexOf(child);
                    break;
                }
            }
        }

        /// <summary>
        /// The fractional page position being animated: 1.5 means halfway between page 1 and page
        /// 2.
        /// </summary>
        private static readonly DependencyProperty AnimatedPageProperty = DependencyProperty.RegisterAttached("AnimatedPage", typeof(double), typeof(PagedStackPanel), new PropertyMetadata(0.0, AnimatedPagePropertyChanged));
        private static void AnimatedPagePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PagedStackPanel panel = o as PagedStackPanel;
            if (panel != null)
            {
                // Only arrange is invalidated, since the animation changes page offsets and not
                // sizes.
                panel.InvalidateArrange();
            }
        }

        private void HandleAutomaticVisibility()
        {
            if (AutomaticVisibility)
            {
                int i = 0;
                foreach (UIElement child in Children)
                {
                    // This only collapses pages; making pages visible happens in ArrangeOverride,
                    // so this pass hides pages left behind after a transition.
                    if (child.Visibility == Visibility.Visible && i != PageIndex)
                    {
                        child.Visibility = Visibility.Collapsed;
                    }
                    i++;
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in Children)
            {
                // Collapsed pages are skipped, and each visible page is offered the whole
                // available size.
                if (child.Visibility == Visibility.Visible)
                {
                    child.Measure(availableSize);
                }
            }
            // Claims all of the available space, whatever the children asked for.
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double pos = 0;
            double animatedPage = GetDependencyProperty<double>(this, AnimatedPageProperty, 0);
            // The offset in pixels: vertical, height 300 and AnimatedPage 1.5 give 450, placing
            // pages 0, 1 and 2 at y = -450, -150 and 150.
            double anim = Orientation == Orientation.Vertical ? finalSize.Height * animatedPage : finalSize.Width * animatedPage;
            int i = 0;
            foreach (UIElement child in Children)
            {
                Rect rect;
                if (Orientation == Orientation.Vertical)
                {
                    rect = new Rect(0, pos - anim, finalSize.Width, finalSize.Height);
                    pos += finalSize.Height;
                }
                else
                {
                    rect = new Rect(pos - anim, 0, finalSize.Width, finalSize.Height);
                    pos += finalSize.Width;
                }

                // Reveals a collapsed page whose index lies strictly within one page of
                // AnimatedPage: at 1.5 that is pages 1 and 2, at exactly 1 only page 1.
                if (AutomaticVisibility && child.Visibility == Visibility.Collapsed && animatedPage + 1 > i && animatedPage - 1 < i)
                {
                    child.Visibility = Visibility.Visible;
                }

                if (child.Visibility == Visibility.Visible)
                {
                    child.Arrange(rect);
                }
                i++;
            }
            return finalSize;
        }

        /// <summary>
        /// Returns defaultValue only when GetValue returns null; otherwise it casts, which throws
        /// if the stored value isn't a T.
        /// </summary>
        private static T GetDependencyProperty<T>(UIElement element, DependencyProperty dp, T defaultValue)
        {
            object o = element.GetValue(dp);
            if (o == null)
            {
                return defaultValue;
            }
            else
            {
                return (T)o;
            }
        }
    }
}
