/*
 * One shared localizable resource set, reached only through Instance since the constructor is
 * private, holding the single audio meter range string.
 */
using ValvaVel.Silverlight.Core.Localization;

namespace ValvaVel.Silverlight.Controls
{
    public class StaticStrings : LocalizableResourcesBase
    {
        private static readonly StaticStrings staticStringsField = new StaticStrings();
        public static StaticStrings Instance
        {
            get
            {
                return staticStringsField;
            }
        }

        private StaticStrings()
        {
        }

        [LocalizableString]
        public string AudioMeterDbRange { get; set; }
    }
}
