/*
 * Lets the user reorder items by dragging their containers. A press on a container arms a drag and
 * captures the mouse, and moving more than 2 pixels starts it. The container then follows the
 * pointer through its TranslateTransform. When the pointer enters the inner zone of another
 * container, the dragged item is removed from ItemsSource and inserted at that item's index, and
 * the other containers slide from their old spots. Release, or leaving the plugin area, ends the
 * drag through ResetDrag. The fields below hold the drag state shared by these handlers, and no
 * reorder happens while any storyboard in activeAnimations is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Silverlight.Controls
{
    public class SortableListBox : BetterListBox
    {
        /// <summary>
        /// Static, so all instances share it; it is raised on each drag start and each reinsertion,
        /// so the dragged container draws above containers given lower values.
        /// </summary>
        private static int currentZIndex = 1000;
        
        public static readonly DependencyProperty DragSortEnabledProperty =
            DependencyProperty.Register("DragSortEnabled", typeof(bool), typeof(SortableListBox), new PropertyMetadata(true));

        public static readonly DependencyProperty DragOpacityProperty =
            DependencyProperty.Register("DragOpacity", typeof(double), typeof(SortableListBox), new PropertyMetadata(.6));

        public static readonly DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.Register("IsAnimationEnabled", typeof(bool), typeof(SortableListBox), new PropertyMetadata(true));

        public static readonly DependencyProperty AnimationDurationProperty =
            DependencyProperty.Register("AnimationDuration", typeof(double), typeof(SortableListBox), new PropertyMetadata(.5));

        /// <summary>
        /// Inset applied to a hovered container before hit testing; with the default of 20 on each
        /// side, a 100 by 60 item only counts as a target while the pointer is strictly between x
        /// 20 and 80 and y 20 and 40.
        /// </summary>
        public static readonly DependencyProperty DragHitMarginProperty =
            DependencyProperty.Register("DragHitMargin", typeof(Thickness), typeof(SortableListBox), new PropertyMetadata(new Thickness(20)));

        /// <summary>
        /// Rect.Empty lets a press anywhere on a container start a drag; otherwise the press, in
        /// container coordinates, must lie strictly inside this rectangle.
        /// </summary>
        public static readonly DependencyProperty DragRegionProperty =
            DependencyProperty.Register("DragRegion", typeof(Rect), typeof(SortableListBox), new PropertyMetadata(Rect.Empty));

        /// <summary>
        /// isDragging turns true only after the pointer has moved past the 2 pixel threshold, while
        /// dragInitiated is set as soon as a drag is armed by a press.
        /// </summary>
        private bool isDragging = false;
        private bool dragInitiated = false;
        /// <summary>
        /// originalPosition is the press point in root coordinates; lastPosition is the previous
        /// move point, used to compute each movement delta.
        /// </summary>
        private Point originalPosition, lastPosition;
        private FrameworkElement dragContainer;
        private FrameworkElement mouseOverContainer;
        private double originalOpacity;
        /// <summary>
        /// Storyboards started by AnimateToPosition; each removes itself when it completes.
        /// </summary>
        private List<Storyboard> activeAnimations;
        private ScrollViewer scrollViewer;
        /// <summary>
        /// Scroll pattern taken from the ScrollViewer's automation peer, used to scroll in small
        /// steps during a drag.
        /// </summary>
        private IScrollProvider scrollProvider;

        public event EventHandler DragStarted;
        public event EventHandler DragCompleted;
        public event EventHandler<ItemRearrangedEventArgs> ItemsRearranged;
        
        public bool DragSortEnabled
        {
            get { return (bool)GetValue(DragSortEnabledProperty); }
            set { SetValue(DragSortEnabledProperty, value); }
        }

        public double DragOpacity
        {
            get { return (double)GetValue(DragOpacityProperty); }
            set { SetValue(DragOpacityProperty, value); }
        } 
            
        public bool IsAnimationEnabled
        {
            get { return (bool)GetValue(IsAnimationEnabledProperty); }
            set { SetValue(IsAnimationEnabledProperty, value); }
        }

        public double AnimationDuration
        {
            get { return (double)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        public Thickness DragHitMargin
        {
            get { return (Thickness)GetValue(DragHitMarginProperty); }
            set { SetValue(DragHitMarginProperty, value); }
        }

        public Rect DragRegion
        {
            get { return (Rect)GetValue(DragRegionProperty); }
            set { SetValue(DragRegionProperty, value); }
        }

        public SortableListBox()
        {
            this.activeAnimations = new List<Storyboard>();
            this.MouseWheel +=
                delegate(object sender, MouseWheelEventArgs e)
                {
                    // Wheel input is swallowed while dragging, so the list does not scroll under
                    // the dragged container.
                    if (isDragging) e.Handled = true;
                };

            Application.Current.Host.Content.FullScreenChanged +=
                delegate(object sender, EventArgs e)
                {
                    // Only the two flags are cleared, so further moves no longer drag; container,
                    // opacity and transform are left as they are.
                    isDragging = false;
                    dragInitiated = false;
                };
               
            this.Loaded +=
                delegate(object sender, RoutedEventArgs e)
                {
                    // Ok so this is a bit of a hack. We need to know when the mouse leaves the boundaries of the plugin
                    // So we can reset the drag transformation. One idea was to use MouseLeave on the SortableListBox
                    // But a bug in SL means you can't change the opacity of an element during the mouse leave event
                    // that you initiated by changing the opacity of another element during the mouse enter event
                    // So this results in flickering. Instead, we attach listener to the root visual
                    // And check if the mouse has entered that element, and if so, we reset the drag
                    Application.Current.RootVisual.MouseEnter +=
                        delegate(object _sender, MouseEventArgs _e)
                        {
                            if (isDragging)
                            {
                                ResetDrag();
                            }
                        };
                };
        }

        /// <summary>
        /// Up and PageUp, Down and PageDown move one item and wrap, and are handled here whatever
        /// HandleKeyEvents says; other keys go to BetterListBox. With 5 items, Down from index 4
        /// gives 0, and with no selection (-1) Up gives 4 and Down gives 0.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.PageUp || e.Key == Key.Up)
            {
                SelectedIndex = SelectedIndex > 0 ? SelectedIndex - 1 : Items.Count - 1;
                e.Handled = true;
            }
            else if (e.Key == Key.PageDown || e.Key == Key.Down)
            {
                SelectedIndex = SelectedIndex < Items.Count - 1 ? SelectedIndex + 1 : 0;
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        public override void OnApplyTemplate()
        {
            // A template without a part named ScrollViewer leaves scrollViewer null, and
            // ScrollIfNecessary then does nothing.
            scrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            if (scrollViewer != null)
            {
                AutomationPeer peer = FrameworkElementAutomationPeer.CreatePeerForElement(scrollViewer);
                if (peer != null)
                {
                    scrollProvider = (IScrollProvider)peer.GetPattern(PatternInterface.Scroll);
                }
            }
            // The scroll parts are resolved before the base template is applied.
            base.OnApplyTemplate();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            FrameworkElement container = element as FrameworkElement;
            if (container != null)
            {
                // These handlers drive the whole drag; the same three are used for every
                // container.
                container.MouseLeftButtonDown += new MouseButtonEventHandler(container_MouseLeftButtonDown);              
                container.MouseLeftButtonUp += new MouseButtonEventHandler(container_MouseLeftButtonUp);
                container.MouseMove += new MouseEventHandler(container_MouseMove);
            }
            base.PrepareContainerForItemOverride(element, item);
        }
        
        private bool IsAnimationActive()
        {
            return activeAnimations.Count > 0;
        }

        private void container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled is cleared so the press keeps bubbling past the container.
            e.Handled = false;

            if (DragSortEnabled)
            {
                dragContainer = sender as FrameworkElement;

                // Container coordinates are needed to test against DragRegion, while BeginDrag
                // takes root coordinates.
                Point relativePos = e.GetPosition(dragContainer);
                if (DragRegion.IsEmpty)
                {
                    BeginDrag(e.GetPosition(null));
                }
                else
                {
                    if (IsInBounds(relativePos, DragRegion))
                    {
                        BeginDrag(e.GetPosition(null));
                    }
                    else
                    {
                        // A press outside DragRegion leaves no drag target, so MouseMove returns
                        // early.
                        dragContainer = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only arms the drag; MouseMove starts it later. Capturing the mouse keeps move and up
        /// events coming to this container after the pointer leaves it.
        /// </summary>
        private void BeginDrag(Point originalPosition)
        {
            dragInitiated = true;
            this.originalPosition = originalPosition;
            dragContainer.CaptureMouse();
            Canvas.SetZIndex(dragContainer, currentZIndex++);
        }

        private void container_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // As on press, Handled is cleared so the release keeps bubbling.
            e.Handled = false;

            if (isDragging)
            {
                ResetDrag();
            }
            // These are reset even when no drag started, so the next press starts from a clean
            // state.
            lastPosition = new Point(0, 0);
            dragInitiated = false;
        }

        /// <summary>
        /// Restores the container and ends the drag. The capture is released, opacity restored, and
        /// the container is moved back to offset 0,0. The item is then selected, the state cleared,
        /// and DragCompleted raised. The return animation always lasts 1 second rather than
        /// AnimationDuration; its storyboard counts in activeAnimations, so a new drag cannot
        /// reorder until it completes.
        /// </summary>
        private void ResetDrag()
        {
            dragContainer.ReleaseMouseCapture();
            dragContainer.Opacity = originalOpacity;

            // If animations are turned on, animate back to default position
            // If not, snap back
            if (IsAnimationEnabled)
            {
                AnimateToPosition(dragContainer, 0, 0, 1);
            }
            else
            {
                TranslateTransform translateTransform = TransformHelper.GetTransform<TranslateTransform>(dragContainer);
                translateTransform.X = 0;
                translateTransform.Y = 0;
            }

            object item = ItemContainerGenerator.ItemFromContainer(dragContainer);
            // The dropped item becomes the selection.
            SelectedItem = item;

            dragContainer = null;
            mouseOverContainer = null;
            originalPosition = new Point(0, 0);

            isDragging = false;

            RaiseEvent(DragCompleted);
        }

        private void container_MouseMove(object sender, MouseEventArgs e)
        {
            // Nothing to do unless a press armed a drag on a container.
            if (dragContainer == null) return;

            Point absolutePos = e.GetPosition(null);
            // The threshold is Euclidean distance from the press point: moving from (100,100) to
            // (101,102) gives about 2.24 and starts the drag, while (101,101) gives about 1.41 and
            // does not.
            if (dragInitiated && isDragging == false && Distance(absolutePos, originalPosition) > 2)
            {
                isDragging = true;
                originalOpacity = dragContainer.Opacity;
                dragContainer.Opacity = DragOpacity;
                // Starting from the press point makes the first delta include all movement made
                // before the threshold was crossed.
                lastPosition = originalPosition;

                RaiseEvent(DragStarted);
            }

            if (isDragging)
            {
                // Within 2 pixels of the plugin edge counts as having left it.
                if ( absolutePos.X < 2 || absolutePos.X >= Application.Current.Host.Content.ActualWidth - 2 || 
                    absolutePos.Y < 2 || absolutePos.Y >= Application.Current.Host.Content.ActualHeight - 2 )
                {
                    // The user moved the mouse outside the plugin, so we reset the drag
                    ResetDrag();
                    return;
                }

                TranslateTransform translateTransform = TransformHelper.GetTransform<TranslateTransform>(dragContainer);
                // Adding the delta since the last move keeps the container's offset from the
                // pointer constant.
                translateTransform.X += absolutePos.X - lastPosition.X;
                translateTransform.Y += absolutePos.Y - lastPosition.Y;

                // Reordering waits while any storyboard runs, so containers are not hit tested
                // while they are still moving.
                if (IsAnimationActive() == false)
                {
                    // Get colliding element handles the null check for us
                    mouseOverContainer = GetCollidingElement(e);

                    if (mouseOverContainer != null)
                    {
                        // Measured before the reorder: the hovered container's position relative
                        // to the dragged one.
                        Point offset = GetPositionOffset(mouseOverContainer, dragContainer);
                        object item = ItemContainerGenerator.ItemFromContainer(mouseOverContainer);
                        // This Items index is also used for ItemsSource inside
                        // InsertDragItemAtIndex.
                        int index = Items.IndexOf(item);
                        InsertDragItemAtIndex(index);

                        // Adjust for the translate transform difference in position
                        translateTransform = TransformHelper.GetTransform<TranslateTransform>(dragContainer);
                        // dragContainer now refers to the regenerated container; setting its
                        // offset to -offset keeps it visually where the old one was, when the new
                        // container sits where the hovered one was.
                        translateTransform.X = -offset.X;
                        translateTransform.Y = -offset.Y;

                        object draggedItem = ItemContainerGenerator.ItemFromContainer(dragContainer);
                        RaiseEvent(ItemsRearranged, new ItemRearrangedEventArgs(draggedItem, index));
                        // Cleared so this container can be chosen again as a target later.
                        mouseOverContainer = null;
                    }
                }

                // Scrolling is tested with the pointer in this list box's coordinates.
                ScrollIfNecessary(e.GetPosition(this));
            }
            // Updated on every move, also before a drag starts, so deltas are always taken from
            // the previous event.
            lastPosition = absolutePos;
        }
        
        /// <summary>
        /// FindElementsInHostCoordinates lists elements from the top down, and the loop decides on
        /// the first ListBoxItem that is neither the dragged nor the current hovered container: it
        /// is returned if the pointer is in its inset zone, otherwise null. Zone size is clamped at
        /// zero, so with the default margin a 40 pixel tall item gets zero height, which the strict
        /// tests in IsInBounds never match.
        /// </summary>
        private FrameworkElement GetCollidingElement(MouseEventArgs e)
        {
            IEnumerable<UIElement> intersectingElements = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), this);
            foreach (FrameworkElement element in intersectingElements)
            {
                if (element is ListBoxItem && element != dragContainer && element != mouseOverContainer)
                {
                    Point mousePosRelativeToItem = e.GetPosition(element);
                    double marginedWidth = Math.Max(0, element.ActualWidth - (DragHitMargin.Left + DragHitMargin.Right));
                    double marginedHeight = Math.Max(0, element.ActualHeight - (DragHitMargin.Top + DragHitMargin.Bottom));
                    Rect dragZone = new Rect(DragHitMargin.Left, DragHitMargin.Top, marginedWidth, marginedHeight);
                    if (IsInBounds(mousePosRelativeToItem, dragZone))
                    {
                        return element;
                    }
                    break;
                }
            }
            return null;
        }

        private bool IsInBounds(Point point, Rect bounds)
        {
            // Comparisons are strict, so a point on any edge is outside.
            if (point.X > bounds.Left && point.X < bounds.Right &&
                point.Y < bounds.Bottom && point.Y > bounds.Top)
            {
                return true;
            }
            return false;
        }

        private static double Distance(Point a, Point b)
        {
            return Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2));
        }

        /// <summary>
        /// Moves the dragged item to index and animates the others into place. It records the
        /// positions of existing containers, then moves the item. After a layout pass it picks up
        /// the new container for the dragged item and gives it the drag look again. Each other
        /// container is then set back to its old position and animated to its new one.
        /// </summary>
        private void InsertDragItemAtIndex(int index)
        {
            // Save off absolute visual positions for each ListBoxItem container
            Dictionary<object, Point> absolutePositions = new Dictionary<object, Point>();
            foreach (object item in Items)
            {
                FrameworkElement itemContainer = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                // Items of a virtualized list that have no container yet have no position.
                if (itemContainer != null)
                {
                    absolutePositions.Add(item, GetAbsolutePosition(itemContainer));
                }
            }

            // The old container goes away when its item is removed, so its capture is released
            // first.
            dragContainer.ReleaseMouseCapture();

            // Remove dragged item from items collection
            object dragItem = ItemContainerGenerator.ItemFromContainer(dragContainer);
            // Both steps go through CollectionHelper, which writes to an ICollectionView's source,
            // an IList<T> found by reflection, or a plain IList.
            ItemsSource.Remove(dragItem);

            // Insert it back into the list at the new index
            ItemsSource.Insert(index, dragItem);
            
            // A layout pass is forced so ContainerFromIndex returns the regenerated container and
            // positions reflect the new order.
            UpdateLayout();

            // Get new container for dragged item
            dragContainer = ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
            dragContainer.Opacity = DragOpacity;
            Canvas.SetZIndex(dragContainer, currentZIndex++);
            // Opacity, z order and capture are applied again because the new container starts
            // without them.
            dragContainer.CaptureMouse();

            if (IsAnimationEnabled)
            {
                foreach (object item in Items)
                {
                    if (item != dragItem)
                    {
                        FrameworkElement itemContainer = ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        // Items with no container now or none recorded before are not animated.
                        if (itemContainer == null || !absolutePositions.ContainsKey(item))
                            continue;
                        Point currentPosition = GetAbsolutePosition(itemContainer);
                        // Old minus new position: an item pushed down from y 0 to y 30 gets offset
                        // -30, is drawn back at its old spot, and then slides to 0.
                        Point positionOffset = GetPositionOffset(absolutePositions[item], currentPosition);

                        if ( positionOffset.X != 0 || positionOffset.Y != 0 )
                        {
                            TranslateTransform translateTransform = TransformHelper.GetTransform<TranslateTransform>(itemContainer);
                            translateTransform.X = positionOffset.X;
                            translateTransform.Y = positionOffset.Y;
                            // These use AnimationDuration, and each storyboard blocks further
                            // reordering until it completes.
                            AnimateToPosition(itemContainer, 0, 0, AnimationDuration);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Within 10 pixels of an edge of the list box, the view scrolls one small step on that
        /// axis, if it can scroll that way. After scrolling, layout is updated and the dragged
        /// container's offset is shifted by the change in scroll offsets.
        /// </summary>
        private void ScrollIfNecessary(Point mousePosition)
        {
            if (scrollViewer == null || scrollProvider == null) return;

            double hOffset=scrollViewer.HorizontalOffset, vOffset=scrollViewer.VerticalOffset;
            ScrollAmount hAmount=ScrollAmount.NoAmount, vAmount=ScrollAmount.NoAmount;

            if (mousePosition.X < 10)
            {
                hAmount = ScrollAmount.SmallDecrement;
            }

            // If the list box is narrower than 20 pixels both tests can match; this later one
            // wins, as does the bottom test below.
            if (mousePosition.X > ActualWidth - 10)
            {
                hAmount = ScrollAmount.SmallIncrement;
            }

            if (mousePosition.Y < 10)
            {
                vAmount = ScrollAmount.SmallDecrement;
            }

            if (mousePosition.Y > ActualHeight - 10)
            {
                vAmount = ScrollAmount.SmallIncrement;
            }

            bool needsScrolling = false;
            if (scrollProvider.HorizontallyScrollable && hAmount != ScrollAmount.NoAmount)
            {
                scrollProvider.Scroll(hAmount, ScrollAmount.NoAmount);
                needsScrolling = true;
            }
            if (scrollProvider.VerticallyScrollable && vAmount != ScrollAmount.NoAmount)
            {
                scrollProvider.Scroll(ScrollAmount.NoAmount, vAmount);
                needsScrolling = true;
            }

            if (needsScrolling)
            {   // offset the dragContainer by the scroll amount
                scrollViewer.UpdateLayout();
                TranslateTransform tt = TransformHelper.GetTransform<TranslateTransform>(dragContainer);
                tt.X += scrollViewer.HorizontalOffset - hOffset;
                tt.Y += scrollViewer.VerticalOffset - vOffset;
            }
        }

        /// <summary>
        /// Skips raising when no handler is attached.
        /// </summary>
        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// First minus second, both in this list box's coordinates.
        /// </summary>
        private Point GetPositionOffset(FrameworkElement first, FrameworkElement second)
        {
            Point firstAbsolutePosition = GetAbsolutePosition(first), secondAbsolutePosition = GetAbsolutePosition(second);
            return GetPositionOffset(firstAbsolutePosition, secondAbsolutePosition);
        }

        private Point GetPositionOffset(Point first, Point second)
        {
            double offsetX = first.X - second.X;
            double offsetY = first.Y - second.Y;
            return new Point(offsetX, offsetY);
        }

        private Point GetAbsolutePosition(FrameworkElement element)
        {
            // TransformToVisual includes render transforms, so the result includes the element's
            // current TranslateTransform.
            GeneralTransform transform = element.TransformToVisual(this);
            return transform.Transform(new Point(0, 0));        
        }

        /// <summary>
        /// Animates the element's translation from its current X and Y to the targets over duration
        /// seconds, keeping the storyboard in activeAnimations until Completed fires.
        /// </summary>
        private void AnimateToPosition(FrameworkElement element, double x, double y, double duration)
        {
            TranslateTransform translateTransform = TransformHelper.GetTransform<TranslateTransform>(element);
            Storyboard sb = new Storyboard();
            sb.Children.Add(CreateDoubleAnimation(translateTransform, TranslateTransform.XProperty, translateTransform.X, x, duration));
            sb.Children.Add(CreateDoubleAnimation(translateTransform, TranslateTransform.YProperty, translateTransform.Y, y, duration));
            sb.Completed += new EventHandler(delegate(object s, EventArgs e) { activeAnimations.Remove(sb); });
            activeAnimations.Add(sb);
            sb.Begin();
        }

        private static DoubleAnimation CreateDoubleAnimation(DependencyObject element, DependencyProperty property, double from, double to, double duration)
        {
            // An ease-out with exponent 12 makes most of the movement happen right at the start of
            // the duration.
            DoubleAnimation da = new DoubleAnimation() { To = to, From = from, Duration = new Duration(TimeSpan.FromSeconds(duration)), EasingFunction = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 12 } };
            Storyboard.SetTargetProperty(da, new PropertyPath(property));
            Storyboard.SetTarget(da, element);
            return da;
        }
    }
}
