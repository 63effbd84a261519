// Stand-in for Silverlight's Duration (System.Windows): a time span, Automatic (the default value)
// or Forever; TimeSpan throws for the latter two, as in Silverlight.
namespace System.Windows
{
    public struct Duration
    {
        enum Kind { Automatic, TimeSpan, Forever }

        readonly Kind kind;
        readonly TimeSpan timeSpan;

        public Duration(TimeSpan timeSpan)
        {
            kind = Kind.TimeSpan;
            this.timeSpan = timeSpan;
        }

        Duration(Kind kind)
        {
            this.kind = kind;
            timeSpan = TimeSpan.Zero;
        }

        public static Duration Automatic => new Duration(Kind.Automatic);
        public static Duration Forever => new Duration(Kind.Forever);

        public bool HasTimeSpan => kind == Kind.TimeSpan;

        public TimeSpan TimeSpan
        {
            get
            {
                if (!HasTimeSpan)
                    throw new InvalidOperationException("A Duration of " + kind + " has no TimeSpan.");
                return timeSpan;
            }
        }

        public static implicit operator Duration(TimeSpan timeSpan) => new Duration(timeSpan);

        public static bool operator ==(Duration a, Duration b) => a.kind == b.kind && a.timeSpan == b.timeSpan;
        public static bool operator !=(Duration a, Duration b) => !(a == b);
        public override bool Equals(object o) => o is Duration d && d == this;
        public override int GetHashCode() => timeSpan.GetHashCode() ^ (int)kind;
        public override string ToString() => HasTimeSpan ? timeSpan.ToString() : kind.ToString();
    }
}
