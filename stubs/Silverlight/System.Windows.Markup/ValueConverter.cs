// Stand-in for Silverlight's XAML type converters (System.Windows.Markup): turns the text of a XAML
// attribute into the property's type (numbers, enums, TimeSpan, Uri, Thickness, CornerRadius, Point,
// Size, Rect, GridLength, Duration, KeyTime, RepeatBehavior, colours and brushes, images, fonts,
// cursors, property paths, types), and coerces values given to SetValue or by a binding.
// Geometry mini-language is not supported.
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace System.Windows.Markup
{
    internal static class ValueConverter
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>Converts <paramref name="value"/> to <paramref name="type"/>; throws when there is no conversion.</summary>
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text)
                return FromString(text.Trim(), type);
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (type.IsEnum && value.GetType().IsPrimitive)
                return Enum.ToObject(type, value);
            if (value is IConvertible && type.IsPrimitive)
                return Convert.ChangeType(value, type, Invariant);
            if (value is Color color && type.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush(color);
            if (value is Uri uri && type.IsAssignableFrom(typeof(BitmapImage)))
                return new BitmapImage(uri);
            if (value is TimeSpan span)
            {
                if (type == typeof(Duration)) return new Duration(span);
                if (type == typeof(KeyTime)) return KeyTime.FromTimeSpan(span);
            }
            throw new ArgumentException("Cannot convert a value of type " + value.GetType() + " to " + type + ".");
        }

        static object FromString(string text, Type type)
        {
            if (type == typeof(object) || type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(double) || type == typeof(float))
                return Convert.ChangeType(ParseDouble(text), type, Invariant);
            if (type == typeof(bool))
                return bool.Parse(text);
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(text, type, Invariant);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, Invariant);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(Type))
                return XamlTypes.ResolvePresentation(text) ?? throw new FormatException("Unknown type '" + text + "'.");
            if (type == typeof(Thickness))
            {
                double[] n = Numbers(text, 1, 2, 4);
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(CornerRadius))
            {
                double[] n = Numbers(text, 1, 4);
                return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(Point))
            {
                double[] n = Numbers(text, 2);
                return new Point(n[0], n[1]);
            }
            if (type == typeof(Size))
            {
                double[] n = Numbers(text, 2);
                return new Size(n[0], n[1]);
            }
            if (type == typeof(Rect))
            {
                double[] n = Numbers(text, 4);
                return new Rect(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                    return GridLength.Auto;
                if (text.EndsWith("*"))
                    return new GridLength(text.Length == 1 ? 1 : ParseDouble(text.Substring(0, text.Length - 1)), GridUnitType.Star);
                return new GridLength(ParseDouble(text));
            }
            if (type == typeof(Duration))
            {
                if (text.Equals("Automatic", StringComparison.OrdinalIgnoreCase)) return Duration.Automatic;
                if (text.Equals("Forever", StringComparison.OrdinalIgnoreCase)) return Duration.Forever;
                return new Duration(TimeSpan.Parse(text, Invariant));
            }
            if (type == typeof(KeyTime))
                return KeyTime.FromTimeSpan(TimeSpan.Parse(text, Invariant));
            if (type == typeof(RepeatBehavior))
            {
                if (text.Equals("Forever", StringComparison.OrdinalIgnoreCase))
                    return RepeatBehavior.Forever;
                if (text.EndsWith("x", StringComparison.OrdinalIgnoreCase))
                    return new RepeatBehavior(ParseDouble(text.Substring(0, text.Length - 1)));
                return new RepeatBehavior(TimeSpan.Parse(text, Invariant));
            }
            if (type == typeof(Color))
                return ParseColor(text);
            if (type.IsAssignableFrom(typeof(SolidColorBrush)))
                return new SolidColorBrush(ParseColor(text));
            if (type.IsAssignableFrom(typeof(BitmapImage)))
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(FontWeight))
                return Named(typeof(FontWeights), text, type);
            if (type == typeof(FontFamily))
                return new FontFamily(text);
            // Only the names this stub's Cursors holds (Arrow, Hand, None) convert. Silverlight's
            // Cursors also has IBeam, Wait, SizeNS, SizeWE, Eraser and Stylus, which throw
            // FormatException here.
            if (type == typeof(Cursor))
                return Named(typeof(Cursors), text, type);
            if (type == typeof(PropertyPath))
                return new PropertyPath(text);
            // A type with its own TypeConverter attribute gets no conversion here and throws,
            // where Silverlight's parser would use that converter.
            throw new NotSupportedException("XAML text '" + text + "' cannot be converted to " + type + ".");
        }

        static double ParseDouble(string text)
        {
            if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                return double.NaN;
            return double.Parse(text, NumberStyles.Float, Invariant);
        }

        static double[] Numbers(string text, params int[] counts)
        {
            double[] numbers = text.Split(new[] { ',', ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseDouble).ToArray();
            if (!counts.Contains(numbers.Length))
                throw new FormatException("'" + text + "' does not have " + string.Join(" or ", counts) + " numbers.");
            return numbers;
        }

        /// <summary>A static property of <paramref name="holder"/> (FontWeights.Bold, Cursors.Hand).</summary>
        static object Named(Type holder, string text, Type type)
        {
            PropertyInfo info = holder.GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (info == null || info.PropertyType != type)
                throw new FormatException("'" + text + "' is not a " + type.Name + ".");
            return info.GetValue(null);
        }

        /// <summary>#AARRGGBB, #RRGGBB, #ARGB, #RGB or a colour name (White, Transparent, CornflowerBlue).</summary>
        internal static Color ParseColor(string text)
        {
            if (text.StartsWith("#"))
            {
                string hex = text.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6)
                    hex = "FF" + hex;
                if (hex.Length == 8 && uint.TryParse(hex, NumberStyles.HexNumber, Invariant, out uint argb))
                    return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            else
            {
                // Any name System.Drawing knows passes here, system colours such as Control or
                // Window included, though those are not among the colour names Silverlight's XAML
                // accepts.
                var known = System.Drawing.Color.FromName(text);
                if (known.IsKnownColor)
                    return Color.FromArgb(known.A, known.R, known.G, known.B);
            }
            throw new FormatException("'" + text + "' is not a colour.");
        }
    }
}
