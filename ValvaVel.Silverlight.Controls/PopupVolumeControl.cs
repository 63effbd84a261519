/*
 * A volume button with a slider that pops up while the mouse is over the control. Volume and
 * IsMuted are the public state: the template's BetterSlider mirrors Volume and the ImageButton's
 * checked state mirrors IsMuted, and each pair is kept in step in both directions. Property
 * callbacks push changes into the template parts once OnApplyTemplate has found them, and
 * OnApplyTemplate pushes in any values set before that. A flag around programmatic slider updates
 * keeps them from being written back into Volume.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// A volume control that uses a popup style slider
    /// </summary>
    [TemplatePart(Name = "GridPopup", Type = typeof(Grid))]
    [TemplatePart(Name = "ButtonVolume", Type = typeof(ImageButton))]
    [TemplatePart(Name = "SliderVolume", Type = typeof(Slider))]
    [TemplateVisualState(Name = "SliderShown", GroupName = "SliderPanelState")]
    [TemplateVisualState(Name = "SliderHidden", GroupName = "SliderPanelState")]
    public class PopupVolumeControl : Control
    {
        /// <summary>
        /// Template parts, null until OnApplyTemplate runs; the property change handler checks them
        /// before use.
        /// </summary>
        Grid gridPopup;
        ImageButton buttonVolume;
        BetterSlider sliderVolume;

        /// <summary>
        /// The volume dependency property
        /// </summary>
        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof(double), typeof(PopupVolumeControl), new PropertyMetadata(OnVolumeChanged));

        /// <summary>
        /// The is-muted dependency property
        /// </summary>
        public static readonly DependencyProperty IsMutedProperty =
            DependencyProperty.Register("IsMuted", typeof(bool), typeof(PopupVolumeControl), new PropertyMetadata(OnIsMutedChanged));

        /// <summary>
        /// The base image path dependency property
        /// </summary>
        public static readonly DependencyProperty BaseImagePathProperty =
            DependencyProperty.Register("BaseImagePath", typeof(string), typeof(PopupVolumeControl), new PropertyMetadata(OnBaseImagePathChanged));

        /// <summary>
        /// The alternate image path dependency property
        /// </summary>
        public static readonly DependencyProperty AlternateImagePathProperty =
            DependencyProperty.Register("AlternateImagePath", typeof(string), typeof(PopupVolumeControl), new PropertyMetadata(OnAlternateImagePathChanged));

        public PopupVolumeControl()
        {
            this.DefaultStyleKey = typeof(PopupVolumeControl);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // All three parts are required, and the slider part must be a BetterSlider, not just
            // any Slider, or GetRequiredChild throws.
            gridPopup = GetRequiredChild<Grid>("GridPopup");
            buttonVolume = GetRequiredChild<ImageButton>("ButtonVolume");
            sliderVolume = GetRequiredChild<BetterSlider>("SliderVolume");

            // Empty or null paths leave the button's own images untouched.
            if (!String.IsNullOrEmpty(BaseImagePath))
            {
                buttonVolume.BaseImagePath = BaseImagePath;
            }
            if (!String.IsNullOrEmpty(AlternateImagePath))
            {
                buttonVolume.AlternateCheckedImagePath = AlternateImagePath;
            }

            // Syncs the parts with values set before the template existed, since the change
            // callbacks skipped them then.
            UpdateMuteButtonState();
            UpdateSliderPosition();

            // Handlers are attached after the initial sync, and the initial slider update is also
            // covered by the flag.
            this.MouseEnter += PopupVolumeControl_MouseEnter;
            this.MouseLeave += PopupVolumeControl_MouseLeave;
            buttonVolume.Click += buttonVolume_Click;
            sliderVolume.ValueChanged += sliderVolume_ValueChanged;
        }

        private T GetRequiredChild<T>(string childName) where T : DependencyObject
        {
            T child = this.GetTemplateChild(childName) as T;
            // A missing part and a part of the wrong type both give null from the as-cast and end
            // in this exception naming the part and the expected type.
            if (child == null)
                throw new InvalidOperationException(String.Format("The control template for this control must contain a child named '{0}' of type {1}",
                    childName, typeof(T).ToString()));
            return child;
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>The volume.</value>
        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupVolumeControl)d).OnDependencyPropertyChanged(e);
        }

        /// <summary>
        /// Determines whether this instance is muted.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is muted; otherwise, <c>false</c>.
        /// </value>
        public bool IsMuted
        {
            get { return (bool)GetValue(IsMutedProperty); }
            set { SetValue(IsMutedProperty, value); }
        }

        private static void OnIsMutedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupVolumeControl)d).OnDependencyPropertyChanged(e);
        }

        /// <summary>
        /// Gets or sets the base image path.
        /// </summary>
        /// <value>The base image path.</value>
        public string BaseImagePath
        {
            get { return (string)GetValue(BaseImagePathProperty); }
            set { SetValue(BaseImagePathProperty, value); }
        }

        private static void OnBaseImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupVolumeControl)d).OnDependencyPropertyChanged(e);
        }

        /// <summary>
        /// Gets or sets the alternate image path.
        /// </summary>
        /// <value>The alternate image path.</value>
        public string AlternateImagePath
        {
            get { return (string)GetValue(AlternateImagePathProperty); }
            set { SetValue(AlternateImagePathProperty, value); }
        }

        private static void OnAlternateImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PopupVolumeControl)d).OnDependencyPropertyChanged(e);
        }

        private void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The null checks cover changes made before OnApplyTemplate; those values are applied
            // there instead.
            if (e.Property == VolumeProperty && sliderVolume != null)
            {
                UpdateSliderPosition();
            }
            else if (e.Property == IsMutedProperty && buttonVolume != null)
            {
                UpdateMuteButtonState();
            }
            else if (e.Property == BaseImagePathProperty && buttonVolume != null)
            {
                buttonVolume.BaseImagePath = BaseImagePath;
            }
            else if (e.Property == AlternateImagePathProperty && buttonVolume != null)
            {
                buttonVolume.AlternateCheckedImagePath = AlternateImagePath;
            }
        }

        private void UpdateMuteButtonState()
        {
            buttonVolume.IsChecked = IsMuted;
        }

        private void SetPopupHittestVisibility(bool visible)
        {
            if (gridPopup != null)
            {
                gridPopup.IsHitTestVisible = visible;
            }
        }

        /// <summary>
        /// True only while UpdateSliderPosition sets the slider, so the slider's ValueChanged
        /// doesn't feed the same value back into Volume.
        /// </summary>
        bool isInsideNonUserVolumeSliderChange;
        private void UpdateSliderPosition()
        {
            isInsideNonUserVolumeSliderChange = true;
            // ValueChanged fires during this assignment and is ignored. If the slider snaps the
            // value, it shows the snapped value while Volume keeps the unsnapped one.
            sliderVolume.Value = Volume;
            isInsideNonUserVolumeSliderChange = false;
        }

        private void PopupVolumeControl_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "SliderHidden", true);
            // Turning off hit testing stops the hidden popup grid from catching clicks and hover.
            SetPopupHittestVisibility(false);
            // Moves keyboard focus onto the button, so the hidden slider no longer receives key
            // presses.
            buttonVolume.Focus(); //release focus
        }

        void PopupVolumeControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hit testing is restored along with the shown state so the slider can be dragged.
            VisualStateManager.GoToState(this, "SliderShown", true);
            SetPopupHittestVisibility(true);
        }

        // raised when the display button is clicked            
        private void buttonVolume_Click(object sender, RoutedEventArgs e)
        {
            // Writing IsMuted comes back through UpdateMuteButtonState, which sets IsChecked to
            // the value it already holds.
            IsMuted = buttonVolume.IsChecked;
        }

        void sliderVolume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isInsideNonUserVolumeSliderChange)
            {
                return;
            }
            // User changes reach Volume, whose callback then sets the slider to the value it
            // already holds.
            Volume = e.NewValue;
        }
    }
}
