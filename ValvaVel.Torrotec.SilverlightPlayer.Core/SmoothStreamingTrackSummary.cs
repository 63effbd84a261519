using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Implementation of a Smooth Streaming track summary.
    /// </summary>
    public class SmoothStreamingTrackSummary
    {
        /// <summary>
        /// An empty instance.
        /// </summary>
        static SmoothStreamingTrackSummary empty = new SmoothStreamingTrackSummary(new List<ulong>(), -1);

        /// <summary>
        /// Initializes a new instance of the <see cref="SmoothStreamingTrackSummary"/> class.
        /// </summary>
        /// <param name="trackBitrates">The track bitrates.</param>
        /// <param name="currentPlayTrackIndex">Index of the current play track.</param>
        public SmoothStreamingTrackSummary(IList<ulong> trackBitrates, int currentPlayTrackIndex)
        {
            // Only an upper bound is checked; any negative index is accepted and means "no current
            // track". For an empty list, -1 is the only valid kind of value, as the Empty instance
            // shows.
            if (currentPlayTrackIndex >= trackBitrates.Count)
            {
                throw new ArgumentOutOfRangeException("currentPlayTrackIndex", string.Format("A currentPlayTrackIndex value of {0} is not valid for a trackBitrates list of {1} items.", currentPlayTrackIndex, trackBitrates.Count));
            }

            // The wrapper blocks changes through this property, but it reads the caller's list
            // directly, so later changes by the caller still show through it.
            this.TrackBitrates = new ReadOnlyCollection<ulong>(trackBitrates);
            this.CurrentPlayTrackIndex = currentPlayTrackIndex;
        }

        /// <summary>
        /// Gets or sets the track bitrates.
        /// </summary>
        /// <value>The track bitrates.</value>
        public IList<ulong> TrackBitrates { get; private set; }

        /// <summary>
        /// Gets or sets the index of the current play track.
        /// </summary>
        /// <value>The index of the current play track.</value>
        public int CurrentPlayTrackIndex { get; private set; }

        /// <summary>
        /// Gets the current play track bitrate.
        /// </summary>
        /// <value>The current play track bitrate.</value>
        public ulong CurrentPlayTrackBitrate
        {
            get
            {
                if (CurrentPlayTrackIndex < 0)
                {
                    // No current track reports a bitrate of zero rather than throwing.
                    return 0;
                }

                return TrackBitrates[CurrentPlayTrackIndex];
            }
        }

        /// <summary>
        /// Gets the track count.
        /// </summary>
        /// <value>The track count.</value>
        public int TrackCount
        {
            get { return this.TrackBitrates.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        public bool IsEmpty
        {
            get { return this.TrackCount == 0; }
        }

        /// <summary>
        /// Gets an empty instance.
        /// </summary>
        /// <value>The empty.</value>
        public static SmoothStreamingTrackSummary Empty
        {
            // One shared instance is returned each time; it cannot be modified, so sharing it is
            // harmless.
            get { return empty; }
        }
    }
}
