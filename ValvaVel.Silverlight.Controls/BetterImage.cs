/*
 * Hosts an Image from the control template and lets its source be given as a string, loaded
 * through a shared image pool chosen by key. Setting Source and applying the template both go
 * through SetSource(string). That method clears the inner image, cancels this control's pending
 * pool requests by cookie and asks the pool for the new URI. The pool's callback applies the
 * bitmap only if it still matches the current Source, so replies for paths that were replaced are
 * dropped. Stretch is copied onto the inner image, and the inner image's ImageOpened and
 * ImageFailed events are raised again with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValvaVel.Silverlight.Core.Graphics;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Generic dependency property hosting version of the Image control
    /// </summary>
    [TemplatePart(Name = "InnerImage", Type = typeof(Image))]
    public class BetterImage : Control
    {
        /// <summary>
        /// Template part "InnerImage". Until a template providing it is applied this stays null,
        /// and setting Source or Stretch only stores the value.
        /// </summary>
        private Image innerImage;

        public BetterImage()
        {
            this.DefaultStyleKey = typeof(BetterImage);
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
                "Source",
                typeof(string),
                typeof(BetterImage),
                new PropertyMetadata(new PropertyChangedCallback(OnSourceChanged)));

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        
        public static readonly DependencyProperty StretchProperty =
	        DependencyProperty.Register(
            "Stretch",
            typeof(Stretch),
            typeof(BetterImage),
            new PropertyMetadata(new PropertyChangedCallback(OnStretchChanged)));

        ///  <summary>
        ///  Declare Stretch a dependency property.
        ///  </summary>
        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }
        
        /// <summary>
        /// There is no metadata, so the default is null. That makes the ImagePool getter fall back
        /// to the "default" pool.
        /// </summary>
        public static readonly DependencyProperty ImagePoolKeyProperty =
	        DependencyProperty.Register(
            "ImagePoolKey",
            typeof(string),
            typeof(BetterImage),
            null);

        ///  <summary>
        ///  Declare ImagePoolKey a dependency property.
        ///  </summary>
        public string ImagePoolKey
        {
            get { return (string)GetValue(ImagePoolKeyProperty); }
            set { SetValue(ImagePoolKeyProperty, value); }
        }
        
        protected ImagePool ImagePool
        {
            get
            {
                string key = ImagePoolKey;
                // Each read asks GetSharedImagePool again for this dispatcher and key, so changing
                // ImagePoolKey between calls sends later requests and cancellations to a different
                // pool.
                return ImagePool.GetSharedImagePool(this.Dispatcher, 3,
                    string.IsNullOrEmpty(key) ? "default" : key);
            }
        }

        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<RoutedEventArgs> ImageOpened;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // On a reapplied template the previous inner image is detached first. Otherwise its
            // handlers would keep raising this control's events alongside the new part's.
            if (innerImage != null)
            {
                // Circular reference disposal
                innerImage.Source = null;

                innerImage.ImageFailed -= InnerImage_ImageFailed;
                innerImage.ImageOpened -= InnerImage_ImageOpened;
                innerImage = null;
            }

            innerImage = GetTemplateChild("InnerImage") as Image;

            if (innerImage != null)
            {
                innerImage.ImageFailed += InnerImage_ImageFailed;
                innerImage.ImageOpened += InnerImage_ImageOpened;

                // A Stretch set before the template existed was only stored by OnStretchChanged,
                // so it is copied across here.
                if (innerImage.Stretch != this.Stretch)
                    innerImage.Stretch = this.Stretch;

                // Likewise, a Source set before the template was applied is loaded now.
                SetSource(Source);
            }
        }

        private static void OnSourceChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Image source path or Uri changed
            BetterImage img = (BetterImage)d;
            img.SetSource((string)e.NewValue);
        }

        void SetSource(string source)
        {
            if (innerImage != null)
            {
                // Clearing first blanks the old picture while the new one loads, and leaves the
                // image blank when the new source is null or empty.
                innerImage.Source = null;

                var pool = ImagePool; 
                // The hash code tags this control's requests. The predicate cancels every pending
                // request in the pool carrying that cookie, whatever its URI, before a new one is
                // queued.
                int cookie = GetHashCode();
                pool.CancelPending((uri, cookieRequested) =>
                    cookie == cookieRequested);

                if(!string.IsNullOrEmpty(source))
                {
                    // RelativeOrAbsolute accepts both relative paths and absolute URIs. A string
                    // that is not a valid URI makes the Uri constructor throw here.
                    pool.RetrieveImage(new Uri(source, UriKind.RelativeOrAbsolute), cookie, delegate(BitmapSource image, Uri uriRequested, int cookieRequested)
                    {
                        // last requested?
                        if(!string.IsNullOrEmpty(Source))
                        {
                            // The callback reads Source again instead of trusting the captured
                            // argument. For example, if "a.png" is requested and Source then
                            // becomes "b.png", the reply for "a.png" fails the Equals check and is
                            // ignored.
                            Uri uriCurrent = new Uri(Source, UriKind.RelativeOrAbsolute);
                            if(uriCurrent.Equals(uriRequested))
                                SetSource(image);
                        }
                    });
                }
            }

        }

        /// <summary>
        /// Applies an already loaded bitmap. The pool callback above calls this overload.
        /// </summary>
        void SetSource(ImageSource source)
        {
            if (innerImage != null)
            {
                innerImage.Source = null;
                innerImage.Source = source;
            }
        }

        private static void OnStretchChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Image stretch status changed
            BetterImage i = (BetterImage)d;
            var img = i.innerImage;
            // Before the template is applied there is nothing to update. OnApplyTemplate copies
            // the value later.
            if (img != null)
            {
                img.Stretch = (Stretch)e.NewValue;
            }
        }

        void InnerImage_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var handler = ImageOpened;
            if (handler != null)
                handler(this, e);
        }

        void InnerImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var handler = ImageFailed;
            if (handler != null)
                handler(this, e);
        }
    }
}
