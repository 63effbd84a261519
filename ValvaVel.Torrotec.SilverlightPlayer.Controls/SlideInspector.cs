/*
 * Hosts a zoomable slide and a HUD (heads-up display) of zoom controls inside a templated control.
 * Public dependency properties are stored on the control and copied into a ZoomableSlide once
 * OnApplyTemplate has built it. Mouse drags, the wheel and the zoom buttons all go to one
 * ZoomEngine. The engine reports back through events: content rectangles go to the slide, zoom
 * capabilities set the buttons, cursor and HUD state, and zoom factor changes update the
 * percentage text. The slide, viewport and engine fields stay null until the template is applied,
 * so every handler that runs before that either skips its work or returns early.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ValvaVel.Silverlight.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// Two visual state groups are driven by name: MouseOverState and MouseOffState for hover, and
    /// TinyHUDVisible and FullHUDVisible for the zoom level. The template must define these names
    /// for the transitions to have any effect.
    /// </summary>
    public class SlideInspector : Control
    {
        /// <summary>
        /// The value is stored here and forwarded to the inner slide. A slide set before the
        /// template exists is forwarded later by OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty SlideProperty =
            DependencyProperty.Register("Slide", typeof(ISlide), typeof(SlideInspector), new PropertyMetadata(HandleSlidePropertyChanged));

        public static readonly DependencyProperty SlideToolTipProperty =
            DependencyProperty.Register("SlideToolTip", typeof(string), typeof(SlideInspector), new PropertyMetadata(HandleSlideToolTipPropertyChanged));

        /// <summary>
        /// No default is given in the metadata, so the ratio is 0.0 until it is set. It reaches the
        /// slide through the same forwarding path as Slide.
        /// </summary>
        public static readonly DependencyProperty SlideAspectRatioProperty =
            DependencyProperty.Register("SlideAspectRatio", typeof(double), typeof(SlideInspector), new PropertyMetadata(HandleSlideAspectRatioPropertyChanged));

        /// <summary>
        /// This is false until set, so by default the slide stays visible at full zoom-out. A
        /// change takes effect at once through CheckZoomedAllOut.
        /// </summary>
        public static readonly DependencyProperty TransparentWhenZoomedOutProperty =
            DependencyProperty.Register("TransparentWhenZoomedOut", typeof (bool), typeof (SlideInspector), new PropertyMetadata(HandleTransparentWhenZoomedOutPropertyChanged));
  
        /// <summary>
        /// The margin is applied to the HudContainer template part. Both the change handler and
        /// OnApplyTemplate call UpdateHudMargin, so the order in which the property and the
        /// template arrive does not matter.
        /// </summary>
        public static readonly DependencyProperty HudMarginProperty =
            DependencyProperty.Register("HudMargin", typeof(Thickness), typeof(SlideInspector), new PropertyMetadata(HandleHudLayoutPropertyChanged));

        public SlideInspector()
        {
            DefaultStyleKey = typeof(SlideInspector);
            Loaded += SlideViewer_Loaded;
        }

        public ISlide Slide
        {
            get
            {
                return GetValue(SlideProperty) as ISlide;
            }
            set
            {
                SetValue(SlideProperty, value);
            }
        }

        public string SlideToolTip
        {
            get
            {
                return GetValue(SlideToolTipProperty) as string;
            }
            set
            {
                SetValue(SlideToolTipProperty, value);
            }
        }

        public double SlideAspectRatio
        {
            get
            {
                return (double)GetValue(SlideAspectRatioProperty);
            }
            set
            {
                SetValue(SlideAspectRatioProperty, value);
            }
        }

        public bool TransparentWhenZoomedOut
        {
            get
            {
                return (bool)GetValue(TransparentWhenZoomedOutProperty);
            }
            set
            {
                SetValue(TransparentWhenZoomedOutProperty, value);
            }
        }

        public Thickness HudMargin
        {
            get
            {
                return (Thickness)GetValue(HudMarginProperty);
            }
            set
            {
                SetValue(HudMarginProperty, value);
            }
        }

        /// <summary>
        /// Each static callback casts the sender and passes the change to an instance method of the
        /// same name. A sender that is not a SlideInspector is ignored.
        /// </summary>
        private static void HandleSlidePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideInspector slideViewer = d as SlideInspector;
            if (slideViewer != null)
            {
                slideViewer.HandleCurrentSlidePropertyChanged(e);
            }
        }

        private void HandleCurrentSlidePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Slide is null until the template is applied. OnApplyTemplate then copies the current
            // property values across, so an early change is not lost.
            if (slide != null)
            {
                slide.Slide = e.NewValue as ISlide;
            }
        }

        private static void HandleSlideToolTipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideInspector slideViewer = d as SlideInspector;
            if (slideViewer != null)
            {
                slideViewer.HandleSlideToolTipPropertyChanged(e);
            }
        }

        private void HandleSlideToolTipPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (slide != null)
            {
                slide.ToolTip = e.NewValue as string;
            }
        }

        private static void HandleSlideAspectRatioPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideInspector slideViewer = d as SlideInspector;
            if (slideViewer != null)
            {
                slideViewer.HandleSlideAspectRatioPropertyChanged(e);
            }
        }

        private void HandleSlideAspectRatioPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (slide != null)
            {
                slide.AspectRatio = (double)e.NewValue;
            }
        }

        private static void HandleTransparentWhenZoomedOutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideInspector slideViewer = d as SlideInspector;
            if (slideViewer != null)
            {
                slideViewer.HandleTransparentWhenZoomedOutPropertyChanged(e);
            }
        }

        /// <summary>
        /// Toggling transparency re-runs the zoom-level check so that the slide is hidden or shown
        /// right away. It does not wait for the next zoom.
        /// </summary>
        private void HandleTransparentWhenZoomedOutPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            CheckZoomedAllOut();
        }

        private static void HandleHudLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SlideInspector slideViewer = d as SlideInspector;
            if (slideViewer != null)
            {
                slideViewer.HandleHudLayoutPropertyChanged(e);
            }
        }

        private void HandleHudLayoutPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateHudMargin();
        }

        /// <summary>
        /// HudContainer is null before the template is applied, or if the template has no part with
        /// that name. In either case the margin is left unapplied.
        /// </summary>
        private void UpdateHudMargin()
        {
            if (HudContainer != null)
            {
                HudContainer.Margin = HudMargin;
            }
        }

        #region Control Source
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild returns null for a missing part. The three buttons are used without
            // null checks below, so the template must contain all of them. SlideCanvas must also
            // be present, because the slide and viewport are built on it.
            LayoutRoot = GetTemplateChild("Root") as Grid;
            SlideCanvas = GetTemplateChild("SlideCanvas") as Canvas;
            HudContainer = GetTemplateChild("HudContainer") as Grid;
            PercentageText = GetTemplateChild("PercentageText") as TextBlock;
            ZoomInButton = GetTemplateChild("ZoomInButton") as ImageButton;
            ZoomInButton1 = GetTemplateChild("ZoomInButton1") as ImageButton;
            ZoomOutButton = GetTemplateChild("ZoomOutButton") as ImageButton;

            // The order matters here. The slide and viewport must exist before the engine is built
            // from their sizes, and the event handlers are attached before the initial values are
            // pushed into the slide.
            slide = new ZoomableSlide(SlideCanvas);
            viewport = new ZoomViewport(SlideCanvas);
            // The engine starts from the sizes known at this moment. The handlers attached next
            // keep those sizes in step whenever they change later.
            zoomEngine = new ZoomEngine(slide.NativeSize, viewport.Size);

            viewport.MouseDragged += zoomViewer_MouseDragged;
            viewport.MouseWheelUp += zoomViewer_MouseWheelUp;
            viewport.MouseWheelDown += zoomViewer_MouseWheelDown;
            viewport.SizeChanged += zoomViewer_SizeChanged;
            slide.NativeSizeChanged += slide_NativeSizeChanged;
            zoomEngine.ContentRectChanged += zoomEngine_ContentRectChanged;
            zoomEngine.CapabilitiesChanged += zoomEngine_CapabilitiesChanged;
            zoomEngine.ZoomFactorChanged += zoomEngine_ZoomFactorChanged;
            MouseEnter += SlideViewer_MouseEnter;
            MouseLeave += SlideViewer_MouseLeave;
            // Both zoom-in buttons share one handler and are enabled together.
            ZoomInButton.Click += ZoomInButton_Click;
            ZoomInButton1.Click += ZoomInButton_Click;
            ZoomOutButton.Click += ZoomOutButton_Click;

            // These push in values that were set before the template existed. The property-changed
            // handlers skipped them because the slide was still null then.
            slide.Slide = Slide;
            slide.AspectRatio = SlideAspectRatio;
            slide.ToolTip = SlideToolTip;

            // This sets the initial HUD state and transparency. The capabilities event fires only
            // on change, so it would not set them on its own.
            CheckZoomedAllOut();
            UpdateHudMargin();
        }

        private void SlideViewer_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void zoomEngine_ZoomFactorChanged(object sender, EventArgs e)
        {
            // The zoom factor is shown as a truncated percentage, so 1.257 displays as 125.
            PercentageText.Text = string.Format(strings.SlideInspector.ZoomPercentageFormat, (int)(zoomEngine.ZoomFactor * 100));
        }

        private void SlideViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            // GoToState with true uses the transitions the template defines between the hover
            // states.
            VisualStateManager.GoToState(this, "MouseOffState", true);
        }

        private void SlideViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOverState", true);
        }

        /// <summary>
        /// The engine raises this only when CanZoomIn or CanZoomOut changes. Each change re-enables
        /// or disables the buttons, so the buttons grey out at the zoom limits.
        /// </summary>
        private void zoomEngine_CapabilitiesChanged(object sender, EventArgs e)
        {
            ZoomInButton.IsEnabled = zoomEngine.CanZoomIn;
            ZoomInButton1.IsEnabled = zoomEngine.CanZoomIn;
            ZoomOutButton.IsEnabled = zoomEngine.CanZoomOut;
            CheckZoomedAllOut();
            // The hand cursor appears only when zoomed in, because panning is only possible then.
            SlideCanvas.Cursor = zoomEngine.CanZoomOut ? Cursors.Hand : Cursors.Arrow;
        }

        private void CheckZoomedAllOut()
        {
            // Property changes can reach this method before OnApplyTemplate has created the
            // engine. Returning early here avoids touching a slide that does not exist yet.
            if (zoomEngine == null)
            {
                return;
            }

            // Being unable to zoom out further means the slide is at its fully zoomed-out size.
            if (zoomEngine.CanZoomOut)
            {
                HandleNotZoomedAllOut();
            }
            else
            {
                HandleZoomedAllOut();
            }
        }

        private void HandleZoomedAllOut()
        {
            // The slide is hidden only when zoomed out with the transparency option on. Zooming in
            // or turning the option off shows it again.
            if (TransparentWhenZoomedOut)
            {
                slide.Hide();
            }
            else
            {
                slide.Show();
            }
            // Full zoom-out shows the small HUD whether or not the slide itself is hidden.
            VisualStateManager.GoToState(this, "TinyHUDVisible", true);
        }

        /// <summary>
        /// Any zoomed-in state forces the slide visible, even when TransparentWhenZoomedOut is set,
        /// and switches to the full HUD.
        /// </summary>
        private void HandleNotZoomedAllOut()
        {
            slide.Show();
            VisualStateManager.GoToState(this, "FullHUDVisible", true);
        }

        private void slide_NativeSizeChanged(object sender, EventArgs e)
        {
            // The engine keeps its own copy of the sizes, so it must be told whenever the slide or
            // viewport size changes.
            zoomEngine.NativeSize = slide.NativeSize;
        }

        /// <summary>
        /// The engine decides where the slide sits and how large it is. The slide only applies the
        /// rectangle, and it animates only when the engine allows it through MayAnimate.
        /// </summary>
        private void zoomEngine_ContentRectChanged(object sender, ContentRectChangedEventArgs e)
        {
            slide.ApplyRect(e.Rect, e.MayAnimate);
        }

        private void zoomViewer_SizeChanged(object sender, EventArgs e)
        {
            // The viewport size feeds the same engine that computes the content rectangle. A
            // resize can therefore raise ContentRectChanged and move the slide.
            zoomEngine.ViewportSize = viewport.Size;
        }

        private void zoomViewer_MouseWheelDown(object sender, PositionEventArgs e)
        {
            // Wheel zoom centres on the pointer position, while the buttons zoom without a
            // position.
            zoomEngine.ZoomOut(e.Position);
        }

        private void zoomViewer_MouseWheelUp(object sender, PositionEventArgs e)
        {
            zoomEngine.ZoomIn(e.Position);
        }

        /// <summary>
        /// The drag distances are passed straight to the engine, which decides how far the content
        /// actually moves.
        /// </summary>
        private void zoomViewer_MouseDragged(object sender, MouseDraggedEventArgs e)
        {
            zoomEngine.Pan(e.XDistance, e.YDistance);
        }

        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            // Both zoom-in buttons arrive here, so each click makes exactly one ZoomIn call,
            // whichever button was pressed.
            zoomEngine.ZoomIn();
        }

        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            zoomEngine.ZoomOut();
        }
        #endregion

        /// <summary>
        /// These three objects are created together in OnApplyTemplate and are null before it runs.
        /// All the change handlers test slide or zoomEngine against null for this reason.
        /// </summary>
        private ZoomViewport viewport;
        private ZoomableSlide slide;
        private ZoomEngine zoomEngine;
        private Grid LayoutRoot;
        /// <summary>
        /// Template parts are fetched by name in OnApplyTemplate. Any of them is null if the
        /// template lacks it.
        /// </summary>
        private Canvas SlideCanvas;
        private Grid HudContainer;
        private TextBlock PercentageText;
        private ImageButton ZoomInButton;
        private ImageButton ZoomInButton1;
        private ImageButton ZoomOutButton;
        /// <summary>
        /// This supplies the localized percentage format used when the zoom factor changes.
        /// </summary>
        private Strings strings = new Strings();
    }
}
