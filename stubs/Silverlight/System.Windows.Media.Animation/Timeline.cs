// Stand-in for Silverlight's Timeline, TimelineCollection, RepeatBehavior and ClockState
// (System.Windows.Media.Animation): the timing of a storyboard's children on the host's one clock
// (begin time, duration, repeating); the storyboard applies the values.
namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }

    /// <summary>How often a timeline runs: a number of times (once by default), for a time, or forever.</summary>
    public struct RepeatBehavior
    {
        enum Kind { Count, Duration, Forever }

        readonly Kind kind;
        readonly double count;
        readonly TimeSpan duration;

        public RepeatBehavior(double count)
        {
            if (count < 0 || double.IsNaN(count) || double.IsInfinity(count))
                throw new ArgumentOutOfRangeException(nameof(count));
            kind = Kind.Count;
            this.count = count;
            duration = TimeSpan.Zero;
        }

        public RepeatBehavior(TimeSpan duration)
        {
            if (duration < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(duration));
            kind = Kind.Duration;
            count = 0;
            this.duration = duration;
        }

        RepeatBehavior(Kind kind)
        {
            this.kind = kind;
            count = 0;
            duration = TimeSpan.Zero;
        }

        public static RepeatBehavior Forever => new RepeatBehavior(Kind.Forever);

        /// <summary>The time from the start to the end of the last run; null: forever.</summary>
        internal TimeSpan? ActiveDuration(TimeSpan? natural)
        {
            if (kind == Kind.Forever || natural == null)
                return kind == Kind.Duration ? duration : (TimeSpan?)null;
            if (kind == Kind.Duration)
                return duration;
            return TimeSpan.FromTicks((long)Math.Round(natural.Value.Ticks * count));
        }

        public override string ToString() => kind == Kind.Forever ? "Forever" : kind == Kind.Duration ? duration.ToString() : count + "x";
    }

    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty BeginTimeProperty = DependencyProperty.Register("BeginTime", typeof(TimeSpan?), typeof(Timeline), new PropertyMetadata((TimeSpan?)TimeSpan.Zero));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), new PropertyMetadata(Duration.Automatic));
        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.Register("RepeatBehavior", typeof(RepeatBehavior), typeof(Timeline), new PropertyMetadata(new RepeatBehavior(1.0)));

        protected Timeline() { }

        /// <summary>When the timeline starts after its parent; null: never.</summary>
        public TimeSpan? BeginTime { get => (TimeSpan?)GetValue(BeginTimeProperty); set => SetValue(BeginTimeProperty, value); }
        public Duration Duration { get => (Duration)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
        public RepeatBehavior RepeatBehavior { get => (RepeatBehavior)GetValue(RepeatBehaviorProperty); set => SetValue(RepeatBehaviorProperty, value); }

        public event EventHandler Completed;

        internal void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);

        /// <summary>The length of one run when Duration is Automatic.</summary>
        internal virtual TimeSpan? AutomaticDuration => TimeSpan.FromSeconds(1);

        /// <summary>The length of one run; null: forever.</summary>
        internal TimeSpan? NaturalDuration
        {
            get
            {
                Duration duration = Duration;
                if (duration.HasTimeSpan)
                    return duration.TimeSpan;
                return duration == Duration.Forever ? null : AutomaticDuration;
            }
        }

        /// <summary>The time from BeginTime to the end of the last run; null: forever.</summary>
        internal TimeSpan? ActiveDuration => RepeatBehavior.ActiveDuration(NaturalDuration);

        /// <summary>
        /// The time within the current run at <paramref name="parentTime"/> (time since the parent
        /// began), held at the end once the timeline is over; false before it begins.
        /// </summary>
        internal bool TryGetLocalTime(TimeSpan parentTime, out TimeSpan local)
        {
            local = TimeSpan.Zero;
            TimeSpan? begin = BeginTime;
            if (begin == null || parentTime < begin.Value)
                return false;
            TimeSpan t = parentTime - begin.Value;
            TimeSpan? natural = NaturalDuration, active = ActiveDuration;
            bool over = active != null && t >= active.Value;
            if (over)
                t = active.Value;
            if (natural == null || natural.Value <= TimeSpan.Zero)
                local = natural == null ? t : TimeSpan.Zero;
            else
            {
                // Within the current run; at the very end of a run the end of that run, not the start of the next.
                local = TimeSpan.FromTicks(t.Ticks % natural.Value.Ticks);
                if (local == TimeSpan.Zero && over && t > TimeSpan.Zero)
                    local = natural.Value;
            }
            return true;
        }

        /// <summary>The value the animation gives its property at <paramref name="local"/>.</summary>
        internal virtual object GetAnimatedValue(object startValue, TimeSpan local) => startValue;
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline> { }
}
