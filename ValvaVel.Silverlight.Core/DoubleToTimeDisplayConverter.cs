using System;
using System.Globalization;
using System.Windows.Data;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// Shows a number of seconds as a playback time: "m:ss" under an hour, "h:mm:ss" from an hour
    /// on, for example 75 as "1:15" and 3725 as "1:02:05". Fractions of a second are dropped.
    /// </summary>
    public class DoubleToTimeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return SecondsToTimeString(0);
            return SecondsToTimeString(System.Convert.ToDouble(value, culture ?? CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads "s", "m:ss" or "h:mm:ss" back into seconds; other text gives 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double seconds = 0;
            string text = value as string;
            if (text != null)
            {
                foreach (string part in text.Trim().Split(':'))
                {
                    int number;
                    if (!int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                        return 0.0;
                    seconds = seconds * 60 + number;
                }
            }
            return seconds;
        }

        /// <summary>
        /// Negative, infinite or NaN values show as "0:00".
        /// </summary>
        public static string SecondsToTimeString(double seconds)
        {
            if (double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0)
                seconds = 0;

            long total = (long)Math.Floor(seconds);
            long hours = total / 3600;
            long minutes = (total / 60) % 60;
            long secs = total % 60;

            if (hours > 0)
                return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", hours, minutes, secs);
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", minutes, secs);
        }
    }
}
