namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    /// <summary>
    /// Represents localizable resources for the full screen player.
    /// </summary>
    public class Strings : Silverlight.Core.Localization.LocalizableResourcesBase
    {
        /// <summary>
        /// Create a new instance of <see cref="Strings"/>
        /// </summary>
        public Strings()
        {
        }

        /// <summary>
        /// Tool tip used for the play button.
        /// </summary>
        [LocalizableStringAttribute]
        public string PlayToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the pause button.
        /// </summary>
        [LocalizableStringAttribute]
        public string PauseToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the stop button.
        /// </summary>
        [LocalizableStringAttribute]
        public string StopToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the skip back button.
        /// </summary>
        [LocalizableStringAttribute]
        public string SkipBackToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the enter full screen button.
        /// </summary>
        [LocalizableStringAttribute]
        public string EnterFullScreenToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the exit full screen button.
        /// </summary>
        [LocalizableStringAttribute]
        public string ExitFullScreenToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the PIP button.
        /// </summary>
        [LocalizableStringAttribute]
        public string PictureInPictureToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the side by side view button.
        /// </summary>
        [LocalizableStringAttribute]
        public string SideBySideToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the full frame view button.
        /// </summary>
        [LocalizableStringAttribute]
        public string FullFrameToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the change PIP button.
        /// </summary>
        [LocalizableStringAttribute]
        public string SwapMediaElementsToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the show info button.
        /// </summary>
        [LocalizableStringAttribute]
        public string ShowInfoToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the hide info button.
        /// </summary>
        [LocalizableStringAttribute]
        public string HideInfoToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the show captions button.
        /// </summary>
        [LocalizableStringAttribute]
        public string ShowCaptionsToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the hide captions button.
        /// </summary>
        [LocalizableStringAttribute]
        public string HideCaptionsToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the links button.
        /// </summary>
        [LocalizableStringAttribute]
        public string LinksToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the polls button.
        /// </summary>
        [LocalizableStringAttribute]
        public string PollsToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the upvotes button.
        /// </summary>
        [LocalizableStringAttribute]
        public string AskToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the share button.
        /// </summary>
        [LocalizableStringAttribute]
        public string ShareToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the help button.
        /// </summary>
        [LocalizableStringAttribute]
        public string HelpToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the close button.
        /// </summary>
        [LocalizableStringAttribute]
        public string CloseToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the powered by video portal hyper link.
        /// </summary>
        [LocalizableStringAttribute]
        public string PoweredByTorrotecToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the search button.
        /// </summary>
        [LocalizableStringAttribute]
        public string ShowSearchToolTip { get; set; }

        /// <summary>
        /// Tool tip used for the search button.
        /// </summary>
        [LocalizableStringAttribute]
        public string HideSearchToolTip { get; set; }

        /// <summary>
        /// Header used for the polls tab.
        /// </summary>
        [LocalizableStringAttribute]
        public string PollsHeader { get; set; }

        /// <summary>
        /// Header used for the upvotes tab.
        /// </summary>
        [LocalizableStringAttribute]
        public string AskHeader { get; set; }

        /// <summary>
        /// Header used for the share tab.
        /// </summary>
        [LocalizableStringAttribute]
        public string ShareHeader { get; set; }

        /// <summary>
        /// Header used for the links tab.
        /// </summary>
        [LocalizableStringAttribute]
        public string LinksHeader { get; set; }

        /// <summary>
        /// Header used for the search tab.
        /// </summary>
        [LocalizableStringAttribute]
        public string SearchHeader { get; set; }

        /// <summary>
        /// Header time when time is at 0
        /// </summary>
        [LocalizableStringAttribute]
        public string ZeroTime { get; set; }

        /// <summary>
        /// Gets or sets the string for the Chapters tab header.
        /// </summary>
        [LocalizableString]
        public string ChaptersHeader { get; set; }

        /// <summary>
        /// Gets or sets the string for the Chapters tool tip.
        /// </summary>
        [LocalizableString]
        public string ChaptersToolTip { get; set; }

        /// <summary>
        /// Gets or sets the string for the Playback rate tool tip.
        /// </summary>
        [LocalizableString]
        public string PlaybackRateToolTip { get; set; }

        /// <summary>
        /// Gets or sets the string for the Playback rate indicator format.
        /// </summary>
        [LocalizableString]
        public string PlaybackRateIndicatorFormat { get; set; }
    }
}
