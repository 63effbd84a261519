using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Carries the entry that was just added to the player log.
    /// </summary>
    public class PlayerLogEventArgs : EventArgs
    {
        public PlayerLogEventArgs(PlayerLogEntry entry)
        {
            this.Entry = entry;
        }

        public PlayerLogEntry Entry { get; private set; }
    }
}
