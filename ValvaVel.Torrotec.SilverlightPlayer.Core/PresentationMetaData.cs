/*
 * Describes a presentation for XML serialization; Presenters and ExternalLinks each serialize as a
 * wrapper element holding Presenter or ExternalLink items.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class PresentationMetaData
    {
        public string Title { get; set; }

        [XmlArray("Presenters")]
        [XmlArrayItem("Presenter")]
        public List<Presenter> Presenters { get; set; }

        [XmlArray("ExternalLinks")]
        [XmlArrayItem("ExternalLink")]
        public List<ExternalLink> ExternalLinks { get; set; }

        public string Description { get; set; }

        public DateTime RecordDateTime { get; set; }

        public string TimeZoneAbbreviation { get; set; }

        /// <summary>
        /// Nullable, so it stays null when no live start time is given.
        /// </summary>
        public DateTime? LiveStartTimeUtc { get; set; }
    }
}
