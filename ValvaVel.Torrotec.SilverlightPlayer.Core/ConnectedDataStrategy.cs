/*
 * Serves player data by calling the remote player web service and by loading the manifest over the
 * network, turning each reply into the player's own types before passing it to the caller's
 * callback. Each service call follows the same path: CreateClient builds a fresh client from the
 * URI supplied by the constructor's delegate, a completion handler is attached, the asynchronous
 * call is started, and the handler closes that client, maps any error to a fallback value and then
 * invokes the callback. Service errors reach callers as null, empty, NotAvailable or unsuccessful
 * results rather than as thrown exceptions. Text search merges the service's slide matches with a
 * local transcript search, ordered by time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Windows;
using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Each public method returns at once, and its answer arrives later through completedCallback,
    /// when the service or manifest request completes.
    /// </summary>
    public class ConnectedDataStrategy : IPlayerDataStrategy
    {
        /// <summary>
        /// The delegate is stored rather than called, so the service URI is read afresh each time
        /// CreateClient runs, and a change to it affects the next request.
        /// </summary>
        public ConnectedDataStrategy(Func<Uri> getServiceUri)
        {
            this.getServiceUri = getServiceUri;
        }

        #region IPlayerDataStrategy methods

        /// <summary>
        /// Download and parsing are left to Manifest.OpenReadAsync, which is given the playback
        /// ticket and a ConnectedSlideUriStrategy.
        /// </summary>
        public void LoadManifest(Uri manifestUri, string playbackTicket, Action<Manifest> completedCallback)
        {
            Manifest.OpenReadAsync(manifestUri, playbackTicket, new ConnectedSlideUriStrategy(), (ex, manifest) =>
                                                                          {
                                                                              // The failure is logged and completedCallback gets a
                                                                              // null manifest, as the stand-alone strategy does.
                                                                              if (ex != null)
                                                                              {
                                                                                  var userError = "The manifest failed to load.";
                                                                                  PlayerLog.Instance.Append(LogLevel.Error, userError, ex);
                                                                                  completedCallback(null);
                                                                                  return;
                                                                              }
                                                                              completedCallback(manifest);
                                                                          });
        }

        /// <summary>
        /// Unlike the other calls, this one uses a named handler and passes completedCallback as
        /// the async user state; client_GetPlayerOptionsCompleted recovers it from e.UserState.
        /// </summary>
        public void GetPlayerOptions(string id, string commaSeparatedKeys,
                                     Action<AsyncronousResult<List<OptionEntry>>> completedCallback)
        {
            var client = CreateClient();
            // The handler is attached before the call starts, so the completion is never raised
            // without a subscriber; the other methods keep the same order.
            client.GetPlayerOptionsCompleted += client_GetPlayerOptionsCompleted;
            client.GetPlayerOptionsAsync(id, commaSeparatedKeys, completedCallback);
        }

        /// <summary>
        /// On error the callback gets an empty PlayBackTicketResult instead of the service's
        /// result, together with the error and the cancelled flag, so callers still get a result
        /// object when the call failed.
        /// </summary>
        public void GeneratePlaybackTicket(string id, string identityTicket, string authTicket, string urlReferrer,
                                           Action<GeneratePlaybackTicketResult> completedCallback)
        {
            var client = CreateClient();
            client.GeneratePlaybackTicketCompleted += (sender, e) =>
                                                          {
                                                              client.CloseAsync();
                                                              var callBackResult =
                                                                  new GeneratePlaybackTicketResult(e.Error == null ? e.Result : new PlayBackTicketResult(), e.Error,
                                                                                                   e.Cancelled);
                                                              completedCallback(callBackResult);
                                                          };
            client.GeneratePlaybackTicketAsync(id, identityTicket, authTicket, urlReferrer);
        }

        /// <summary>
        /// The callback receives a new PresentationStatus whose PlayStatus is parsed from the
        /// service's status string, and whose LiveStartTime is set only when the service supplies a
        /// start time.
        /// </summary>
        public void GetLiveStatus(string playbackTicket, string id, Action<PresentationStatus> completedCallback)
        {
            var client = CreateClient();
            client.GetLiveStatusCompleted += (senderAsync, eAsync) =>
                                                 {
                                                     client.CloseAsync();
                                                     var result = new PresentationStatus();
                                                     // A failed call, a missing status or an unrecognised
                                                     // status string maps to NotAvailable.
                                                     try
                                                     {
                                                         // Parsing ignores case, so a status of "ondemand"
                                                         // becomes OnDemand. On error, null is passed;
                                                         // Enum.Parse rejects null with
                                                         // ArgumentNullException, which derives from
                                                         // ArgumentException and so lands in the catch below.
                                                         result.PlayStatus =
                                                             (PresentationPlayStatus)
                                                             Enum.Parse(typeof (PresentationPlayStatus),
                                                                        eAsync.Error == null ? eAsync.Result.PlayStatus : null, true);
                                                     }
                                                     catch (ArgumentException)
                                                     {
                                                         result.PlayStatus = PresentationPlayStatus.NotAvailable;
                                                     }
                                                     // The value is read as milliseconds after the Unix
                                                     // epoch and added to it. For example, 90000 ms gives
                                                     // one minute and thirty seconds past the epoch. The
                                                     // resulting DateTime has an unspecified Kind.
                                                     if (eAsync.Error == null && eAsync.Result.LiveStartUnixTimeInMs.HasValue)
                                                         result.LiveStartTime =
                                                             new DateTime(1970, 1, 1).AddMilliseconds(
                                                                 eAsync.Result.LiveStartUnixTimeInMs.Value);

                                                     completedCallback(result);
                                                 };
            client.GetLiveStatusAsync(playbackTicket, id);
        }

        /// <summary>
        /// Each service event is mapped to a TimelineEvent that keeps Sequence and Time and
        /// converts the event type by name.
        /// </summary>
        public void GetLiveEvents(string playbackTicket, int startTime, int endTime,
                                  Action<List<TimelineEvent>> completedCallback)
        {
            var client = CreateClient();
            client.GetLiveEventsCompleted += (senderAsync, eAsync) =>
                                                 {
                                                     client.CloseAsync();
                                                     var result = new List<TimelineEvent>();
                                                     // A failed call gives the callback no events.
                                                     if (eAsync.Error != null)
                                                     {
                                                         completedCallback(result);
                                                         return;
                                                     }
                                                     // Event types are matched by name with case ignored,
                                                     // so the service enum and TimelineEventType need
                                                     // members with the same names. Each event is also
                                                     // logged at Debug level.
                                                     foreach (var item in eAsync.Result)
                                                     {
                                                         result.Add(new TimelineEvent
                                                                    {
                                                                        EventType = (TimelineEventType) Enum.Parse(typeof(TimelineEventType), item.EventType.ToString(), true),
                                                                        Sequence = item.Sequence,
                                                                        Time = item.Time
                                                                    });
                                                         PlayerLog.Instance.Append(LogLevel.Debug, "TimelineEventType: " + item.EventType.ToString());
                                                     }
                                                     completedCallback(result);
                                                 };
            client.GetLiveEventsAsync(playbackTicket, startTime, endTime);
        }

        /// <summary>
        /// ConvertQuestion copies the question into the service's own Question type before it is
        /// sent. The outcome comes back through SendQuestionResponse.
        /// </summary>
        public void SendQuestion(string playbackTicket, Question question, Action<SendQuestionResponse> completedCallback)
        {
            var client = CreateClient();
            client.SendQuestionCompleted += (sender, e) =>
                                                {
                                                    client.CloseAsync();
                                                    // The fault check must come first because a
                                                    // FaultException<PlayerServiceFault> is also a
                                                    // non-null e.Error. Testing for it first lets the
                                                    // fault's Detail message reach the caller, instead
                                                    // of the general exception text.
                                                    var faultExceptionEx =
                                                        e.Error as FaultException<PlayerServiceFault>;
                                                    // A service fault becomes an unsuccessful response
                                                    // carrying the fault's message; any other error
                                                    // carries the exception's message.
                                                    if (faultExceptionEx != null)
                                                    {
                                                        completedCallback(new SendQuestionResponse
                                                                              {
                                                                                  Success = false,
                                                                                  Message = faultExceptionEx.Detail.Message
                                                                              });
                                                        return;
                                                    }
                                                    // Success needs both no error and a successful
                                                    // result from the service.
                                                    completedCallback(new SendQuestionResponse
                                                                          {
                                                                              Success = e.Error == null && e.Result.Success,
                                                                              Message = e.Error == null ? e.Result.Message : e.Error.Message
                                                                          });
                                                };
            client.SendQuestionAsync(playbackTicket, ConvertQuestion(question));
        }

        /// <summary>
        /// Only slide text is searched on the server. The transcript passed in is searched locally,
        /// and only after the server call succeeds.
        /// </summary>
        public void SearchPresentationText(string playbackTicket, string searchTerm, List<TranscriptEvent> transcript, Action<SearchPresentationTextResponse> completedCallback)
        {
            var client = CreateClient();
            client.SearchSlideTextCompleted += (sender, e) =>
            {
                client.CloseAsync();
                var faultExceptionEx = e.Error as FaultException<PlayerServiceFault>;

                // On a service fault or any other error the search reports no results at all,
                // including transcript matches that could have been found locally.
                if (faultExceptionEx != null || e.Error != null)
                {
                    // The failure response echoes the caller's search term, while the success
                    // response below uses the term sent back by the service.
                    completedCallback(new SearchPresentationTextResponse
                    {
                        SearchTerm = searchTerm,
                        Results = new List<ITextEvent>()
                    });
                    return;
                }

                // Slide match times are divided by 1000 before they are merged with transcript
                // events. For example, 12500 becomes 12.5.
                var slideSearchResults = prepareSlideTextResults(e.Result.SearchResults);
                var transcriptSearchResults = searchTranscript(searchTerm, transcript);

                var searchResults = new List<ITextEvent>();
                searchResults.AddRange(transcriptSearchResults.Cast<ITextEvent>());
                searchResults.AddRange(slideSearchResults.Cast<ITextEvent>());
                // Transcript matches are added before slide matches, and OrderBy keeps items with
                // equal keys in their original order. So when two results share a time, the
                // transcript event is listed first.
                searchResults = searchResults.OrderBy(x => x.Time).ToList();

                completedCallback(new SearchPresentationTextResponse
                {
                    SearchTerm = e.Result.SearchTerm,
                    Results = searchResults
                });
            };
            client.SearchSlideTextAsync(playbackTicket, searchTerm);
        }

        /// <summary>
        /// A null or empty list of service hits yields an empty list, so the merge in
        /// SearchPresentationText can take the result as it is.
        /// </summary>
        private List<OcrText> prepareSlideTextResults(List<OcrTextEvent> searchResults)
        {
            return (searchResults != null) && (searchResults.Count > 0) ?
                searchResults.Select(x => new OcrText {
                    Text = x.Text,
                    Time = x.Time / 1000.0D
                }).ToList()
                :
                new List<OcrText>();
        }

        /// <summary>
        /// Returns the transcript events whose text contains the search term as literal text in any
        /// letter case. Regex.Escape stops characters such as '+' or '.' from acting as pattern
        /// syntax, so "c++" matches only those three characters.
        /// </summary>
        private List<TranscriptEvent> searchTranscript(string searchTerm, List<TranscriptEvent> transcript)
        {
            // A null, empty or whitespace-only term, or an absent or empty transcript, matches
            // nothing rather than everything.
            if (string.IsNullOrWhiteSpace(searchTerm) || (transcript == null) || (transcript.Count == 0))
            {
                return new List<TranscriptEvent>();
            }

            // Events with null or empty text are skipped before matching, so Regex.Match is never
            // given null input.
            return transcript.Where(item => !string.IsNullOrEmpty(item.Text) && Regex.Match(item.Text, Regex.Escape(searchTerm), RegexOptions.IgnoreCase).Success).ToList();
        }

        /// <summary>
        /// On success the callback gets the converted invite; on error it gets null data. Only a
        /// PlayerServiceFault supplies a user message, so any other error leaves both data and
        /// message null.
        /// </summary>
        public void GetInvite(string playbackTicket, Action<CommandResult<EmailMessage>> completedCallback)
        {
            var client = CreateClient();
            client.GetInviteCompleted += (sender, e) =>
                                             {
                                                 client.CloseAsync();
                                                 string userMessage = null;
                                                 var faultExceptionEx =
                                                     e.Error as FaultException<PlayerServiceFault>;
                                                 if (faultExceptionEx != null)
                                                 {
                                                     userMessage = faultExceptionEx.Detail.Message;
                                                 }

                                                 completedCallback(new CommandResult<EmailMessage>(
                                                                       e.Error == null ? ConvertEmailMessage(e.Result) : null, userMessage));
                                             };
            client.GetInviteAsync(playbackTicket);
        }

        public void SendInvite(string playbackTicket, EmailMessage invite, Action<CommandResult> completedCallback)
        {
            var client = CreateClient();
            client.SendInviteCompleted += (sender, e) =>
                                              {
                                                  client.CloseAsync();
                                                  // On success the message comes from the service
                                                  // result. On any error it comes from the exception's
                                                  // Message, and service faults are included in this
                                                  // case rather than reading their Detail.
                                                  var message = e.Error == null ? e.Result.Message : e.Error.Message;

                                                  completedCallback(new CommandResult(
                                                                        e.Error == null && e.Result.Success, message));
                                              };
            client.SendInviteAsync(playbackTicket, ConvertEmailMessage(invite));
        }

        #endregion

        #region communication helper methods

        /// <summary>
        /// Copies the player's question field by field into the service contract type, so a field
        /// added to either type has to be copied here as well.
        /// </summary>
        private TorrotecPlayerService.Question ConvertQuestion(Question question)
        {
            return new TorrotecPlayerService.Question
            {
                QuestionText = question.QuestionText,
                Subject = question.Subject,
                Submitter = question.Submitter,
                SubmitterEmail = question.SubmitterEmail,
                TimeInPresentation = question.TimeInPresentation
            };
        }

        /// <summary>
        /// The two ConvertEmailMessage overloads mirror each other, copying the same six fields in
        /// opposite directions. A field added to one should be added to both.
        /// </summary>
        private TorrotecPlayerService.EmailMessage ConvertEmailMessage(EmailMessage message)
        {
            return new TorrotecPlayerService.EmailMessage
            {
                FromAddress = message.FromAddress,
                MailTo = message.MailTo,
                MessageBody = message.MessageBody,
                Subject = message.Subject,
                ToAddresses = message.ToAddresses,
                UseServerForSMTP = message.UseServerForSMTP
            };
        }

        private EmailMessage ConvertEmailMessage(TorrotecPlayerService.EmailMessage message)
        {
            return new EmailMessage
            {
                FromAddress = message.FromAddress,
                MailTo = message.MailTo,
                MessageBody = message.MessageBody,
                Subject = message.Subject,
                ToAddresses = message.ToAddresses,
                UseServerForSMTP = message.UseServerForSMTP
            };
        }

        #endregion

        #region event handlers

        /// <summary>
        /// The client is closed through sender because this named handler has no captured client
        /// variable.
        /// </summary>
        private void client_GetPlayerOptionsCompleted(object sender, GetPlayerOptionsCompletedEventArgs e)
        {
            ((TorrotecPlayerServiceClient)sender).CloseAsync();
            var result = new List<OptionEntry>();
            // A failed or cancelled call gives an empty list, not null. The error and the
            // cancelled flag are still passed on for the caller to check.
            if ((e.Error == null) && (e.Cancelled == false))
            {
                foreach (var item in e.Result)
                {
                    result.Add(new OptionEntry {Key = item.Keyk__BackingField, Value = item.Valuek__BackingField});
                }
            }
            // The callback travels as the async user state. If it is missing or not of the
            // expected type, the result is dropped without notice.
            var callback = e.UserState as Action<AsyncronousResult<List<OptionEntry>>>;
            if (callback != null)
            {
                var callBackResult = new AsyncronousResult<List<OptionEntry>>(result, e.Error, e.Cancelled);
                callback(callBackResult);
            }
        }

        #endregion

        #region member variables

        /// <summary>
        /// Supplies the service address each time a client is created.
        /// </summary>
        private Func<Uri> getServiceUri;

        #endregion

        /// <summary>
        /// Each completion handler closes its client, which serves only that one call.
        /// </summary>
        private TorrotecPlayerServiceClient CreateClient()
        {
            return PlayerServiceFactory.CreateClient(getServiceUri());
        }

        /// <summary>
        /// Returns the scheme, host and port of the address the application package was loaded
        /// from, dropping the path. If that address is not http or https, the full source address
        /// is returned instead.
        /// </summary>
        public Uri GetServerRoot()
        {
            // The match runs from the start up to, but not including, the first slash after the
            // scheme. For example, a source on host media, port 8080, with path
            // /ClientBin/Player.xap keeps only the scheme, host media and port 8080.
            var valueMatch = Regex.Match(Application.Current.Host.Source.AbsoluteUri, @"^https?://[^/]+",
                                         RegexOptions.IgnoreCase);
            if (valueMatch.Success)
                return new Uri(valueMatch.Value);

            return Application.Current.Host.Source;
        }
    }
}
