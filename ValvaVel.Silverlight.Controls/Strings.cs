/*
 * Groups localizable strings by control: the root set creates one nested set for the popup volume
 * control and one for the audio meter, each passing its own name to the LocalizableResourcesBase
 * constructor.
 */
using ValvaVel.Silverlight.Core.Localization;
namespace ValvaVel.Silverlight.Controls
{
    public class Strings : LocalizableResourcesBase
    {
        /// <summary>
        /// Both nested sets are created here and their setters are private, so the properties are
        /// non-null from construction onward.
        /// </summary>
        public Strings()
        {
            PopupVolumeControl = new PopupVolumeControlStrings();
            AudioMeter = new AudioMeterStrings();
        }

        public PopupVolumeControlStrings PopupVolumeControl { get; private set; }

        public AudioMeterStrings AudioMeter { get; private set; }

        public class PopupVolumeControlStrings : LocalizableResourcesBase
        {
            public PopupVolumeControlStrings()
                : base("PopupVolumeControl")
            {
            }

            [LocalizableString]
            public string MuteToolTip { get; set; }

            [LocalizableString]
            public string UnMuteToolTip { get; set; }
        }

        public class AudioMeterStrings : LocalizableResourcesBase
        {
            public AudioMeterStrings()
                : base("AudioMeter")
            {
            }

            [LocalizableString]
            public string ResetClip { get; set; }
        }

    }
}
