/*
 * Holds the settings for the full-screen player view, each as a virtual property tagged with a
 * ViewOption attribute that gives its option key and category. Every setter stores a new value
 * only when it differs from the current one, and then calls NotifyChange with the same key.
 * Strings start empty and flags start true. Setting PipPosition also derives VideoPosition and
 * FullInitialLayout from the chosen corner and the current PrimaryContent, so PrimaryContent has
 * to be set first for that derivation to use it.
 */
using ValvaVel.Torrotec.SilverlightPlayer.Controls.StageControl;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    public class FullScreenPlayerOptions : PlayerViewOptions
    {
        /// <summary>
        /// The string options start empty rather than null, so an option that is never set reads
        /// back as an empty string.
        /// </summary>
        string banner = string.Empty;
        string bannerUri = string.Empty;
        string defaultPresenterImage = string.Empty;
        /// <summary>
        /// The enum-typed options keep their enum's zero value until a setter assigns them.
        /// </summary>
        RightOrLeft videoPosition;
        /// <summary>
        /// These flags default to true, so the features they guard stay on unless an option turns
        /// them off.
        /// </summary>
        bool enableReflection = true;
        bool enableMibenexBranding = true;
        bool enablePresentationInfo = true;
        ViewLayout initialLayout;
        ContentArea primaryContent;
        bool allowLayoutAdjustment = true;
        bool showSlideNavigation = true;
        PipPosition pipPosition;

        /// <summary>
        /// The attribute key, the property name and the NotifyChange argument are the same string,
        /// so renaming one means renaming all three.
        /// </summary>
        [ViewOption("FullScreenBannerUri", ViewOptionAttribute.OptionCategory.Uri)]
        public virtual string FullScreenBannerUri
        {
            get
            {
                return bannerUri;
            }
            set
            {
                // The equality check stops repeated assignments of the same value from raising
                // change notifications; != on strings compares the text by value.
                if (bannerUri != value)
                {
                    bannerUri = value;
                    NotifyChange("FullScreenBannerUri");
                }
            }
        }

        [ViewOption("FullScreenBanner", ViewOptionAttribute.OptionCategory.Image)]
        public virtual string FullScreenBanner
        {
            get
            {
                return banner;
            }
            set
            {
                if (banner != value)
                {
                    banner = value;
                    NotifyChange("FullScreenBanner");
                }
            }
        }

        [ViewOption("DefaultPresenterImage", ViewOptionAttribute.OptionCategory.Image)]
        public virtual string DefaultPresenterImage
        {
            get
            {
                return defaultPresenterImage;
            }
            set
            {
                if (defaultPresenterImage != value)
                {
                    defaultPresenterImage = value;
                    NotifyChange("DefaultPresenterImage");
                }
            }
        }

        /// <summary>
        /// PipPosition also writes this option, so a value set here can be overwritten by a later
        /// PipPosition assignment.
        /// </summary>
        [ViewOption("VideoPosition", ViewOptionAttribute.OptionCategory.Enumeration)]
        public virtual RightOrLeft VideoPosition
        {
            get { return videoPosition; }
            set
            {
                if (videoPosition != value)
                {
                    videoPosition = value;
                    NotifyChange("VideoPosition");
                }
            }
        }

        [ViewOption("EnableReflection", ViewOptionAttribute.OptionCategory.Boolean)]
        public virtual bool EnableReflection
        {
            get
            {
                return enableReflection;
            }
            set
            {
                if (enableReflection != value)
                {
                    enableReflection = value;
                    NotifyChange("EnableReflection");
                }
            }
        }

        [ViewOption("EnableMibenexBranding", ViewOptionAttribute.OptionCategory.Boolean)]
        public virtual bool EnableMibenexBranding
        {
            get
            {
                return enableMibenexBranding;
            }
            set
            {
                if (enableMibenexBranding != value)
                {
                    enableMibenexBranding = value;
                    NotifyChange("EnableMibenexBranding");
                }
            }
        }

        [ViewOption("EnablePresentationInfo", ViewOptionAttribute.OptionCategory.Boolean)]
        public virtual bool EnablePresentationInfo
        {
            get { return enablePresentationInfo; }
            set
            {
                if (enablePresentationInfo != value)
                {
                    enablePresentationInfo = value;
                    NotifyChange("EnablePresentationInfo");
                }
            }
        }

        /// <summary>
        /// PipPosition also writes this option, setting PresenterOnly for Off and Dual for every
        /// other position.
        /// </summary>
        [ViewOption("FullInitialLayout", ViewOptionAttribute.OptionCategory.Enumeration)]
        public virtual ViewLayout FullInitialLayout
        {
            get { return initialLayout; }
            set
            {
                if (initialLayout != value)
                {
                    initialLayout = value;
                    NotifyChange("FullInitialLayout");
                }
            }
        }

        [ViewOption("PrimaryContent", ViewOptionAttribute.OptionCategory.Enumeration)]
        public virtual ContentArea PrimaryContent
        {
            get { return primaryContent; }
            set
            {
                if (primaryContent != value)
                {
                    primaryContent = value;
                    NotifyChange("PrimaryContent");
                }
            }
        }

        [ViewOption("AllowLayoutAdjustment", ViewOptionAttribute.OptionCategory.Boolean)]
        public virtual bool AllowLayoutAdjustment
        {
            get { return allowLayoutAdjustment; }
            set
            {
                if (allowLayoutAdjustment != value)
                {
                    allowLayoutAdjustment = value;
                    NotifyChange("AllowLayoutAdjustment");
                }
            }
        }

        [ViewOption("ShowSlideNavigation", ViewOptionAttribute.OptionCategory.Boolean)]
        public virtual bool ShowSlideNavigation
        {
            get { return showSlideNavigation; }
            set
            {
                if (showSlideNavigation != value)
                {
                    showSlideNavigation = value;
                    NotifyChange("ShowSlideNavigation");
                }
            }
        }

        [ViewOption("PipPosition", ViewOptionAttribute.OptionCategory.Enumeration)]
        public virtual PipPosition PipPosition
        {
            get { return pipPosition; }
            set
            {
                // Only the assignment and the notification depend on the value changing; the
                // derivation below runs on every set, so assigning the same PipPosition again
                // recomputes VideoPosition and FullInitialLayout against the current
                // PrimaryContent.
                if (pipPosition != value)
                {
                    pipPosition = value;
                    NotifyChange("PipPosition");
                }

                // UpperLeft and LowerLeft map to Left; every other value maps to Right, Off
                // included.
                RightOrLeft position = pipPosition == PipPosition.LowerLeft || pipPosition == PipPosition.UpperLeft ? RightOrLeft.Left : RightOrLeft.Right;

                // When media is the primary content the video goes on the picture-in-picture side;
                // otherwise it goes on the opposite side. For example, UpperLeft with non-media
                // primary content gives position Left and then VideoPosition Right.
                if (PrimaryContent == ContentArea.Media)
                {
                    // This goes through the virtual property, so the VideoPosition setter only
                    // notifies when the side actually changes.
                    VideoPosition = position;
                }
                else
                {
                    VideoPosition = position == RightOrLeft.Right ? RightOrLeft.Left : RightOrLeft.Right;
                }

                // Off gives PresenterOnly; any other position gives Dual.
                FullInitialLayout = pipPosition == PipPosition.Off ? ViewLayout.PresenterOnly : ViewLayout.Dual;
            }
        }
    }
}
