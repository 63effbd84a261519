/*
 * Converts color text into Color values, and a Color back into hex text. TryParseColor trims and
 * lowercases the input. It then tries the rgb()/rgba() form, then the #RRGGBB[AA] form, then a
 * Colors property name, and returns the first success. Every parser sets the out value to
 * Colors.Black whenever it returns false. Parse failures inside a parser are caught and become a
 * false result rather than an exception.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace ValvaVel.Torrotec
{
    public static class ColorHelper
    {
        public static bool TryParseColor(string color, out Color parsedColor)
        {
            // The input must be non-null, because Trim is called on it before any check.
            color = color.Trim().ToLower();

            if (TryParseRgbaColor(color, out parsedColor))
            {
                return true;
            }
            if (TryParseHexRgbaColor(color, out parsedColor))
            {
                return true;
            }
            if (TryParseNamedColor(color, out parsedColor))
            {
                return true;
            }
            return false;
        }

        public static bool TryParseNamedColor(string colorText, out Color parsedColor)
        {
            parsedColor = Colors.Black;

            try
            {
                colorText = colorText.Trim().ToLower();

                // The match is case-insensitive because both sides are lowercased; for example
                // "DarkRed" and "darkred" both find Colors.DarkRed. Only public static properties
                // of type Color are considered.
                foreach (PropertyInfo propInfo in typeof(Colors).GetProperties(BindingFlags.Static | BindingFlags.Public))
                {
                    if (propInfo.PropertyType == typeof (Color) && propInfo.Name.ToLower() == colorText)
                    {
                        parsedColor = (Color) propInfo.GetValue(null, null);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            parsedColor = Colors.Black;
            return false;
        }

        public static Regex HexRgbaColorRegExp
        {
            // A new Regex is built on each access. The pattern is unanchored and needs exactly two
            // hex digits per component, so "#fff" fails and text around the match is ignored. For
            // "#1234567" the pattern reads R=12, G=34, B=56, and alpha stays unmatched because
            // only one digit follows.
            get { return new Regex(@"#(?<rComp>[a-f0-9]{2})(?<gComp>[a-f0-9]{2})(?<bComp>[a-f0-9]{2})(?<aComp>[a-f0-9]{2})?", RegexOptions.IgnoreCase); }
        }

        public static bool TryParseHexRgbaColor(string color, out Color parsedColor)
        {
            parsedColor = Colors.Black;
            var match = HexRgbaColorRegExp.Match(color);
            if (!match.Success)
            {
                return false;
            }

            try
            {
                string rComp = match.Groups["rComp"].Value;
                string gComp = match.Groups["gComp"].Value;
                string bComp = match.Groups["bComp"].Value;
                string aComp = match.Groups["aComp"].Value;

                // A missing alpha means fully opaque. For example "#ff8000" gives A=255, R=255,
                // G=128, B=0.
                if (string.IsNullOrWhiteSpace(aComp))
                {
                    aComp = "FF";
                }

                byte a = Convert.ToByte(aComp, 16);
                byte r = Convert.ToByte(rComp, 16);
                byte g = Convert.ToByte(gComp, 16);
                byte b = Convert.ToByte(bComp, 16);

                parsedColor = Color.FromArgb(a, r, g, b);
                return true;
            }
            catch (Exception)
            {
            }

            parsedColor = Colors.Black;
            return false;
        }

        public static Regex RgbaColorRegex
        {
            // Whitespace is allowed after "(" and after each comma, but not before a comma. Alpha
            // may be written "1", "0.5" or ".5".
            get { return new Regex(@"rgba?\(\s*(?<rComp>\d+),\s*(?<gComp>\d+),\s*(?<bComp>\d+)(,\s*(?<aComp>\d?\.?\d+)\s*)?\)"); }
        }

        public static bool TryParseRgbaColor(string color, out Color parsedColor)
        {
            parsedColor = Colors.Black;
            var match = RgbaColorRegex.Match(color);
            if (!match.Success)
            {
                return false;
            }

            try
            {
                string rComp = match.Groups["rComp"].Value;
                string gComp = match.Groups["gComp"].Value;
                string bComp = match.Groups["bComp"].Value;
                string aComp = match.Groups["aComp"].Value;

                if (string.IsNullOrWhiteSpace(aComp))
                {
                    aComp = "1";
                }
                // Alpha is scaled from 0..1 to 0..255 and rounded down, so 0.5 gives 127.5, which
                // becomes 127, and 1 gives 255. An alpha of 2 (giving 510) or a component such as
                // 300 overflows Convert.ToByte, and the exception is caught as a false result.
                double floatingPointAlphaValue = Math.Floor(Convert.ToDouble(aComp, CultureInfo.InvariantCulture) * 255.0);
                byte a = Convert.ToByte(floatingPointAlphaValue);
                byte r = Convert.ToByte(rComp, 10);
                byte g = Convert.ToByte(gComp, 10);
                byte b = Convert.ToByte(bComp, 10);
                parsedColor = Color.FromArgb(a, r, g, b);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static string ToHexArgb(this Color color)
        {
            // Color.ToString writes alpha first, in the #AARRGGBB form.
            return color.ToString();
        }
    }
}
