/*
 * Defines the objects handed to browser script. These are event argument types for plain, error
 * and marker events, a track level, and a track summary. The summary flattens a list of levels
 * into comma-separated bitrate, width and height strings that share one index order. Its Empty
 * instance is built once in the static constructor with no tracks and index -1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Browser;

namespace ValvaVel.Torrotec.Player.SilverlightMediaPlayerView
{
    [ScriptableType()]
    public class ScriptableEventArgs : EventArgs
    {
        public ScriptableEventArgs()
        {
        }
    }

   [ScriptableType()]
    public class ScriptableErrorEventArgs : EventArgs
    {
        [ScriptableMember()]
        public string ErrorType { get; set; }

        [ScriptableMember()]
        public string ErrorMessage { get; set; }

        [ScriptableMember()]
        public int ErrorCode { get; set; }
    }

    [ScriptableType()]
    public class ScriptableMarkerReachedEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other properties here, this one has no ScriptableMember attribute.
        /// </summary>
        public ScriptableTimelineMarker Marker { get; set; }
    }

    [ScriptableType()]
    public class ScriptableTimelineMarker
    {
        [ScriptableMember()]
        public string Text { get; set; }

        [ScriptableMember()]
        public TimeSpan Time { get; set; }

        [ScriptableMember()]
        public string Type { get; set; }
    }

    [ScriptableType()]
    public class SmoothStreamingTrackLevel : IComparable<SmoothStreamingTrackLevel>
    {
        [ScriptableMember()]
        public ulong Bitrate { get; set; }
        [ScriptableMember()]
        public ulong Width { get; set; }
        [ScriptableMember()]
        public ulong Height { get; set; }

        /// <summary>
        /// Orders by descending bitrate. If this level is 1000 and the other is 3000, the result is
        /// 2000, so this one sorts after; if this is 3000 and the other 1000, the ulong subtraction
        /// wraps and the int cast gives -2000. A null other compares as -1. MediaElementLogic sorts
        /// with OrderBy on Bitrate, not with this method.
        /// </summary>
        public int CompareTo(SmoothStreamingTrackLevel compareTo)
        {
            if (compareTo == null)
                return -1;

            return (int)(compareTo.Bitrate - this.Bitrate);
        }
    }

    [ScriptableType()]
    public class ScriptableSmoothStreamingTrackSummary
    {
        private static ScriptableSmoothStreamingTrackSummary empty;

        public ScriptableSmoothStreamingTrackSummary(IList<SmoothStreamingTrackLevel> tracks, int currentPlayTrackIndex)
        {
            // Only the upper bound is checked. An index of -1 passes, as used by Empty and when no
            // level matched the playing bitrate.
            if (currentPlayTrackIndex >= tracks.Count)
            {
                throw new ArgumentOutOfRangeException("currentPlayTrackIndex",
                    string.Format("A currentPlayTrackIndex value of {0} is not valid for a trackBitrates list of {1} items.",
                    currentPlayTrackIndex, tracks.Count));
            }

            var bitrates = new List<ulong>();
            var widths = new List<ulong>();
            var heights = new List<ulong>();
            foreach (var track in tracks)
            {
                bitrates.Add(track.Bitrate);
                widths.Add(track.Width);
                heights.Add(track.Height);
            }
            // The three strings share one order. For example, levels (1000, 640, 360) and (2000,
            // 1280, 720) give "1000,2000", "640,1280" and "360,720".
            TrackBitrates = string.Join(",", bitrates);
            TrackWidths = string.Join(",", widths);
            TrackHeights = string.Join(",", heights);
            CurrentPlayTrackIndex = currentPlayTrackIndex;
            TrackCount = tracks.Count;
        }

        [ScriptableMember()]
        public string TrackBitrates { get; set; }

        [ScriptableMember()]
        public string TrackWidths { get; set; }

        [ScriptableMember()]
        public string TrackHeights { get; set; }

        [ScriptableMember()]
        public int CurrentPlayTrackIndex { get; set; }

        [ScriptableMember()]
        public int TrackCount { get; set; }

        public bool IsEmpty
        {
            // This is true for the Empty instance and for any summary built from an empty list.
            get { return TrackCount == 0; }
        }

        static ScriptableSmoothStreamingTrackSummary()
        {
            // The empty list with index -1 passes the constructor's check, since -1 is below a
            // count of 0. All users of Empty share this single instance.
            empty = new ScriptableSmoothStreamingTrackSummary(new List<SmoothStreamingTrackLevel>(), -1);
        }

        public static ScriptableSmoothStreamingTrackSummary Empty
        {
            get { return empty; }
        }
    }
}
