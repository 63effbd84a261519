using System;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using ValvaVel.Silverlight.Core.Animation;
    using ValvaVel.Silverlight.Core.View;

    /// <summary>
    /// Handles two images, one for the current image and one used for the current buffer while loading a new source.
    /// </summary>
    [TemplatePart(Name = "Image1", Type = typeof(Image))]
    [TemplatePart(Name = "Image0", Type = typeof(Image))]
    public class SmoothImageSwap : Control
    {
        /// <summary>
        /// Identifies the <seealso cref="ImageSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register(
                "ImageSource", typeof(Uri),
                typeof(SmoothImageSwap), // Target type
                new PropertyMetadata(OnImageSourceChanged));

        /// <summary>
        /// Identifies the <seealso cref="FadeDuration"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FadeDurationProperty =
            DependencyProperty.Register(
            "FadeDuration", typeof(double),
            typeof(SmoothImageSwap), // Target type
            new PropertyMetadata(0.2));

        /// <summary>
        /// Identifies the <seealso cref="Stretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(
            "Stretch", typeof(Stretch),
            typeof(SmoothImageSwap), // Target type
            null);

        private Image image0;
        private Image image1;
        /// <summary>
        /// Toggles 0/1 on each load to pick which of the two images receives the new source.
        /// </summary>
        private int slideSlot;
        /// <summary>
        /// Cached visibility. Source changes while hidden are not loaded; LayoutUpdated loads the
        /// current source once the control becomes visible.
        /// </summary>
        private bool isVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmoothImageSwap"/> class.
        /// </summary>
        public SmoothImageSwap()
        {
            DefaultStyleKey = typeof(SmoothImageSwap);
            LayoutUpdated += SmoothImageSwap_LayoutUpdated;
            isVisible = this.IsVisible(false);
        }

        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            image0 = GetTemplateChild("Image0") as Image;
            image1 = GetTemplateChild("Image1") as Image;
            // ImageSource may have been set before the template existed. This starts the first
            // load.
            UpdateImages();
        }

        public event EventHandler ImageFailed;

        public event EventHandler ImageOpened;

        /// <summary>
        /// Gets or sets the URI of the image.
        /// </summary>
        public Uri ImageSource
        {
            get { return (Uri)GetValue(ImageSourceProperty); }
            set
            {
                SetValue(ImageSourceProperty, value);

            }
        }

        private static void OnImageSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SmoothImageSwap)d).OnImageSourceChanged(e);
        }

        private void OnImageSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (isVisible)
            {
                UpdateImages();
            }
        }

        /// <summary>
        /// Gets or sets the fade duration.
        /// </summary>
        public double FadeDuration
        {
            get { return (double)GetValue(FadeDurationProperty); }
            set { SetValue(FadeDurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stretch.
        /// </summary>
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        /// <summary>
        /// Gets the last loaded image source
        /// </summary>
        public ImageSource LastLoadedImageSource { get; private set; }

        /// <summary>
        /// True from the start of a load until the shown image matches ImageSource. Changes made
        /// meanwhile are picked up when the current load completes.
        /// </summary>
        private bool loading = false;

        /// <summary>
        /// Continue to load with recursion until the buffer is loaded as the requested image
        /// </summary>
        private void UpdateImages()
        {
            // Nothing can load until both template parts are found.
            if (image0 == null || image1 == null)
                return;

            if (!loading)
                LoadSource(ImageSource);
        }

        private void LoadSource(Uri source)
        {
            loading = true;

            // Switch the hidden image with the buffer
            Image imageNew = slideSlot == 0 ? image1 : image0;
            Image imagePrev = slideSlot == 0 ? image0 : image1;
            slideSlot ^= 1;

            // Set the image to a state where it doesn't display anything - fully transparent, condensed z-order, no source
            imageNew.Opacity = 0;
            imageNew.Source = null;
            // The new image sits above the previous one and fades in over it. The previous image
            // stays visible underneath until the sequence completes.
            imageNew.SetValue(Canvas.ZIndexProperty, 1);
            imagePrev.SetValue(Canvas.ZIndexProperty, 0);

            // Define events that occur after the loading process completes
            EventHandler<RoutedEventArgs> newImageOpened = null;
            EventHandler<ExceptionRoutedEventArgs> newImageFailed = null;
            EventHandler loadingSequenceCompleted = (sender, e) =>
                {
                    // Unsubscribes so the next load on this same Image does not run these closures
                    // again.
                    imageNew.ImageOpened -= newImageOpened;
                    imageNew.ImageFailed -= newImageFailed;

                    // Hide the previous image
                    imagePrev.Opacity = 0;

                    // Handle cases where the image has changed
                    if (ImageSource != source)
                    {
                        // Loads the newest source in the other slot while loading stays true.
                        // Intermediate sources are never shown.
                        LoadSource(ImageSource);
                        return;
                    }

                    loading = false;
                };

            newImageOpened = (sender, e) =>
                {
                    LastLoadedImageSource = imageNew.Source;

                    // A zero or negative duration skips the animation and completes synchronously.
                    if (FadeDuration > 0)
                    {
                        // Fade in
                        DoubleAnimationHelper.Animate(imageNew, Image.OpacityProperty, 1, FadeDuration, DoubleAnimationHelper.LinearInterpolation, loadingSequenceCompleted);
                    }
                    else
                    {
                        // Set immediately
                        imageNew.Opacity = 1;
                        loadingSequenceCompleted(this, EventArgs.Empty);
                    }

                    // Raise the image opened event
                    RaiseEvent(ImageOpened);
                };


            newImageFailed = (sender, e) =>
                {
                    // We don't reload the image, because we don't know if it was cached
                    loadingSequenceCompleted(this, EventArgs.Empty);

                    // Raise the image failed event
                    RaiseEvent(ImageFailed);
                };

            // Setting the image source will force it to completely load. Once that is done the event is thrown, which initiates the animation
            imageNew.ImageOpened += newImageOpened;
            imageNew.ImageFailed += newImageFailed;

            // Show nothing if we don't have a source
            if (source == null)
            {
                // A null source also completes synchronously. The previous image is hidden, so the
                // control shows nothing.
                loadingSequenceCompleted(this, EventArgs.Empty);
            }
            else
            {
                imageNew.Source = new System.Windows.Media.Imaging.BitmapImage(source);
            }
        }

        void SmoothImageSwap_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires often. Work happens only on a change to visible.
            bool newIsVisible = this.IsVisible(false);
            if (isVisible != newIsVisible)
            {
                isVisible = newIsVisible;
                if (isVisible)
                    UpdateImages();
            }
        }

        private void RaiseEvent(EventHandler handler)
        {
            // The delegate is passed in as a parameter, so the null check and the call use the
            // same instance.
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
