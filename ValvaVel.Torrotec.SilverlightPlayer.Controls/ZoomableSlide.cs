/*
 * Shows a slide's image in a visible Image on a Canvas and keeps it at the right size. Loading a
 * slide fetches its full image, displays it, and measures it with a hidden Image. The measured
 * size is padded to the aspect ratio to become NativeSize. A thumbnail sized to the displayed
 * height then replaces the full image. All fetches share a second hidden Image and the last
 * requested URI, so a repeat request for the same URI reuses the stored source instead of fetching
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core.Graphics;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;
using Image = System.Windows.Controls.Image;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
	public class ZoomableSlide
	{
		private Canvas container;
		private Image element;
		private ISlide slide;
		/// <summary>
		/// Raw stored value; the getter replaces non-positive values, including the default 0, with
		/// 1.
		/// </summary>
		private double aspectRatio;
		private Size nativeSize;
		/// <summary>
		/// Held while RetrieveImage checks the last URI and starts a fetch.
		/// </summary>
		private object padlock = new object();
		private ImagePool imagePool;
		private Image measuringImage;
		/// <summary>
		/// Holds the source of the last fetch so a later request for the same URI can be answered
		/// from it.
		/// </summary>
		private Image retrievingImage;
		/// <summary>
		/// Cleared by container_SizeChanged to force the next request to fetch again.
		/// </summary>
		private Uri lastRetrievedImageUri;

		/// <summary>
		/// The visible element and two invisible helper images all live in the container; nothing
		/// is fetched until Slide or AspectRatio is set or the container resizes from zero width.
		/// </summary>
		public ZoomableSlide(Canvas container)
		{
			this.container = container;
			element = new Image();
			this.container.Children.Add(element);
			measuringImage = CreateDummyImage();
			retrievingImage = CreateDummyImage();
			imagePool = ImagePool.CreateImageControlBasedImagePool(container, 1);
			this.container.SizeChanged += container_SizeChanged;
			Log("* new instance *");
		}

		private event EventHandler nativeSizeChanged;

		public event EventHandler NativeSizeChanged
		{
			add { nativeSizeChanged += value; }
			remove { nativeSizeChanged -= value; }
		}

		protected void OnNativeSizeChanged()
		{
			// Copying the delegate first means an unsubscribe between the null check and the call
			// cannot leave a null to invoke.
			var h = nativeSizeChanged;
			if (h != null)
				h(this, EventArgs.Empty);
		}

		public ISlide Slide
		{
			get { return slide; }
			set
			{
				slide = value;
				Log("Slide property set.");
				// Reloads even if the same slide is set again; RetrieveImage then skips the fetch
				// when the URI is unchanged.
				LoadSlide();
			}
		}

		public double AspectRatio
		{
			get
			{
				if (aspectRatio <= 0)
					aspectRatio = 1;
				return aspectRatio;
			}
			set
			{
				aspectRatio = value;
				// Native size and the thumbnail URI both depend on the ratio, so a new ratio
				// reloads the slide.
				LoadSlide();
			}
		}

		public string ToolTip
		{
			get { return ToolTipService.GetToolTip(element) as string; }
			set { ToolTipService.SetToolTip(element, value); }
		}

		public Size NativeSize
		{
			get { return nativeSize; }
			protected set
			{
				if (value != nativeSize)
				{
					nativeSize = value;
					Log("NativeSize set to " + value.ToString());
					OnNativeSizeChanged();
				}
			}
		}

		public void ApplyRect(Rect rect, bool mayAnimate)
		{
			// A rectangle with any NaN component is ignored, leaving the element where it was.
			if (double.IsNaN(rect.Width) || double.IsNaN(rect.Height) || double.IsNaN(rect.Top) || double.IsNaN(rect.Left))
				return;

			Log("Apply rectangle " + rect.ToString());
			// The comparison must come before the height is assigned; a new height requests a
			// thumbnail sized for it.
			if (element.Height != rect.Height)
				LoadRightSizedImage(rect.Height);
			element.Width = rect.Width;
			element.Height = rect.Height;
			element.SetValue(Canvas.LeftProperty, rect.Left);
			element.SetValue(Canvas.TopProperty, rect.Top);
		}

		public void Show()
		{
			container.Opacity = 1;
		}

		public void Hide()
		{
			container.Opacity = 0;
		}

		void LoadSlide()
		{
			if (this.Slide == null)
			{
				// With no slide the image is cleared, and NativeSize becomes Size.Empty, raising
				// NativeSizeChanged if it was set before.
				ShowImage(null);
				NativeSize = Size.Empty;
				return;
			}

			// Chain: full image shown, then measured, then NativeSize set, then a thumbnail
			// fetched for the element's current ActualHeight.
			RetrieveImage(Slide.ImageUri, bitmap =>
			{
				ShowImage(bitmap);
				MeasureImage(bitmap,
				             size =>
				             {
				             	NativeSize = FixNativeSize(size, AspectRatio);
				             	LoadRightSizedImage();
				             }
					);
			});
		}

		void LoadRightSizedImage()
		{
			LoadRightSizedImage(element.ActualHeight);
		}

		void LoadRightSizedImage(double height)
		{
			if (this.Slide == null)
				return;

			Uri thumbnailUri = this.Slide.CacheFriendlyThumbnailUri(height, AspectRatio);

			RetrieveImage(thumbnailUri, bitmapImage => ShowImage(bitmapImage));
		}

		void RetrieveImage(Uri uri, Action<BitmapSource> completedCallback)
		{
			lock (padlock)
			{
				// Same URI as last time: the callback runs at once with the stored source, or not
				// at all if none has been stored.
				if (!HaveToClearAndFetchAgain(uri))
				{
					if (retrievingImage.Source != null)
						completedCallback(retrievingImage.Source as BitmapSource);
					return;
				}

				int cookie = imagePool.BeginAsyncFetch();
				retrievingImage.BeginFetchAsyncImage(uri.OriginalString, cookie, (bitmapSource, cookieInCallback) =>
				                                                             {
				                                                             		// Stand-alone players don't necessarily use absolute URIs for slide assets.
				                                                             		if (PlayerApplication.InstanceFor(this.container).DataStrategy is StandAloneDataStrategy)
				                                                             		{
				                                                             			completedCallback(bitmapSource);
				                                                             			return;
				                                                             		}

				                                                             		// Absolute URIs, like stand-alone players, get the
				                                                             		// fetched source straight away without storing it on
				                                                             		// retrievingImage.
				                                                             		if (uri.IsAbsoluteUri)
				                                                             		{
				                                                             			completedCallback(bitmapSource);
				                                                             			return;
				                                                             		}

				                                                             		// For a relative URI returning a BitmapImage, the
				                                                             		// callback waits until DownloadProgress reports 100.
				                                                             		if (bitmapSource is System.Windows.Media.Imaging.BitmapImage)
				                                                             		{
				                                                             			var bitmapImage = (System.Windows.Media.Imaging.BitmapImage)bitmapSource;
				                                                             			// Declared null first so the lambda can refer to
				                                                             			// itself and unsubscribe after its single completion
				                                                             			// call.
				                                                             			EventHandler<System.Windows.Media.Imaging.DownloadProgressEventArgs> handler = null;
				                                                             			handler = (sender, e) =>
				                                                             			          	{
				                                                             			          		if (e.Progress == 100)
				                                                             			          		{
				                                                             			          			completedCallback(bitmapImage);
				                                                             			          			bitmapImage.DownloadProgress -= handler;
				                                                             			          		}
				                                                             			          	};
				                                                             			bitmapImage.DownloadProgress += handler;
				                                                             			// Stored so a repeat request for this URI returns
				                                                             			// this image.
				                                                             			retrievingImage.Source = bitmapImage;
				                                                             		}
				                                                             		else
				                                                             		{
				                                                             			retrievingImage.Source = bitmapSource;
				                                                             			completedCallback(bitmapSource);
				                                                             		}
				                                                             	});
			}
		}

		void MeasureImage(ImageSource imageSource, Action<Size> completedCallback)
		{
			measuringImage.Source = imageSource;
			// Size is read in a later dispatcher pass rather than right after the source is
			// assigned.
			measuringImage.Dispatcher.BeginInvoke(() =>
			                                      {
			                                      	var size = new Size(measuringImage.ActualWidth, measuringImage.ActualHeight);
			                                      	completedCallback(size);
			                                      });
		}

		void ShowImage(ImageSource imageSource)
		{
			element.Source = imageSource;
		}

		/// <summary>
		/// Grows one side to match aspect (width/height). For example, 800x500 with aspect 1.333
		/// gives 666.7 &lt; 800, so height becomes 800/1.333 = 600, giving 800x600. With 300x400
		/// and aspect 1.5, 600 &gt;= 300, so width becomes 600, giving 600x400. Results are
		/// rounded.
		/// </summary>
		Size FixNativeSize(Size size, double aspect)
		{
			var fixedSize = new Size(size.Width, size.Height);
			if (size.Height*aspect >= size.Width)
			{
				fixedSize.Width = size.Height*aspect;
			}
			else
			{
				fixedSize.Height = size.Width/aspect;
			}
			fixedSize.Width = Math.Round(fixedSize.Width);
			fixedSize.Height = Math.Round(fixedSize.Height);
			return fixedSize;
		}

		void Log(string message)
		{
		}

		void container_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Only a resize from zero width (for example the first real layout) forgets the last
			// URI, so the same image is fetched again on reload.
			if (e.PreviousSize.Width == 0)
			{
				lastRetrievedImageUri = null;
				LoadSlide();
			}
		}

		Image CreateDummyImage()
		{
			var image = new Image {Opacity = 0, IsHitTestVisible = false};
			container.Children.Add(image);
			return image;
		}

		/// <summary>
		/// True means the caller must fetch: the URI is recorded and the stored source cleared.
		/// </summary>
		bool HaveToClearAndFetchAgain(Uri uri)
		{
			// Uri overloads != to compare by value, so an equal URI built anew counts as
			// unchanged.
			if (lastRetrievedImageUri != uri)
			{
				lastRetrievedImageUri = uri;
				retrievingImage.Source = null;

				return true;
			}
			return false;
		}
	}
}
