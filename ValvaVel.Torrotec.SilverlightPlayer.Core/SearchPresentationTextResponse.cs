/*
 * Result of a presentation text search: the term that was searched and the matching text events.
 */
using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SearchPresentationTextResponse : object
    {
        public string SearchTerm { get; set; }

        public List<ITextEvent> Results { get; set; }
    }
}
