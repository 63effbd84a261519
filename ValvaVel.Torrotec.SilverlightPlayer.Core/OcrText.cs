/*
 * Holds one timed OcrText entry read from XML, with Time from an attribute and Text from the
 * element content; FormatText rewrites Text in place and CompareTo sorts by Time.
 */
using System;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class OcrText : IComparable<OcrText>, ITextEvent
    {
        [XmlAttribute("Time")]
        public double Time { get; set; }

        [XmlText]
        public string Text { get; set; }

        public OcrText()
        {
        }

        public void FormatText()
        {
            // Source newlines become spaces before br tags become newlines, so only br tags
            // produce line breaks; "a<br/>  b" becomes "a", NewLine, "b" because the tag's
            // trailing whitespace is consumed.
            var text = Text;

            // Null or empty text is left exactly as it is.
            if (!string.IsNullOrEmpty(text))
            {
                //Replace all nbsps with regular whitespace
                text = text.Replace("&nbsp;", " ");

                //Turn any newlines into spaces
                text = Regex.Replace(text, @"\r\n|\n", " ", RegexOptions.IgnoreCase);

                //Turn break tags into newlines
                text = Regex.Replace(text, @"<br(\s)*(/){0,1}>\s*", Environment.NewLine, RegexOptions.IgnoreCase);

                //Retranslate escaped xml characters
                text = Regex.Replace(text, @"&gt;", ">", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"&lt;", "<", RegexOptions.IgnoreCase);
                // Because &gt; and &lt; are decoded before &amp;, a double-escaped "&amp;lt;" ends
                // as "&lt;", not "<".
                text = Regex.Replace(text, @"&amp;", "&", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"&quot;", "\"", RegexOptions.IgnoreCase);
                text = Regex.Replace(text, @"&apos;", "'", RegexOptions.IgnoreCase);

                //Trim any leftover whitespace
                text = text.Trim();

                this.Text = text;
            }
        }

        public int CompareTo(OcrText other)
        {
            //Sorting by Time
            return Time.CompareTo(other.Time);
        }
    }
}
