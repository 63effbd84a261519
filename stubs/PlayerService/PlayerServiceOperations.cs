// Stand-in for the player's web service: the operations of ITorrotecPlayerService, each answer computed
// from the data folder and the request. Playback tickets are issued per request and remembered; an
// operation given a ticket it did not issue refuses with a TicketNotFoundException fault. What the
// player sends (questions, invites, reports and views) is kept here and printed, one line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PlayerService
{
    public sealed class PlayerServiceOperations
    {
        private readonly PresentationStore store;
        private readonly TextWriter output;
        private readonly object gate = new object();
        private readonly Dictionary<string, IssuedTicket> tickets = new Dictionary<string, IssuedTicket>(StringComparer.Ordinal);
        private readonly List<string> lines = new List<string>();
        private readonly List<Question> questions = new List<Question>();
        private readonly List<EmailMessage> invites = new List<EmailMessage>();
        private readonly List<string> reports = new List<string>();

        public PlayerServiceOperations(PresentationStore store, TextWriter output)
        {
            this.store = store;
            this.output = output;
        }

        /// <summary>The service's own address, for the presentation links in invitations.</summary>
        public Uri BaseUri { get; set; }

        /// <summary>Every line printed so far.</summary>
        public IReadOnlyList<string> Output { get { lock (gate) return lines.ToList(); } }
        public IReadOnlyList<Question> Questions { get { lock (gate) return questions.ToList(); } }
        public IReadOnlyList<EmailMessage> Invites { get { lock (gate) return invites.ToList(); } }
        /// <summary>The usage reports as printed after "report: ".</summary>
        public IReadOnlyList<string> Reports { get { lock (gate) return reports.ToList(); } }

        public string Test(string inString) => inString;

        public void ReportMediaOpen(string playbackTicket, string playerType, string mediaPlayerType, bool embeddedPlayer)
        {
            Report(Ticket(playbackTicket), $"open {playerType} {mediaPlayerType}{(embeddedPlayer ? " embedded" : "")}");
        }

        public void ReportState(string playbackTicket, string playerState)
        {
            Report(Ticket(playbackTicket), "state " + playerState);
        }

        /// <summary>Seconds; a duration of -1 marks the start of a view.</summary>
        public void ReportMediaView(string playbackTicket, int startTime, int duration)
        {
            Report(Ticket(playbackTicket), duration < 0 ? $"view from {startTime} s" : $"view from {startTime} s for {duration} s");
        }

        public PlayBackTicketResult GeneratePlaybackTicket(string id, string userTicket, string authTicket, string urlReferrer)
        {
            RequirePresentation(id);
            Dictionary<string, string> identities = store.Identities();
            string identity = new[] { userTicket, authTicket }.FirstOrDefault(t => t != null && identities.ContainsKey(t));
            if (identity == null && store.RequiresSignIn(id))
                throw new ServiceFaultException(ServiceFaultException.NotAuthenticated, PlayerServiceFaultType.InvalidTicket,
                    "Sign in to watch this presentation.");

            string ticket = Guid.NewGuid().ToString("N");
            lock (gate)
                tickets[ticket] = new IssuedTicket(id, identity, identity == null ? null : identities[identity]);
            Print($"ticket: {id} {ticket} for {identity ?? "an anonymous viewer"}");
            return new PlayBackTicketResult { ErrorCode = TicketGenerationError.Success, Ticket = ticket };
        }

        /// <summary>The options of the presentation or player <paramref name="id"/> that are asked for, in the order asked.</summary>
        public List<SerializableKeyValuePair> GetPlayerOptions(string id, string commaSeparatedKeys)
        {
            RequirePresentation(id);
            List<KeyValuePair<string, string>> options = store.Options(id);
            return (commaSeparatedKeys ?? "").Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).Distinct()
                .SelectMany(key => options.Where(o => o.Key == key).Take(1))
                .Select(o => new SerializableKeyValuePair { Key = o.Key, Value = o.Value })
                .ToList();
        }

        public LiveStatus GetLiveStatus(string playbackTicket, string presentationId)
        {
            Ticket(playbackTicket);
            RequirePresentation(presentationId);
            LiveSchedule live = store.Live(presentationId);
            if (live == null)
                return new LiveStatus { PlayStatus = (string)store.Manifest(presentationId)?.Root.Element("PlayStatus") ?? "OnDemand" };
            DateTime? start = live.Started ?? live.Scheduled;
            return new LiveStatus
            {
                PlayStatus = live.StatusAt(DateTime.UtcNow),
                LiveStartUnixTimeInMs = start == null ? null : (long)(start.Value - DateTime.UnixEpoch).TotalMilliseconds,
            };
        }

        /// <summary>The timeline events after <paramref name="sinceTimeInMs"/> up to <paramref name="currentTimeInMs"/> that have come.</summary>
        public List<TimelineEvent> GetLiveEvents(string playbackTicket, int sinceTimeInMs, int currentTimeInMs)
        {
            LiveSchedule live = store.Live(Ticket(playbackTicket).PresentationId);
            if (live == null)
                return new List<TimelineEvent>();
            return live.EventsBy(DateTime.UtcNow).Where(e => e.Time > sinceTimeInMs && e.Time <= currentTimeInMs).ToList();
        }

        public SubmissionResponse SendQuestion(string playbackTicketId, Question question)
        {
            IssuedTicket ticket = Ticket(playbackTicketId);
            if (!ManifestFlag(ticket.PresentationId, "ForumEnabled"))
                return new SubmissionResponse { Success = false, Message = "Questions are not taken for this presentation." };
            if (question == null || string.IsNullOrWhiteSpace(question.QuestionText))
                return new SubmissionResponse { Success = false, Message = "The question has no text." };

            lock (gate)
                questions.Add(question);
            Print($"question: {ticket.PresentationId} from {question.Submitter} <{question.SubmitterEmail}> at {question.TimeInPresentation / 1000} s: "
                + $"{question.Subject} | {OneLine(question.QuestionText)}");
            return new SubmissionResponse { Success = true, Message = "Thank you. Your question has been sent to the presenter." };
        }

        /// <summary>The invitation to the ticket's presentation, made from its manifest, from the viewer's address when known.</summary>
        public EmailMessage GetInvite(string playbackTicketId)
        {
            IssuedTicket ticket = Ticket(playbackTicketId);
            XElement manifest = store.Manifest(ticket.PresentationId)?.Root;
            XElement metaData = manifest?.Element("MetaData");
            string title = (string)metaData?.Element("Title") ?? ticket.PresentationId;
            string presenters = string.Join(", ", (metaData?.Element("Presenters")?.Elements("Presenter") ?? Enumerable.Empty<XElement>())
                .Select(p => ((string)p.Element("FirstName") + " " + (string)p.Element("LastName")).Trim()));
            string subject = "Invitation: " + title;
            string body = $"I would like you to watch \"{title}\"{(presenters.Length > 0 ? " by " + presenters : "")}.\r\n\r\n"
                + ((string)metaData?.Element("Description") is string description ? description + "\r\n\r\n" : "")
                + $"Watch it here: {new Uri(BaseUri, "Play/" + Uri.EscapeDataString(ticket.PresentationId))}";
            return new EmailMessage
            {
                FromAddress = ticket.Email,
                Subject = subject,
                MessageBody = body,
                MailTo = "mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body),
                ToAddresses = new List<string>(),
                UseServerForSMTP = !store.UsesEmailClient(ticket.PresentationId),
            };
        }

        public SubmissionResponse SendInvite(string playbackTicketId, EmailMessage invite)
        {
            IssuedTicket ticket = Ticket(playbackTicketId);
            List<string> to = (invite?.ToAddresses ?? new List<string>()).Select(a => a?.Trim()).Where(a => !string.IsNullOrEmpty(a)).ToList();
            if (to.Count == 0)
                return new SubmissionResponse { Success = false, Message = "The invitation has no recipient." };
            string wrong = to.FirstOrDefault(a => a.IndexOf('@') <= 0 || a.IndexOf('@') == a.Length - 1);
            if (wrong != null)
                return new SubmissionResponse { Success = false, Message = "Not an e-mail address: " + wrong };

            lock (gate)
                invites.Add(invite);
            Print($"invite: {ticket.PresentationId} from {invite.FromAddress} to {string.Join(", ", to)}: {OneLine(invite.Subject)}");
            return new SubmissionResponse { Success = true, Message = $"The invitation has been sent to {to.Count} recipient{(to.Count == 1 ? "" : "s")}." };
        }

        /// <summary>The slides whose text holds the term (ignoring case), in time order.</summary>
        public SearchableTextResponse SearchSlideText(string playbackTicketId, string searchTerm)
        {
            IssuedTicket ticket = Ticket(playbackTicketId);
            var results = new List<OcrTextEvent>();
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                results = store.SlideTexts(ticket.PresentationId)
                    .Where(s => s.Value.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase))
                    .Select(s => new OcrTextEvent { Text = s.Value, Time = (int)Math.Round(s.Key * 1000) })
                    .ToList();
            }
            return new SearchableTextResponse { SearchTerm = searchTerm, SearchResults = results };
        }

        internal void Print(string line)
        {
            lock (gate)
            {
                lines.Add(line);
                output.WriteLine(line);
                output.Flush();
            }
        }

        private void Report(IssuedTicket ticket, string text)
        {
            lock (gate)
                reports.Add(ticket.PresentationId + " " + text);
            Print("report: " + ticket.PresentationId + " " + text);
        }

        private IssuedTicket Ticket(string playbackTicket)
        {
            lock (gate)
            {
                if (playbackTicket != null && tickets.TryGetValue(playbackTicket, out IssuedTicket ticket))
                    return ticket;
            }
            throw new ServiceFaultException(ServiceFaultException.TicketNotFound, PlayerServiceFaultType.InvalidTicket,
                $"The playback ticket '{playbackTicket}' is not known.");
        }

        private void RequirePresentation(string id)
        {
            if (!store.Exists(id))
                throw new ServiceFaultException(ServiceFaultException.ResourceNotFound, PlayerServiceFaultType.Unknown,
                    $"There is no presentation or player '{id}'.");
        }

        private bool ManifestFlag(string id, string name)
        {
            string value = (string)store.Manifest(id)?.Root.Element(name);
            return value != null && bool.Parse(value.Trim());
        }

        private static string OneLine(string text) => (text ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');

        private sealed record IssuedTicket(string PresentationId, string Identity, string Email);
    }
}
