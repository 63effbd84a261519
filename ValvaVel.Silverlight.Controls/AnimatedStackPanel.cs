/*
 * Stacks children one after another along a vertical or horizontal axis and, once a child has been
 * placed, slides it to later slots instead of jumping. MeasureOverride sizes the panel as the sum
 * of non-collapsed children along the axis and the largest of them across it. ArrangeOverride
 * computes each child's slot and hands it to ArrangeElement. On a child's first arrange,
 * ArrangeElement places it directly. After that, it animates two private attached properties whose
 * change callbacks re-arrange the child on every animated value, using cross-axis values stored
 * beforehand. With insert animation on, newly placed children are made transparent and faded in at
 * the end of the same arrange pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Silverlight.Controls
{
    public class AnimatedStackPanel : Panel
    {
        #region Public Fields

        /// <summary>
        /// Registered without metadata; the Orientation getter substitutes Vertical only when the
        /// stored value comes back null.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AnimatedStackPanel), null);

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Along-axis offset of a child, driven by animation. The PositiveInfinity default marks a
        /// child this panel has never arranged: ArrangeElement uses it to detect first load, and
        /// the change callback does nothing while it is infinite.
        /// </summary>
        private static readonly DependencyProperty AnimatedPositionProperty = DependencyProperty.RegisterAttached("AnimatedPosition", typeof(double), typeof(AnimatedStackPanel), new PropertyMetadata(double.PositiveInfinity, AnimatedPositionPropertyChanged));

        /// <summary>
        /// Along-axis size of a child, animated together with AnimatedPosition; it also starts at
        /// PositiveInfinity so a half-seeded child is not arranged.
        /// </summary>
        private static readonly DependencyProperty AnimatedExtentProperty = DependencyProperty.RegisterAttached("AnimatedExtent", typeof(double), typeof(AnimatedStackPanel), new PropertyMetadata(double.PositiveInfinity, AnimatedExtentPropertyChanged));

        /// <summary>
        /// Cross-axis offset (X when vertical, Y when horizontal), written directly and read by the
        /// change callback to complete the rectangle; StaticExtent below pairs with it.
        /// </summary>
        private static readonly DependencyProperty StaticPositionProperty = DependencyProperty.RegisterAttached("StaticPosition", typeof(double), typeof(AnimatedStackPanel), null);

        private static readonly DependencyProperty StaticExtentProperty = DependencyProperty.RegisterAttached("StaticExtent", typeof(double), typeof(AnimatedStackPanel), null);

        #endregion Private Fields

        #region Attributes

        /// <summary>
        /// When false, ArrangeElement always arranges immediately, exactly as on first load.
        /// </summary>
        private bool animateArrangement = true;

        private double arrangeAnimationDuration = 0.4;

        /// <summary>
        /// When true, first-time children are made transparent in ArrangeElement and faded back to
        /// opacity 1 by ArrangeOverride.
        /// </summary>
        private bool animateInsert = true;

        private double insertAnimationDuration = 0.33;

        #endregion Attributes

        #region Public Properties

        public Orientation Orientation
        {
            get { return GetDependencyProperty(this, OrientationProperty, Orientation.Vertical); }

            set { SetValue(OrientationProperty, value); }
        }

        #endregion Public Properties

        #region Protected Methods
        protected override Size MeasureOverride(Size availableSize)
        {
            Size desired = new Size(0, 0);

            // Unlimited room along the stacking axis lets each child report its natural length
            // there, while across the axis it is limited to the panel's size.
            Size childAvailableSize = (Orientation == Orientation.Vertical) ?
                new Size(availableSize.Width, double.PositiveInfinity) :
                new Size(double.PositiveInfinity, availableSize.Height);

            foreach (UIElement child in Children)
            {
                child.Measure(childAvailableSize);

                // Collapsed children are measured but add nothing. Example, vertical: children of
                // 30x20 and 50x10 give a desired size 50 wide and 30 high.
                if (child.Visibility != Visibility.Collapsed)
                {
                    if (Orientation == Orientation.Vertical) {
                        desired.Height += child.DesiredSize.Height;
                        desired.Width = Math.Max(desired.Width, child.DesiredSize.Width);
                    } else {
                        desired.Width += child.DesiredSize.Width;
                        desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
                    }
                }
            }

            return desired;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double position = 0;

            // Children are laid out in collection order, and position accumulates each child's
            // desired length, so every slot starts where the previous one ended.
            foreach (UIElement child in Children)
            {
                if (Orientation == Orientation.Vertical)
                {
                    HorizontalAlignment horizontalAlignment = GetDependencyProperty(child, FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);

                    Rect rect = new Rect(0, 0, 0, 0);

                    // Example with finalSize.Width 200 and a desired width of 50: Stretch gives X
                    // 0 and width 200, Left gives X 0, Right gives X 150, Center gives X 75; the
                    // last three keep width 50.
                    switch (horizontalAlignment)
                    {
                        case HorizontalAlignment.Stretch:
                            rect.X = 0;
                            rect.Width = finalSize.Width;
                            break;
                        case HorizontalAlignment.Left:
                            rect.X = 0;
                            rect.Width = child.DesiredSize.Width;
                            break;
                        case HorizontalAlignment.Right:
                            rect.Width = child.DesiredSize.Width;
                            rect.X = finalSize.Width - rect.Width;
                            break;
                        case HorizontalAlignment.Center:
                            rect.Width = child.DesiredSize.Width;
                            rect.X = (finalSize.Width - rect.Width) / 2;
                            break;
                    }

                    rect.Y = position;
                    rect.Height = child.DesiredSize.Height;
                    ArrangeElement(child, rect);
                    position += rect.Height;
                }
                else
                {
                    VerticalAlignment verticalAlignment = GetDependencyProperty(child, FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);

                    Rect rect = new Rect(0, 0, 0, 0);

                    // Same rules on the other axis: Stretch fills finalSize.Height, while Top,
                    // Bottom and Center place a box of the child's desired height.
                    switch (verticalAlignment)
                    {
                        case VerticalAlignment.Stretch:
                            rect.Y = 0;
                            rect.Height = finalSize.Height;
                            break;
                        case VerticalAlignment.Top:
                            rect.Y = 0;
                            rect.Height = child.DesiredSize.Height;
                            break;
                        case VerticalAlignment.Bottom:
                            rect.Height = child.DesiredSize.Height;
                            rect.Y = finalSize.Height - rect.Height;
                            break;
                        case VerticalAlignment.Center:
                            rect.Height = child.DesiredSize.Height;
                            rect.Y = (finalSize.Height - rect.Height) / 2;
                            break;
                    }

                    rect.X = position;
                    rect.Width = child.DesiredSize.Width;
                    ArrangeElement(child, rect);
                    position += rect.Width;
                }
            }

            // Runs after every child has been arranged, so children just made transparent by
            // ArrangeElement's first-load branch fade in during this same pass. Any
            // FrameworkElement child at opacity exactly 0 is faded toward 1, whatever set that
            // opacity.
            if (animateInsert)
            {
                foreach (var child in Children)
                {
                    if (child is FrameworkElement && child.Opacity == 0)
                    {
                        DoubleAnimationHelper.Animate(
                            (FrameworkElement)child,
                            UIElement.OpacityProperty,
                            1,
                            insertAnimationDuration / 3,
                            insertAnimationDuration,
                            DoubleAnimationHelper.SmoothInterpolation);
                    }
                }
            }

            return finalSize;
        }
        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// Returns defaultValue only when GetValue yields null; any other value is cast to T, so T
        /// must match the property's registered type.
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

        /// <summary>
        /// Rebuilds a child's rectangle from its four attached values and arranges it, only when
        /// its visual parent is an AnimatedStackPanel and both animated values are finite. Example,
        /// vertical panel with StaticPosition 0, StaticExtent 200, AnimatedPosition 40 and
        /// AnimatedExtent 30: the child is arranged at X 0, Y 40, 200 wide, 30 high.
        /// </summary>
        private static void AnimatedPositionPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = o as FrameworkElement;
            if (element != null)
            {
                AnimatedStackPanel panel = VisualTreeHelper.GetParent(o) as AnimatedStackPanel;
                if (panel != null)
                {
                    double position = GetDependencyProperty(element, AnimatedPositionProperty, 0d);
                    double extent = GetDependencyProperty(element, AnimatedExtentProperty, 0d);
                    double staticPosition = GetDependencyProperty(element, StaticPositionProperty, 0d);
                    double staticExtent = GetDependencyProperty(element, StaticExtentProperty, 0d);

                    // On first load ArrangeElement sets AnimatedExtent while AnimatedPosition is
                    // still infinite; this check keeps that intermediate callback from arranging
                    // with an infinite rectangle.
                    if (!double.IsInfinity(position) && !double.IsInfinity(extent))
                    {
                        Rect rect = (panel.Orientation == Orientation.Vertical)
                            ? new Rect(staticPosition, position, staticExtent, extent)
                            : new Rect(position, staticPosition, extent, staticExtent);

                        element.Arrange(rect);
                    }
                }
            }
        }

        private static void AnimatedExtentPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            AnimatedPositionPropertyChanged(o, e);
        }

        /// <summary>
        /// Splits rect into along-axis position and extent and cross-axis static values. For an
        /// already placed child with animation on, the static values are stored at once and only
        /// the along-axis values animate from their current values. Otherwise the child is arranged
        /// directly and all four values are seeded for later animations.
        /// </summary>
        private void ArrangeElement(UIElement element, Rect rect)
        {
            double position = Orientation == Orientation.Vertical ? rect.Y : rect.X;
            double extent = Orientation == Orientation.Vertical ? rect.Height : rect.Width;
            double staticPosition = Orientation == Orientation.Vertical ? rect.X : rect.Y;
            double staticExtent = Orientation == Orientation.Vertical ? rect.Width : rect.Height;

            bool isFirstLoad = double.IsInfinity(GetDependencyProperty(element, AnimatedPositionProperty, double.PositiveInfinity));

            if (animateArrangement && element is FrameworkElement && !isFirstLoad)
            {
                // Stored before any animation starts because every callback those animations
                // trigger reads these values to build the rectangle.
                element.SetValue(StaticPositionProperty, staticPosition);
                element.SetValue(StaticExtentProperty, staticExtent);

                DoubleAnimationHelper.Animate(
                    (FrameworkElement)element,
                    AnimatedExtentProperty,
                    extent,
                    0,
                    arrangeAnimationDuration,
                    DoubleAnimationHelper.FastInterpolation);

                double currentPosition = GetDependencyProperty(element, AnimatedPositionProperty, 0d);
                // If the position is not going to change, manually call AnimatedPositionPropertyChanged to re-derive the position
                // This is important so that the item gets nudged out of the way
                if (currentPosition == position)
                {
                    AnimatedPositionPropertyChanged(element, new DependencyPropertyChangedEventArgs());
                }
                else
                {
                    DoubleAnimationHelper.Animate(
                        (FrameworkElement)element,
                        AnimatedPositionProperty,
                        position,
                        0,
                        arrangeAnimationDuration,
                        DoubleAnimationHelper.FastInterpolation,
                        (o, _e) =>
                        {
                            // Required because the child might be relocated at this point
                            InvalidateArrange();
                        });
                }
            }
            else
            {
                // First-load path. Extent is set before position so its callback still sees an
                // infinite position and does nothing; setting position then fires one callback
                // that arranges the same rectangle again.
                element.Arrange(rect);
                element.SetValue(StaticPositionProperty, staticPosition);
                element.SetValue(StaticExtentProperty, staticExtent);
                element.SetValue(AnimatedExtentProperty, extent);
                element.SetValue(AnimatedPositionProperty, position);

                if (animateInsert && element is FrameworkElement)
                {
                    // Keeps the new child hidden until ArrangeOverride's insert loop, later in
                    // this same pass, fades it in.
                    element.Opacity = 0;
                }
            }
        }
        #endregion Private Methods
    }
}
