using System.Collections.Generic;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// One poll of a presentation: its question and the answers a viewer can pick, with the votes
    /// each has had so far.
    /// </summary>
    public class Poll
    {
        public Poll()
        {
            Answers = new List<PollAnswer>();
        }

        public int Id { get; set; }

        public string Question { get; set; }

        public List<PollAnswer> Answers { get; set; }
    }
}
