/*
 * Feeds the player from the hosting HTML page instead of a web service. The constructor registers
 * a StandAloneScriptApi instance with the page. LoadManifest and GetPlayerOptions store the
 * caller's callback on that instance and then call a page script function, and the page answers by
 * calling the instance's scriptable LoadManifest or LoadOptions with XML text, which is parsed and
 * handed to the stored callback. Status is always on demand, the ticket is fixed, live events are
 * empty, search covers only the transcript, and the interactive features throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;
using System.Windows;
using System.Windows.Browser;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class StandAloneDataStrategy : IPlayerDataStrategy
    {
        #region IPlayerDataStrategy methods and supporting classes

        // NOTE: For stand-alone mode, need to communicate with HTML host page via script.
        //       To expose the Silverlight app to this method of interaction, the
        //       StandAloneScriptApi class must be instatiated and then exposed to the
        //       scripting engine.
        //       Also note that although ScriptableType attribute can be applied to
        //       StandAloneDataStrategy class, it simply doesn't work, so instead
        //       RegisterScriptableObject is used instead (in constructor below).
        [ScriptableType]
        public class StandAloneScriptApi
        {
            /// <summary>
            /// Set by the outer strategy before it calls the page script. Each new request replaces
            /// the previous callback, so only the latest caller is answered.
            /// </summary>
            public Action<Manifest> LoadManifestCompletedCallback { get; set; }
            public Action<AsyncronousResult<List<OptionEntry>>> LoadOptionsCompletedCallback { get; set; }

            /// <summary>
            /// Called from page script with the manifest XML as a string.
            /// </summary>
            [ScriptableMember]
            public void LoadManifest(string manifestXml)
            {
                Stream manifestStream = null;
                Manifest manifest = null;
                Exception ex = null;
                try
                {
                    // The string is encoded as UTF-8 bytes for the deserializer. The stream is
                    // closed in the finally block whether or not parsing succeeded.
                    manifestStream = new MemoryStream(Encoding.UTF8.GetBytes(manifestXml));
                    manifest = Manifest.Deserialize(manifestStream, string.Empty, new StandAloneSlideUriStrategy());
                }
                catch (Exception e)
                {
                    ex = e;
                }
                finally
                {
                    if (manifestStream != null)
                        manifestStream.Close();
                }
                // On a failed parse the error is logged and the callback gets a null manifest.
                if (ex != null)
                {
                    PlayerLog.Instance.Append(LogLevel.Error, "The manifest failed to load.", ex);
                }
                // If script calls this before any LoadManifest request has set a callback, the
                // parsed manifest is discarded.
                if (LoadManifestCompletedCallback != null)
                    LoadManifestCompletedCallback(manifest);
            }

            [ScriptableMember]
            public void LoadOptions(string optionsXml)
            {
                Stream optionsStream = null;
                List<OptionEntry> options = null;
                Exception ex = null;
                try
                {
                    // Unlike the manifest, the options string is encoded as UTF-16 bytes.
                    optionsStream = new MemoryStream(Encoding.Unicode.GetBytes(optionsXml));
                    var serializer = new XmlSerializer(typeof(List<OptionEntry>));
                    // The as cast yields null, without an exception, if the deserializer returns
                    // some other type.
                    options = serializer.Deserialize(optionsStream) as List<OptionEntry>;
                }
                catch (Exception e)
                {
                    ex = e;
                }
                finally
                {
                    if (optionsStream != null)
                        optionsStream.Close();
                }
                // As with the manifest, options failures still reach the callback, with null
                // options and the exception.
                if (ex != null)
                {
                    PlayerLog.Instance.Append(LogLevel.Error, "The player options failed to load.", ex);
                }
                if (LoadOptionsCompletedCallback != null)
                    LoadOptionsCompletedCallback(new AsyncronousResult<List<OptionEntry>>(options, ex, false));
            }
        }

        private const string InteractivityNotSupportedExceptionMessage = "Interactivity features are not supported in stand-alone mode.";

        /// <summary>
        /// The single script-facing instance. It holds the pending callbacks between a request and
        /// the page's reply.
        /// </summary>
        private StandAloneScriptApi scriptApi;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public StandAloneDataStrategy()
            : base()
        {
            // Registration happens at construction, before LoadManifest or GetPlayerOptions can
            // run, because the page reaches the instance only through this registered name.
            this.scriptApi = new StandAloneScriptApi();
            HtmlPage.RegisterScriptableObject("StandAloneScriptApi", this.scriptApi);
        }

        #endregion

        #region IPlayerDataStrategy methods

        public void LoadManifest(Uri manifestUri, string playbackTicket, Action<Manifest> completedCallback)
        {
            // The callback is stored before the script is invoked, so it is already in place even
            // if the page answers within the Invoke call. When HTML access is disabled, this
            // method does not trigger any reply.
            this.scriptApi.LoadManifestCompletedCallback = completedCallback;
            if (HtmlPage.IsEnabled)
            {
                // the following will invoke a javascript function defined in the torrotec.
                HtmlPage.Window.Invoke("LoadMyManifest");
            }
        }

        public void GetPlayerOptions(string id, string commaSeparatedKeys, Action<AsyncronousResult<List<OptionEntry>>> completedCallback)
        {
            this.scriptApi.LoadOptionsCompletedCallback = completedCallback;
            if (HtmlPage.IsEnabled)
            {
                // the following will invoke a javascript function defined in the torrotec.
                HtmlPage.Window.Invoke("LoadMyPlayerOptions");
            }
        }

        /// <summary>
        /// Returns a fixed ticket before returning, with no error and not cancelled.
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
        /// Always reports OnDemand, with no live start time.
        /// </summary>
        public void GetLiveStatus(string playbackTicket, string id, Action<PresentationStatus> completedCallback)
        {
            var result = new PresentationStatus
                                {
                                    PlayStatus = PresentationPlayStatus.OnDemand
                                };
            completedCallback(result);
        }

        public void GetLiveEvents(string playbackTicket, int startTime, int endTime, Action<List<TimelineEvent>> completedCallback)
        {
            completedCallback(new List<TimelineEvent>());
        }

        public void SendQuestion(string playbackTicket, Question question, Action<SendQuestionResponse> completedCallback)
        {
            throw new InvalidOperationException(StandAloneDataStrategy.InteractivityNotSupportedExceptionMessage);
        }

        public void GetInvite(string playbackTicket, Action<CommandResult<EmailMessage>> completedCallback)
        {
            throw new InvalidOperationException(StandAloneDataStrategy.InteractivityNotSupportedExceptionMessage);
        }

        public void SendInvite(string playbackTicket, EmailMessage invite, Action<CommandResult> completedCallback)
        {
            throw new InvalidOperationException(StandAloneDataStrategy.InteractivityNotSupportedExceptionMessage);
        }

        /// <summary>
        /// Only the transcript is searched, so there are no slide text results in this mode, and
        /// results keep the transcript's order.
        /// </summary>
        public void SearchPresentationText(string playbackTicket, string searchTerm, List<TranscriptEvent> transcript, Action<SearchPresentationTextResponse> completedCallback)
        {
            var result = new SearchPresentationTextResponse
            {
                SearchTerm = searchTerm,
                Results = searchTranscript(searchTerm, transcript).Cast<ITextEvent>().ToList()
            };

            completedCallback(result);
        }

        private List<TranscriptEvent> searchTranscript(string searchTerm, List<TranscriptEvent> transcript)
        {
            // A blank term or a missing or empty transcript gives no matches.
            if (string.IsNullOrWhiteSpace(searchTerm) || (transcript == null) || (transcript.Count == 0))
            {
                return new List<TranscriptEvent>();
            }

            // Matches the term as literal text with case ignored, and skips events with no text.
            return transcript.Where(item => !string.IsNullOrEmpty(item.Text) && Regex.Match(item.Text, Regex.Escape(searchTerm), RegexOptions.IgnoreCase).Success).ToList();
        }

        #endregion

        /// <summary>
        /// Unlike the other strategies, this greedy pattern keeps everything up to and including
        /// the last slash. The root is therefore the folder holding the application package, not
        /// the site root.
        /// </summary>
        public Uri GetServerRoot()
        {
            var valueMatch = Regex.Match(Application.Current.Host.Source.AbsoluteUri, @"^.*/", RegexOptions.IgnoreCase);
            if (valueMatch.Success)
                return new Uri(valueMatch.Value);

            return Application.Current.Host.Source;
        }
    }
}
