// Stand-in for the IIS Smooth Streaming client's StreamInfo, TrackInfo and the arguments of its
// PlaybackTrackChanged and SmoothStreamingErrorOccurred events (Microsoft.Web.Media.SmoothStreaming):
// the streams and quality levels read from a client manifest.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Microsoft.Web.Media.SmoothStreaming
{
    /// <summary>A manifest's StreamIndex: its type and its quality levels as tracks.</summary>
    public class StreamInfo
    {
        readonly List<TrackInfo> tracks = new List<TrackInfo>();

        internal StreamInfo(MediaStreamType type) { Type = type; }

        public MediaStreamType Type { get; private set; }

        public IList<TrackInfo> AvailableTracks => new ReadOnlyCollection<TrackInfo>(tracks);

        internal void AddTrack(TrackInfo track) => tracks.Add(track);
    }

    /// <summary>A manifest's QualityLevel: its bitrate and all its attributes (MaxWidth, MaxHeight, FourCC...).</summary>
    public class TrackInfo
    {
        internal TrackInfo(StreamInfo stream, ulong bitrate, IDictionary<string, string> attributes)
        {
            Stream = stream;
            Bitrate = bitrate;
            Attributes = new ReadOnlyDictionary<string, string>(attributes);
        }

        public ulong Bitrate { get; private set; }
        public StreamInfo Stream { get; private set; }
        public IDictionary<string, string> Attributes { get; private set; }
    }

    public class TrackChangedEventArgs : EventArgs
    {
        internal TrackChangedEventArgs(TrackInfo newTrack)
        {
            NewTrack = newTrack;
            StreamType = newTrack.Stream.Type;
        }

        public TrackInfo NewTrack { get; private set; }
        public MediaStreamType StreamType { get; private set; }
    }

    public class SmoothStreamingErrorEventArgs : EventArgs
    {
        internal SmoothStreamingErrorEventArgs(int errorCode, string errorMessage, Exception errorException)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            ErrorException = errorException;
        }

        public int ErrorCode { get; private set; }
        public string ErrorMessage { get; private set; }
        public Exception ErrorException { get; private set; }
    }
}
