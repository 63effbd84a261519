/*
 * Timeline entry with a type, a sequence and an integer time; CompareTo uses Time only, so equal
 * times compare as equal whatever Sequence holds.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class TimelineEvent : IComparable<TimelineEvent>
    {
        public TimelineEventType EventType { get; set; }
        public int Sequence { get; set; }
        public int Time { get; set; }

        public int CompareTo(TimelineEvent other)
        {
            //Sorting by Time
            return Time.CompareTo(other.Time);
        }
    }
}
