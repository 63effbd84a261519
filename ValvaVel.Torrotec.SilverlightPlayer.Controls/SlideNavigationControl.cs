/*
 * Shows a horizontal strip of slide thumbnails that follows media playback and lets the user click
 * or drag it to seek. Property changes all pass through OnDependencyPropertyChanged. While
 * position tracking is allowed, that handler calls UpdateScrollPosition, which turns
 * NormalizedPosition times Duration into a fractional LogicalScrollPosition; otherwise it only
 * refreshes the strip. UpdateSlides shows only a window of slide indexes around that position. It
 * recycles CustomImageControl instances through a pool and computes scrollOffset, which
 * ArrangeOverride uses to lay the children out in a row. Drag, click, hover and preview handlers
 * set disablePositionUpdate and the disablePositionUpdateUntil deadline, so playback updates don't
 * pull the strip away from the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using ValvaVel.Silverlight.Core.Animation;
using ValvaVel.Silverlight.Core.Graphics;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
	public partial class SlideNavigationControl : Panel
	{
		/// <summary>
		/// Added to the playback time so that a position exactly at a slide's start time, or a
		/// rounding error below it, counts as that slide. It is also added when seeking, so the
		/// seek lands inside the chosen slide.
		/// </summary>
		private const double slideEpsilon = 0.0005;

		/// <summary>
		/// The amount of seconds to disable position updates when a user drags the SlideNavigationControl
		/// </summary>
		private const double UpdateDisableLagAfterDrag = 3.5;
		/// <summary>
		/// Hold-off after the pointer leaves a thumbnail. image_MouseDown also subtracts it from
		/// disablePositionUpdateUntil to find when the current hold-off window began.
		/// </summary>
		private const double UpdateDisableLagAfterMouseOffThumb = 3.5;
		/// <summary>
		/// A bitmap counts as too big once its pixel height reaches 3 times the control height.
		/// With the default 51.75 px thumbnail height, that threshold is 155.25 px.
		/// </summary>
		private const double imageTooBigMultiple = 3d;
		/// <summary>
		/// An oversized bitmap is scaled down to 1.2 times the control height, for example 51.75
		/// becomes 62.1 px.
		/// </summary>
		private const double scaleImageMultiple = 1.2d;

		#region Dependency Properties
		/// <summary>
		/// Assigning a new collection runs the change callback. Adding or removing items inside the
		/// same collection does not run this callback by itself.
		/// </summary>
		public static readonly DependencyProperty SlidesProperty =
			DependencyProperty.Register(
				"Slides",
				typeof(ObservableCollection<SlideItem>),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Playback position as a fraction of Duration. The current time in seconds is
        /// NormalizedPosition * Duration.
        /// </summary>
        public static readonly DependencyProperty NormalizedPositionProperty =
			DependencyProperty.Register(
				"NormalizedPosition",
				typeof(double),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

        public static readonly DependencyProperty DurationProperty =
			DependencyProperty.Register(
				"Duration",
				typeof(double),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

		/// <summary>
		/// A fractional slide index. The integer part picks the slide placed near the middle, and
		/// the fraction is how far the strip has moved toward the next slide. It is changed
		/// directly and through DoubleAnimationHelper animations, and each change triggers
		/// UpdateSlides.
		/// </summary>
		public static readonly DependencyProperty LogicalScrollPositionProperty =
			DependencyProperty.Register(
				"LogicalScrollPosition",
				typeof(double),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

		public static readonly DependencyProperty HorizontalMarginProperty =
			DependencyProperty.Register(
				"HorizontalMargin",
				typeof(double),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

		/// <summary>
		/// When true, clicking a thumbnail only scrolls the strip and never writes
		/// NormalizedPosition.
		/// </summary>
		public static readonly DependencyProperty DisableSeekProperty =
			DependencyProperty.Register(
				"DisableSeek",
				typeof(bool),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

		/// <summary>
		/// This is stored on each thumbnail to record which Slides index it shows, and
		/// ReleaseImageControl sets it to -1. It has no change callback, so setting it never
		/// triggers a refresh.
		/// </summary>
		public static readonly DependencyProperty LogicalIndexProperty =
			DependencyProperty.Register(
				"LogicalIndex",
				typeof(int),
				typeof(CustomImageControl),
				null);

		/// <summary>
		/// Set by previewEngine_BeginPreview and cleared by previewEngine_EndPreview. It has no
		/// change callback here.
		/// </summary>
		public static readonly DependencyProperty PreviewSlideProperty =
			DependencyProperty.Register(
				"PreviewSlide",
				typeof(ISlide),
				typeof(SlideNavigationControl),
				null);

		public static readonly DependencyProperty SlidePreviewEnabledProperty =
			DependencyProperty.Register(
				"SlidePreviewEnabled",
				typeof(bool),
				typeof(SlideNavigationControl),
				new PropertyMetadata(OnDependencyPropertyChanged));

		public static readonly DependencyProperty PreviewThumbnailAreaProperty =
			DependencyProperty.Register(
				"PreviewThumbnailArea",
				typeof(Rect),
				typeof(SlideNavigationControl),
				null);

		/// <summary>
		/// The brush properties have no change callback. CreateImageControl copies them only onto
		/// controls it newly creates, so a later change reaches only controls created after it.
		/// </summary>
		public static readonly DependencyProperty ImageBackgroundFillProperty = DependencyProperty.Register(
			"ImageBackgroundFill", typeof(Brush), typeof(SlideNavigationControl), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

		public static readonly DependencyProperty ImageBorderBrushProperty = DependencyProperty.Register(
			"ImageBorderBrush", typeof(Brush), typeof(SlideNavigationControl), new PropertyMetadata(new SolidColorBrush(Colors.White)));

		public static readonly DependencyProperty StackBackgroundFillProperty = DependencyProperty.Register(
			"StackBackgroundFill", typeof(Brush), typeof(SlideNavigationControl), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

		public static readonly DependencyProperty StackBorderBrushProperty = DependencyProperty.Register(
			"StackBorderBrush", typeof(Brush), typeof(SlideNavigationControl), new PropertyMetadata(new SolidColorBrush(Colors.White)));

		public static readonly DependencyProperty SelectedBorderBrushProperty = DependencyProperty.Register(
			"SelectedBorderBrush", typeof(Brush), typeof(SlideNavigationControl), new PropertyMetadata(new SolidColorBrush(Colors.White)));
		#endregion

		#region Constructor
		public SlideNavigationControl()
		{
			// The defaults give a thumbnail 92 px wide and 92 / (16/9) = 51.75 px high.
			verticalMargin = 6;
			thumbnailWidth = 92;
			slideAspect = 16.0 / 9.0;
			disablePositionUpdateUntil = DateTime.MinValue;

			imageControlPool = new List<CustomImageControl>();

			// These assignments already run OnDependencyPropertyChanged. UpdateSlides returns
			// early there because the control has no size yet and imagePool is still null.
			HorizontalMargin = 12;
			Duration = 0;

			this.SizeChanged += new SizeChangedEventHandler(SlideNavigationControl_SizeChanged);
			this.MouseMove += new MouseEventHandler(SlideNavigationControl_MouseMove);
			this.MouseEnter += new MouseEventHandler(SlideNavigationControl_MouseEnter);
			this.MouseLeave += new MouseEventHandler(SlideNavigationControl_MouseLeave);

			// imagePool is only created here, so UpdateSlides does nothing until the control is
			// loaded. The first real layout of thumbnails happens in the UpdateSlides call below.
			Loaded += (s, e) =>
			{
				Panel parent = this.Parent as Panel;
				imagePool = ImagePool.CreateImageControlBasedImagePool(parent, 3 );

				UpdateSlides();
			};

			// Slide preview strip logic
			previewEngine = new SlidePreviewEngine(this);
			// This syncs the engine with the current property value. Later changes are passed on
			// by OnDependencyPropertyChanged.
			previewEngine.Enabled = SlidePreviewEnabled;
			previewEngine.BeginPreview += new EventHandler<BeginSlidePreviewEventArgs>(previewEngine_BeginPreview);
			previewEngine.EndPreview += new EventHandler(previewEngine_EndPreview);
		}
		#endregion

		#region Properties
		public ObservableCollection<SlideItem> Slides
		{
			get { return (ObservableCollection<SlideItem>)GetValue(SlidesProperty); }
			set { SetValue(SlidesProperty, value); }
		}

		public double NormalizedPosition
		{
			get { return (double)GetValue(NormalizedPositionProperty); }
			set { SetValue(NormalizedPositionProperty, value); }
		}

		public double Duration
		{
			get { return (double)GetValue(DurationProperty); }
			set { SetValue(DurationProperty, value); }
		}

		public double LogicalScrollPosition
		{
			get { return (double)GetValue(LogicalScrollPositionProperty); }
			set { SetValue(LogicalScrollPositionProperty, value); }
		}

		public double HorizontalMargin
		{
			get { return (double)GetValue(HorizontalMarginProperty); }
			set { SetValue(HorizontalMarginProperty, value); }
		}

		public bool DisableSeek
		{
			get { return (bool)GetValue(DisableSeekProperty); }
			set { SetValue(DisableSeekProperty, value); }
		}

		public ISlide PreviewSlide
		{
			get { return GetValue(PreviewSlideProperty) as ISlide; }
			set { SetValue(PreviewSlideProperty, value); }
		}

		public bool SlidePreviewEnabled
		{
			get { return (bool)GetValue(SlidePreviewEnabledProperty); }
			set { SetValue(SlidePreviewEnabledProperty, value); }
		}

		public Rect PreviewThumbnailArea
		{
			get { return (Rect)GetValue(PreviewThumbnailAreaProperty); }
			private set { SetValue(PreviewThumbnailAreaProperty, value); }
		}

		public Brush ImageBackgroundFill
		{
			get { return (Brush)GetValue(ImageBackgroundFillProperty); }
			set { SetValue(ImageBackgroundFillProperty, value); }
		}

		public Brush ImageBorderBrush
		{
			get { return (Brush)GetValue(ImageBorderBrushProperty); }
			set { SetValue(ImageBorderBrushProperty, value); }
		}

		public Brush StackBackgroundFill
		{
			get { return (Brush)GetValue(StackBackgroundFillProperty); }
			set { SetValue(StackBackgroundFillProperty, value); }
		}

		public Brush StackBorderBrush
		{
			get { return (Brush)GetValue(StackBorderBrushProperty); }
			set { SetValue(StackBorderBrushProperty, value); }
		}

		public Brush SelectedBorderBrush
		{
			get { return (Brush)GetValue(SelectedBorderBrushProperty); }
			set { SetValue(SelectedBorderBrushProperty, value); }
		}
		#endregion


		#region Overridden Methods
		/// <summary>
		/// Every child is measured at the fixed thumbnail size, whatever space is available.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (UIElement element in Children)
			{
				element.Measure(new Size(thumbnailWidth, thumbnailWidth / slideAspect));
			}
			return base.MeasureOverride(availableSize);
		}

		/// <summary>
		/// Lays children left to right from scrollOffset, in Children order, each one step of width
		/// plus HorizontalMargin. For example, with scrollOffset -20 and a 12 px margin, the 92 px
		/// thumbnails land at -20, 84, 188 and so on. Children must therefore stay sorted by
		/// logical index.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			var nextPosition = new Point(scrollOffset, verticalMargin);

			var vanishingPoint = new Point(finalSize.Width / 2, -finalSize.Width / 3);

			foreach (UIElement element in Children)
			{
				var size = element.DesiredSize;

				element.Arrange(new Rect(nextPosition, size));
				var thumb = element as CustomImageControl;
				if (thumb != null)
				{
					thumb.VanishingPoint = new Point(vanishingPoint.X - nextPosition.X, vanishingPoint.Y - nextPosition.Y);
				}

				nextPosition.X += (size.Width + HorizontalMargin);
			}

			return finalSize;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// A new width changes how many thumbnails fit and where they are centred, so the window
		/// and offset are rebuilt.
		/// </summary>
		void SlideNavigationControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateSlides();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Moves the scroll position of the SlideNavigationControl to the current playback
		/// position, then refreshes the displayed slides.
		/// </summary>
		private void UpdateScrollPosition()
		{
			// Computes a fractional target index. For example, with slide 2 at 30 s, slide 3 at 50
			// s and a playback time of 40 s, the target is 2 + 10/20 = 2.5. The last slide and a
			// time before the first slide give whole numbers: the last index and 0.
			if (Slides != null && Slides.Count > 0)
			{
				int currentSlideIndex = CurrentSlideIndex;
				double target = currentSlideIndex;
				if (currentSlideIndex < 0)
				{
					target = 0;
				}
				else if (currentSlideIndex < Slides.Count - 1)
				{
					ISlide currentSlide = Slides[currentSlideIndex].FirstSlide;
					ISlide nextSlide = Slides[currentSlideIndex + 1].FirstSlide;
					double time = NormalizedPosition * Duration;
					target += (time - currentSlide.Time) / (nextSlide.Time - currentSlide.Time);
				}

				// Writing LogicalScrollPosition runs the change callback. The explicit
				// UpdateSlides below still refreshes the strip even when the value is unchanged.
				DoubleAnimationHelper.Animate(this, LogicalScrollPositionProperty, target, 0, null, null);
			}
			else
			{
				DoubleAnimationHelper.Animate(this, LogicalScrollPositionProperty, 0, 0, null, null);
			}

			UpdateSlides();
		}

		/// <summary>
		/// Takes the most recently released control from the pool when one exists, or builds a new
		/// one with the current brushes and thumbnail size. Handlers are attached in both cases and
		/// detached in ReleaseImageControl, so each control in use carries exactly one set of
		/// subscriptions.
		/// </summary>
		private CustomImageControl CreateImageControl()
		{
			CustomImageControl image;
			if (imageControlPool.Count < 1)
			{
				image = new CustomImageControl();
				image.SetValue(UIElement.UseLayoutRoundingProperty, false);
				image.ImageBackgroundFill = ImageBackgroundFill;
				image.ImageBorderBrush = ImageBorderBrush;
				image.StackBackgroundFill = StackBackgroundFill;
				image.StackBorderBrush = StackBorderBrush;
				image.SelectedBorderBrush = SelectedBorderBrush;
				image.Source = null;

				image.Width = thumbnailWidth;
				image.Height = thumbnailWidth / slideAspect;
			}
			else
			{
				int lastElementIndex = imageControlPool.Count - 1;
				image = imageControlPool[lastElementIndex];
				imageControlPool.RemoveAt(lastElementIndex);
			}

			image.MouseDown += new EventHandler(image_MouseDown);
			image.BeginDrag += new EventHandler(image_BeginDrag);
			image.Drag += new EventHandler<CustomImageControl.DragEventArgs>(image_Drag);
			image.EndDrag += new EventHandler(image_EndDrag);
			image.Click += new RoutedEventHandler(image_Click);
			image.StackExpand += new EventHandler(imageControl_StackExpand);
			image.StackCollapse += new EventHandler(imageControl_StackCollapse);
			image.MouseEnter += new MouseEventHandler(imageControl_MouseEnter);
			image.MouseLeave += new MouseEventHandler(imageControl_MouseLeave);

			return image;
		}

		private void ReleaseImageControl(CustomImageControl imageControl)
		{
			// This clears state, image, logical index and cookie so a reused control shows nothing
			// from its previous slide until AddActiveElements assigns new values.
			imageControl.ResetStates();
			imageControl.Source = null;
			imageControl.SetValue(LogicalIndexProperty, -1);
			imageControl.Tag = null;

			imageControl.MouseDown -= image_MouseDown;
			imageControl.BeginDrag -= image_BeginDrag;
			imageControl.Drag -= image_Drag;
			imageControl.EndDrag -= image_EndDrag;
			imageControl.Click -= image_Click;
			imageControl.StackExpand -= imageControl_StackExpand;
			imageControl.StackCollapse -= imageControl_StackCollapse;
			imageControl.MouseEnter -= imageControl_MouseEnter;
			imageControl.MouseLeave -= imageControl_MouseLeave;

			imageControlPool.Add(imageControl);
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries that have not been visited yet. It
		/// releases every thumbnail whose logical index falls outside [ixMin, ixMax) and leaves
		/// children of other types alone.
		/// </summary>
		private void RemoveInactiveElements(int ixMin, int ixMax)
		{
			for (int index = Children.Count - 1; index >= 0; --index)
			{
				var image = Children[index] as CustomImageControl;
				if (image != null)
				{
					int logicalIndex = (int)image.GetValue(LogicalIndexProperty);
					if ((logicalIndex < ixMin) || (logicalIndex >= ixMax))
					{
						ReleaseImageControl(image);
						Children.RemoveAt(index);
					}
				}
			}
		}

		private BitmapSource ScaleBitmapIfTooBig(BitmapSource bi, CustomImageControl image)
		{
			if (bi == null || bi.PixelHeight < imageTooBigMultiple * image.Height)
				return bi;

			return ScaleBitmap(bi, image.Height * scaleImageMultiple);
		}

		/// <summary>
		/// Scales by height while keeping the aspect ratio. For example, a 400x300 bitmap with a
		/// 62.1 target gets a scale of 0.207 and a width of 82.8, so the bitmaps are truncated to
		/// 82x62. The scaled Image is rendered into one WriteableBitmap, whose pixels are then
		/// copied into a second bitmap of the same size.
		/// </summary>
		private BitmapSource ScaleBitmap(BitmapSource bi, double targetHeight)
		{
			double scale = targetHeight / bi.PixelHeight;
			double targetWidth = bi.PixelWidth * scale;

			var image = new Image() { Source = bi };
			var scaleImageTransform = new ScaleTransform();
			scaleImageTransform.ScaleX = scale;
			scaleImageTransform.ScaleY = scale;


			var preRawImage = new WriteableBitmap((int)targetWidth, (int)targetHeight);
			preRawImage.Render(image, scaleImageTransform);
			preRawImage.Invalidate();

			var postRawImage = new WriteableBitmap((int)targetWidth, (int)targetHeight);

			for (int i = 0; i < postRawImage.Pixels.Length; ++i)
			{
				postRawImage.Pixels[i] = preRawImage.Pixels[i];
			}

			postRawImage.Invalidate();

			return postRawImage;
		}

		private void AddActiveElements(ObservableCollection<SlideItem> slides, int ixMin, int ixMax)
		{
			// With no children, these sentinels make every index smaller than childrenMinIndex.
			// Each new thumbnail is then inserted at position prepended, which yields ascending
			// order.
			int childrenMinIndex = int.MaxValue;
			int childrenMaxIndex = int.MinValue;

			if (Children.Count > 0)
			{
				var firstChild = Children[0] as CustomImageControl;
				var lastChild = Children[Children.Count - 1] as CustomImageControl;
				// The child range is read only from the first and last children. This relies on
				// RemoveInactiveElements having already trimmed Children to a contiguous run
				// inside [ixMin, ixMax).
				childrenMinIndex = (int)firstChild.GetValue(LogicalIndexProperty);
				childrenMaxIndex = (int)lastChild.GetValue(LogicalIndexProperty);
			}

			// All thumbnail requests in this pass are bracketed by BeginRequests and EndRequests.
			// The finally block makes sure EndRequests runs even if the loop throws.
			imagePool.BeginRequests();
			try
			{
				int prepended = 0;
				for (int index = ixMin; index < ixMax; ++index)
				{
					ISlide slide = slides[index].FirstSlide;
					// SlideItem.Index is kept as a cookie in Tag and passed with each image
					// request.
					int cookie = slides[index].Index;
					string slideTitle = slide.Title;

					// For example, if the children show slides 5 to 9 and the window is 3 to 11,
					// slides 3 and 4 are inserted at positions 0 and 1 (prepended becomes 2).
					// Slides 5 to 9 are found at index - 5 + 2, and slides 10 and 11 are appended.
					if (index >= childrenMinIndex && index <= childrenMaxIndex)
					{
						// This assumes Children holds consecutive logical indexes starting at
						// childrenMinIndex, so a logical index maps straight to a child position,
						// behind the ones prepended above.
						var image = (CustomImageControl)Children[index - childrenMinIndex + prepended];
						image.SlideTooltip = slideTitle;
						if (image.Source == null)
						{
							// An existing thumbnail is only requested again if it has no image.
							// The URI asks for 1.5 times the control height.
							SetImageSource(image, slide.CacheFriendlyThumbnailUri(image.Height * 1.5, slideAspect), cookie);
						}
					}
					else
					{
						var image = CreateImageControl();
						image.SetValue(LogicalIndexProperty, index);
						image.Tag = cookie;
						image.SlideTooltip = slideTitle;
						if (index < childrenMinIndex)
						{
							Children.Insert(prepended, image);

							//this assumes that anything prepended is ordered properly
							prepended++;
						}
						else
						{
							Children.Add(image);
						}
						SetImageSource(image, slide.CacheFriendlyThumbnailUri(image.Height * 1.5, slideAspect), cookie);
					}
				}
			}
			finally
			{
				imagePool.EndRequests();
			}
		}

		/// <summary>
		/// Calculates index of the slide which should now be displayed. The target slide
		/// is the last slide whose start time is not greater than the current position. If Slides
		/// is empty or current position does not belong to any slide, -1 is returned.
		/// </summary>
		/// <returns>Index of the current slide or -1.</returns>
		private int CurrentSlideIndex
		{
			get
			{
				if (Slides != null && Slides.Count > 0)
				{
					double time = NormalizedPosition * Duration + SlideNavigationControl.slideEpsilon;
					int count = Slides.Count;
					for (int index = 0; index < count; ++index)
					{
						ISlide slide = Slides[index].FirstSlide;
						if (slide.Time > time)
						{
							return index - 1;
						}
					}
					return Slides.Count - 1;
				}
				return -1;
			}
		}

		/// <summary>
		/// Refreshes the controls showing in the SlideNavigationControl.
		/// </summary>
		private void UpdateSlides()
		{
			// Nothing can be laid out without a size, a slide list and the pool created on Loaded.
			if (ActualWidth <= 0 || ActualHeight <= 0 || Slides == null || imagePool == null)
				return;

			ObservableCollection<SlideItem> slides = Slides;

			// 1. Determine how many image controls fit the SlideNavigationControl
			int thumbnailsPerScreen = (int)(Math.Ceiling(ActualWidth / (thumbnailWidth + HorizontalMargin)) + 2);

			// 2. Determine minIndex and maxIndex - indexes of Slides that we are going to
			// show on the SlideNavigationControl. Reuse exisiting controls surrounded by margins.
			int logicalIndex = (int)Math.Floor(LogicalScrollPosition);
			// Worked example: a width of 600 with a 12 px margin gives ceil(600/104) + 2 = 8
			// thumbnails per screen. A LogicalScrollPosition of 10.4 then gives logicalIndex 10
			// and minIndex 10 - 8/3 = 8. maxIndex is min(8 + 8 + 16/3, Count), which is 21 with
			// enough slides, so slides 8 to 20 are kept.
			int minIndex = Math.Max(logicalIndex - thumbnailsPerScreen / 3, 0);
			int maxIndex = Math.Min(minIndex + thumbnailsPerScreen + thumbnailsPerScreen * 2 / 3, Slides.Count);

			// 3. Determine the scrollOffset - an offset which will scroll the SlideNavigationControl.
			double fraction = LogicalScrollPosition - logicalIndex;
			// Continuing the example: fraction 0.4, logicalOffset 2 and tailLogicalOffset 1 give
			// scrollOffset = 248 - (184 + 12) - 104 * 0.4 = 10.4. As the fraction grows, the whole
			// row slides left by up to one thumbnail step.
			int logicalOffset = logicalIndex - minIndex;
			int tailLogicalOffset = Math.Max(0, logicalOffset - 1);
			scrollOffset =
				(ActualWidth - thumbnailWidth - HorizontalMargin) / 2 -
				(logicalOffset * thumbnailWidth + tailLogicalOffset * HorizontalMargin) -
				(thumbnailWidth + HorizontalMargin) * fraction;

			// 4. Remove unused images and add new ones
			RemoveInactiveElements(minIndex, maxIndex);
			AddActiveElements(slides, minIndex, maxIndex);

			int count = Children.Count;
			int selectedIndex = CurrentSlideIndex;

			for (int index = 0; index < count; ++index)
			{
				var control = Children[index] as CustomImageControl;
				if (control != null)
				{
					// The logical index doubles as the Slides index here. This relies on every
					// CustomImageControl child having been placed by AddActiveElements for the
					// current list.
					int i = (int)control.GetValue(LogicalIndexProperty);
					control.HasSelection = (i == selectedIndex);
					SlideItem item = Slides[i];
					// Expanded takes priority over Expandable: an expanded item shows its open
					// stack, an expandable one shows a collapsed stack, and any other item shows
					// none.
					if (item.Expanded)
					{
						control.StackState = CustomImageControl.StackVisibility.Expanded;
					}
					else if (item.Expandable)
					{
						control.StackState = CustomImageControl.StackVisibility.Visible;
					}
					else
					{
						control.StackState = CustomImageControl.StackVisibility.Hidden;
					}
				}
			}


			// This line is an ugly hack to work around a Silverlight rendering bug
			// Apparently invalidating Panel's arrangement and redrawing it does not
			// avoid the bug. Instead we invalidate something that has nothing to do
			// with our canvas, and voila!
			Children.Add(new Rectangle());
			Children.RemoveAt(Children.Count - 1);
			// Thumbnails may have moved under a still pointer, so their hover state is recomputed
			// from the last mouse event.
			InvalidateHittests();
		}

		/// <summary>
		/// Retriggers IsFocused/IsMouseDirectlyOver properties for all image elements.
		/// Silverlight bug bypass.
		/// </summary>
		private void InvalidateHittests()
		{
			// mouseEventSaved is only filled by MouseMove, so nothing happens until the pointer
			// has moved over the control.
			if (mouseEventSaved != null)
			{
				int count = Children.Count;
				for (int index = 0; index < count; ++index)
				{
					var image = Children[index] as CustomImageControl;
					if (image != null)
					{
						image.UpdateHittest(mouseEventSaved);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the latest pointer event for InvalidateHittests to replay after the strip changes.
		/// </summary>
		private void SlideNavigationControl_MouseMove(object sender, MouseEventArgs e)
		{
			mouseEventSaved = e;
		}

		private void SlideNavigationControl_MouseLeave(object sender, MouseEventArgs e)
		{
			InvalidateHittests();
		}

		private void SlideNavigationControl_MouseEnter(object sender, MouseEventArgs e)
		{
			InvalidateHittests();
		}

		/// <summary>
		/// Expands or collapses slide stack under the current slide.
		/// </summary>
		private void expandCollapse(FrameworkElement sender, bool expand)
		{
			var image = sender as CustomImageControl;
			if (image != null)
			{
				try
				{
					// RemoveInactiveElements(0, i + 1) keeps thumbnails 0 to i and releases every
					// one after the stack, so the next UpdateSlides recreates them for the changed
					// slide list. Any exception here is swallowed, and Expanded is then left
					// unchanged.
					int i = (int)image.GetValue(LogicalIndexProperty);
					RemoveInactiveElements(0, i + 1);
					Slides[i].Expanded = expand;
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Collapses the slide stack under the sending slide.
		/// </summary>
		private void imageControl_StackCollapse(object sender, EventArgs e)
		{
			expandCollapse((FrameworkElement)sender, false);
		}

		/// <summary>
		/// Expands child slides under the selected one.
		/// </summary>
		private void imageControl_StackExpand(object sender, EventArgs e)
		{
			expandCollapse((FrameworkElement)sender, true);
		}
		#endregion

		#region Image Event Handlers
		/// <summary>
		/// Performs animation (scroll) to center the selected slide.
		/// </summary>
		private void image_Click(object sender, RoutedEventArgs e)
		{
			var image = sender as CustomImageControl;
			// ignoreNextClick is set by image_MouseDown when the press came while a drag cool-down
			// was still running, so that press does not also count as a click.
			if (image != null && ignoreNextClick == false)
			{
				int thumbnailIndex = (int)image.GetValue(LogicalIndexProperty);
				// The strip animates to put the clicked slide in place, using 2 as its maximum
				// time.
				DoubleAnimationHelper.Animate(
					this,
					LogicalScrollPositionProperty,
					thumbnailIndex,
					2 /* maxTime */,
					DoubleAnimationHelper.SlidingInterpolation);

				if (this.DisableSeek)
				{
					// With seeking disabled, only playback tracking is held off for 3.5 s, so the
					// strip is not pulled back while it animates.
					disablePositionUpdateUntil = DateTime.Now.Add(TimeSpan.FromSeconds(UpdateDisableLagAfterDrag));
				}
				else
				{
					// While the flag is set, the NormalizedPosition change below only refreshes
					// the strip and does not restart the scroll animation from
					// UpdateScrollPosition. For example, a slide at 30 s in a 120 s media gives
					// 30.0005 / 120 ≈ 0.25, clamped to [0, 1]; a Duration of 0 gives 0.
					disablePositionUpdate = true;

					double duration = this.Duration;
					this.NormalizedPosition = duration > 0 ? Math.Min(Math.Max((Slides[thumbnailIndex].FirstSlide.Time + SlideNavigationControl.slideEpsilon) / duration, 0), 1) : 0;

					disablePositionUpdate = false;
					disablePositionUpdateUntil = DateTime.MinValue;
				}
			}
		}

		private void image_MouseDown(object sender, EventArgs e)
		{
			var image = sender as CustomImageControl;
			if (image != null)
			{
				// We're in motion, and "catching" the control.  Stop scrolling.
				DoubleAnimationHelper.CancelAnimation(this, LogicalScrollPositionProperty, LogicalScrollPosition);

				ignoreNextClick = false;

				// We're still trying to cool down from a drag/skip.  Don't operate.
				if (this.disablePositionUpdateUntil != DateTime.MinValue)
				{
					// lagStart is the moment the current hold-off began. After a drag,
					// disablePositionUpdateUntil is the end of inertia plus 3.5 s, so lagStart is
					// the end of inertia, and a press during the coast is ignored as a click.
					// After a click or mouse leave, lagStart is that moment, so later presses are
					// not ignored.
					long lagStartTicks = disablePositionUpdateUntil.Ticks -
												(long)(SlideNavigationControl.UpdateDisableLagAfterMouseOffThumb * TimeSpan.TicksPerSecond);

					if (DateTime.Now.Ticks < lagStartTicks)
					{
						ignoreNextClick = true;
					}
				}
			}
		}

		/// <summary>
		/// Adds inertia at the end of the dragging.
		/// </summary>
		private void image_EndDrag(object sender, EventArgs e)
		{
			// perform some inertia check

			double target = LogicalScrollPosition;
			// trajectory is in pixels per second. Dividing by the thumbnail step turns it into
			// slides per second, and the sign is flipped because dragging left moves toward later
			// slides. The result is clamped to ±16.
			double traj = -trajectory / (thumbnailWidth + HorizontalMargin);
			traj = Math.Min(Math.Max(traj, -16d), 16d);

			double timeToQuiet = 9f;
			// The interpolator starts from the current position, is bounded by 0 and Slides.Count,
			// and uses 9 as its time to come to rest. It supplies the final target, the duration
			// and the easing used for the coast.
			DoubleAnimationHelper.InertialInterpolator inertiaInterpolator =
				new DoubleAnimationHelper.InertialInterpolator(
					target,
					0,
					Slides.Count,
					traj,
					timeToQuiet);

			DoubleAnimationHelper.Animate(
				this,
				LogicalScrollPositionProperty,
				inertiaInterpolator.CalculatedTarget,
				inertiaInterpolator.CalculatedDuration,
				inertiaInterpolator.Interpolate);

			disablePositionUpdate = false;
			// Playback tracking stays off until the inertia ends plus 3.5 s.
			disablePositionUpdateUntil = DateTime.Now.Add(TimeSpan.FromSeconds(inertiaInterpolator.CalculatedDuration + UpdateDisableLagAfterDrag));
		}

		private void image_BeginDrag(object sender, EventArgs e)
		{
			// The start position is kept because Drag computes each new position from it plus the
			// drag delta.
			LogicalScrollPositionAtBeginDrag = LogicalScrollPosition;
			disablePositionUpdate = true;
			trajectory = 0;
			// A MinValue time marks that the next Drag event is the first of this drag and only
			// records a baseline.
			lastDragTime = DateTime.MinValue;
		}

		private void image_Drag(object sender, CustomImageControl.DragEventArgs e)
		{
			CustomImageControl image = sender as CustomImageControl;
			if (image != null)
			{
				// e.Delta.X is taken as the total drag distance since BeginDrag, converted to
				// slides. For example, -208 px with a 104 px step gives 2 slides.
				double offset = e.Delta.X / (thumbnailWidth + HorizontalMargin);

				if (lastDragTime == DateTime.MinValue)
				{
					lastDragDelta = e.Delta.X;
					lastDragTime = DateTime.Now;
				}
				else
				{
					DateTime now = DateTime.Now;
					double seconds = (now.Ticks - lastDragTime.Ticks) / (double)TimeSpan.TicksPerSecond;

					// Samples less than 1 ms apart are skipped so the velocity is not divided by a
					// near-zero time.
					if (seconds > 0.001)
					{

						double delta = e.Delta.X - lastDragDelta;
						// Velocity is an exponential blend weighted by elapsed time. A sample 50
						// ms after the last one gets weight 0.5, and gaps of 100 ms or more
						// replace the old value entirely.
						double ratio = Math.Min(seconds * 10, 1);
						trajectory = trajectory * (1 - ratio) + (delta / seconds) * ratio;

						lastDragDelta = e.Delta.X;
						lastDragTime = now;
					}
				}

				// The position is clamped to [0, Slides.Count] so a drag cannot move past either
				// end.
				LogicalScrollPosition = Math.Max(Math.Min(LogicalScrollPositionAtBeginDrag - offset, Slides.Count), 0);
			}
		}

		private void imageControl_MouseEnter(object sender, MouseEventArgs e)
		{
			previewEngine.RegisterMouseEnter((CustomImageControl)sender);

			// If a hold-off is already running when the pointer enters, it is turned into the
			// open-ended flag so it cannot expire while the user hovers.
			if (!IsPositionUpdateEnabled)
			{
				// We do this so that if a user happens to mouse over the control mid-seek
				// we don't lose their seek information.

				disablePositionUpdate = true;
			}
		}

		private void imageControl_MouseLeave(object sender, MouseEventArgs e)
		{
			// Only when tracking is off is the flag released and replaced with a 3.5 s deadline.
			// If tracking was on, leaving changes nothing.
			if (!IsPositionUpdateEnabled)
			{
				disablePositionUpdate = false;
				disablePositionUpdateUntil = DateTime.Now.Add(TimeSpan.FromSeconds(UpdateDisableLagAfterMouseOffThumb));
			}
		}

		/// <summary>
		/// Cleans up the slide preview.
		/// </summary>
		private void previewEngine_EndPreview(object sender, EventArgs e)
		{
			// Clear the preview
			PreviewSlide = null;
		}

		/// <summary>
		/// Starts slide preview creation.
		/// </summary>
		private void previewEngine_BeginPreview(object sender, BeginSlidePreviewEventArgs e)
		{
			if (e.Image == null)
			{
				return;
			}

			// The logical index may be stale or -1 for a released control, hence the range check
			// before indexing Slides.
			int index = (int)e.Image.GetValue(LogicalIndexProperty);
			if ((index >= Slides.Count) || (index < 0))
			{
				PreviewSlide = null;
				return;
			}

			SlideItem item = Slides[index];
			if (item == null)
			{
				return;
			}

			PreviewThumbnailArea = SlidePreviewAnimation.GetRect(e.Image);
			PreviewSlide = item.FirstSlide;

			// Playback tracking stays off while a preview is shown. MouseLeave or a drag end
			// clears the flag again.
			disablePositionUpdate = true;
		}
		#endregion

		#region Dependency Behavior
		private bool IsPositionUpdateEnabled
		{
			get
			{
				// Tracking requires both the flag to be clear and the deadline to have passed. The
				// MinValue deadline always counts as passed.
				return (disablePositionUpdate == false) && (DateTime.Now.Ticks > disablePositionUpdateUntil.Ticks);
			}
		}

		/// <summary>
		/// Reacts to dependency property change events
		/// </summary>
		private void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// Changes made while DoubleAnimationHelper reports this control inside an animation
			// stop do not trigger any refresh.
			if (DoubleAnimationHelper.IsInsidedAnimationStop(this))
			{
				return;
			}

			if (e.Property == SlideNavigationControl.SlidesProperty)
			{
				// A new list or a new playback position is followed only when the user is not
				// interacting. Otherwise the strip keeps its current scroll and just refreshes its
				// thumbnails.
				if (IsPositionUpdateEnabled)
				{
					UpdateScrollPosition();
				}
				else
				{
					UpdateSlides();
				}
			}
			else if (e.Property == SlideNavigationControl.LogicalScrollPositionProperty)
			{
				// This runs on every animation frame and drag step, so UpdateSlides must stay
				// cheap when the window does not change.
				UpdateSlides();
			}
			else if (e.Property == SlideNavigationControl.NormalizedPositionProperty)
			{
				if (IsPositionUpdateEnabled)
				{
					UpdateScrollPosition();
				}
				else
				{
					UpdateSlides();
				}
			}
			else if (e.Property == SlideNavigationControl.HorizontalMarginProperty)
			{
				UpdateSlides();
			}
			else if (e.Property == SlideNavigationControl.SlidePreviewEnabledProperty)
			{
				previewEngine.Enabled = SlidePreviewEnabled;
			}
		}

		// static method that calls into the instance method to handle the event.
		private static void OnDependencyPropertyChanged(
			DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The registered metadata needs a static callback, so this forwards to the instance
			// handler.
			var sp = d as SlideNavigationControl;
			if (sp != null)
			{
				sp.OnDependencyPropertyChanged(e);
			}
		}
		#endregion

		#region Attributes
		/// <summary>
		/// Set by UpdateSlides and read by ArrangeOverride as the x position of the first child.
		/// </summary>
		private double scrollOffset;
		private double verticalMargin;
		private double thumbnailWidth;
		private double slideAspect;
		/// <summary>
		/// Open-ended hold-off on playback tracking, used during drags, clicks, hovers and
		/// previews. disablePositionUpdateUntil adds a timed hold-off on top of it.
		/// </summary>
		private bool disablePositionUpdate;
		private DateTime disablePositionUpdateUntil;
		private double LogicalScrollPositionAtBeginDrag;

		private ImagePool imagePool;

		private SlidePreviewEngine previewEngine;

		/// <summary>
		/// Stack of released thumbnails. CreateImageControl pops from the end, so the most recently
		/// released control is reused first.
		/// </summary>
		private List<CustomImageControl> imageControlPool;

		private MouseEventArgs mouseEventSaved;
		/// <summary>
		/// Smoothed drag velocity in pixels per second, built up by image_Drag and used by
		/// image_EndDrag for inertia.
		/// </summary>
		private double trajectory;

		/// <summary>
		/// Total drag delta at the last velocity sample, used to get the distance moved between
		/// samples.
		/// </summary>
		private double lastDragDelta;
		private DateTime lastDragTime;

		private bool ignoreNextClick;
		#endregion
	}
}
