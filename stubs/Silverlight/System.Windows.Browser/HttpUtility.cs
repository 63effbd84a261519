// Stand-in for Silverlight's HttpUtility (System.Windows.Browser): URL encoding as Silverlight does it
// (UTF-8; letters, digits and - _ . ! * ' ( ) kept; space as '+'; other bytes as lower-case %xx).
using System.Text;

namespace System.Windows.Browser
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            if (url == null)
                return null;
            var sb = new StringBuilder(url.Length);
            foreach (byte b in Encoding.UTF8.GetBytes(url))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0)
                    sb.Append(c);
                else if (c == ' ')
                    sb.Append('+');
                else
                    sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
