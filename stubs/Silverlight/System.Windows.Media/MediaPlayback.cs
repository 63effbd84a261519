// Stand-in helper (no Silverlight counterpart): the playback engine that MediaElement and
// SmoothStreamingMediaElement share. It opens a source by reading its header, then keeps the state,
// the position (moved by HostClock while playing, times the rate), the markers and the end, and
// raises the element's events on the clock's queue, as Silverlight raises them asynchronously.
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace System.Windows.Media
{
    internal sealed class MediaPlayback
    {
        enum Command { None, Play, Pause, Stop }

        int generation;
        Command pending;
        TimeSpan position;
        TimeSpan lastClock;
        TimeSpan? duration;
        bool clockSubscribed;
        HostClock.Timer due;
        MediaElementState reportedState = MediaElementState.Closed;

        internal MediaElementState State { get; private set; } = MediaElementState.Closed;
        internal bool AutoPlay { get; set; } = true;
        internal double Rate { get; private set; } = 1.0;
        internal double BufferingProgress { get; private set; }
        internal int VideoWidth { get; private set; }
        internal int VideoHeight { get; private set; }
        internal TimelineMarkerCollection Markers { get; } = new TimelineMarkerCollection();

        /// <summary>Clock time spent playing since the source opened.</summary>
        internal TimeSpan PlayedTime { get; private set; }

        internal bool IsOpen => State != MediaElementState.Closed && State != MediaElementState.Opening;
        internal Duration NaturalDuration => duration.HasValue ? new Duration(duration.Value) : Duration.Automatic;

        // The element's events; each is raised through the clock's queue.
        internal event Action StateChanged;
        internal event Action Opened;
        internal event Action Ended;
        internal event Action BufferingProgressChanged;
        /// <summary>A failure: Silverlight's error code and the error (its message names the code).</summary>
        internal event Action<int, Exception> Failed;
        internal event Action<TimelineMarker> MarkerReached;

        /// <summary>Raised synchronously whenever playing time accrues (for the Smooth Streaming heuristic).</summary>
        internal event Action Played;

        internal TimeSpan Position
        {
            get
            {
                Sync();
                return position;
            }
            set
            {
                if (!IsOpen)
                    return;
                Sync();
                if (value < TimeSpan.Zero)
                    value = TimeSpan.Zero;
                if (duration.HasValue && value > duration.Value)
                    value = duration.Value;
                position = value;
                lastClock = HostClock.Now;
                // A seek leaves Stopped (whose position is always 0) for Paused.
                if (State == MediaElementState.Stopped && value != TimeSpan.Zero)
                    SetState(MediaElementState.Paused);
                Reschedule();
            }
        }

        /// <summary>Opens <paramref name="source"/>: reads its header with <paramref name="read"/>, then opens or fails.</summary>
        internal void Open(Uri source, Func<Stream, MediaHeader> read, Action<MediaHeader> opening)
        {
            int current = Reset();
            SetState(MediaElementState.Opening);
            MediaFetch.Read(source, read,
                header =>
                {
                    if (current == generation)
                        OnOpened(header, opening);
                },
                error =>
                {
                    if (current == generation)
                        Fail(error);
                });
        }

        /// <summary>Closes the media (Source set to null).</summary>
        internal void Close()
        {
            Reset();
            SetState(MediaElementState.Closed);
        }

        internal void Play() => Do(Command.Play);
        internal void Pause() => Do(Command.Pause);
        internal void Stop() => Do(Command.Stop);

        internal void SetRate(double rate)
        {
            Sync();
            Rate = rate;
            lastClock = HostClock.Now;
            Reschedule();
        }

        /// <summary>Reports a failure of the media (as MediaFailed), closing it.</summary>
        internal void Fail(Exception cause)
        {
            Reset();
            SetState(MediaElementState.Closed);
            // A source that could not be fetched is a network error; one that could not be read, a format error.
            bool format = cause is InvalidDataException || cause is Xml.XmlException || cause is FormatException || cause is OverflowException;
            int code = format ? 3001 : 4001;
            var error = new Exception(code + " " + (format ? "AG_E_INVALID_FILE_FORMAT" : "AG_E_NETWORK_ERROR") + ": " + cause.Message, cause);
            Raise(() => Failed?.Invoke(code, error));
        }

        int Reset()
        {
            StopClock();
            lastClock = HostClock.Now;
            pending = Command.None;
            position = TimeSpan.Zero;
            duration = null;
            VideoWidth = VideoHeight = 0;
            PlayedTime = TimeSpan.Zero;
            BufferingProgress = 0;
            return ++generation;
        }

        void OnOpened(MediaHeader header, Action<MediaHeader> opening)
        {
            duration = header.Duration;
            VideoWidth = header.Width;
            VideoHeight = header.Height;
            opening?.Invoke(header);
            BufferingProgress = 1;
            Raise(() => BufferingProgressChanged?.Invoke());

            Command command = pending == Command.None ? (AutoPlay ? Command.Play : Command.Stop) : pending;
            pending = Command.None;
            switch (command)
            {
                case Command.Play:
                    SetState(MediaElementState.Buffering);
                    Raise(() => Opened?.Invoke());
                    SetState(MediaElementState.Playing);
                    break;
                case Command.Pause:
                    SetState(MediaElementState.Paused);
                    Raise(() => Opened?.Invoke());
                    break;
                default:
                    SetState(MediaElementState.Stopped);
                    Raise(() => Opened?.Invoke());
                    break;
            }
        }

        void Do(Command command)
        {
            if (State == MediaElementState.Closed)
                return;
            if (State == MediaElementState.Opening)
            {
                // Commands given while opening wait for the media, as in Silverlight.
                pending = command;
                return;
            }
            switch (command)
            {
                case Command.Play:
                    if (State == MediaElementState.Playing)
                        return;
                    // Media that has ended plays again from its start.
                    if (duration.HasValue && position >= duration.Value)
                        position = TimeSpan.Zero;
                    SetState(MediaElementState.Playing);
                    break;
                case Command.Pause:
                    SetState(MediaElementState.Paused);
                    break;
                case Command.Stop:
                    SetState(MediaElementState.Stopped);
                    position = TimeSpan.Zero;
                    break;
            }
        }

        void SetState(MediaElementState state)
        {
            if (state == State)
                return;
            if (State == MediaElementState.Playing)
            {
                Sync();
                StopClock();
            }
            State = state;
            if (state == MediaElementState.Playing)
                StartClock();
            // As in Silverlight, quick changes coalesce: the event tells the state when it is handled,
            // and is left out when that state was already told.
            Raise(() =>
            {
                if (State == reportedState)
                    return;
                reportedState = State;
                StateChanged?.Invoke();
            });
        }

        void StartClock()
        {
            lastClock = HostClock.Now;
            if (!clockSubscribed)
            {
                HostClock.Advanced += OnClockAdvanced;
                clockSubscribed = true;
            }
            Reschedule();
        }

        void StopClock()
        {
            if (clockSubscribed)
            {
                HostClock.Advanced -= OnClockAdvanced;
                clockSubscribed = false;
            }
            CancelDue();
        }

        void OnClockAdvanced(object sender, EventArgs e) => Sync();

        /// <summary>Brings the position up to the clock: crosses markers, reaches the end.</summary>
        void Sync()
        {
            if (State != MediaElementState.Playing)
                return;
            TimeSpan now = HostClock.Now;
            TimeSpan elapsed = now - lastClock;
            lastClock = now;
            if (elapsed <= TimeSpan.Zero)
            {
                // Nothing played (or the clock was reset): only make sure the next marker or end is due.
                if (due == null || elapsed < TimeSpan.Zero)
                    Reschedule();
                return;
            }

            PlayedTime += elapsed;
            TimeSpan from = position;
            TimeSpan to = from + TimeSpan.FromTicks((long)(elapsed.Ticks * Rate));
            if (to < TimeSpan.Zero)
                to = TimeSpan.Zero;
            bool ended = duration.HasValue && to >= duration.Value;
            if (ended)
                to = duration.Value;
            position = to;

            foreach (TimelineMarker marker in Markers.Where(m => m.Time > from && m.Time <= to).OrderBy(m => m.Time).ToList())
                Raise(() => MarkerReached?.Invoke(marker));
            Played?.Invoke();

            if (ended)
            {
                // Silverlight leaves ended media Paused at its end.
                SetState(MediaElementState.Paused);
                Raise(() => Ended?.Invoke());
            }
            else
            {
                Reschedule();
            }
        }

        /// <summary>Keeps a clock timer at the next marker or the end, so they happen at their own time.</summary>
        void Reschedule()
        {
            CancelDue();
            if (State != MediaElementState.Playing || Rate <= 0)
                return;
            TimeSpan? next = duration;
            foreach (TimelineMarker marker in Markers)
                if (marker.Time > position && (next == null || marker.Time < next.Value))
                    next = marker.Time;
            if (next == null)
                return;
            long ticks = (long)Math.Ceiling((next.Value - position).Ticks / Rate);
            HostClock.Timer timer = null;
            timer = HostClock.Schedule(TimeSpan.FromTicks(Math.Max(1, ticks)), () =>
            {
                if (due == timer)
                    due = null;
                Sync();
            });
            due = timer;
        }

        void CancelDue()
        {
            if (due != null)
                HostClock.Cancel(due);
            due = null;
        }

        static void Raise(Action action) => Dispatcher.Main.BeginInvoke(action);
    }
}
