/*
 * Declares a slide with title, content, time and image links; being comparable to other slides
 * lets slide lists be sorted.
 */
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public interface ISlide : IComparable<ISlide>
    {
        string Title { get; set; }
        string Content { get; set; }
        double Time { get; set; }
        Uri ImageUri { get; }
        Uri ThumbnailUri(int width, int height);
        Uri CacheFriendlyThumbnailUri(double desiredHeight, double aspectRatio);
    }
}
