/*
 * XmlSlide is the XML form of a slide and converts in both directions. A slide without a stored
 * Uri becomes an IndexBasedSlide, whose image and thumbnail addresses are built on demand from its
 * index by caller-supplied delegates. Other slides become a Slide with a fixed ImageUri. Both
 * slide types order by Time, and SlideTimeExtensions compares times with a small tolerance instead
 * of exact equality.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class XmlSlide
    {
        public XmlSlide() {}

        public XmlSlide(ISlide slide)
        {
            Title = slide.Title;
            Content = slide.Content;
            Time = slide.Time;

            // An IndexBasedSlide stores no Uri, so converting back yields an IndexBasedSlide
            // again. An untitled one contributes its generated default title as Title.
            if (slide is IndexBasedSlide)
            {
                Uri = null;
            }
            else
                Uri = slide.ImageUri.ToString();
        }

        /// <summary>
        /// With DefaultValue(null), XmlSerializer omits the attribute when it is null; Time has no
        /// default and is always written.
        /// </summary>
        [XmlAttribute("Title"), DefaultValue(null)]
        public string Title { get; set;}

        [XmlText, DefaultValue(null)]
        public string Content { get; set;}

        [XmlAttribute("Time")]
        public double Time { get; set; }

        [XmlAttribute("Uri"), DefaultValue(null)]
        public string Uri { get; set;}

        /// <summary>
        /// The index is not part of the XML, so the caller supplies it along with the builders that
        /// turn it into addresses.
        /// </summary>
        public ISlide ConvertToSlide(int index, IndexBasedSlide.UriBuilder uriBuilder,
            IndexBasedSlide.ThumbnailUriBuilder thumbnailUriBuilder)
        {
            if (Uri == null)
            {
                return new IndexBasedSlide(index, uriBuilder, thumbnailUriBuilder)
                    {
                        Title = Title,
                        Content = Content,
                        Time = Time
                    };
            }

            return new Slide
                {
                    Title = Title,
                    Content = Content,
                    Time = Time,
                    ImageUri = new Uri(Uri, UriKind.RelativeOrAbsolute),
                };
        }
    }

    public class Slide : ISlide, IComparable<ISlide>
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public double Time { get; set; }

        public Uri ImageUri { get; set; }

        /// <summary>
        /// A fixed-address slide has no sized variants, so both thumbnail methods ignore their
        /// arguments and return the full image address.
        /// </summary>
        public Uri ThumbnailUri(int width, int height)
        {
            return ImageUri;
        }

        public Uri CacheFriendlyThumbnailUri(double height, double aspectRatio)
        {
            return ImageUri;
        }

        public int CompareTo(ISlide other)
        {
            return Time.CompareTo(other.Time);
        }
    }

    public class IndexBasedSlide : ISlide, IComparable<ISlide>
    {
        public delegate Uri UriBuilder(int index);

        public delegate Uri ThumbnailUriBuilder(int index, int width, int height);

        /// <summary>
        /// These are the only thumbnail heights requested through CacheFriendlyThumbnailUri, listed
        /// in ascending order so the first match is the smallest that fits.
        /// </summary>
        private static readonly int[] CacheFriendlySlideHeights = new[] { 64, 128, 256, 512 };
        private static Strings strings = new Strings();

        private int index;
        private string title;
        private UriBuilder uriBuilder;
        private ThumbnailUriBuilder thumbnailUriBuilder;

        public IndexBasedSlide(int index, UriBuilder uriBuilder, ThumbnailUriBuilder thumbnailUriBuilder)
        {
            this.index = index;
            this.uriBuilder = uriBuilder;
            this.thumbnailUriBuilder = thumbnailUriBuilder;
        }

        /// <summary>
        /// With no thumbnail builder, ThumbnailUri and CacheFriendlyThumbnailUri fall back to
        /// ImageUri.
        /// </summary>
        public IndexBasedSlide(int index, UriBuilder uriBuilder)
            : this(index, uriBuilder, null)
        {
        }

        public string Title
        {
            get 
            {
                // The default title shows a 1-based number, so index 0 is formatted with 1.
                if(string.IsNullOrEmpty(title))
                    return string.Format(strings.DefaultIndexedSlideTitleFormat, index + 1);

                return title;
            }
            set { title = value; }
        }

        public string Content { get; set;}

        public double Time { get; set; }

        public int Index { get { return index; } }

        public Uri ImageUri
        {
            // The address is rebuilt on every read from the index.
            get { return uriBuilder(index); }
        }

        public Uri ThumbnailUri(int width, int height)
        {
            if (thumbnailUriBuilder == null)
                return ImageUri;
            return thumbnailUriBuilder(index, width, height);
        }

        public Uri CacheFriendlyThumbnailUri(double height, double aspectRatio)
        {
            Size imageSize = GetCacheFriendlyImageSize(height, aspectRatio);
            // A zero width means the desired height exceeded every cached size, or the aspect
            // ratio was 0, so the full image is used.
            if (imageSize.Width > 0 && thumbnailUriBuilder != null)
                return thumbnailUriBuilder(index, (int)Math.Round(imageSize.Width), (int)Math.Round(imageSize.Height));
            return ImageUri;
        }

        private Size GetCacheFriendlyImageSize(double desiredHeight, double aspect)
        {
            foreach (int height in CacheFriendlySlideHeights)
            {
                // For example, a desired height of 100 with aspect 1.5 picks 128, giving 192 by
                // 128. A desired height of 600 matches nothing and yields 0 by 0.
                if (desiredHeight <= height)
                {
                    return new Size(height * aspect, height);
                }
            }
            return new Size(0, 0);
        }

        public int CompareTo(ISlide other)
        {
            return Time.CompareTo(other.Time);
        }
    }

    public static class SlideTimeExtensions
    {
        /// <summary>
        /// For example, a slide at 10.00000005 compared with 10 differs by 5e-8, which is within
        /// the threshold, so it counts as equal and neither after nor before.
        /// </summary>
        public const double EquivalencyThreshold = 0.0000001;

        public static bool IsTimeAfter(this ISlide slide, double otherTime)
        {
            // For finite times, exactly one of IsTimeAfter, IsTimeBefore and IsTimeEqualTo is
            // true; if either time is NaN, all three are false.
            return (slide.Time - otherTime) > EquivalencyThreshold;
        }

        public static bool IsTimeBefore(this ISlide slide, double otherTime)
        {
            return (otherTime - slide.Time) > EquivalencyThreshold;
        }

        public static bool IsTimeEqualTo(this ISlide slide, double otherTime)
        {
            return Math.Abs(otherTime - slide.Time) <= EquivalencyThreshold;
        }
    }
}
