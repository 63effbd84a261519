/*
 * Supplies the player with canned data so a skin can be previewed without a real presentation: a
 * synthetic manifest with preview text and a placeholder video stream, a scheduled-for-live
 * status, a fixed ticket, and empty event and search lists. Player options are the one real
 * request, fetched from the player web service through a client built from the constructor's URI
 * delegate. The question and invite operations throw InvalidOperationException instead of calling
 * back, so callers must not wait on their callbacks in this mode.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Each method that answers does so before it returns, except GetPlayerOptions, whose callback
    /// runs when the service call completes.
    /// </summary>
    public class SkinPreviewDataStrategy : IPlayerDataStrategy
    {
        #region IPlayerDataStrategy methods

        /// <summary>
        /// Shared message for the three interactive operations, which throw instead of calling
        /// back.
        /// </summary>
        private const string InteractivityNotSupportedExceptionMessage = "Interactivity features are not supported in skin preview mode.";
        /// <summary>
        /// Supplies the preview title, description, presenter name and time zone text that go into
        /// the synthetic manifest.
        /// </summary>
        private Strings strings = new Strings();

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public SkinPreviewDataStrategy(Func<Uri> getServiceUri)
            : base()
        {
            // The delegate is stored and called only when GetPlayerOptions creates its client.
            this.getServiceUri = getServiceUri;
        }

        #endregion

        /// <summary>
        /// Builds a manifest in memory instead of loading manifestUri. The ticket is ignored, and
        /// the callback runs before this method returns.
        /// </summary>
        public void LoadManifest(Uri manifestUri, string playbackTicket, Action<Manifest> completedCallback)
        {
            var manifest = new Manifest();
            manifest.MetaData.Description = strings.PreviewPresentationDescription;
            manifest.MetaData.Presenters = new List<Presenter>
                                               {
                                                   new Presenter
                                                       {
                                                           LastName = strings.PreviewPresenterName
                                                       }
                                               };
            // Today's date is used, so the preview shows a current recording date.
            manifest.MetaData.RecordDateTime = DateTime.Today;
            manifest.MetaData.TimeZoneAbbreviation = strings.PreviewTimeZoneAbbreviation;
            manifest.MetaData.Title = strings.PreviewPresentationTitle;

            // The preview manifest gets its own slide URI strategy, separate from the connected
            // and stand-alone ones.
            manifest.SlideUriStrategy = new SkinPreviewSlideUriStrategy();
            manifest.VideoStreams = new List<VideoStream>
                                        {
                                            new VideoStream
                                                {
                                                    // A dummy stream, so that layouts which depend on
                                                    // video are shown; the location does not point to
                                                    // real media, but the player reads it as an absolute URI.
                                                    MimeType="video/x-ms-wmv",
                                                    Location= new Uri(GetServerRoot(), "Fake_VideoStream_Location").AbsoluteUri
                                                }
                                         };
            // ScheduledForLive matches what GetLiveStatus reports below, so the manifest and the
            // status call agree.
            manifest.PlayStatus = PresentationPlayStatus.ScheduledForLive;
            completedCallback(manifest);
        }

        /// <summary>
        /// Unlike the other methods here, options come from the real service, so a preview uses the
        /// actual option values for the given id and keys.
        /// </summary>
        public void GetPlayerOptions(string id, string commaSeparatedKeys, Action<AsyncronousResult<List<OptionEntry>>> completedCallback)
        {
            var client = PlayerServiceFactory.CreateClient(getServiceUri());
            client.GetPlayerOptionsCompleted += client_GetPlayerOptionsCompleted;
            client.GetPlayerOptionsAsync(id, commaSeparatedKeys, completedCallback);
        }

        /// <summary>
        /// Returns a fixed ticket with no error and not cancelled, without contacting the service.
        /// </summary>
        public void GeneratePlaybackTicket(string id, string identityTicket, string authTicket, string urlReferrer, Action<GeneratePlaybackTicketResult> completedCallback)
        {
            const Boolean wasCancelled = false;
            var result = new ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService.PlayBackTicketResult();
            result.Ticket = Guid.Empty.ToString();
            var callBackResult = new GeneratePlaybackTicketResult(result, null, wasCancelled);
            completedCallback(callBackResult);
        }

        /// <summary>
        /// Reports ScheduledForLive and leaves LiveStartTime unset.
        /// </summary>
        public void GetLiveStatus(string playbackTicket, string id, Action<PresentationStatus> completedCallback)
        {
            var result = new PresentationStatus
                             {
                                 PlayStatus = PresentationPlayStatus.ScheduledForLive
                             };
            completedCallback(result);
        }

        /// <summary>
        /// Returns an empty list rather than null, so callers can iterate it directly.
        /// </summary>
        public void GetLiveEvents(string playbackTicket, int startTime, int endTime, Action<List<TimelineEvent>> completedCallback)
        {
            completedCallback(new List<TimelineEvent>());
        }

        /// <summary>
        /// Throws before doing anything else, and completedCallback is not invoked, so callers have
        /// to handle the exception.
        /// </summary>
        public void SendQuestion(string playbackTicket, Question question, Action<SendQuestionResponse> completedCallback)
        {
            throw new InvalidOperationException(SkinPreviewDataStrategy.InteractivityNotSupportedExceptionMessage);
        }

        public void GetInvite(string playbackTicket, Action<CommandResult<EmailMessage>> completedCallback)
        {
            throw new InvalidOperationException(SkinPreviewDataStrategy.InteractivityNotSupportedExceptionMessage);
        }

        public void SendInvite(string playbackTicket, EmailMessage invite, Action<CommandResult> completedCallback)
        {
            throw new InvalidOperationException(SkinPreviewDataStrategy.InteractivityNotSupportedExceptionMessage);
        }

        /// <summary>
        /// Searches the pressentation.
        /// </summary>
        /// <param name="playbackTicket">The playback ticket.</param>
        /// <param name="searchTerm">The search term.</param>
        /// <param name="transcript">The transcript.</param>
        /// <param name="completedCallback">The completed callback.</param>
        public void SearchPresentationText(string playbackTicket, string searchTerm, List<TranscriptEvent> transcript, Action<SearchPresentationTextResponse> completedCallback)
        {
            // The transcript is ignored and the results are always empty, but the search term is
            // echoed back.
            var result = new SearchPresentationTextResponse
            {
                SearchTerm = searchTerm,
                Results = new List<ITextEvent>()
            };

            completedCallback(result);
        }

        #region event handlers

        /// <summary>
        /// Uses the same mapping as the connected strategy's handler: a failed or cancelled call
        /// gives an empty list, and the callback is recovered from e.UserState.
        /// </summary>
        private void client_GetPlayerOptionsCompleted(object sender, GetPlayerOptionsCompletedEventArgs e)
        {
            var result = new List<OptionEntry>();
            if ((e.Error == null) && (e.Cancelled == false))
            {
                foreach (var item in e.Result)
                {
                    result.Add(new OptionEntry { Key = item.Keyk__BackingField, Value = item.Valuek__BackingField });
                }
            }
            var callback = e.UserState as Action<AsyncronousResult<List<OptionEntry>>>;
            if (callback != null)
            {
                var callBackResult = new AsyncronousResult<List<OptionEntry>>(result, e.Error, e.Cancelled);
                callback(callBackResult);
            }
        }

        #endregion

        #region member variables

        private Func<Uri> getServiceUri;

        #endregion

        /// <summary>
        /// Uses the same root calculation as the connected strategy: the scheme, host and port of
        /// the package address, or the full address when it is not http or https. LoadManifest
        /// builds the placeholder video location on this root.
        /// </summary>
        public Uri GetServerRoot()
        {
            var valueMatch = Regex.Match(Application.Current.Host.Source.AbsoluteUri, @"^https?://[^/]+", RegexOptions.IgnoreCase);
            if (valueMatch.Success)
                return new Uri(valueMatch.Value);

            return Application.Current.Host.Source;
        }
    }
}
