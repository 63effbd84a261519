/*
 * Gives PlayerApplication a view with no visuals: it stores the last application state it is given
 * for tests to read. Its other members give fixed answers or do nothing. Its Content is used by
 * ControlsPlayer to host the controls under test.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ValvaVel.Silverlight.Core;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace Torrotec.Tests.Player
{
    /// <summary>
    /// The plainest view PlayerApplication can drive: it keeps the application state it is given.
    /// </summary>
    public class PlayerTestView : UserControl, IPlayerView
    {
        public PlayerTestView()
        {
            // Options has only a private setter, so a fresh PlayerViewOptions is made here; it is
            // never null.
            Options = new PlayerViewOptions();
        }

        /// <summary>
        /// Holds the last state passed to SetApplicationState; the tests assert on it after
        /// advancing the clock.
        /// </summary>
        public ApplicationState State { get; private set; }

        public ViewOptions Options { get; private set; }

        public Type FullScreenPlayer { get { return null; } }

        public bool AutoSizeToFit { get { return false; } }

        /// <summary>
        /// Fixed answers: no full-screen player type, no auto-sizing, the current slide resolved
        /// automatically and no auto-play.
        /// </summary>
        public bool AutoResolveCurrentSlide { get { return true; } }

        public bool AutoPlay { get { return false; } }

        public void SetApplicationState(ApplicationState state) { State = state; }

        public void ShowLogin(string loginUrl, string iframeTarget) { }

        public void ShowCover() { }

        public void HandleKeyboardShortcut(ModifierKeys modifiers, Key key, KeyEvent keyEvent) { }

        public void OptionsLoaded() { }

        public void SetVideo(VideoBrush videoBrush) { }

        public void Activate() { }

        public void ViewModelAttached(IViewModel viewModel) { }

        /// <summary>
        /// The IView members are mapped explicitly onto UserControl's own Focus and Dispatcher.
        /// </summary>
        bool IView.Focus() { return Focus(); }

        Dispatcher IView.Dispatcher { get { return Dispatcher; } }
    }
}
