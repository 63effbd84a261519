namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// The way FlipTriggerAction turns its element: about the vertical axis for the first two,
    /// about the horizontal axis for the last two.
    /// </summary>
    public enum FlipDirection
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }
}
