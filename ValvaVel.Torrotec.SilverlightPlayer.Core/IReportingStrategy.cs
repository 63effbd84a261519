/*
 * Declares reporting of view open, player state and viewed media ranges, keyed by playback ticket;
 * the last two take completion callbacks.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IReportingStrategy
    {
        void ReportViewOpen(string playbackTicket, Type viewType, Type mediaType, bool isEmbedded);
        void ReportState(string playbackTicket, string playerState, Action completedCallback);
        void ReportMediaView(string playbackTicket, int startTime, int duration, Action completedCallback);
    }
}
