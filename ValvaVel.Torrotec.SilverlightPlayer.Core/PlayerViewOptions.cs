/*
 * Holds the player's display settings: image settings for the default, waiting and ended slides
 * and the video thumbnail, slide and video aspect ratios, a xap name and a search switch. Each
 * property carries a ViewOption attribute with its key and category, and each setter reports
 * changes through the inherited NotifyChange using the property's name. All properties are
 * virtual, so subclasses can override them.
 */
using ValvaVel.Silverlight.Core;
using System.Windows;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class PlayerViewOptions : ViewOptions
    {
        /// <summary>
        /// 4.0 / 3 forces floating-point division, giving about 1.333; integer 4 / 3 would yield 1.
        /// </summary>
        private double slideAspect = 4.0 / 3;
        private double videoAspect = 4.0 / 3;
        private string defaultSlide;
        private string waitingForPresentationSlide;
        private string presentationEndedSlide;
        private string videoThumb;
        /// <summary>
        /// Search is on and the xap name is "standard" unless they are assigned.
        /// </summary>
        private string xapName = "standard";
        private bool enableSearch = true;

        [ViewOption("DefaultSlide", ViewOptionAttribute.OptionCategory.Image)]
        public virtual string DefaultSlide
        {
            get { return defaultSlide; }
            set
            {
                // Notifies only on a real change; string != compares content, so assigning an
                // equal string raises nothing.
                if (defaultSlide != value)
                {
                    defaultSlide = value;
                    NotifyChange("DefaultSlide");
                }
            }
        }

        [ViewOption("WaitingForPresentationSlide", ViewOptionAttribute.OptionCategory.Image)]
        public virtual string WaitingForPresentationSlide
        {
            get { return waitingForPresentationSlide; }
            set
            {
                if (waitingForPresentationSlide != value)
                {
                    waitingForPresentationSlide = value;
                    NotifyChange("WaitingForPresentationSlide");
                }
            }
        }

        [ViewOption("PresentationEndedSlide", ViewOptionAttribute.OptionCategory.Image)]
        public virtual string PresentationEndedSlide
        {
            get { return presentationEndedSlide; }
            set
            {
                if (presentationEndedSlide != value)
                {
                    presentationEndedSlide = value;
                    NotifyChange("PresentationEndedSlide");
                }
            }
        }

        [ViewOption("VideoThumb", ViewOptionAttribute.OptionCategory.Image)]
        public virtual string VideoThumb
        {
            get { return videoThumb; }
            set
            {
                if (videoThumb != value)
                {
                    videoThumb = value;
                    NotifyChange("VideoThumb");
                }
            }
        }

        [ViewOption("SlideAspect", ViewOptionAttribute.OptionCategory.AspectRatio)]
        public virtual double SlideAspect
        {
            get { return slideAspect; }
            set
            {
                // Doubles compare exactly, so setting 1.3333 when the value is 4.0 / 3 counts as a
                // change and notifies.
                if (slideAspect != value)
                {
                    slideAspect = value;
                    NotifyChange("SlideAspect");
                }
            }
        }

        [ViewOption("VideoAspect", ViewOptionAttribute.OptionCategory.AspectRatio)]
        public virtual double VideoAspect
        {
            get { return videoAspect; }
            set
            {
                if (videoAspect != value)
                {
                    videoAspect = value;
                    NotifyChange("VideoAspect");
                }
            }
        }

        [ViewOption("XapName", ViewOptionAttribute.OptionCategory.Uri)]
        public virtual string XapName
        {
            get { return xapName; }
            // Unlike the earlier setters, this one notifies on every assignment, even when the
            // value is unchanged.
            set { xapName = value; NotifyChange("XapName"); }
        }

        [ViewOption("EnableSearch", ViewOptionAttribute.OptionCategory.Boolean)]
        public virtual bool EnableSearch
        {
            get { return enableSearch; }
            // Also notifies on every assignment, so setting true twice raises two notifications.
            set { enableSearch = value; NotifyChange("EnableSearch"); }
        }
    }
}
