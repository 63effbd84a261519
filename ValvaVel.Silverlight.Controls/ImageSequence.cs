using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Presents an image animation sequence by changing the ImageSource of an <see cref="Image"/> with 
    /// a timer.
    /// </summary>
    /// <remarks>
    /// Unfortunately, Silverlight support of animation is weak, and we can't set an animation to discrete 
    /// mode in XAML (we need linear interpolation). So we settled for code animations. This class uses 
    /// a timer to update the Source property of an inner Image control, making an image sequence from 
    /// numbered images located at a certain location.
    /// </remarks>
    [TemplatePart(Name = "Image0", Type = typeof(System.Windows.Controls.Image))]
    [TemplatePart(Name = "Image1", Type = typeof(System.Windows.Controls.Image))]
    public class ImageSequence : Control
    {
        /// <summary>
        /// Changing the rate re-runs the play or stop logic, then retimes a running timer. The
        /// constructor replaces the default of 0 with 10.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register(
            "FrameRate",
            typeof(double),
            typeof(ImageSequence),
            new PropertyMetadata(OnFrameRateChanged));

        /// <summary>
        /// Changing the format rewinds and restarts a running timer, so frame 0 is the next frame shown.
        /// </summary>
        public static readonly DependencyProperty ImagePathFormatProperty = DependencyProperty.Register(
            "ImagePathFormat",
            typeof(string),
            typeof(ImageSequence),
            new PropertyMetadata(OnImagePathFormatChanged));

        /// <summary>
        /// This has no change callback. A new count takes effect at the next frame advance and does
        /// not rewind.
        /// </summary>
        public static readonly DependencyProperty TotalFramesProperty = DependencyProperty.Register(
            "TotalFrames",
            typeof(int),
            typeof(ImageSequence),
            null);

        public static readonly DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            "IsPlaying",
            typeof(bool),
            typeof(ImageSequence),
            new PropertyMetadata(OnIsPlayingChanged));

        /// <summary>
        /// This is read on every tick, so it needs no callback.
        /// </summary>
        public static readonly DependencyProperty FadeEnabledProperty = DependencyProperty.Register(
            "FadeEnabled",
            typeof(bool),
            typeof(ImageSequence),
            null);

        private Image image0;
        private Image image1;
        private Timer animationTimer;
        /// <summary>
        /// -1 means no frame has been shown since the last reset. Tick then loads frame 0 even when
        /// not playing.
        /// </summary>
        private int currentAnimationFrame = -1;
        /// <summary>
        /// This is 0 or 1. It picks which of the two template images takes the next source, and
        /// every SetSource flips it.
        /// </summary>
        private int slideSlot;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSequence"/> class.
        /// </summary>
        public ImageSequence()
            : base()
        {
            this.DefaultStyleKey = typeof(ImageSequence);
            // These setters already fire their change callbacks. With IsPlaying false, the
            // FrameRate callback only rewinds.
            this.FrameRate = 10;
            this.TotalFrames = 1;
            this.FadeEnabled = true;
        }

        public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register(
            "Tooltip",
            typeof(string),
            typeof(ImageSequence),
            new PropertyMetadata(OnTooltipChanged));

        public static readonly DependencyProperty TooltipOffsetProperty = DependencyProperty.Register(
            "TooltipOffset", 
            typeof(double), 
            typeof(ImageSequence), 
            new PropertyMetadata(OnTooltipOffsetChanged));

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.image0 = this.GetTemplateChild("Image0") as Image;
            this.image1 = this.GetTemplateChild("Image1") as Image;
            // This starts the timer whatever IsPlaying says. While stopped, Tick draws only the
            // first frame and then does nothing.
            this.StartAnimation();
        }

        /// <summary>
        /// Gets or sets the frame rate of the image sequence animation in frames per second (FPS).
        /// </summary>
        public double FrameRate
        {
            get { return (double)this.GetValue(FrameRateProperty); }
            set { this.SetValue(FrameRateProperty, value); }
        }

        private static void OnFrameRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageSequence)d).OnSequenceChanged();
        }

        /// <summary>
        /// StartAnimation does nothing when a timer already exists, so the speed update afterwards
        /// is what applies a new rate to a running sequence.
        /// </summary>
        private void OnSequenceChanged()
        {
            if (this.IsPlaying)
            {
                this.StartAnimation();
            }
            else
            {
                this.OnSequenceReset();
            }
            this.UpdateAnimationSpeed(this.FrameRate);
        }

        /// <summary>
        /// Gets or sets the path format to compile actual image paths.
        /// </summary>
        /// <example>"Images/animation{0}.gif" will look for "Images/animation0.gif", "Images/animation1.gif", etc.</example>
        public string ImagePathFormat
        {
            get { return (string)this.GetValue(ImagePathFormatProperty); }
            set { this.SetValue(ImagePathFormatProperty, value); }
        }

        private static void OnImagePathFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sequence = (ImageSequence)d;
            bool running = sequence.animationTimer != null;
            sequence.OnSequenceReset();
            if (running)
            {
                sequence.StartAnimation();
            }
        }
        private void OnSequenceReset()
        {
            this.StopAnimation();
            this.currentAnimationFrame = -1;
        }


        /// <summary>
        /// Gets or sets the number of frames in the image sequence.
        /// </summary>
        public int TotalFrames
        {
            get { return (int)this.GetValue(TotalFramesProperty); }
            set { this.SetValue(TotalFramesProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the image sequence should start animating itself.
        /// </summary>
        public bool IsPlaying
        {
            get { return (bool)this.GetValue(IsPlayingProperty); }
            set { this.SetValue(IsPlayingProperty, value); }
        }

        private static void OnIsPlayingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageSequence)d).OnSequenceChanged();
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the images should cross-fade each other.
        /// </summary>
        public bool FadeEnabled
        {
            get { return (bool)GetValue(FadeEnabledProperty); }
            set { SetValue(FadeEnabledProperty, value); }
        }

        public string Tooltip
        {
            get { return (string)this.GetValue(TooltipProperty); }
            set { this.SetValue(TooltipProperty, value); }
        }

        private static void OnTooltipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageSequence)d).OnTooltipChanged(e);
        }
        /// <summary>
        /// A change to either the text or the offset rebuilds the tooltip while Tooltip has text,
        /// and removes it when Tooltip is empty.
        /// </summary>
        private void OnTooltipChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                var tp = new ToolTip();
                tp.Visibility = string.IsNullOrEmpty(this.Tooltip) ? Visibility.Collapsed : Visibility.Visible;
                tp.VerticalOffset = this.TooltipOffset;
                tp.Content = this.Tooltip;

                ToolTipService.SetToolTip(this, tp);
            }
            else
            {
                ToolTipService.SetToolTip(this, null);
            }
        }

        public double TooltipOffset
        {
            get { return (double)this.GetValue(TooltipOffsetProperty); }
            set { this.SetValue(TooltipOffsetProperty, value); }
        }

        private static void OnTooltipOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageSequence)d).OnTooltipChanged(e);
        }

        private void StopAnimation()
        {
            if (this.animationTimer != null)
            {
                this.animationTimer.Stop();
                this.animationTimer.Tick -= this.animationTimer_Tick;
                this.animationTimer = null;
            }
        }

        private void StartAnimation()
        {
            // The first frame is drawn before the timer exists, so its transition length is 0 and
            // it appears without a fade. FrameRate must be above zero here because the interval is
            // 1/FrameRate; for example, 10 fps gives 100 ms.
            if (this.animationTimer == null)
            {
                this.Tick(true);  // update the initial frame immediately so visual appears one frame in advance
                this.animationTimer = new Timer();

                // create a 1/FPS timer starting at frame 0
                this.animationTimer.Interval = TimeSpan.FromSeconds(1.0 / this.FrameRate);
                this.animationTimer.Tick += this.animationTimer_Tick;
                this.animationTimer.Start();
            }
        }

        private void animationTimer_Tick(object sender, EventArgs e)
        {
            this.Tick(true);
        }

        private void SetSource(ImageSource source, double transitionDuration)
        {
            if (this.slideSlot == 0)
            {
                // Without both template images nothing is drawn, but the slot still flips below.
                if (this.image0 != null && this.image1 != null)
                {
                    // The two images swap roles every frame: slot 0 passes image1 first, and slot
                    // 1 passes image0 first.
                    ImageControlHelpers.SwitchImage(this.image1, this.image0, source, transitionDuration);
                }
            }
            else
            {
                if (this.image0 != null && this.image1 != null)
                {
                    ImageControlHelpers.SwitchImage(this.image0, this.image1, source, transitionDuration);
                }
            }
            this.slideSlot = this.slideSlot ^ 1;
            this.InvalidateMeasure();
        }

        private void Tick(bool advanceFrame)
        {
            // A failure while building or loading a frame is swallowed, so it never escapes the
            // timer tick. The counter advances only after SetSource, so the same frame is tried
            // again on the next tick.
            try
            {
                // While hidden or fully transparent, no frame is loaded and the counter does not
                // move, so playback resumes on the same frame.
                if (this.Visibility != Visibility.Collapsed && this.Opacity > 0 && !string.IsNullOrEmpty(this.ImagePathFormat))
                {
                    // When stopped, only the first frame after a reset is loaded.
                    if (this.IsPlaying || this.currentAnimationFrame < 0)
                    {
                        if (this.currentAnimationFrame < 0)
                        {
                            this.currentAnimationFrame = 0;
                        }
                        var path = string.Format(this.ImagePathFormat, this.currentAnimationFrame);

                        // we get glitched animation when the static
                        // FadeDuration is too near to animationTimer
                        // interval, so compensate it slightly
                        var frameLength = this.animationTimer == null ? 0 : 
                            this.animationTimer.Interval.TotalSeconds;
                        // At 10 fps the interval is 0.1 s and the fade is 0.099 s, so the fade
                        // ends just before the next tick.
                        var transitionLength = this.FadeEnabled ? frameLength * 0.99 : 0;

                        this.SetSource(ImageControlHelpers.GetImageSource(this, path), transitionLength);

                        if (advanceFrame)
                        {
                            // TotalFrames must be at least 1. With 4 frames the order is 0, 1, 2,
                            // 3, 0.
                            this.currentAnimationFrame = (this.currentAnimationFrame + 1) % this.TotalFrames;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void UpdateAnimationSpeed(double fps)
        {
            // Rates at or below 0.00001 are ignored, and the timer keeps its interval.
            if (this.animationTimer != null && fps > 0.00001)
            {
                var newInterval = TimeSpan.FromSeconds(1 / fps);
                // Restarting resets the tick phase, so it happens only when the interval actually
                // differs.
                if (newInterval.TotalMilliseconds != this.animationTimer.Interval.TotalMilliseconds)
                {
                    this.animationTimer.Stop();
                    this.animationTimer.Interval = newInterval;
                    this.animationTimer.Start();
                }
            }
        }
    }

}
