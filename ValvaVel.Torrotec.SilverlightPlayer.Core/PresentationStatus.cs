/*
 * Pairs a presentation's play status with an optional live start time.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class PresentationStatus
    {
        public PresentationPlayStatus PlayStatus { get; set; }

        public DateTime? LiveStartTime { get; set; }
    }
}
