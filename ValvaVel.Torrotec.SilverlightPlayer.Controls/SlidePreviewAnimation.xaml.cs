/*
 * Plays a zoom from a thumbnail to a larger preview: the container element starts at ThumbRect and
 * animates its size and position to PreviewRect while its opacity is animated. Only assigning a
 * non-null ImageSource starts Run, so ThumbRect, PreviewRect and both brushes must be set before
 * the image. Both rectangles are treated as root-visual coordinates, the same space GetRect
 * returns. Run turns them into Canvas offsets by subtracting LayoutRoot's own origin in that
 * space.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{    
    public partial class SlidePreviewAnimation : UserControl
    {
        public SlidePreviewAnimation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ImageSource is the only property here with a change callback; the other four are read
        /// only when Run executes.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(SlidePreviewAnimation), new PropertyMetadata(OnDependencyPropertyChanged));

        public static readonly DependencyProperty ThumbRectProperty =
            DependencyProperty.Register("ThumbRect", typeof(Rect), typeof(SlidePreviewAnimation), null);

        public static readonly DependencyProperty PreviewRectProperty =
            DependencyProperty.Register("PreviewRect", typeof(Rect), typeof(SlidePreviewAnimation), null);

        public static readonly DependencyProperty ContainerBackgroundProperty =
            DependencyProperty.Register("ContainerBackground", typeof(Brush), typeof(SlidePreviewAnimation), null);

        public static readonly DependencyProperty ContainerBorderBrushProperty =
            DependencyProperty.Register("ContainerBorderBrush", typeof(Brush), typeof(SlidePreviewAnimation), null);

        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        public Rect ThumbRect
        {
            get
            {
                return (Rect)GetValue(ThumbRectProperty);
            }
            set
            {
                SetValue(ThumbRectProperty, value);
            }
        }

        public Rect PreviewRect
        {
            get
            {
                return (Rect)GetValue(PreviewRectProperty);
            }
            set
            {
                SetValue(PreviewRectProperty, value);
            }
        }

        public Brush ContainerBackground
        {
            get
            {
                return (Brush)GetValue(ContainerBackgroundProperty);
            }
            set
            {
                SetValue(ContainerBackgroundProperty, value);
            }
        }

        public Brush ContainerBorderBrush
        {
            get
            {
                return (Brush)GetValue(ContainerBorderBrushProperty);
            }
            set
            {
                SetValue(ContainerBorderBrushProperty, value);
            }
        }

        public void Run()
        {
            // Example: with LayoutRoot at root position (100, 50) and ThumbRect.Left at 300, the
            // container is placed at Canvas.Left 200, and Canvas.Top becomes ThumbRect.Top minus
            // 50.
            var layoutRect = GetRect(LayoutRoot);
            var layoutLeft = layoutRect.X;
            var layoutTop = layoutRect.Y;

            // Reset
            theImage.Source = ImageSource;
            container.Opacity = 0;
            container.Width = ThumbRect.Width;
            container.Height = ThumbRect.Height;
            container.SetValue(Canvas.LeftProperty, ThumbRect.Left - layoutLeft);
            container.SetValue(Canvas.TopProperty, ThumbRect.Top - layoutTop);

            // set the background color/gradient and the border
            if (ContainerBackground != null)
            {
                // A null brush leaves the previous background in place rather than clearing it;
                // the border brush below follows the same rule.
                container.Background = ContainerBackground;
            }

            if (ContainerBorderBrush != null)
            {
                theBorder.BorderBrush = ContainerBorderBrush;
            }
                
            // Animate
            container.Opacity = 1;
            // Width, height, top and left all share this 0.4-second duration and the slow
            // interpolator, so the four changes start and end together. Opacity uses its own
            // timing values and smooth interpolation.
            double seconds = 0.4;
            var speedInterpolate = new DoubleAnimationHelper.Interpolator(DoubleAnimationHelper.SlowInterpolation);
            DoubleAnimationHelper.Animate(container, UserControl.OpacityProperty, 0, 0.1, 0.29, new DoubleAnimationHelper.Interpolator(DoubleAnimationHelper.SmoothInterpolation));
            DoubleAnimationHelper.Animate(container, UserControl.WidthProperty, PreviewRect.Width, seconds, speedInterpolate);
            DoubleAnimationHelper.Animate(container, UserControl.HeightProperty, PreviewRect.Height, seconds, speedInterpolate);
            // Target positions use the same origin subtraction as the start position, so the
            // container moves within LayoutRoot's canvas from ThumbRect to PreviewRect.
            DoubleAnimationHelper.Animate(container, Canvas.TopProperty, PreviewRect.Top - layoutTop, seconds, speedInterpolate);
            DoubleAnimationHelper.Animate(container, Canvas.LeftProperty, PreviewRect.Left - layoutLeft, seconds, speedInterpolate);
        }

        public static Rect GetRect(FrameworkElement element)
        {
            // Measures the element in root-visual coordinates from its top-left corner and its
            // RenderSize. An element that has not been laid out yet has a zero RenderSize and
            // gives a zero-size rect. Example: an unscaled element at root (10, 20) with
            // RenderSize 100 by 50 gives X 10, Y 20, Width 100 and Height 50.
            var gt = element.TransformToVisual(Application.Current.RootVisual as UIElement);

            var bl = gt.Transform(new Point(0, 0));
            var tr = gt.Transform(new Point(element.RenderSize.Width, element.RenderSize.Height));

            return new Rect(bl, tr);
        }

        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ignores any DependencyObject that is not a SlidePreviewAnimation.
            var slidePreview = d as SlidePreviewAnimation;

            if (slidePreview != null)
            {
                slidePreview.UpdateDependencyProperty(e);
            }
        }

        private void UpdateDependencyProperty(DependencyPropertyChangedEventArgs e)
        {
            // Setting ImageSource to the value it already holds raises no change, so the animation
            // does not replay. A null value is ignored, so clearing the property leaves theImage
            // showing the last image.
            if (e.Property == ImageSourceProperty && ImageSource != null)
            {
                Run();
            }
        }
    }
}
