/*
 * Hosts a slide preview that handles its dependency-property changes through a single dispatcher.
 * A new PreviewSlide is passed, together with the previous one, to UpdateSlidePreview. The text
 * alignment and the mask brush are pushed onto named XAML elements. Changes to
 * SlidePreviewImageSource and SlidePreviewArea are announced through plain events; both properties
 * have private setters, so only this class assigns them, and outside code learns of new values by
 * handling the events. The layout root starts fully transparent and is shown or hidden by fading
 * its opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core.Graphics;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public partial class SlidePreviewControl : UserControl
    {
        public SlidePreviewControl()
        {
            InitializeComponent();
            // The preview starts invisible, and ShowSlidePreview fades it in.
            LayoutRoot.Opacity = 0;
            // One pool is built per control on LayoutRoot with the argument 1 and is kept for the
            // control's lifetime.
            previewImagePool = ImagePool.CreateImageControlBasedImagePool(LayoutRoot, 1);
        }

        public static readonly DependencyProperty PreviewSlideProperty =
            DependencyProperty.Register("PreviewSlide", typeof(ISlide), typeof(SlidePreviewControl), new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Defaults to true and has no change callback, so changing it runs nothing in this class's
        /// dispatcher.
        /// </summary>
        public static readonly DependencyProperty SlidePreviewEnabledProperty =
            DependencyProperty.Register("SlidePreviewEnabled", typeof(bool), typeof(SlidePreviewControl), new PropertyMetadata(true));

        public static readonly DependencyProperty SlidePreviewAreaProperty =
            DependencyProperty.Register("SlidePreviewArea", typeof(Rect), typeof(SlidePreviewControl), new PropertyMetadata(OnDependencyPropertyChanged));

        public static readonly DependencyProperty SlidePreviewImageSourceProperty =
            DependencyProperty.Register("SlidePreviewImageSource", typeof(ImageSource), typeof(SlidePreviewControl), new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// SlideAspect changes reach the dispatcher but match none of its branches, so they cause
        /// no action there.
        /// </summary>
        public static readonly DependencyProperty SlideAspectProperty =
            DependencyProperty.Register("SlideAspect", typeof(double), typeof(SlidePreviewControl), new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Defaults to Bottom. Change callbacks do not run for a default value, so SlideTextGrid
        /// keeps its markup alignment until this property is set to a different value.
        /// </summary>
        public static readonly DependencyProperty SlideTextVerticalAlignmentProperty =
            DependencyProperty.Register("SlideTextVerticalAlignment", typeof(VerticalAlignment), typeof(SlidePreviewControl), new PropertyMetadata(VerticalAlignment.Bottom, OnDependencyPropertyChanged));

        public static readonly DependencyProperty BackgroundMaskBrushProperty =
            DependencyProperty.Register("BackgroundMaskBrush", typeof(Brush), typeof(SlidePreviewControl), new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Current slide for which preview image must be generated
        /// </summary>
        public ISlide PreviewSlide
        {
            get
            {
                return (ISlide)GetValue(PreviewSlideProperty);
            }
            set
            {
                SetValue(PreviewSlideProperty, value);
            }
        }

        /// <summary>
        /// Flag to indicate whether slide preview is enabled
        /// </summary>
        public bool SlidePreviewEnabled
        {
            get
            {
                return (bool)GetValue(SlidePreviewEnabledProperty);
            }
            set
            {
                SetValue(SlidePreviewEnabledProperty, value);
            }
        }

        /// <summary>
        /// Location of the preview image for the slide, relative to the slide arrow
        /// </summary>
        public Rect SlidePreviewArea
        {
            get
            {
                return (Rect)GetValue(SlidePreviewAreaProperty);
            }
            private set
            {
                SetValue(SlidePreviewAreaProperty, value);
            }
        }

        /// <summary>
        /// Image source for the slide preview image
        /// </summary>
        public ImageSource SlidePreviewImageSource
        {
            get
            {
                return (ImageSource)GetValue(SlidePreviewImageSourceProperty);
            }
            private set
            {
                SetValue(SlidePreviewImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the slide aspect ratio
        /// </summary>
        public double SlideAspect
        {
            get
            {
                return (double)GetValue(SlideAspectProperty);
            }
            set
            {
                SetValue(SlideAspectProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of title and caption in the slide preview
        /// </summary>
        public VerticalAlignment SlideTextVerticalAlignment
        {
            get
            {
                return (VerticalAlignment)GetValue(SlideTextVerticalAlignmentProperty);
            }
            set
            {
                SetValue(SlideTextVerticalAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Brush used to mask out the slide frame
        /// </summary>
        public Brush BackgroundMaskBrush
        {
            get
            {
                return (Brush)GetValue(BackgroundMaskBrushProperty);
            }
            set
            {
                SetValue(BackgroundMaskBrushProperty, value);
            }
        }

        /// <summary>
        /// Event raised when SlidePreviewImageSource changes
        /// </summary>
        public event EventHandler SlidePreviewImageSourceChanged;

        /// <summary>
        /// Event raised when SlidePreviewArea changes
        /// </summary>
        public event EventHandler SlidePreviewAreaChanged;

        /// <summary>
        /// Assigned once in the constructor.
        /// </summary>
        private ImagePool previewImagePool;

        /// <summary>
        /// A static callback shared by every registered property that has one. It forwards to the
        /// instance overload and ignores any other DependencyObject type.
        /// </summary>
        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlidePreviewControl slidePreview = d as SlidePreviewControl;
            if (slidePreview != null)
            {
                slidePreview.OnDependencyPropertyChanged(e);
            }
        }

        private void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The branches test e.Property in turn, and only the first match runs.
            if (e.Property == PreviewSlideProperty)
            {
                // Receives both the old and the new slide; either can be null, as when a slide is
                // first assigned or is cleared.
                this.UpdateSlidePreview(e.OldValue as ISlide, e.NewValue as ISlide);
            }
            else if (e.Property == SlideTextVerticalAlignmentProperty)
            {
                SlideTextGrid.VerticalAlignment = SlideTextVerticalAlignment;
            }
            else if (e.Property == SlidePreviewImageSourceProperty)
            {
                // These two events carry EventArgs.Empty, so handlers read the new value from the
                // property itself.
                RaiseEvent(this.SlidePreviewImageSourceChanged);
            }
            else if (e.Property == SlidePreviewAreaProperty)
            {
                RaiseEvent(this.SlidePreviewAreaChanged);
            }
            else if (e.Property == BackgroundMaskBrushProperty && BackgroundMaskBrush != null)
            {
                // A null mask brush is skipped, so the last fill stays in place.
                this.backgroundMask.Fill = BackgroundMaskBrush;
            }
        }

        private void ShowSlidePreview()
        {
            LayoutRoot.Visibility = Visibility.Visible;
            // Forces a layout pass so that the newly visible tree has current sizes before the
            // fade starts.
            LayoutRoot.UpdateLayout();
            
            // Skips restarting the fade when the root is already fully opaque. A partial opacity,
            // such as 0.4 partway through a fade-out, fades up to 1 over 0.25 seconds.
            if (LayoutRoot.Opacity != 1)
            {
                DoubleAnimationHelper.Animate(LayoutRoot, UserControl.OpacityProperty, 1, 0.25, new DoubleAnimationHelper.Interpolator(DoubleAnimationHelper.LinearInterpolation));
            }
        }

        private void HideSlidePreview()
        {
            // Only opacity is animated. Visibility stays Visible, so the transparent root still
            // takes up space in layout.
            DoubleAnimationHelper.Animate(LayoutRoot, UserControl.OpacityProperty, 0, 0.25, new DoubleAnimationHelper.Interpolator(DoubleAnimationHelper.LinearInterpolation));          
        }

        private void RaiseEvent(EventHandler h)
        {
            // The handler arrives as a parameter, so the null check and the call use the same
            // delegate even if a subscriber detaches in between.
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
    }
}
