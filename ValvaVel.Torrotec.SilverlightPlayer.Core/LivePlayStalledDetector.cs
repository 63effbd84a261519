/*
 * Watches a live stream on each Tick and raises one of two one-shot events when the playback
 * position stops moving while broadcasting and playing. Tick counts consecutive ticks with an
 * unchanged position, and the count goes back to zero when the position moves or playback is not
 * live-playing. A freeze near the presentation end raises LiveStreamEnded, while a longer freeze
 * anywhere raises LiveStreamStalledError. After either event fires Tick does nothing more, and
 * Reset does not clear that.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class LivePlayStalledDetector
    {
        private TimeSpan lastPosition;
        private int ticksStalled;
        private int ticksToTriggerEndCheck = 20;
        private int ticksToTriggerMediaError = 150;
        private bool didRaiseLiveStreamStalledError;
        private bool didRaiseLiveStreamEnded;

        /// <summary>
        /// Chains to the parameterless constructor, then replaces the default thresholds of 20 and
        /// 150 ticks.
        /// </summary>
        public LivePlayStalledDetector(int ticksToTriggerEndCheck, int ticksToTriggerMediaError)
            : this()
        {
            this.ticksToTriggerEndCheck = ticksToTriggerEndCheck;
            this.ticksToTriggerMediaError = ticksToTriggerMediaError;
        }

        public LivePlayStalledDetector()
        {
        }

        public event EventHandler LiveStreamStalledError;
        public event EventHandler LiveStreamEnded;

        public void Tick(bool isBroadcasting, MediaElementState mediaState, TimeSpan currentPosition, bool isPresentationEndNear)
        {
            if (didRaiseLiveStreamStalledError)
                return;

            if (didRaiseLiveStreamEnded)
                return;

            if (!isBroadcasting || mediaState != MediaElementState.Playing)
            {
                ticksStalled = 0;
                return;
            }

            // With the defaults, a position frozen for 20 ticks while the end is near raises
            // LiveStreamEnded; otherwise it takes 150 frozen ticks to raise the stalled error.
            if (lastPosition == currentPosition)
            {
                ticksStalled++;
                PlayerLog.Instance.Append(LogLevel.Debug, "LivePlayStalledDetector.ticksStalled = " + ticksStalled);
            }
            else
            {
                ticksStalled = 0;
            }

            lastPosition = currentPosition;

            if (ticksStalled >= ticksToTriggerEndCheck && isPresentationEndNear)
            {
                PlayerLog.Instance.Append(LogLevel.Debug, String.Format("LivePlayStalledDetector.ticksStalled exceeded ticksToTriggerEndCheck ({0}).", ticksToTriggerEndCheck));
                OnLiveStreamEnded();
                return;
            }

            // Equality is enough because the count rises by one per tick and the raised flag stops
            // every later tick.
            if (ticksStalled == ticksToTriggerMediaError)
            {
                PlayerLog.Instance.Append(LogLevel.Debug, String.Format("LivePlayStalledDetector.ticksStalled exceeded ticksToTriggerMediaError ({0}).", ticksToTriggerMediaError));
                OnLiveStreamStalledError();
            }
        }

        public void Reset()
        {
            // MaxValue as the last position makes the next real position read as movement, so
            // counting starts fresh.
            lastPosition = TimeSpan.MaxValue;
            ticksStalled = 0;
        }

        protected void OnLiveStreamStalledError()
        {
            didRaiseLiveStreamStalledError = true;
            if (LiveStreamStalledError != null)
                LiveStreamStalledError(this, EventArgs.Empty);
        }

        protected void OnLiveStreamEnded()
        {
            didRaiseLiveStreamEnded = true;
            if (LiveStreamEnded != null)
                LiveStreamEnded(this, EventArgs.Empty);
        }
    }
}
