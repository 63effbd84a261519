/*
 * Declares a piece of text tied to a time value.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface ITextEvent
    {
        double Time { get; set; }
        string Text { get; set; }
    }
}
