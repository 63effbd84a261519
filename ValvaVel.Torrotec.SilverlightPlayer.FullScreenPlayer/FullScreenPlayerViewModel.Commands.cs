using System;
using System.Windows.Input;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    /// <summary>
    /// The panel toggles of the full-screen player.
    /// </summary>
    public partial class FullScreenPlayerViewModel
    {
        /// <summary>
        /// Opens or closes the search panel; it can run while searching is enabled.
        /// </summary>
        [Dependencies("SearchEnabled")]
        public ICommand ToggleSearch
        {
            get
            {
                return toggleSearchCmd ??
                       (toggleSearchCmd = new DelegateCommand(() => ShowSearchPanel = !ShowSearchPanel, () => SearchEnabled));
            }
        }

        /// <summary>
        /// A command that opens the given interactivity panel, or closes it when it is the one
        /// open; it can run while canExecute says so.
        /// </summary>
        private DelegateCommand MakeInteractivityToggleCommand(InteractivityPanelState panel, Func<bool> canExecute)
        {
            return new DelegateCommand(
                () => InteractivityPanelState = InteractivityPanelState == panel ? InteractivityPanelState.Closed : panel,
                canExecute);
        }
    }
}
