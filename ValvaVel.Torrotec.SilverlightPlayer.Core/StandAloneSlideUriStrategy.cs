using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Loads slides from a relative Content folder beside the player, with no server or ticket.
    /// </summary>
    public class StandAloneSlideUriStrategy : ISlideUriStrategy
    {
        /// <summary>
        /// Returns the slide URI by index
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="index">A zero base index value</param>
        /// <returns></returns>
        public Uri GetSlideUriFromIndex(Manifest manifest, int index)
        {
            // Index is zero-based; SlideUriFormat receives index + 1.
            string slideName = string.Format(manifest.SlideUriFormat, index + 1);

            string fullSlideUriPath = string.Format("Content/{0}", slideName);

            return new Uri(fullSlideUriPath, UriKind.Relative);            
        }

        /// <summary>
        /// Returns a thumbnail UriIR for the given width and height
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="index"></param>
        /// <param name="width">thumbnail width (Note: Currently not used for this strategy)</param>
        /// <param name="height">thumbnail height (Note: Currently not used for this strategy)</param>
        /// <returns></returns>
        public Uri GetThumbnailUriFromIndex(Manifest manifest, int index, int width, int height)
        {
            // No thumbnails exist here, so the full slide is returned and width and height are
            // ignored.
            return GetSlideUriFromIndex(manifest, index);
        }
    }
}
