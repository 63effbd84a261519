/*
 * Holds a presenter's name parts, links, email, image and extra info as strings; the public
 * parameterless constructor lets XmlSerializer create instances for the Presenters list.
 */
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class Presenter
    {
        public Presenter()
        {
        }

        public string Prefix { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Suffix { get; set; }

        public string BioUrl { get; set; }

        public string EmailAddress { get; set; }

        public string ImageUrl { get; set; }

        public string AdditionalInfo { get; set; }
    }
}
