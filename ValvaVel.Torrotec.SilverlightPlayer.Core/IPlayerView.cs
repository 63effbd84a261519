/*
 * Declares what a player view exposes: startup flags such as auto-play and auto-size, a
 * full-screen player type, and calls to switch application state, show login or cover, handle
 * keyboard shortcuts and display video.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface IPlayerView : IView
    {
        Type FullScreenPlayer { get; }
        bool AutoSizeToFit { get; }
        bool AutoResolveCurrentSlide { get; }
        bool AutoPlay { get; }

        void SetApplicationState(ApplicationState state);
        void ShowLogin(string loginUrl, string iframeTarget);
        void ShowCover();
        void HandleKeyboardShortcut(ModifierKeys modifiers, Key key, KeyEvent keyEvent);
        void OptionsLoaded();
        void SetVideo(VideoBrush videoBrush);
        void Activate();
    }
}
