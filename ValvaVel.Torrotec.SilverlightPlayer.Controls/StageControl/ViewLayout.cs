namespace ValvaVel.Torrotec.SilverlightPlayer.Controls.StageControl
{
    /// <summary>
    /// How the Stage shows its two areas: the primary one (slides, or the video when the layout is
    /// flipped) and the secondary one.
    /// </summary>
    public enum ViewLayout
    {
        /// <summary>
        /// Both areas: the primary large and the secondary smaller beside it, on the side that
        /// Stage.SecondaryContentPosition names.
        /// </summary>
        Dual,

        /// <summary>
        /// Only the primary area, filling the stage.
        /// </summary>
        PresenterOnly
    }
}
