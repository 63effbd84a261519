using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Represents the parameters to submit a poll
    /// </summary>
    public class PollSubmissionParameters
    {
        /// <summary>
        /// The answer list is stored as given, not copied.
        /// </summary>
        public PollSubmissionParameters(int pollId, List<int> answerIds)
        {
            PollId = pollId;
            AnswerIds = answerIds;
        }

        public int PollId { get; private set; }
        public List<int> AnswerIds { get; private set; }
    }
}
