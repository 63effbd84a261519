/*
 * Holds the start and end playback positions that bound a clip, plus an enabled flag that Disable
 * turns off for good.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class PresentationClip
    {
        /// <summary>
        /// TimeSpan.MaxValue as the end serves as an open end.
        /// </summary>
        public static PresentationClip EntirePresentation()
        {
            return new PresentationClip(TimeSpan.Zero, TimeSpan.MaxValue);
        }

        public PresentationClip(TimeSpan start, TimeSpan end)
        {
            StartPosition = FixNegative(start);
            EndPosition = end;

            // An end not after the start means no usable end, so the clip runs open-ended; for
            // example, start -5s and end 0 become start 0 and end MaxValue.
            if (EndPosition <= StartPosition)
                EndPosition = TimeSpan.MaxValue;

            IsEnabled = true;
        }

        public TimeSpan StartPosition
        {
            get; 
            private set;
        }
        
        public TimeSpan EndPosition
        {
            get; 
            private set;
        }
        
        public bool IsEnabled
        {
            get;
            private set;
        }

        public void Disable()
        {
            IsEnabled = false;
        }

        private TimeSpan FixNegative(TimeSpan position)
        {
            if (position < TimeSpan.Zero)
                return TimeSpan.Zero;

            return position;
        }

        public override string ToString()
        {
            return string.Format("[ IsEnabled = {0}, Start = {1}, End = {2} ]", IsEnabled, StartPosition, EndPosition);
        }
    }
}
