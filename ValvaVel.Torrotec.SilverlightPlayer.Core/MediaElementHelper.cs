/*
 * Decides whether a URI points at a Smooth Streaming manifest: an absolute URI whose text contains
 * .ism/manifest or .isml/manifest, in any case.
 */
using System;
using System.Text.RegularExpressions;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public static class MediaElementHelper
    {
        public static bool IsSmoothStreamingSource(Uri source)
        {
            if (source == null)
                return false;

            return source.IsAbsoluteUri
                && Regex.IsMatch(source.AbsoluteUri, ".ism(l)?/manifest", RegexOptions.IgnoreCase);
        }
    }
}
