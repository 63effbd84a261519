/*
 * Holds one chapter marker, a Time and a Title, both read from XML attributes.
 */
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class Chapter
    {
        [XmlAttribute("Time")]
        public double Time { get; set; }

        [XmlAttribute("Title")]
        public string Title { get; set; }
    }
}
