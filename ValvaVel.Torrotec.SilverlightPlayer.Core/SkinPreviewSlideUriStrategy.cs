/*
 * Slide URIs for skin preview: every slide and thumbnail gets the same fixed relative URI,
 * whatever the manifest, index or size.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SkinPreviewSlideUriStrategy : ISlideUriStrategy
    {
        public Uri GetSlideUriFromIndex(Manifest manifest, int index)
        {
            return new Uri ("/Fake_Slide_Uri", UriKind.Relative);
        }

        public Uri GetThumbnailUriFromIndex(Manifest manifest, int index, int width, int height)
        {
            return GetSlideUriFromIndex(manifest, index);
        }
    }
}
