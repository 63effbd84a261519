/*
 * Declares the enumerations that the player core shares for loading state, command results, layout
 * choices, logging severity and presentation timing. They carry no logic.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// Presentation-loading outcomes reported to the view.
    /// </summary>
    public enum ApplicationState
    {
        /// <summary>
        /// Initializing has the implicit value 0, so an unset ApplicationState field reads as
        /// Initializing.
        /// </summary>
        Initializing,
        LoadingPresentation,
        PresentationNotAvailable,
        NotAuthorized,
        ConnectionLimitExceeded,
        Ready
    }

    public enum CommandState
    {
        /// <summary>
        /// Unknown is 0, so a CommandState that was never assigned defaults to Unknown rather than
        /// Successful or Failed.
        /// </summary>
        Unknown = 0,
        Successful,
        Failed
    }

    public enum ContentArea
    {
        Presentation,
        Media
    }

    public enum InfoPanelTab
    {
        Info,
        Chapters
    }

    public enum KeyEvent
    {
        KeyDown,
        KeyUp
    }

    public enum LogLevel
    {
        /// <summary>
        /// Implicit values run from Emergency = 0 to Debug = 7, so a lower number means a more
        /// severe level.
        /// </summary>
        Emergency,
        Alert,
        Critical,
        Error,
        Warning,
        Notice,
        Informational,
        Debug
    }

    public enum PipElement
    {
        Video,
        Slide
    }

    public enum PipPosition
    {
        LowerRight,
        LowerLeft,
        UpperLeft,
        UpperRight,
        Off
    }

    /// <summary>
    /// The explicit values must match those the live-status service sends.
    /// </summary>
    public enum PresentationPlayStatus
    {
        /// <summary>
        /// NotAvailable is 0 and is therefore the default status.
        /// </summary>
        NotAvailable = 0,
        ScheduledForLive = 1,
        OpenForLive = 2,
        Live = 3,
        LiveEnded = 4,
        OnDemand = 5,
        LivePaused = 6
    }

    public enum RightOrLeft
    {
        Right,
        Left
    }

    /// <summary>
    /// The values mirror the service contract's TimelineEventType.
    /// </summary>
    public enum TimelineEventType
    {
        Unknown = 0,
        Slide = 1,
        PresentationStart = 2,
        PresentationEnd = 3,
        PauseStart = 4,
        PauseEnd = 5
    }
}
