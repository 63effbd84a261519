using System;
using System.Collections.Generic;
using System.Text;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// Reads and writes URL query strings.
    /// </summary>
    public static class HttpExtensions
    {
        /// <summary>
        /// Parses "?a=1&amp;b=x%20y" (the leading '?' is optional) into a=1 and b="x y". Keys and
        /// values are decoded, '+' reads as a space, a key without '=' gets an empty value and a
        /// repeated key keeps its last value. The dictionary can be changed by the caller.
        /// </summary>
        public static IDictionary<string, string> ParseQueryString(this string query)
        {
            var parameters = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(query))
                return parameters;

            if (query[0] == '?')
                query = query.Substring(1);

            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                    continue;

                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                parameters[Decode(key)] = Decode(value);
            }
            return parameters;
        }

        /// <summary>
        /// Builds "a=1&amp;b=x%20y" from the pairs, in their order, with keys and values encoded
        /// and no leading '?' (UriBuilder.Query adds it). A null value is written as empty.
        /// </summary>
        public static string ToQueryString(this IDictionary<string, string> parameters)
        {
            var query = new StringBuilder();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                if (query.Length > 0)
                    query.Append('&');
                query.Append(Uri.EscapeDataString(parameter.Key));
                query.Append('=');
                query.Append(Uri.EscapeDataString(parameter.Value ?? string.Empty));
            }
            return query.ToString();
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
