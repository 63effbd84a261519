/*
 * Carries a Question to be sent and holds the reply. ResponseChanged fires when a different
 * response instance is assigned.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SendQuestionParameters
    {
        public SendQuestionParameters(Question question)
        {
            Question = question;
        }

        public Question Question { get; private set; }

        private SendQuestionResponse response;
        public SendQuestionResponse Response
        {
            get { return response; }
            set
            {
                // The check is by reference, so reassigning the current response, or null over
                // null, does not raise ResponseChanged.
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
