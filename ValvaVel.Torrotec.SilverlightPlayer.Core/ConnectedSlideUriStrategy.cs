using System;
using System.Globalization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Provides logic for Connected slide URL retrieval
    /// </summary>
    public class ConnectedSlideUriStrategy : ISlideUriStrategy
    {
        /// <summary>
        /// Returns the URI for the slide image for a particular slide by index
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public Uri GetSlideUriFromIndex(Manifest manifest, int index)
        {
            // A null format yields an empty slide name, so the address ends at the presentation
            // folder.
            string imageName = manifest.SlideUriFormat == null ? string.Empty : manifest.SlideUriFormat;
            // SlideUriFormat takes a one-based slide number: index 0 fills {0} with 1.
            string slideName = string.Format(imageName, index + 1);

            const string nonPlaybackTicketFormat =  "{0}/Presentation/{1}/{2}";
            const string playbackTicketFormat = "{0}/Presentation/{1}/{2}?playbackTicket={3}";

            string newFormat = manifest.AnonymousAccessAllowed ? nonPlaybackTicketFormat : playbackTicketFormat;
            var slideUri = String.Format(newFormat, manifest.PresentationDataUrl, manifest.Id, slideName, manifest.SlidePlaybackTicketId);
            
            // A leading "/" in PresentationDataUrl makes the path resolve from the server root.
            return new Uri(PlayerApplicationHelper.GetServerRoot(), slideUri);
        }

        /// <summary>
        /// Returns a thumbnail UIR for the given width and height
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="index"></param>
        /// <param name="width">thumbnail width </param>
        /// <param name="height">thumbnail height</param>
        /// <returns></returns>
        public Uri GetThumbnailUriFromIndex(Manifest manifest, int index, int width, int height)
        {
            // Lowercased so the "_full" marker matches whatever its case; a null format throws
            // here, unlike the slide method.
            string slideName = string.Format(manifest.SlideUriFormat, index + 1).ToLower();
            // For example "slide_0003_full.jpg" at 160x120 becomes "slide_0003_160_120.jpg".
            slideName = slideName.Replace("_full", string.Format(CultureInfo.InvariantCulture, "_{0}_{1}", width, height));

            string format = manifest.AnonymousAccessAllowed ? "{0}/Presentation/{1}/{2}" : "{0}/Presentation/{1}/{2}?playbackTicket={3}";
            var slideUri = string.Format(format, manifest.PresentationDataUrl, manifest.Id, slideName, manifest.SlidePlaybackTicketId);

            return new Uri(PlayerApplicationHelper.GetServerRoot(), slideUri);
        }
    }
}
