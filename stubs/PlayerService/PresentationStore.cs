// Stand-in for the player's web service: its data, read from the data folder on each request (so a
// test or a user may edit it while the service runs). A folder per presentation (or player) id:
//   manifest.xml      the player's manifest (the player core's Manifest format), served to the player;
//   options.xml       <Options><Option Key="EnableSearch">true</Option>...</Options>;
//   slides.xml        <Slides><Slide Time="seconds">text read from the slide</Slide>...</Slides> for the
//                     slide-text search (without it, the manifest's slides' texts);
//   live.xml          for a live one, see LiveSchedule;
//   requires-signin   (empty file) a playback ticket needs a known identity ticket.
//   use-email-client  (empty file) the invitation says the server sends no mail (UseServerForSMTP
//                     false): the player hands it to the viewer's mail program.
// At the top, identities.txt: the known identity tickets, one a line, each optionally followed by its
// e-mail address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PlayerService
{
    public sealed class PresentationStore
    {
        public PresentationStore(string root, DateTime startedUtc)
        {
            Root = root;
            StartedUtc = startedUtc;
        }

        public string Root { get; }

        /// <summary>The moment relative times ("+00:00:30") in live.xml count from.</summary>
        public DateTime StartedUtc { get; }

        /// <summary>The id's folder, or null when the id names none (or is not a plain name).</summary>
        public string FolderOf(string id)
        {
            if (string.IsNullOrEmpty(id) || id == "." || id == ".." || id.IndexOfAny(new[] { '/', '\\', ':' }) >= 0)
                return null;
            string folder = Path.Combine(Root, id);
            return Directory.Exists(folder) ? folder : null;
        }

        public bool Exists(string id) => FolderOf(id) != null;

        public XDocument Manifest(string id) => Load(id, "manifest.xml");

        public bool RequiresSignIn(string id) => FolderOf(id) is string folder && File.Exists(Path.Combine(folder, "requires-signin"));

        public bool UsesEmailClient(string id) => FolderOf(id) is string folder && File.Exists(Path.Combine(folder, "use-email-client"));

        /// <summary>The player options in file order, key to value.</summary>
        public List<KeyValuePair<string, string>> Options(string id)
        {
            XDocument doc = Load(id, "options.xml");
            if (doc == null)
                return new List<KeyValuePair<string, string>>();
            return doc.Root.Elements("Option").Select(o => new KeyValuePair<string, string>((string)o.Attribute("Key"), o.Value)).ToList();
        }

        /// <summary>Each slide's time (seconds) and text, in time order.</summary>
        public List<KeyValuePair<double, string>> SlideTexts(string id)
        {
            XDocument doc = Load(id, "slides.xml");
            IEnumerable<XElement> slides = doc != null ? doc.Root.Elements("Slide") : Manifest(id)?.Root.Elements("Slides").Elements("Slide") ?? Enumerable.Empty<XElement>();
            return slides.Select(s => new KeyValuePair<double, string>((double)s.Attribute("Time"), s.Value.Trim()))
                .OrderBy(s => s.Key).ToList();
        }

        public LiveSchedule Live(string id)
        {
            XDocument doc = Load(id, "live.xml");
            return doc == null ? null : LiveSchedule.Read(doc.Root, StartedUtc);
        }

        /// <summary>Known identity tickets, with the e-mail address given for each (or null).</summary>
        public Dictionary<string, string> Identities()
        {
            var identities = new Dictionary<string, string>(StringComparer.Ordinal);
            string file = Path.Combine(Root, "identities.txt");
            if (!File.Exists(file))
                return identities;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0 && !parts[0].StartsWith("#"))
                    identities[parts[0]] = parts.Length > 1 ? parts[1].Trim() : null;
            }
            return identities;
        }

        private XDocument Load(string id, string name)
        {
            string folder = FolderOf(id);
            string file = folder == null ? null : Path.Combine(folder, name);
            return file != null && File.Exists(file) ? XDocument.Load(file) : null;
        }

        /// <summary>An ISO 8601 time (UTC unless it says otherwise), or "+hh:mm:ss" / "-hh:mm:ss" from <paramref name="origin"/>.</summary>
        internal static DateTime? ParseTime(string text, DateTime origin)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            text = text.Trim();
            if (text[0] == '+' || text[0] == '-')
                return origin + TimeSpan.Parse(text.TrimStart('+'), CultureInfo.InvariantCulture);
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }

    /// <summary>
    /// A live presentation's status and timeline (live.xml):
    /// <code>
    /// &lt;Live Scheduled="+00:00:30" Opened="+00:00:20" Started="+00:00:30" Ended=""&gt;
    ///   &lt;Event Time="5000" Type="Slide" Sequence="2" /&gt;   (Time in ms from the start)
    ///   &lt;Event Time="20000" Type="PauseStart" /&gt; ... &lt;Event Time="90000" Type="PresentationEnd" /&gt;
    /// &lt;/Live&gt;
    /// </code>
    /// Each attribute is optional. The status follows the clock: ScheduledForLive, OpenForLive once
    /// opened, Live (LivePaused inside a pause) once started, LiveEnded once ended (at Ended, or when the
    /// PresentationEnd event has come). An event comes at Started + its time.
    /// </summary>
    public sealed class LiveSchedule
    {
        public DateTime? Scheduled { get; private set; }
        public DateTime? Opened { get; private set; }
        public DateTime? Started { get; private set; }
        public DateTime? Ended { get; private set; }
        public List<TimelineEvent> Events { get; private set; }

        internal static LiveSchedule Read(XElement live, DateTime origin)
        {
            var schedule = new LiveSchedule
            {
                Scheduled = PresentationStore.ParseTime((string)live.Attribute("Scheduled"), origin),
                Opened = PresentationStore.ParseTime((string)live.Attribute("Opened"), origin),
                Started = PresentationStore.ParseTime((string)live.Attribute("Started"), origin),
                Ended = PresentationStore.ParseTime((string)live.Attribute("Ended"), origin),
                Events = live.Elements("Event").Select(e => new TimelineEvent
                {
                    Time = (int)e.Attribute("Time"),
                    EventType = Enum.Parse<TimelineEventType>((string)e.Attribute("Type"), true),
                    Sequence = (int?)e.Attribute("Sequence") ?? 0,
                }).OrderBy(e => e.Time).ToList(),
            };
            TimelineEvent end = schedule.Events.FirstOrDefault(e => e.EventType == TimelineEventType.PresentationEnd);
            if (schedule.Ended == null && schedule.Started != null && end != null)
                schedule.Ended = schedule.Started.Value.AddMilliseconds(end.Time);
            return schedule;
        }

        /// <summary>The events that have come by <paramref name="now"/>.</summary>
        public IEnumerable<TimelineEvent> EventsBy(DateTime now)
        {
            return Started == null ? Enumerable.Empty<TimelineEvent>() : Events.Where(e => Started.Value.AddMilliseconds(e.Time) <= now);
        }

        /// <summary>A PresentationPlayStatus name.</summary>
        public string StatusAt(DateTime now)
        {
            if (Ended <= now)
                return "LiveEnded";
            if (Started <= now)
            {
                TimelineEvent pause = EventsBy(now).LastOrDefault(e => e.EventType == TimelineEventType.PauseStart || e.EventType == TimelineEventType.PauseEnd);
                return pause != null && pause.EventType == TimelineEventType.PauseStart ? "LivePaused" : "Live";
            }
            return Opened <= now ? "OpenForLive" : "ScheduledForLive";
        }
    }
}
