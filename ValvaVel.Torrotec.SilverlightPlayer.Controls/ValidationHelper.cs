/*
 * Static string checks: blank detection that treats null, empty and whitespace-only text alike, a
 * case-insensitive email pattern test, and null-to-empty conversion.
 */
using System.Text.RegularExpressions;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
	public class ValidationHelper
	{
		public static bool IsBlank(string text)
		{
			if (text == null)
				return true;
			return string.IsNullOrEmpty(text.Trim());
		}

		public static bool IsValidEmailAddress(string text)
		{
			return Regex.IsMatch(text, @"^[A-Z0-9.'_%+-]+@(?:[A-Z0-9-]+\.)+[A-Z]{2,4}$", RegexOptions.IgnoreCase);
		}

		public static string NullToEmptyString(string input)
		{
			return (input == null) ? string.Empty : input;
		}
	}
}
