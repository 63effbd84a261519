/*
 * Carries a search term to a text search and holds its result. ResponseChanged is raised when a
 * new response object is assigned.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SearchPresentationTextParameters
    {
        public SearchPresentationTextParameters(string searchTerm)
        {
            SearchTerm = searchTerm;
        }

        public string SearchTerm { get; private set; }

        private SearchPresentationTextResponse response;
        public SearchPresentationTextResponse Response
        {
            get { return response; }
            set
            {
                // The check is by reference, so assigning the same instance again, or null when
                // the response is already null, raises no event.
                if (!ReferenceEquals(value, response))
                {
                    response = value;
                    OnResponseChanged();
                }
            }
        }

        public event EventHandler ResponseChanged;

        protected void OnResponseChanged()
        {
            var handler = ResponseChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
