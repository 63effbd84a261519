/*
 * Declares what a player application exposes to its host. Startup receives the view and view-model
 * as Type objects rather than instances, and EndPresentationSession ends the session. The rest are
 * read-write settings: identifiers, manifest and service URIs, tickets, and playback, access and
 * display flags.
 */
using System;
namespace ValvaVel.Torrotec.SilverlightPlayer.Interop
{
    public interface IPlayerApplicationControl
    {
        void Startup(Type playerViewType, Type playerViewModelType);
        void EndPresentationSession();
        string PresentationId { get; set; }
        string PlayerId { get; set; }
        string UrlReferrer { get; set; }
        Uri ManifestUri { get; set; }
        Uri PlayerServiceUri { get; set; }
        string PlaybackTicket { get; set; }
        string IdentityTicket { get; set; }
        string AuthTicket { get; set; }
        bool ShowCover { get; set; }
        /// <summary>
        /// Nullable, so null is a third state distinct from an explicit true or false.
        /// </summary>
        bool? AutoPlay { get; set; }
        int PlayFrom { get; set; }
        bool IsPopOut { get; set; }
        string LoginUrl { get; set; }
        bool NotAuthorized { get; set; }
        string IFrameTarget { get; set; }
        bool NotAvailable { get; set; }
        bool ConnectionLimitExceeded { get; set; }
        bool PollForSlideUpdates { get; set; }
        event EventHandler UseFullScreenViewChanged;
        bool UseFullScreenView { get; set; }
        bool AllowFullScreen { get; set; }
        bool InteractivityEnabled { get; set; }
        bool CanPopOut { get; set; }
        Uri HelpUri { get; set; }
        bool EnableScriptApi { get; set; }
        bool ReportAsEmbedded { get; set; }
        bool BookmarksEnabled { get; set; }
    }
}
