using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ValvaVel.Silverlight.Core.Animation;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls.StageControl
{
    /// <summary>
    /// The area that shows the video and the slide. It holds two rectangles, painted with
    /// VideoBrush and SlideBrush, and places them inside its InnerMargin: the primary area (the
    /// slide, or the video when FlipLayout is set) and, in the Dual layout, the secondary area
    /// beside it on the SecondaryContentPosition side. Each area keeps its content's aspect ratio
    /// and is centred in the space it gets. Changes of the layout properties move the areas
    /// smoothly while AnimateLayoutPropertyChanges is set; a new size places them at once.
    /// </summary>
    public class Stage : Canvas
    {
        /// <summary>
        /// Space between the two areas of the Dual layout.
        /// </summary>
        private const double Spacing = 12;

        /// <summary>
        /// Part of the width (less the spacing) that the secondary area gets in the Dual layout.
        /// </summary>
        private const double SecondaryShare = 1.0 / 3;

        /// <summary>
        /// Seconds that an animated layout change takes.
        /// </summary>
        private const double AnimationDuration = 0.5;

        public static readonly DependencyProperty VideoBrushProperty =
            DependencyProperty.Register("VideoBrush", typeof(VideoBrush), typeof(Stage), new PropertyMetadata(null, OnBrushChanged));

        public static readonly DependencyProperty SlideBrushProperty =
            DependencyProperty.Register("SlideBrush", typeof(Brush), typeof(Stage), new PropertyMetadata(null, OnBrushChanged));

        public static readonly DependencyProperty InnerMarginProperty =
            DependencyProperty.Register("InnerMargin", typeof(Thickness), typeof(Stage), new PropertyMetadata(new Thickness(0), OnLayoutChanged));

        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register("Layout", typeof(ViewLayout), typeof(Stage), new PropertyMetadata(ViewLayout.Dual, OnLayoutChanged));

        public static readonly DependencyProperty FlipLayoutProperty =
            DependencyProperty.Register("FlipLayout", typeof(bool), typeof(Stage), new PropertyMetadata(false, OnLayoutChanged));

        public static readonly DependencyProperty SecondaryContentPositionProperty =
            DependencyProperty.Register("SecondaryContentPosition", typeof(RightOrLeft), typeof(Stage), new PropertyMetadata(RightOrLeft.Right, OnLayoutChanged));

        public static readonly DependencyProperty VideoAspectRatioProperty =
            DependencyProperty.Register("VideoAspectRatio", typeof(double), typeof(Stage), new PropertyMetadata(4.0 / 3, OnLayoutChanged));

        public static readonly DependencyProperty SlideAspectRatioProperty =
            DependencyProperty.Register("SlideAspectRatio", typeof(double), typeof(Stage), new PropertyMetadata(4.0 / 3, OnLayoutChanged));

        public static readonly DependencyProperty AnimateLayoutPropertyChangesProperty =
            DependencyProperty.Register("AnimateLayoutPropertyChanges", typeof(bool), typeof(Stage), new PropertyMetadata(true));

        private readonly Rectangle videoArea = new Rectangle { Name = "VideoArea" };
        private readonly Rectangle slideArea = new Rectangle { Name = "SlideArea" };

        /// <summary>
        /// False until the areas have been placed in a stage that has a size; until then nothing
        /// is animated.
        /// </summary>
        private bool placed;

        public Stage()
        {
            Children.Add(slideArea);
            Children.Add(videoArea);
            PlaceAreas(new Size(ActualWidth, ActualHeight), false);
        }

        public VideoBrush VideoBrush
        {
            get { return (VideoBrush)GetValue(VideoBrushProperty); }
            set { SetValue(VideoBrushProperty, value); }
        }

        public Brush SlideBrush
        {
            get { return (Brush)GetValue(SlideBrushProperty); }
            set { SetValue(SlideBrushProperty, value); }
        }

        /// <summary>
        /// Space kept free around the areas, e.g. for the controls that overlay the stage.
        /// </summary>
        public Thickness InnerMargin
        {
            get { return (Thickness)GetValue(InnerMarginProperty); }
            set { SetValue(InnerMarginProperty, value); }
        }

        public ViewLayout Layout
        {
            get { return (ViewLayout)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        /// <summary>
        /// False: the slide is the primary area and the video the secondary one; true: the reverse.
        /// </summary>
        public bool FlipLayout
        {
            get { return (bool)GetValue(FlipLayoutProperty); }
            set { SetValue(FlipLayoutProperty, value); }
        }

        /// <summary>
        /// The side of the secondary area in the Dual layout.
        /// </summary>
        public RightOrLeft SecondaryContentPosition
        {
            get { return (RightOrLeft)GetValue(SecondaryContentPositionProperty); }
            set { SetValue(SecondaryContentPositionProperty, value); }
        }

        /// <summary>
        /// Width over height of the video; 0 or less fills the area's space.
        /// </summary>
        public double VideoAspectRatio
        {
            get { return (double)GetValue(VideoAspectRatioProperty); }
            set { SetValue(VideoAspectRatioProperty, value); }
        }

        /// <summary>
        /// Width over height of the slides; 0 or less fills the area's space.
        /// </summary>
        public double SlideAspectRatio
        {
            get { return (double)GetValue(SlideAspectRatioProperty); }
            set { SetValue(SlideAspectRatioProperty, value); }
        }

        public bool AnimateLayoutPropertyChanges
        {
            get { return (bool)GetValue(AnimateLayoutPropertyChangesProperty); }
            set { SetValue(AnimateLayoutPropertyChangesProperty, value); }
        }

        /// <summary>
        /// A new size places the areas at once, then the canvas arranges its children where they
        /// stand.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            PlaceAreas(finalSize, false);
            base.ArrangeOverride(finalSize);
            foreach (Rectangle area in new[] { slideArea, videoArea })
            {
                area.Arrange(new Rect(GetLeft(area), GetTop(area), area.Width, area.Height));
            }
            return finalSize;
        }

        private static void OnBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stage = (Stage)d;
            stage.videoArea.Fill = stage.VideoBrush;
            stage.slideArea.Fill = stage.SlideBrush;
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stage = (Stage)d;
            stage.PlaceAreas(new Size(stage.ActualWidth, stage.ActualHeight), stage.AnimateLayoutPropertyChanges);
        }

        private void PlaceAreas(Size size, bool animate)
        {
            animate = animate && placed;
            placed = placed || (size.Width > 0 && size.Height > 0);

            Thickness margin = InnerMargin;
            var bounds = new Rect(margin.Left, margin.Top,
                                  Math.Max(0, size.Width - margin.Left - margin.Right),
                                  Math.Max(0, size.Height - margin.Top - margin.Bottom));

            Rectangle primary = FlipLayout ? videoArea : slideArea;
            Rectangle secondary = FlipLayout ? slideArea : videoArea;
            double primaryAspect = FlipLayout ? VideoAspectRatio : SlideAspectRatio;
            double secondaryAspect = FlipLayout ? SlideAspectRatio : VideoAspectRatio;

            if (Layout == ViewLayout.Dual)
            {
                double secondaryWidth = Math.Max(0, (bounds.Width - Spacing) * SecondaryShare);
                double primaryWidth = Math.Max(0, bounds.Width - Spacing - secondaryWidth);
                bool secondaryLeft = SecondaryContentPosition == RightOrLeft.Left;
                var secondaryColumn = new Rect(secondaryLeft ? bounds.Left : bounds.Right - secondaryWidth, bounds.Top, secondaryWidth, bounds.Height);
                var primaryColumn = new Rect(secondaryLeft ? bounds.Right - primaryWidth : bounds.Left, bounds.Top, primaryWidth, bounds.Height);
                Show(primary, Fit(primaryColumn, primaryAspect), animate);
                Show(secondary, Fit(secondaryColumn, secondaryAspect), animate);
            }
            else
            {
                Show(primary, Fit(bounds, primaryAspect), animate);
                Hide(secondary, animate);
            }
        }

        /// <summary>
        /// The largest rectangle of the given aspect ratio centred in space.
        /// </summary>
        private static Rect Fit(Rect space, double aspect)
        {
            if (!(aspect > 0) || double.IsInfinity(aspect))
            {
                return space;
            }
            double width = space.Width;
            double height = width / aspect;
            if (height > space.Height)
            {
                height = space.Height;
                width = height * aspect;
            }
            return new Rect(space.X + (space.Width - width) / 2, space.Y + (space.Height - height) / 2, width, height);
        }

        private static void Show(Rectangle area, Rect place, bool animate)
        {
            area.Visibility = Visibility.Visible;
            Move(area, Canvas.LeftProperty, place.X, animate);
            Move(area, Canvas.TopProperty, place.Y, animate);
            Move(area, FrameworkElement.WidthProperty, place.Width, animate);
            Move(area, FrameworkElement.HeightProperty, place.Height, animate);
            Move(area, UIElement.OpacityProperty, 1, animate);
        }

        /// <summary>
        /// Fades the area out where it stands and collapses it.
        /// </summary>
        private static void Hide(Rectangle area, bool animate)
        {
            if (animate && area.Visibility == Visibility.Visible)
            {
                DoubleAnimationHelper.Animate(area, UIElement.OpacityProperty, 0, AnimationDuration, DoubleAnimationHelper.SmoothInterpolation,
                                              (s, e) => area.Visibility = Visibility.Collapsed);
            }
            else
            {
                DoubleAnimationHelper.CancelAnimation(area, UIElement.OpacityProperty, 0);
                area.Visibility = Visibility.Collapsed;
            }
        }

        private static void Move(Rectangle area, DependencyProperty property, double to, bool animate)
        {
            if (animate)
            {
                DoubleAnimationHelper.Animate(area, property, to, AnimationDuration, DoubleAnimationHelper.SmoothInterpolation);
            }
            else
            {
                DoubleAnimationHelper.CancelAnimation(area, property, to);
            }
        }
    }
}
