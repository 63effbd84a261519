using System;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public partial class SlidePreviewControl
    {
        /// <summary>
        /// Each preview request gets a new cookie, so an image that arrives for a slide no longer
        /// previewed is dropped.
        /// </summary>
        private int previewCookie;

        /// <summary>
        /// A new slide shows at once with its title and text, and its image, fetched at the
        /// preview's height, when it arrives; no slide hides the preview. Requests still waiting for
        /// the previous slide are cancelled.
        /// </summary>
        private void UpdateSlidePreview(ISlide oldSlide, ISlide newSlide)
        {
            int cookie = ++previewCookie;
            previewImagePool.CancelPending((uri, pendingCookie) => pendingCookie != cookie);

            if (newSlide == null || !SlidePreviewEnabled)
            {
                HideSlidePreview();
                return;
            }

            slidePreviewImage.Source = null;
            slidePreviewTitle.Text = newSlide.Title ?? string.Empty;
            slidePreviewContentText.Text = newSlide.Content ?? string.Empty;

            double aspect = SlideAspect > 0 ? SlideAspect : 16.0 / 9.0;
            double height = slidePreviewImage.ActualHeight > 0 ? slidePreviewImage.ActualHeight : LayoutRoot.ActualHeight;
            Uri uri = height > 0 ? newSlide.CacheFriendlyThumbnailUri(height, aspect) : newSlide.ImageUri;

            previewImagePool.RetrieveImage(uri, cookie, (bitmap, bitmapUri, bitmapCookie) =>
            {
                if (bitmapCookie != previewCookie)
                {
                    return;
                }

                slidePreviewImage.Source = bitmap;
                SlidePreviewImageSource = bitmap;
                SlidePreviewArea = SlidePreviewAnimation.GetRect(slidePreviewImage);
            });

            ShowSlidePreview();
        }
    }
}
