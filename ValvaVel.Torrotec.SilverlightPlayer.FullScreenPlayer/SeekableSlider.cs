using System;
using System.Windows;
using System.Windows.Controls;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    /// <summary>
    /// Provides a slider control that responds to mouse down anywhere on the template track.
    /// </summary>
    public class SeekableSlider : Slider
    {
        private FrameworkElement trackRectangle;
        private FrameworkElement positionContainer;
        private TextBlock positionText;
        private TextBlock durationText;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public SeekableSlider()
            : base()
        {
            this.ValueChanged += SeekableSlider_ValueChanged;
            this.KeyDown += new System.Windows.Input.KeyEventHandler(SeekableSlider_KeyDown);
            this.KeyUp += new System.Windows.Input.KeyEventHandler(SeekableSlider_KeyUp);
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the time display is visible.
        /// </summary>
        public bool EnableTimeDisplay
        {
            get { return (bool)GetValue(EnableTimeDisplayProperty); }
            set { SetValue(EnableTimeDisplayProperty, value); }
        }

        /// <summary>
        /// Gets or sets a scaling factor for converting the seconds to another time format for display.
        /// </summary>
        public double TimeDisplayScale
        {
            get { return (double)GetValue(TimeDisplayScaleProperty); }
            set { SetValue(TimeDisplayScaleProperty, value); }
        }

        /// <summary>
        /// Indicates whether the slider handles key events
        /// </summary>
        public bool HandleKeyEvents
        {
            get { return (bool)GetValue(HandleKeyEventsProperty); }
            set { SetValue(HandleKeyEventsProperty, value); }
        }

        /// <summary>
        /// Identifies the EnableTimeDisplay dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableTimeDisplayProperty =
            DependencyProperty.Register(
                "EnableTimeDisplay",
                typeof(bool),
                typeof(SeekableSlider),
                new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Identifies the TimeDisplayScale dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeDisplayScaleProperty =
            DependencyProperty.Register(
                "TimeDisplayScale",
                typeof(double),
                typeof(SeekableSlider),
                new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Identifies the HandleKeyEvents dependency property.
        /// </summary>
        public static readonly DependencyProperty HandleKeyEventsProperty =
            DependencyProperty.Register(
                "HandleKeyEvents",
                typeof(bool),
                typeof(SeekableSlider),
                new PropertyMetadata(true));

        /// <summary>
        /// Wires-up necessary events.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            trackRectangle = GetTemplateChild("TrackRectangle") as FrameworkElement;

            // Click seeking is wired only when the template supplies TrackRectangle, because the
            // click handler divides by that element's width.
            if (trackRectangle != null)
            {
                // Both side regions share one handler, so a click on either one seeks to the
                // clicked point, not a step toward it.
                FrameworkElement resizeRegion = GetTemplateChild("LeftRegion") as FrameworkElement;
                if (resizeRegion != null)
                {
                    resizeRegion.MouseLeftButtonDown += mouseLeftButtonDown;
                }

                resizeRegion = GetTemplateChild("RightRegion") as FrameworkElement;
                if (resizeRegion != null)
                {
                    resizeRegion.MouseLeftButtonDown += mouseLeftButtonDown;
                }
            }

            positionContainer = GetTemplateChild("GridPositionDisplay") as FrameworkElement;
            positionText = GetTemplateChild("TextBlockPosition") as TextBlock;
            durationText = GetTemplateChild("TextBlockDuration") as TextBlock;
            // The template parts are only known at this point, so visibility and both time texts
            // are refreshed here. Values set before the template was applied were not shown yet.
            UpdateVisibility();
            // Displayed times are the raw value multiplied by TimeDisplayScale. That scale has no
            // default in its metadata, so it is 0 and every time shows as zero until a scale is
            // set.
            UpdateTimeDisplayElement(positionText, this.Value * TimeDisplayScale);
            UpdateTimeDisplayElement(durationText, this.Maximum * TimeDisplayScale);
        }

        /// <summary>
        /// Handles key down events from the slider.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // When HandleKeyEvents is false, the base Slider never sees keys, so arrow and
            // Home/End keys do not move the value.
            if (HandleKeyEvents)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Handles key up events from the slider.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            if (HandleKeyEvents)
            {
                base.OnKeyUp(e);
            }
        }

        private void SeekableSlider_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking the key as handled stops it from bubbling to parent controls while the
            // slider owns the keyboard.
            if (HandleKeyEvents)
            {
                e.Handled = true;
            }
        }

        private void SeekableSlider_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (HandleKeyEvents)
            {
                e.Handled = true;
            }
        }

        void mouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A track that has not been laid out has ActualWidth 0, which makes the ratio infinite
            // or NaN; the clamp only catches the infinite case.
            double position = e.GetPosition(trackRectangle).X / trackRectangle.ActualWidth;
            // Maps the click's horizontal offset across the track into the slider range, clamped
            // so clicks outside the track stop at Minimum or Maximum. Example: 150 px into a 600
            // px track with range 0 to 200 gives 0.25, so Value becomes 50.
            Value = Minimum + Math.Min(Math.Max(position, 0), 1) * (Maximum - Minimum);
        }

        /// <summary>
        /// Updates the position text visibility based on the value of EnableTimeDisplay.
        /// </summary>
        private void UpdateVisibility()
        {
            if (positionContainer != null)
            {
                positionContainer.Visibility = EnableTimeDisplay ? Visibility.Visible : Visibility.Collapsed;
            }
            if (durationText != null)
            {
                durationText.Visibility = EnableTimeDisplay ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Processes a dependency property chagned notification.
        /// </summary>
        /// <param name="e">The informtion about what changed.</param>
        private void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only EnableTimeDisplay affects visibility, but any registered property change may
            // alter the scale, so both texts are recomputed every time.
            if (e.Property == EnableTimeDisplayProperty)
            {
                UpdateVisibility();
            }
            UpdateTimeDisplayElement(positionText, this.Value * TimeDisplayScale);
            UpdateTimeDisplayElement(durationText, this.Maximum * TimeDisplayScale);
        }

        /// <summary>
        /// Updates a time display element with the specified time string.
        /// </summary>
        /// <param name="textBlock"></param>
        /// <param name="time"></param>
        private void UpdateTimeDisplayElement(TextBlock textBlock, double time)
        {
            if (textBlock != null)
            {
                textBlock.Text = DoubleToTimeDisplayConverter.SecondsToTimeString(time);
            }
        }

        /// <summary>
        /// Only the position text changes with Value. The duration text follows Maximum and is
        /// refreshed only on template or property changes.
        /// </summary>
        private void SeekableSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateTimeDisplayElement(positionText, this.Value * TimeDisplayScale);
        }

        /// <summary>
        /// Processes a dependency property chagned notification.
        /// </summary>
        /// <param name="d">The dependency property that changed.</param>
        /// <param name="e">The informtion about what changed.</param>
        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The static metadata callback is shared by all instances, so it forwards the change
            // to the instance that raised it.
            SeekableSlider control = d as SeekableSlider;
            if (control != null)
            {
                control.OnDependencyPropertyChanged(e);
            }
        }
    }
}
