/*
 * Describes the arguments a player URL can carry, with each WebArgument property filled by name
 * from web arguments: ids, tickets, user, manifest, start position, duration and display flags.
 */
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class SilverlightUrlRequest
    {
        [WebArgument]
        public string Id { get; set; }

        /// <summary>
        /// Peid is write-only and only stores its value into Id, so an argument under this name
        /// fills the same property as Id.
        /// </summary>
        [WebArgumentReadOnly]
        public string Peid
        {
            set { Id = value; }
            // intentionally don't provide a getter
        }

        [WebArgument]
        public string IdentityTicket { get; set; }

        [WebArgument]
        public string PlaybackTicket { get; set; }

        [WebArgument]
        public string PlayerId { get; set; }

        [WebArgument]
        public string Player { get; set; }

        [WebArgument]
        public string AuthTicket { get; set; }

        [WebArgument]
        public string User { get; set; }

        [WebArgument]
        public string Manifest { get; set; }

        [WebArgument]
        public int PlayFrom { get; set; }

        [WebArgument]
        public int Duration { get; set; }

        /// <summary>
        /// This is nullable, as is Embedded, so "not given" can be told apart from an explicit
        /// false.
        /// </summary>
        [WebArgument]
        public bool? AutoStart { get; set; }

        [WebArgument]
        public bool ShowCover { get; set; }

        [WebArgument]
        public bool? Embedded { get; set; }

        [WebArgument]
        public string IFrameTarget { get; set; }

        [WebArgument]
        public string Mode { get; set; }

        [WebArgument]
        public bool PopOut { get; set; }
    }
}
