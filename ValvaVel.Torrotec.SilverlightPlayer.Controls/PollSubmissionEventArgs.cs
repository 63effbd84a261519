using System;
using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The answers a viewer picked on a poll's form.
    /// </summary>
    public class PollSubmissionEventArgs : EventArgs
    {
        public PollSubmissionEventArgs(int pollId, IEnumerable<int> selectedAnswerIds)
        {
            PollId = pollId;
            SelectedAnswerIds = selectedAnswerIds;
        }

        public int PollId { get; private set; }

        public IEnumerable<int> SelectedAnswerIds { get; private set; }
    }
}
