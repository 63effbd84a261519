/*
 * Declares how slide and thumbnail URIs are built from a manifest and a slide index.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface ISlideUriStrategy
    {
        Uri GetSlideUriFromIndex(Manifest manifest, int index);
        Uri GetThumbnailUriFromIndex(Manifest manifest, int index, int width, int height);
    }
}
