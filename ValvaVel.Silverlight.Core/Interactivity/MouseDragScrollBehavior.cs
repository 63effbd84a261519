/*
 * Lets the user scroll content by dragging it with the left mouse button, then lets it glide on
 * after release. A press that is not over a button, an IClickable or a scroll bar arms a drag.
 * Once the pointer moves more than DragSlop pixels, the drag starts and captures the mouse. Each
 * later move scrolls by the change since the previous move and updates a smoothed velocity in
 * trajectory. On release, AnimateTrajectory animates two private dependency properties, whose
 * change callbacks clamp each value and push it into the ScrollViewer found by ScrollHelper. That
 * ScrollViewer is looked up on first need and cached in scrollViewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using ValvaVel.Silverlight.Core.Animation;
using DoubleAnimationHelper = ValvaVel.Silverlight.Core.Animation.DoubleAnimationHelper;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    public class MouseDragScrollBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Private animation target for the horizontal offset: dragging and inertia write it, and
        /// its callback scrolls the viewer.
        /// </summary>
        private static readonly DependencyProperty HorizontalScrollOffsetProperty;

        private double HorizontalScrollOffset
        {
            get { return (double)GetValue(HorizontalScrollOffsetProperty); }
            set { SetValue(HorizontalScrollOffsetProperty, value); }
        }

        private static void OnHorizontalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MouseDragScrollBehavior)d).OnHorizontalScrollOffsetChanged(e);
        }

        private void OnHorizontalScrollOffsetChanged(DependencyPropertyChangedEventArgs e)
        {
            if (scrollViewer == null)
                scrollViewer = ScrollHelper.GetScrollViewer(AssociatedObject);
            if (scrollViewer != null)
            {
                // Clamps the value to [0, ScrollableWidth]; with a ScrollableWidth of 500, a value
                // of 620 becomes 500 and -20 becomes 0.
                var newValue = Math.Max(Math.Min(HorizontalScrollOffset, scrollViewer.ScrollableWidth), 0);
                scrollViewer.ScrollToHorizontalOffset(newValue);
                // Forces a layout pass so the new offset is applied before the callback returns.
                scrollViewer.UpdateLayout();
                // Writes the clamped value back so the property matches what the viewer shows. The
                // second change event it raises finds the value already in range and sets the same
                // value again.
                HorizontalScrollOffset = newValue;
            }
        }

        private static readonly DependencyProperty VerticalScrollOffsetProperty;

        private double VerticalScrollOffset
        {
            get { return (double)GetValue(VerticalScrollOffsetProperty); }
            set { SetValue(VerticalScrollOffsetProperty, value); }
        }

        private static void OnVerticalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MouseDragScrollBehavior)d).OnVerticalScrollOffsetChanged(e);
        }

        private void OnVerticalScrollOffsetChanged(DependencyPropertyChangedEventArgs e)
        {
            if (scrollViewer == null)
                scrollViewer = ScrollHelper.GetScrollViewer(AssociatedObject);
            if (scrollViewer != null)
            {
                // Same clamping as the horizontal case, here to [0, ScrollableHeight].
                var newValue = Math.Max(Math.Min(VerticalScrollOffset, scrollViewer.ScrollableHeight), 0);
                scrollViewer.ScrollToVerticalOffset(newValue);
                VerticalScrollOffset = newValue;
            }
        }

        /// <summary>
        /// The fields are registered here so their metadata can point at the static change
        /// callbacks declared above.
        /// </summary>
        static MouseDragScrollBehavior()
        {
            HorizontalScrollOffsetProperty = DependencyProperty.Register("HorizontalScrollOffset",
                                                                         typeof(double),
                                                                         typeof(MouseDragScrollBehavior),
                                                                         new PropertyMetadata(0.0,
                                                                                              OnHorizontalScrollOffsetChanged
                                                                             ));
            VerticalScrollOffsetProperty = DependencyProperty.Register("VerticalScrollOffset",
                                                                       typeof(double),
                                                                       typeof(MouseDragScrollBehavior),
                                                                       new PropertyMetadata(0.0,
                                                                                            OnVerticalScrollOffsetChanged
                                                                           ));
        }
        private ScrollViewer scrollViewer;

        /// <summary>
        /// dragInitiated means a press has armed a drag; isDragging means the pointer has passed
        /// the slop and scrolling is live.
        /// </summary>
        private bool isDragging, dragInitiated;
        private Point dragAnchor, dragDelta;

        #region New inertia related members
        /// <summary>
        /// Pixels the pointer must move on either axis from dragAnchor before a press turns into a
        /// drag.
        /// </summary>
        private const double DragSlop = 3d;
        /// <summary>
        /// Smoothed pointer velocity in pixels per second, measured in the associated element's
        /// coordinates.
        /// </summary>
        private Point trajectory;
        private Point lastDragDelta;
        /// <summary>
        /// DateTime.MinValue marks that no sample has been taken yet in the current drag.
        /// </summary>
        private DateTime lastDragTime; 
        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing true as the last argument means the handlers also run when a child has
            // already marked the event handled.
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonDown), true);
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonUp), true);
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            // The press and release handlers were added with AddHandler, so they are removed with
            // RemoveHandler.
            AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonDown));
            AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonUp));
            AssociatedObject.MouseMove -= AssociatedObject_MouseMove;
        }

        /// <summary>
        /// Subtracts the pointer movement from the current offset, so content follows the pointer.
        /// For example, an offset of 200 with deltaX of +30 becomes 170. An axis with zero delta is
        /// left untouched.
        /// </summary>
        private void UpdateScrollOffsets(double deltaX, double deltaY)
        {
            if (scrollViewer == null)
                scrollViewer = ScrollHelper.GetScrollViewer(AssociatedObject);

            if (scrollViewer != null)
            {
                // Brings the viewer's offsets up to date before they are read.
                scrollViewer.UpdateLayout();
                if (deltaX != 0)
                    HorizontalScrollOffset = scrollViewer.HorizontalOffset - deltaX;

                if (deltaY != 0)
                    VerticalScrollOffset = scrollViewer.VerticalOffset - deltaY;
            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Calls CancelAnimation for both offsets, passing each one's current value, before any
            // new drag is armed.
            DoubleAnimationHelper.CancelAnimation(this, HorizontalScrollOffsetProperty, HorizontalScrollOffset);
            DoubleAnimationHelper.CancelAnimation(this, VerticalScrollOffsetProperty, VerticalScrollOffset);

            // Uses host coordinates because IsMouseOver hit-tests with
            // FindElementsInHostCoordinates.
            var hitPosition = e.GetPosition(null);
            // check if pressed button is not a button and not in any scrollbar
            if (!IsMouseOver<ButtonBase>(hitPosition) && !IsMouseOver<IClickable>(hitPosition) && !IsMouseOver<ScrollBar>(hitPosition))
            {
                dragInitiated = true;
                dragAnchor = e.GetPosition(AssociatedObject);
            }
        }

        /// <summary>
        /// Returns true if any element under the given host point, within the associated element,
        /// is a T.
        /// </summary>
        private bool IsMouseOver<T>(Point mousePosition)
        {
            foreach (UIElement element in VisualTreeHelper.FindElementsInHostCoordinates(mousePosition, AssociatedObject))
            {
                if (element is T)
                    return true;
            }
            return false;
        }

        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                // Computes the final delta from the release point; the glide then starts from the
                // velocity gathered during the moves.
                var p = e.GetPosition(AssociatedObject);
                dragDelta = new Point(p.X - dragAnchor.X, p.Y - dragAnchor.Y);
                AnimateTrajectory();
                isDragging = false;
                AssociatedObject.ReleaseMouseCapture();
            }
            dragInitiated = false;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePosition = e.GetPosition(AssociatedObject);
            // Until the pointer leaves the slop square around the anchor, moves only check
            // distance and do not scroll.
            if (dragInitiated && !isDragging)
            {
                var delta = new Point(mousePosition.X - dragAnchor.X, mousePosition.Y - dragAnchor.Y);
                if (Math.Abs(delta.X) > DragSlop || Math.Abs(delta.Y) > DragSlop)
                {
                    isDragging = true;
                    //ReStart trajectory
                    trajectory = new Point();
                    lastDragTime = DateTime.MinValue;
                    // Mouse capture keeps moves and the release arriving even when the pointer
                    // leaves the element.
                    AssociatedObject.CaptureMouse();
                }
            }

            if (isDragging)
            {

                dragDelta = new Point(mousePosition.X - dragAnchor.X, mousePosition.Y - dragAnchor.Y);

                // On the first move of a drag, only the baseline is recorded. dragDelta -
                // lastDragDelta is therefore zero, and that move scrolls nothing.
                if (lastDragTime == DateTime.MinValue)
                {
                    lastDragDelta = dragDelta;
                    lastDragTime = DateTime.Now;
                }
                else
                {
                    var newt = DateTime.Now;
                    // Elapsed time since the last velocity sample, in seconds; samples closer than
                    // 1 ms apart do not update the velocity.
                    var dt = (newt.Ticks - lastDragTime.Ticks) / (double)TimeSpan.TicksPerSecond;
                    if (dt > 0.001)
                    {
                        var dragChane = new Point(dragDelta.X - lastDragDelta.X, dragDelta.Y - lastDragDelta.Y);

                        // The new speed is weighted by ten times the elapsed seconds, capped at 1.
                        // For example, 20 px over 0.05 s gives 400 px/s at weight 0.5, so a
                        // previous velocity of 0 becomes 200. A gap of 0.1 s or more replaces the
                        // old value entirely.
                        double dtRatio = Math.Min(dt * 10, 1.0);
                        trajectory.X = trajectory.X * (1 - dtRatio) + dragChane.X / (dt) * dtRatio;
                        trajectory.Y = trajectory.Y * (1 - dtRatio) + dragChane.Y / (dt) * dtRatio;

                        lastDragTime = newt;
                    }
                }
                UpdateScrollOffsets(dragDelta.X - lastDragDelta.X, (dragDelta.Y - lastDragDelta.Y));
                    
                // Keeps the baseline for the next move's incremental scroll.
                lastDragDelta = dragDelta;
            }
        }

        private void AnimateTrajectory()
        {
            if (scrollViewer == null)
                scrollViewer = ScrollHelper.GetScrollViewer(this.AssociatedObject);
            if (scrollViewer != null)
            {
                // The velocity is negated because scrolling runs opposite to the pointer, then
                // clamped to ±1472 pixels per second.
                double velocityX = Math.Min(Math.Max(-trajectory.X, -1472d), 1472d);
                double velocityY = Math.Min(Math.Max(-trajectory.Y, -1472d), 1472d);
                // Each axis gets its own interpolator, built from the current offset, the range 0
                // to the scrollable extent, and the clamped velocity. The interpolator supplies
                // the target, the duration and the interpolation used for that axis's animation.
                var hInterpol =
                    new DoubleAnimationHelper.InertialInterpolator(HorizontalScrollOffset, 0,
                                                                   scrollViewer.ScrollableWidth,
                                                                   velocityX, 828d);
                var vInterpol =
                    new DoubleAnimationHelper.InertialInterpolator(VerticalScrollOffset, 0,
                                                                   scrollViewer.ScrollableHeight,
                                                                   velocityY, 828d);

                // The animations change the private offset properties, so every frame goes through
                // the clamping change callbacks.
                DoubleAnimationHelper.Animate(this, HorizontalScrollOffsetProperty,
                                              hInterpol.CalculatedTarget, hInterpol.CalculatedDuration,
                                              hInterpol.Interpolate);
                DoubleAnimationHelper.Animate(this, VerticalScrollOffsetProperty,
                                              vInterpol.CalculatedTarget, vInterpol.CalculatedDuration,
                                              vInterpol.Interpolate);
            }
        }
    }
}
