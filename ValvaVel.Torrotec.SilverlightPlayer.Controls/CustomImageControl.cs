/*
 * A Silverlight user control that shows an image with an optional stack of three rectangles behind
 * it and turns left-button mouse input into click, drag and stack expand/collapse events. Every
 * dependency property shares one static change callback, which forwards to an instance handler
 * that copies the new value onto named XAML parts or switches visual states. A new image source
 * alternates between two image elements through ImageControlHelpers.SwitchImage. The stack
 * rectangles are scaled and shifted toward VanishingPoint. A small mouse state machine, reset on
 * every left-button release, decides which event a press produces.
 */
using System;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ValvaVel.Silverlight;
using ValvaVel.Silverlight.Controls;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Core.Commands;
using Strings = ValvaVel.Torrotec.SilverlightPlayer.Core.Strings;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public partial class CustomImageControl : UserControl, ICommandTrigger, IClickable
    {
        /// <summary>
        /// Each property below passes the same static callback, so every change reaches the
        /// instance handler, which tells the properties apart by comparing e.Property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(ImageSource), typeof(CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty SlideTooltipProperty = DependencyProperty.Register(
            "SlideTooltip", typeof(string), typeof(CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty HasSelectionProperty = DependencyProperty.Register(
            "HasSelection", typeof (bool), typeof (CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty StackStateProperty = DependencyProperty.Register(
            "StackState", typeof (StackVisibility), typeof (CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty ImageBackgroundFillProperty = DependencyProperty.Register(
            "ImageBackgroundFill", typeof (Brush), typeof (CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty ImageBorderBrushProperty = DependencyProperty.Register(
            "ImageBorderBrush", typeof (Brush), typeof (CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty StackBackgroundFillProperty = DependencyProperty.Register(
            "StackBackgroundFill", typeof (Brush), typeof (CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty StackBorderBrushProperty = DependencyProperty.Register(
            "StackBorderBrush", typeof(Brush), typeof(CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        public static readonly DependencyProperty SelectedBorderBrushProperty = DependencyProperty.Register(
            "SelectedBorderBrush", typeof(Brush), typeof(CustomImageControl),
            new PropertyMetadata(OnDependencyPropertyChanged));
        /// <summary>
        /// Delta is the cursor offset from the press position, measured in the parent's
        /// coordinates. It adds up over the whole drag rather than giving the change since the last
        /// move.
        /// </summary>
        public class DragEventArgs : EventArgs
        {
            public readonly Point Delta;
            public DragEventArgs(Point ptDelta)
            {
                Delta = ptDelta;
            }
        }

        /// <summary>
        /// Only Hidden turns off stack hit-testing and perspective updates from VanishingPoint;
        /// Visible and Expanded differ only in the visual state they select.
        /// </summary>
        public enum StackVisibility
        {
            Hidden = 0,
            Visible = 1,
            Expanded = 2
        }

        /// <summary>
        /// Supplies the expand and collapse tooltip texts used by SetStackTooltip.
        /// </summary>
        private Strings strings = new Strings();

        /// <summary>
        /// The XAML parts must exist before handlers run or tooltips are set, so
        /// InitializeComponent comes first.
        /// </summary>
        public CustomImageControl()
        {
            this.InitializeComponent();

            this.MouseLeftButtonUp += CustomImageControl_MouseLeftButtonUp;
            this.MouseEnter += CustomImageControl_MouseEnter;
            this.MouseLeave += CustomImageControl_MouseLeave;
            this.MouseLeftButtonDown += CustomImageControl_MouseLeftButtonDown;
            this.MouseLeftButtonUp += CustomImageControl_MouseLeftButtonUp;
            this.MouseMove += CustomImageControl_MouseMove;
            // The stack starts with the expand tooltip, matching a stack that has not been
            // expanded yet.
            this.SetStackTooltip(false);
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string SlideTooltip
        {
            get
            {
                return (string)GetValue(SlideTooltipProperty);
            }

            set
            {
                SetValue(SlideTooltipProperty, value);
            }
        }

        public bool HasSelection
        {
            get { return (bool)GetValue(HasSelectionProperty); }
            set { SetValue(HasSelectionProperty, value); }
        }

        public StackVisibility StackState
        {
            get { return (StackVisibility)GetValue(StackStateProperty); }
            set { SetValue(StackStateProperty, value); }
        }

        public Brush ImageBackgroundFill
        {
            get { return (Brush)GetValue(ImageBackgroundFillProperty); }
            set { SetValue(ImageBackgroundFillProperty, value); }
        }

        public Brush ImageBorderBrush
        {
            get { return (Brush)GetValue(ImageBorderBrushProperty); }
            set { SetValue(ImageBorderBrushProperty, value); }
        }

        public Brush StackBackgroundFill
        {
            get { return (Brush)GetValue(StackBackgroundFillProperty); }
            set { SetValue(StackBackgroundFillProperty, value); }
        }

        public Brush StackBorderBrush
        {
            get { return (Brush)GetValue(StackBorderBrushProperty); }
            set { SetValue(StackBorderBrushProperty, value); }
        }

        public Brush SelectedBorderBrush
        {
            get { return (Brush)GetValue(SelectedBorderBrushProperty); }
            set { SetValue(SelectedBorderBrushProperty, value); }
        }

        private Point vanishingPoint = new Point(0, 0);
        /// <summary>
        /// This is a plain CLR property, not a dependency property, so it cannot be bound or
        /// animated and does not go through the shared change callback.
        /// </summary>
        public Point VanishingPoint
        {
            get { return vanishingPoint; }
            set
            {
                vanishingPoint = value;
                // While the stack is hidden only the field is stored; the new point takes effect
                // the next time StackState changes, because that change calls
                // updateStackPerspective.
                if (StackState != StackVisibility.Hidden)
                {
                    updateStackPerspective();
                }
            }
        }

        #region ICommandTrigger members

        /// <summary>
        /// Implemented explicitly so that code seeing the control as an ICommandTrigger gets the
        /// control's own IsEnabled.
        /// </summary>
        bool ICommandTrigger.IsEnabled
        {
            get { return this.IsEnabled; }
            set { this.IsEnabled = value; }
        }

        public void ResetStates()
        {
            return;
        }
        #endregion

        public void UpdateHittest(MouseEventArgs e)
        {
            return;
        }

        #region private_methods
        /// <summary>
        /// Holds 0 or 1 and selects which argument order the next SwitchImage call uses.
        /// </summary>
        private int slideSlot = 0;
        /// <summary>
        /// Each call swaps the order in which the two image elements are passed. Tracing from 0:
        /// the first call passes (Image1, Image0) and sets the slot to 1, the next passes (Image0,
        /// Image1) and sets it back to 0.
        /// </summary>
        private void SetSource(ImageSource source, double transitionDuration)
        {
            if (slideSlot == 0)
            {
                ImageControlHelpers.SwitchImage(Image1, Image0, source, transitionDuration);
            }
            else
            {
                ImageControlHelpers.SwitchImage(Image0, Image1, source, transitionDuration);
            }
            // XOR with 1 toggles between 0 and 1.
            slideSlot ^= 1;
        }

        private void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == SourceProperty)
            {
                // A null source clears both image elements at once, with no transition, and leaves
                // slideSlot as it was.
                if (Source == null)
                {
                    Image0.Source = null;
                    Image1.Source = null;
                }
                else
                {
                    SetSource(Source, ImageControlHelpers.AnimationTimeLong);
                }
            }
            else if (e.Property == HasSelectionProperty)
            {
                // A selected control gets Z-index 1 so that in a Canvas it draws above unselected
                // siblings at 0.
                SetValue(Canvas.ZIndexProperty, HasSelection ? 1 : 0);
                VisualStateManager.GoToState(this, HasSelection ? "Selected" : "Unselected", true);
            }
            else if (e.Property == StackStateProperty)
            {
                // The perspective transforms are recomputed before the visual state changes, so
                // the state transition starts from the current VanishingPoint.
                updateStackPerspective();

                // An integer outside the three named values matches no case, and the visual state
                // stays as it was.
                switch (StackState)
                {
                    case StackVisibility.Expanded:
                        VisualStateManager.GoToState(this, "StackExpanded", true);
                        break;
                    case StackVisibility.Hidden:
                        VisualStateManager.GoToState(this, "StackHidden", true);
                        break;
                    case StackVisibility.Visible:
                        VisualStateManager.GoToState(this, "StackVisible", true);
                        break;
                }
            }
            else if (e.Property == SlideTooltipProperty)
            {
                // The slide tooltip goes on BorderRectangle only, so the stack rectangles keep
                // their own expand/collapse tooltips.
                ToolTipService.SetToolTip(BorderRectangle, this.SlideTooltip);
            }
            else if (e.Property == ImageBackgroundFillProperty)
            {
                this.ImageBackground.Fill = this.ImageBackgroundFill;
            }
            else if (e.Property == ImageBorderBrushProperty)
            {
                this.BorderRectangle.Stroke = this.ImageBorderBrush;
            }
            else if (e.Property == StackBackgroundFillProperty)
            {
                // One brush is shared by all three stack rectangles; the same pattern applies to
                // their strokes below.
                this.BorderRectangleStack1.Fill = this.StackBackgroundFill;
                this.BorderRectangleStack2.Fill = this.StackBackgroundFill;
                this.BorderRectangleStack3.Fill = this.StackBackgroundFill;
            }
            else if (e.Property == StackBorderBrushProperty)
            {
                this.BorderRectangleStack1.Stroke = this.StackBorderBrush;
                this.BorderRectangleStack2.Stroke = this.StackBorderBrush;
                this.BorderRectangleStack3.Stroke = this.StackBorderBrush;
            }
            else if (e.Property == SelectedBorderBrushProperty)
            {
                this.SelectionRectangle.Stroke = this.SelectedBorderBrush;
            }
        }

        /// <summary>
        /// The callback is static because DependencyProperty metadata needs a static delegate.
        /// Objects that are not a CustomImageControl are ignored.
        /// </summary>
        private static void OnDependencyPropertyChanged(DependencyObject d,
                DependencyPropertyChangedEventArgs e)
        {
            CustomImageControl instance = d as CustomImageControl;
            if (instance != null)
            {
                instance.OnDependencyPropertyChanged(e);
            }
        }

        /// <summary>
        /// The pointer counts as over the stack only when it is above BorderRectangle's top edge
        /// and the stack is not Hidden. Any exception from GetPosition is swallowed and reported as
        /// false.
        /// </summary>
        private bool IsMouseOverStack(MouseEventArgs e)
        {
            try
            {
                // A negative Y in BorderRectangle's coordinates means the pointer is above the
                // rectangle, where the stack layers are drawn.
                if (e.GetPosition(BorderRectangle).Y < 0)
                {
                    if (this.StackState != StackVisibility.Hidden)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        #endregion

        #region events
        /// <summary>
        /// A press moves from Inactive to MouseDown or MouseDownOnStack, moves to InDrag once the
        /// cursor passes DragSlop, and always returns to Inactive on release.
        /// </summary>
        private enum MouseState
        {
            Inactive,
            MouseDown,
            MouseDownOnStack,
            InDrag
        };
        private MouseState mouseState = MouseState.Inactive;

        /// <summary>
        /// Distance in pixels, checked on each axis separately, that a pressed cursor must exceed
        /// before a drag begins.
        /// </summary>
        private const double DragSlop = 3.0;
        /// <summary>
        /// Press position in the parent's coordinates; every drag delta is measured from this
        /// point.
        /// </summary>
        private Point ptDragAnchor;

        private void CustomImageControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The anchor uses the parent's coordinates because a handler may move the control
            // while it is being dragged, which would shift positions measured against the control
            // itself.
            ptDragAnchor = e.GetPosition(this.Parent as UIElement);
            mouseState = IsMouseOverStack(e) ? MouseState.MouseDownOnStack : MouseState.MouseDown;
            VisualStateManager.GoToState(this, mouseState == MouseState.MouseDownOnStack ? "StackPressed" : "Pressed", true);
            // Capturing the mouse keeps moves and the release coming to this control even after
            // the cursor leaves it, so the state machine always gets back to Inactive.
            this.CaptureMouse();
            if (MouseDown != null)
            {
                MouseDown(this, EventArgs.Empty);
            }
        }

        private void CustomImageControl_MouseMove(object sender, MouseEventArgs e)
        {
            // With no button held, moving only switches between the stack and image hover states.
            if (mouseState == MouseState.Inactive)
            {
                if (IsMouseOverStack(e))
                {
                    VisualStateManager.GoToState(this, "MouseOverStacks", true);
                }
                else
                {
                    VisualStateManager.GoToState(this, "MouseOver", true);
                }
                return;
            }
            // The move that crosses the threshold only raises BeginDrag; the first Drag event
            // comes on the next move.
            if (mouseState == MouseState.MouseDown || mouseState == MouseState.MouseDownOnStack)
            {
                // left button held down; were going into a drag situation
                Point ptCursor = e.GetPosition(this.Parent as UIElement);
                Point ptDelta = new Point(ptCursor.X - ptDragAnchor.X, ptCursor.Y - ptDragAnchor.Y);
                // The comparison is strict: a move of (3, 3) from the anchor stays a press, while
                // (4, 0) or (0, -4) starts a drag.
                if (Math.Abs(ptDelta.X) > DragSlop || Math.Abs(ptDelta.Y) > DragSlop)
                {
                    mouseState = MouseState.InDrag;
                    if (BeginDrag != null)
                    {
                        BeginDrag(this, EventArgs.Empty);
                    }
                }
            }
            else if (mouseState == MouseState.InDrag)
            {
                // Indrag - the left mouse button is still down
                if (Drag != null)
                {
                    // Example: an anchor at (100, 50) and the cursor at (110, 48) give a Delta of
                    // (10, -2).
                    Point ptCursor = e.GetPosition(this.Parent as UIElement);
                    Point ptDelta = new Point(ptCursor.X - ptDragAnchor.X, ptCursor.Y - ptDragAnchor.Y);
                    Drag(this, new DragEventArgs(ptDelta));
                }
            }
        }

        /// <summary>
        /// Both branches give the same text to all three stack rectangles; only the choice between
        /// the collapse and expand strings differs.
        /// </summary>
        private void SetStackTooltip(bool expanded)
        {
            string tooltip;
            if (expanded)
            {
                tooltip = strings.CustomImageControl.CollapseToolTip;
                ToolTipService.SetToolTip(BorderRectangleStack1, tooltip);
                ToolTipService.SetToolTip(BorderRectangleStack2, tooltip);
                ToolTipService.SetToolTip(BorderRectangleStack3, tooltip);
            }
            else
            {
                tooltip = strings.CustomImageControl.ExpandToolTip;
                ToolTipService.SetToolTip(BorderRectangleStack1, tooltip);
                ToolTipService.SetToolTip(BorderRectangleStack2, tooltip);
                ToolTipService.SetToolTip(BorderRectangleStack3, tooltip);
            }
        }

        private void CustomImageControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The Normal state is restored on every release, whatever state the press left the
            // control in.
            VisualStateManager.GoToState(this, "Normal", true);

            // Click is raised only for a press that started off the stack and never passed
            // DragSlop.
            if (mouseState == MouseState.MouseDown)
            {
                if (Click != null)
                {
                    Click(this, new RoutedEventArgs());
                }
            }
            else if (mouseState == MouseState.MouseDownOnStack)
            {
                // Only Expanded leads to a collapse; a press on a Visible stack requests
                // expansion. StackState itself is not changed here, and the tooltip is switched
                // before the event is raised.
                if (StackState == StackVisibility.Expanded)
                {
                    // we should bring them back in
                    this.SetStackTooltip(false);
                    if (StackCollapse != null)
                    {
                        StackCollapse(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // we should bring them out
                    this.SetStackTooltip(true);
                    if (StackExpand != null)
                    {
                        StackExpand(this, EventArgs.Empty);
                    }
                }
            }
            else if (mouseState == MouseState.InDrag)
            {
                // A last Drag with the release position comes before EndDrag, so listeners see the
                // final offset even if no move event followed the last movement.
                if (Drag != null)
                {
                    Point ptCursor = e.GetPosition(this.Parent as UIElement);
                    Point ptDelta = new Point(ptCursor.X - ptDragAnchor.X, ptCursor.Y - ptDragAnchor.Y);
                    Drag(this, new DragEventArgs(ptDelta));
                }
                if (EndDrag != null)
                {
                    EndDrag(this, EventArgs.Empty);
                }
            }

            // The state is reset and capture released on every release, so an ended drag or click
            // cannot carry over into the next press.
            this.mouseState = MouseState.Inactive;
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// Leaving always restores Normal, clearing any hover state.
        /// </summary>
        private void CustomImageControl_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
        }

        /// <summary>
        /// Entering picks the hover state with the same stack test used while moving.
        /// </summary>
        private void CustomImageControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsMouseOverStack(e))
            {
                VisualStateManager.GoToState(this, "MouseOverStacks", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            }
        }

        /// <summary>
        /// MouseDown fires on every left-button press, before any click or drag has been decided.
        /// </summary>
        public event EventHandler MouseDown;
        public event EventHandler BeginDrag;

        public event EventHandler<DragEventArgs> Drag;

        public event EventHandler EndDrag;
        public event EventHandler StackExpand;
        public event EventHandler StackCollapse;
        public event RoutedEventHandler Click;
        #endregion

        #region perspective
        /// <summary>
        /// Scales the vector ptDelta so that its Y part is at most |yOffset| long and returns the
        /// scaled vector. Example: (40, 60) with yOffset 7.5 gives a factor of 0.125 and returns
        /// (5, 7.5); (10, 5) gives a factor capped at 1 and returns (10, 5).
        /// </summary>
        private Point getPerspectiveOffset(Point ptDelta, double yOffset)
        {
            double radius = Math.Sqrt(ptDelta.X * ptDelta.X + ptDelta.Y * ptDelta.Y);
            // A vector of near-zero length or with a near-zero Y part has no usable vertical
            // share, so no offset is applied.
            if (radius < 0.00001 || Math.Abs(ptDelta.Y) < 0.00001)
            {
                return new Point(0, 0);
            }
            double percentY = Math.Min(Math.Abs(yOffset) / Math.Abs(ptDelta.Y), 1.0);
            return new Point(ptDelta.X * percentY, ptDelta.Y * percentY);
        }

        /// <summary>
        /// Moves the top-left, bottom-right and centre of the rectangle toward the vanishing point
        /// by dy vertically. It scales by the change in the corner spacing and then translates by
        /// the centre's shift.
        /// </summary>
        private Transform getPerspectiveTransform(double dy, Rectangle rectangle)
        {
            TransformGroup group = new TransformGroup();

            double w = rectangle.ActualWidth;
            double h = rectangle.ActualHeight;
            Point ptCenter = new Point(w / 2.0, h / 2.0);

            // Each vector runs from a point of the rectangle (its top-left here) to the vanishing
            // point, both in local coordinates.
            var ptLT = new Point(vanishingPoint.X - 0.0, vanishingPoint.Y - 0.0);
            var ptRB = new Point(vanishingPoint.X - w, vanishingPoint.Y - h);
            var ptC = new Point(vanishingPoint.X - ptCenter.X, vanishingPoint.Y - ptCenter.Y);

            // Worked example with w 100, h 80, vanishing point (50, -200) and dy 7.5: the centre
            // vector (0, -240) becomes (0, -7.5), the top-left (50, -200) becomes (1.875, -7.5),
            // and the bottom-right (-50, -280) becomes about (-1.339, -7.5).
            var ptOffset = getPerspectiveOffset(ptC, dy);
            ptLT = getPerspectiveOffset(ptLT, dy);
            ptRB = getPerspectiveOffset(ptRB, dy);

            // scale the object
            double sx = Math.Abs(ptRB.X + w - (ptLT.X + 0.0)) / w;
            // Continuing the example, sx is |-1.339 + 100 - 1.875| / 100, about 0.968. sy is |-7.5
            // + 80 + 7.5| / 80, exactly 1, as it is whenever both corners shift by the same
            // vertical amount.
            double sy = Math.Abs(ptRB.Y + h - (ptLT.Y + 0.0)) / h;

            // The scale is applied before the translation, so the centre's shift is not scaled
            // down with the rectangle.
            group.Children.Add(new ScaleTransform { ScaleX = sx, ScaleY = sy });
            group.Children.Add(new TranslateTransform { X = ptOffset.X, Y = ptOffset.Y });

            return group;
        }

        /// <summary>
        /// The three layers use growing depths (7.5, 13.5, 18.0), so each one sits further toward
        /// the vanishing point and is drawn smaller.
        /// </summary>
        private void updateStackPerspective()
        {
            // All three transforms take their size from BorderRectangleStack1's actual width and
            // height, so every layer is derived from the same measurement.
            BorderRectangleStack1.RenderTransform = getPerspectiveTransform(7.5, BorderRectangleStack1);
            BorderRectangleStack2.RenderTransform = getPerspectiveTransform(13.5, BorderRectangleStack1);
            BorderRectangleStack3.RenderTransform = getPerspectiveTransform(18.0, BorderRectangleStack1);
        }
        #endregion
    }
}
