/*
 * Holds the player's startup settings, filled by name from the host init parameters by
 * WebArgumentFactory.GetValues in PlayerApplicationHelper and then copied onto the
 * PlayerApplication.
 */
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class TorrotecPlayerArguments
    {
        [WebArgument]
        public string Id { get; set; }

        [WebArgument]
        public string PlayerId { get; set; }

        [WebArgument]
        public string UrlReferrer { get; set; }

        /// <summary>
        /// Manifest, and PlayerService below, are resolved against the server root, so they can be
        /// relative.
        /// </summary>
        [WebArgument]
        public string Manifest { get; set; }

        [WebArgument]
        public string PlayerService { get; set; }

        [WebArgument]
        public string PlaybackTicket { get; set; }

        [WebArgument]
        public string IdentityTicket { get; set; }

        [WebArgument]
        public bool ShowCover { get; set; }

        /// <summary>
        /// When this is left null, PlayerApplicationHelper replaces it with the inverse of
        /// IsEmbedded.
        /// </summary>
        [WebArgument]
        public bool? AutoStart { get; set; }

        /// <summary>
        /// In milliseconds; -1 when not given, so the player resumes from the bookmark.
        /// </summary>
        [WebArgument]
        public int PlayFrom { get; set; } = -1;

        /// <summary>
        /// This is copied to the player as ClipDuration.
        /// </summary>
        [WebArgument]
        public int Duration { get; set; }

        [WebArgument]
        public bool IsEmbedded { get; set; }

        [WebArgument]
        public bool IsStandAlone { get; set; }
        
        [WebArgument]
        public bool IsPopOut { get; set; }

        /// <summary>
        /// If both IsSkinPreview and IsStandAlone are set, skin preview decides the data and
        /// reporting strategies.
        /// </summary>
        [WebArgument]
        public bool IsSkinPreview { get; set; }

        [WebArgument]
        public string LoginUrl { get; set; }

        [WebArgument]
        public bool NotAuthorized { get; set; }

        [WebArgument]
        public string IFrameTarget { get; set; }

        [WebArgument]
        public bool NotAvailable { get; set; }

        [WebArgument]
        public bool ConnectionLimitExceeded { get; set; }

        [WebArgument]
        public bool PollForSlideUpdates { get; set; }

        [WebArgument]
        public int InactivityTimeout { get; set; }

        /// <summary>
        /// A null or empty value makes the player use its built-in help page path.
        /// </summary>
        [WebArgument]
        public string HelpUrl { get; set; }
    }
}
