/*
 * Reporting that sends nothing: view opens are ignored and each callback is invoked at once,
 * synchronously, so callers continue as if the report had completed.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class NoReportingStrategy : IReportingStrategy
    {
        public void ReportViewOpen(string playbackTicket, Type viewType, Type mediaType, bool isEmbedded)
        {
        }

        public void ReportState(string playbackTicket, string playerState, Action completedCallback)
        {
            completedCallback.Invoke();
        }

        public void ReportMediaView(string playbackTicket, int startTime, int duration, Action completedCallback)
        {
            completedCallback.Invoke();
        }
    }
}
