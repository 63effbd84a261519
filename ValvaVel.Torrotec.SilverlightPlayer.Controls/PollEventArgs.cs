using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// Names the poll a page's button was clicked for.
    /// </summary>
    public class PollEventArgs : EventArgs
    {
        public PollEventArgs(int pollId)
        {
            PollId = pollId;
        }

        public int PollId { get; private set; }
    }
}
