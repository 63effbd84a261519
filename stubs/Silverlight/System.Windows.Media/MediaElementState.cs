// Stand-in for Silverlight's MediaElementState and MediaStreamType (System.Windows.Media): the states
// a media element moves through and the kinds of stream a Smooth Streaming manifest holds.
namespace System.Windows.Media
{
    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped
    }

    public enum MediaStreamType
    {
        Audio,
        Video,
        Script
    }
}
