/*
 * Plain data: a video stream's MIME type, location and scheme-change flag, and an external link's
 * name and URL.
 */
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class VideoStream
    {
        public string MimeType { get; set; }

        public string Location { get; set; }

        public bool CanChangeScheme { get; set; }
    }

    public class ExternalLink
    {
        public string Name { get; set; }

        public string Url { get; set; }
    }
}
