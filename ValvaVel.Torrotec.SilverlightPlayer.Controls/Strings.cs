using ValvaVel.Silverlight.Core.Localization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The texts of the player's controls, one section per control. Each section is a resource class
    /// of its own whose properties are loaded as "Section.Property" from this module's
    /// Localization/&lt;culture&gt;/ValvaVel.Torrotec.SilverlightPlayer.Controls.dll.resource.xml.
    /// </summary>
    public class Strings : LocalizableResourcesBase
    {
        public Strings()
        {
            AskControl = new AskControlStrings();
            CaptionSearchControl = new CaptionSearchControlStrings();
            CustomImageControl = new CustomImageControlStrings();
            LoginControl = new LoginControlStrings();
            ShareControl = new ShareControlStrings();
            SlideInspector = new SlideInspectorStrings();
            SmoothStreamingTrackIndicator = new SmoothStreamingTrackIndicatorStrings();
        }

        public AskControlStrings AskControl { get; private set; }

        public CaptionSearchControlStrings CaptionSearchControl { get; private set; }

        public CustomImageControlStrings CustomImageControl { get; private set; }

        public LoginControlStrings LoginControl { get; private set; }

        public ShareControlStrings ShareControl { get; private set; }

        public SlideInspectorStrings SlideInspector { get; private set; }

        public SmoothStreamingTrackIndicatorStrings SmoothStreamingTrackIndicator { get; private set; }

        public class AskControlStrings : LocalizableResourcesBase
        {
            public AskControlStrings()
                : base("AskControl")
            {
            }

            [LocalizableString]
            public string ValidationErrorName { get; set; }

            [LocalizableString]
            public string ValidationErrorEmail { get; set; }

            [LocalizableString]
            public string ValidationErrorSubject { get; set; }

            [LocalizableString]
            public string ValidationErrorQuestion { get; set; }

            [LocalizableString]
            public string ValidationErrorTime { get; set; }

            /// <summary>
            /// The first line of the error list.
            /// </summary>
            [LocalizableString]
            public string ValidationErrorsPreamble { get; set; }

            /// <summary>
            /// One line of the error list; {0} is the error.
            /// </summary>
            [LocalizableString]
            public string ValidationErrorsItemFormat { get; set; }

            [LocalizableString]
            public string UnknownErrorMessage { get; set; }
        }

        public class CaptionSearchControlStrings : LocalizableResourcesBase
        {
            public CaptionSearchControlStrings()
                : base("CaptionSearchControl")
            {
            }

            /// <summary>
            /// {0} is the query, shown highlighted.
            /// </summary>
            [LocalizableString]
            public string CurrentlySearching { get; set; }

            /// <summary>
            /// The result count texts: {0} is the count and {1} the query, shown highlighted.
            /// </summary>
            [LocalizableString]
            public string ResultCountFormatNone { get; set; }

            [LocalizableString]
            public string ResultCountFormatSingular { get; set; }

            [LocalizableString]
            public string ResultCountFormatPlural { get; set; }

            /// <summary>
            /// The type label of a caption (transcript) result.
            /// </summary>
            [LocalizableString]
            public string CaptionResult { get; set; }

            /// <summary>
            /// The type label of a slide text result.
            /// </summary>
            [LocalizableString]
            public string OcrTextResult { get; set; }

            /// <summary>
            /// The text shown for a slide text result in place of the recognised text.
            /// </summary>
            [LocalizableString]
            public string SlideSearchResult { get; set; }
        }

        public class CustomImageControlStrings : LocalizableResourcesBase
        {
            public CustomImageControlStrings()
                : base("CustomImageControl")
            {
            }

            [LocalizableString]
            public string CollapseToolTip { get; set; }

            [LocalizableString]
            public string ExpandToolTip { get; set; }
        }

        public class LoginControlStrings : LocalizableResourcesBase
        {
            public LoginControlStrings()
                : base("LoginControl")
            {
            }

            [LocalizableString]
            public string StatusSigningIn { get; set; }
        }

        public class ShareControlStrings : LocalizableResourcesBase
        {
            public ShareControlStrings()
                : base("ShareControl")
            {
            }

            [LocalizableString]
            public string ValidationErrorFrom { get; set; }

            [LocalizableString]
            public string ValidationErrorTo { get; set; }

            /// <summary>
            /// The bad address texts: {0} (and {1}) are the addresses.
            /// </summary>
            [LocalizableString]
            public string InvalidAddressFormatSingle { get; set; }

            [LocalizableString]
            public string InvalidAddressFormatDouble { get; set; }

            [LocalizableString]
            public string InvalidAddressFormatMany { get; set; }

            /// <summary>
            /// Joins the addresses of InvalidAddressFormatMany.
            /// </summary>
            [LocalizableString]
            public string InvalidAddressConnector { get; set; }

            [LocalizableString]
            public string ValidationErrorSubject { get; set; }

            [LocalizableString]
            public string ValidationErrorTimeParsing { get; set; }

            [LocalizableString]
            public string ValidationErrorTimeOutOfRange { get; set; }

            [LocalizableString]
            public string ValidationErrorMessage { get; set; }

            [LocalizableString]
            public string ValidationErrorsPreamble { get; set; }

            /// <summary>
            /// One line of the error list; {0} is the error.
            /// </summary>
            [LocalizableString]
            public string ValidationErrorsItemFormat { get; set; }

            [LocalizableString]
            public string UnknownErrorMessage { get; set; }
        }

        public class SlideInspectorStrings : LocalizableResourcesBase
        {
            public SlideInspectorStrings()
                : base("SlideInspector")
            {
            }

            /// <summary>
            /// {0} is the zoom in whole percent.
            /// </summary>
            [LocalizableString]
            public string ZoomPercentageFormat { get; set; }
        }

        public class SmoothStreamingTrackIndicatorStrings : LocalizableResourcesBase
        {
            public SmoothStreamingTrackIndicatorStrings()
                : base("SmoothStreamingTrackIndicator")
            {
            }

            /// <summary>
            /// {0} is the bit rate, formatted by MbpsFormat or KbpsFormat.
            /// </summary>
            [LocalizableString]
            public string VideoQualityToolTipFormat { get; set; }

            [LocalizableString]
            public string MbpsFormat { get; set; }

            [LocalizableString]
            public string KbpsFormat { get; set; }
        }
    }
}
