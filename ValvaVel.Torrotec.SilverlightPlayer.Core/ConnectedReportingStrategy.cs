/*
 * Sends player reporting calls to the player web service, building a fresh service client for each
 * call from a URI supplied by a delegate. View-open reports send and return without waiting. State
 * and media-view reports invoke the caller's callback when the client's Completed event arrives.
 */
using System;
using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class ConnectedReportingStrategy : IReportingStrategy
    {
        /// <summary>
        /// Evaluated on every call, so a changed service URI takes effect on the next report.
        /// </summary>
        private Func<Uri> getServiceUri;
        public ConnectedReportingStrategy(Func<Uri> getServiceUri)
        {
            this.getServiceUri = getServiceUri;
        }

        public void ReportViewOpen(string playbackTicket, Type viewType, Type mediaType, bool isEmbedded)
        {
            TorrotecPlayerService.TorrotecPlayerServiceClient client = CreateClient();
            var platform = "Silverlight";
            // Exact type match: only SmoothMediaElementAdapter selects AdaptiveSilverlight, and
            // the second argument stays "Silverlight" either way.
            if (mediaType == typeof(SmoothMediaElementAdapter))
            {
                platform = "AdaptiveSilverlight";
            }
            client.ReportMediaOpenAsync(playbackTicket, "Silverlight", platform, isEmbedded);
        }

        public void ReportState(string playbackTicket, string playerState, Action completedCallback)
        {
            TorrotecPlayerService.TorrotecPlayerServiceClient client = CreateClient();
            // The handler ignores the event arguments, so the callback runs whether the call
            // succeeded, failed or was cancelled; a null callback would throw here.
            client.ReportStateCompleted += (sender, e) =>
                                               {
                                                   completedCallback.Invoke();
                                               };
            client.ReportStateAsync(playbackTicket, playerState);
        }

        public void ReportMediaView(string playbackTicket, int startTime, int duration, Action completedCallback)
        {
            TorrotecPlayerService.TorrotecPlayerServiceClient client = CreateClient();
            client.ReportMediaViewCompleted += (sender, e) =>
                                                   {
                                                       completedCallback.Invoke();
                                                   };
            client.ReportMediaViewAsync(playbackTicket, startTime, duration);
        }

        private TorrotecPlayerServiceClient CreateClient()
        {
            return PlayerServiceFactory.CreateClient(getServiceUri.Invoke());
        }
    }
}
