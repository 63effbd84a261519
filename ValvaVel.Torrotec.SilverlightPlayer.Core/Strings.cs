/*
 * Declares the player's localizable text as settable string properties on a
 * LocalizableResourcesBase subclass, each tagged with that base class's LocalizableString
 * attribute.
 */
using ValvaVel.Silverlight.Core.Localization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{

    public class Strings : LocalizableResourcesBase
    {
        /// <summary>
        /// A public parameterless constructor that chains to the base constructor, so the class can
        /// be created with no arguments, for example as a resource.
        /// </summary>
        public Strings()
            : base()
        {
        }

        [LocalizableResourcesBase.LocalizableString]
        public string OKButton { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string CloseButton { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string ErrorOverlayHeadline { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string ErrorOverlayBody { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string ErrorTitleGeneral { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string ErrorMediaElementUriSchemeMismatch { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string ErrorMediaFailure { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string DefaultIndexedSlideTitleFormat { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string PreviewPresentationDescription { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string PreviewPresenterName { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string PreviewTimeZoneAbbreviation { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string PreviewPresentationTitle { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string DefaultSlideTitle { get; set; }

        /// <summary>
        /// Text for media states; System.Windows.Media.MediaElementState has no ClipEnded member,
        /// so that entry has no enum counterpart.
        /// </summary>
        [LocalizableResourcesBase.LocalizableString]
        public string MediaStateOpening { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string MediaStateBuffering { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string MediaStatePlaying { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string MediaStateStopped { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string MediaStatePaused { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string MediaStateClosed { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string MediaStateClipEnded { get; set; }

        /// <summary>
        /// Text for the live play statuses, kept separate from the media element states above.
        /// </summary>
        [LocalizableResourcesBase.LocalizableString]
        public string LivePlayStatusLive { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string LivePlayStatusEnded { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string LivePlayStatusPaused { get; set; }

        [LocalizableResourcesBase.LocalizableString]
        public string LivePlayStatusWaiting { get; set; }
   }
}
