using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Event args for when the player has loaded the primary media content.
    /// </summary>
    public class PlayerLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PlayerLoadedEventArgs class.
        /// </summary>
        /// <param name="mediaElement">The instance of the MediaElement being used to render the content.</param>
        /// <param name="brush">The VideoBrush for the video content.</param>
        internal PlayerLoadedEventArgs(MediaElement mediaElement, VideoBrush brush)
        {
            // Neither argument is checked, so listeners can receive null for either value.
            VideoBrush = brush;
            MediaElement = mediaElement;
        }
        /// <summary>
        /// Gets the VideoBrush for the video content.
        /// </summary>
        public VideoBrush VideoBrush
        {
            // The private setter means only this class assigns the brush, and listeners can read
            // it but not swap it.
            get;
            private set;
        }
        /// <summary>
        /// Gets the instance of the MediaElement being used to render the content.
        /// </summary>
        public MediaElement MediaElement
        {
            // This is set once in the constructor and is read-only to listeners, just like
            // VideoBrush.
            get;
            private set;
        }
    }
}
