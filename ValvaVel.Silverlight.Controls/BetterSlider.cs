/*
 * Extends the Slider with three optional behaviours: snapping values to multiples of SmallChange,
 * moving the thumb to a clicked point on the track, and switching off keyboard handling.
 * OnApplyTemplate looks up the thumbs and the four track parts and wires their clicks.
 * IsMoveToPointEnabled then decides whether those track parts are visible at all, so their click
 * handlers only receive input while it is true. OnValueChanged rewrites each incoming value while
 * snapping is on and reports the change from the last snapped value, and key handling is gated
 * both in the overrides and in a KeyDown handler attached in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// The four track parts are optional: each one is hooked up only if the template supplies an
    /// element with that name.
    /// </summary>
    [TemplatePart(Name = "BottomTrack", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "RightTrack", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "LeftTrack", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "TopTrack", Type = typeof(FrameworkElement))]
    public class BetterSlider : Slider
    {
        /// <summary>
        /// The sizes of these thumbs feed the click-to-point arithmetic in the two track click
        /// handlers.
        /// </summary>
        private Thumb horizontalThumb;
        private Thumb verticalThumb;

        private FrameworkElement leftTrack;
        private FrameworkElement rightTrack;
        private FrameworkElement topTrack;
        private FrameworkElement bottomTrack;

        #region MoveToPoint
        /// <summary>
        /// Registered under the name IsMoveToPointEnabled, matching the CLR property rather than
        /// the field name; any change reapplies track visibility.
        /// </summary>
        public static readonly DependencyProperty MoveToPointProperty =
            DependencyProperty.Register("IsMoveToPointEnabled", typeof(bool), typeof(BetterSlider), new PropertyMetadata(OnMoveToPointPropertyChanged));

        public bool IsMoveToPointEnabled
        {
            get { return (bool)GetValue(MoveToPointProperty); }
            set { SetValue(MoveToPointProperty, value); }
        }

        public static readonly DependencyProperty IsSnapToTickEnabledProperty =
            DependencyProperty.Register("IsSnapToTickEnabled", typeof(bool), typeof(BetterSlider), new PropertyMetadata(false));

        public bool IsSnapToTickEnabled
        {
            get { return (bool)GetValue(IsSnapToTickEnabledProperty); }
            set { SetValue(IsSnapToTickEnabledProperty, value); }
        }

        /// <summary>
        /// Re-entry guard, because OnValueChanged assigns Value itself and that assignment calls
        /// back into OnValueChanged.
        /// </summary>
        private bool inOnValueChanged = false;
        /// <summary>
        /// The last snapped value, passed as the old value when a snapped change is reported; it
        /// starts at 0, so the first report is from 0.
        /// </summary>
        private double lastDiscreteValue = 0;
        #endregion

        #region HandleKeyEvents
        public static readonly DependencyProperty HandleKeyEventsProperty =
            DependencyProperty.Register("HandleKeyEvents", typeof(bool), typeof(BetterSlider), new PropertyMetadata(true));

        public bool HandleKeyEvents
        {
            get { return (bool)GetValue(HandleKeyEventsProperty); }
            set { SetValue(HandleKeyEventsProperty, value); }
        }
        #endregion

        public BetterSlider()
        {
            // Makes the control use the style keyed to BetterSlider rather than the one for
            // Slider.
            DefaultStyleKey = typeof(BetterSlider);
            KeyDown += BetterSlider_KeyDown;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.horizontalThumb = this.GetTemplateChild("HorizontalThumb") as Thumb;
            this.verticalThumb = this.GetTemplateChild("VerticalThumb") as Thumb;

            this.leftTrack = this.GetTemplateChild("LeftTrack") as FrameworkElement;
            this.rightTrack = this.GetTemplateChild("RightTrack") as FrameworkElement;
            this.topTrack = this.GetTemplateChild("TopTrack") as FrameworkElement;
            this.bottomTrack = this.GetTemplateChild("BottomTrack") as FrameworkElement;

            if (this.leftTrack != null)
            {
                this.leftTrack.MouseLeftButtonDown += this.HorizontalTrack_MouseLeftButtonDown;
            }
            if (this.rightTrack != null)
            {
                this.rightTrack.MouseLeftButtonDown += this.HorizontalTrack_MouseLeftButtonDown;
            }
            if (this.topTrack != null)
            {
                this.topTrack.MouseLeftButtonDown += this.VerticalTrack_MouseLeftButtonDown;
            }
            if (this.bottomTrack != null)
            {
                this.bottomTrack.MouseLeftButtonDown += this.VerticalTrack_MouseLeftButtonDown;
            }

            // Applied here because a change to IsMoveToPointEnabled before the template existed
            // found every track part null and changed nothing.
            this.UpdateTrackClickBehavior();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With HandleKeyEvents false the base class never sees the key, so arrow, Home and End
            // keys don't move the value.
            if (this.HandleKeyEvents)
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (this.HandleKeyEvents)
            {
                base.OnKeyUp(e);
            }
        }

        private void BetterSlider_KeyDown(object sender, KeyEventArgs e)
        {
            if (HandleKeyEvents)
            {
                // Marks the slider's navigation keys as handled so they stop routing on to
                // ancestor elements.
                if (e.Key == Key.Down ||
                    e.Key == Key.Up ||
                    e.Key == Key.Home ||
                    e.Key == Key.End ||
                    e.Key == Key.Right ||
                    e.Key == Key.Left)
                {
                    e.Handled = true;
                }
            }
        }

        //
        // Summary:
        //     Invoked when the System.Windows.Controls.Primitives.RangeBase.Value property
        //     changes.
        //
        // Parameters:
        //   oldValue:
        //     Old value of the System.Windows.Controls.Primitives.RangeBase.Value property.
        //
        //   newValue:
        //     New value of the System.Windows.Controls.Primitives.RangeBase.Value property.
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (this.IsSnapToTickEnabled)
            {
                if (inOnValueChanged == false)
                {
                    inOnValueChanged = true;
                    if (this.SmallChange != 0)
                    {
                        // Rounds to the nearest multiple of SmallChange: with SmallChange 0.25 and
                        // newValue 1.1, 1.1 / 0.25 = 4.4 rounds to 4 and the value becomes 1.0.
                        // Math.Round rounds halves to even by default, so 1.125 gives 4.5 and also
                        // lands on 4.
                        int sc = (int)System.Math.Round(newValue / this.SmallChange);
                        double nv = sc * this.SmallChange;
                        // This assignment re-enters OnValueChanged; the flag makes the nested call
                        // do nothing, so base sees a single change per update.
                        this.Value = nv;
                        // Reported from the previous snapped value rather than oldValue, which may
                        // be an unsnapped value that never reached listeners.
                        base.OnValueChanged(lastDiscreteValue, nv);
                        lastDiscreteValue = nv;
                    }
                    else
                    {
                        // A zero SmallChange would divide by zero, so values pass through
                        // unsnapped.
                        base.OnValueChanged(oldValue, newValue);
                    }
                    inOnValueChanged = false;
                }
            }
            else
            {
                base.OnValueChanged(oldValue, newValue);
            }
        }

        private void HorizontalTrack_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            // Maps the click to a fraction of the distance the thumb centre can travel, then
            // scales by Maximum: with ActualWidth 110, thumb width 10 and a click at X 60, (60 -
            // 5) / 100 = 0.55, so Maximum 10 gives 5.5.
            Point pos = e.GetPosition(this);

            // Center slider thumb at click location.
            this.Value = ((pos.X - this.horizontalThumb.ActualWidth / 2.0)
                / (this.ActualWidth - this.horizontalThumb.ActualWidth))
                * this.Maximum;
        }

        private void VerticalTrack_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            // Measured from the bottom edge: height 110, thumb height 10 and a click at Y 20 give
            // (110 - 20 - 5) / 100 = 0.85 of Maximum.
            Point pos = e.GetPosition(this);

            // Note that the Y value is reversed because
            // it increases from top to bottom.
            this.Value = ((this.ActualHeight - pos.Y - this.verticalThumb.ActualHeight / 2.0)
                / (this.ActualHeight - this.verticalThumb.ActualHeight))
                * this.Maximum;
        }

        private static void OnMoveToPointPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BetterSlider slider = d as BetterSlider;
            slider.UpdateTrackClickBehavior();
        }

        protected void UpdateTrackClickBehavior()
        {
            UpdateTrackPartVisibility(this.leftTrack);
            UpdateTrackPartVisibility(this.rightTrack);
            UpdateTrackPartVisibility(this.topTrack);
            UpdateTrackPartVisibility(this.bottomTrack);
        }

        private void UpdateTrackPartVisibility(FrameworkElement trackPart)
        {
            // Tracks are shown only while move-to-point is on; a collapsed track takes no mouse
            // input, which is what switches the behaviour off.
            Visibility Visibility = this.IsMoveToPointEnabled ?
                Visibility.Visible : Visibility.Collapsed;

            if (trackPart != null)
            {
                trackPart.Visibility = Visibility;
            }
        }
    }
}
