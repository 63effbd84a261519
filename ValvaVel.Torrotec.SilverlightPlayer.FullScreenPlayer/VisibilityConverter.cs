using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    /// <summary>
    /// Lets the view show its parts from view-model values: true, or a value whose name is the
    /// ConverterParameter (e.g. the InteractivityPanelState "Ask"), gives Visibility.Visible, or
    /// true for a bool target; any other value gives Collapsed or false. A parameter starting
    /// with "!" inverts the result ("!" alone inverts a bool).
    /// </summary>
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string expected = parameter as string ?? string.Empty;
            bool invert = expected.StartsWith("!");
            if (invert)
            {
                expected = expected.Substring(1);
            }

            bool match = expected.Length == 0
                ? value is bool && (bool)value
                : value != null && string.Equals(value.ToString(), expected, StringComparison.Ordinal);
            if (invert)
            {
                match = !match;
            }

            if (targetType == typeof(bool))
            {
                return match;
            }
            return match ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The view binds through this converter one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("VisibilityConverter converts one way only.");
        }
    }
}
