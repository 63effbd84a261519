/*
 * Plain data holder for an outgoing email: sender, recipients, subject, body, a MailTo string and
 * a flag for server-side SMTP.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class EmailMessage
    {
        public bool UseServerForSMTP { get; set; }
        public string FromAddress { get; set; }
        public List<string> ToAddresses { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public string MailTo { get; set; }
    }
}
