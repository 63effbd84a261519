using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public partial class SlideNavigationControl
    {
        /// <summary>
        /// Fetches a thumbnail through the image pool and shows it on the thumbnail control, scaled
        /// down when it is far larger than the control. The cookie is the slide's index, also kept
        /// in the control's Tag: an image that arrives after the control was handed to another
        /// slide is dropped.
        /// </summary>
        private void SetImageSource(CustomImageControl image, Uri uri, int cookie)
        {
            if (uri == null)
            {
                return;
            }

            imagePool.RetrieveImage(uri, cookie, (bitmap, bitmapUri, bitmapCookie) =>
            {
                if (image.Tag is int && (int)image.Tag == bitmapCookie)
                {
                    image.Source = ScaleBitmapIfTooBig(bitmap, image);
                }
            });
        }
    }
}
