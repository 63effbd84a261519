using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    /// <summary>
    /// The presentation manifest: metadata, play status, media streams, slides, transcript,
    /// chapters and the interactivity settings of one presentation. Its XML is read with
    /// XmlSerializer, so the element names are the property names below:
    /// <code>
    /// &lt;Manifest&gt;
    ///   &lt;Id&gt;…&lt;/Id&gt; &lt;PlayStatus&gt;OnDemand&lt;/PlayStatus&gt; &lt;Duration&gt;seconds&lt;/Duration&gt;
    ///   &lt;MetaData&gt;&lt;Title&gt;…&lt;/Title&gt;&lt;Presenters&gt;&lt;Presenter&gt;…&lt;/Presenter&gt;&lt;/Presenters&gt;…&lt;/MetaData&gt;
    ///   &lt;VideoStreams&gt;&lt;VideoStream&gt;&lt;MimeType&gt;…&lt;/MimeType&gt;&lt;Location&gt;…&lt;/Location&gt;&lt;/VideoStream&gt;&lt;/VideoStreams&gt;
    ///   &lt;Slides&gt;&lt;Slide Time="0" Title="…" Uri="…"&gt;slide text&lt;/Slide&gt;&lt;/Slides&gt;
    ///   &lt;Transcript&gt;&lt;TranscriptEvent Time="1.5"&gt;caption&lt;/TranscriptEvent&gt;&lt;/Transcript&gt;
    ///   &lt;Chapters&gt;&lt;Chapter Time="0" Title="…" /&gt;&lt;/Chapters&gt;
    /// &lt;/Manifest&gt;
    /// </code>
    /// A slide without a Uri is index-based: its address is built by the slide URI strategy from
    /// its position in the list.
    /// </summary>
    [XmlRoot("Manifest")]
    public class Manifest
    {
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Manifest));
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// A new manifest has empty metadata and empty lists.
        /// </summary>
        public Manifest()
        {
            this.MetaData = new PresentationMetaData();
            this.VideoStreams = new List<VideoStream>();
            this.XmlSlides = new List<XmlSlide>();
            this.Slides = new List<ISlide>();
            this.Transcript = new List<TranscriptEvent>();
            this.Chapters = new List<Chapter>();
        }

        #region Presentation

        public string Id { get; set; }

        public PresentationMetaData MetaData { get; set; }

        public PresentationPlayStatus PlayStatus { get; set; }

        /// <summary>
        /// Gets or sets the length of the presentation, in seconds.
        /// </summary>
        public double Duration { get; set; }

        [XmlArray("VideoStreams")]
        [XmlArrayItem("VideoStream")]
        public List<VideoStream> VideoStreams { get; set; }

        /// <summary>
        /// Gets or sets the captions, in time order once read.
        /// </summary>
        [XmlArray("Transcript")]
        [XmlArrayItem("TranscriptEvent")]
        public List<TranscriptEvent> Transcript { get; set; }

        [XmlArray("Chapters")]
        [XmlArrayItem("Chapter")]
        public List<Chapter> Chapters { get; set; }

        /// <summary>
        /// Gets or sets the difference between this machine's clock and the server's
        /// (local minus server), so server times can be moved onto the local clock.
        /// </summary>
        [XmlIgnore]
        public TimeSpan ServerClockSkew { get; set; }

        #endregion

        #region Slides

        /// <summary>
        /// Gets or sets the slides as the XML holds them, in document order; Deserialize turns
        /// them into Slides.
        /// </summary>
        [XmlArray("Slides")]
        [XmlArrayItem("Slide")]
        public List<XmlSlide> XmlSlides { get; set; }

        /// <summary>
        /// Gets the slides in time order.
        /// </summary>
        [XmlIgnore]
        public List<ISlide> Slides { get; private set; }

        public bool HasSlideContent { get; set; }

        /// <summary>
        /// Gets or sets the format of a slide's file name, filled with its one-based number, for
        /// example "slide_{0:0000}_full.jpg".
        /// </summary>
        public string SlideUriFormat { get; set; }

        /// <summary>
        /// Gets or sets the address under which the presentation's files lie.
        /// </summary>
        public string PresentationDataUrl { get; set; }

        /// <summary>
        /// Gets or sets whether slides can be fetched without a playback ticket.
        /// </summary>
        public bool AnonymousAccessAllowed { get; set; }

        /// <summary>
        /// Gets or sets the playback ticket that slide addresses carry.
        /// </summary>
        [XmlIgnore]
        public string SlidePlaybackTicketId { get; set; }

        [XmlIgnore]
        public ISlideUriStrategy SlideUriStrategy { get; set; }

        /// <summary>
        /// Adds the index-based slide that a live broadcast has just shown. A slide with the same
        /// index is replaced, so an event seen twice adds one slide.
        /// </summary>
        /// <param name="index">The zero-based number of the slide.</param>
        /// <param name="timeSeconds">The time at which it is shown, in seconds.</param>
        public void InsertSlide(int index, double timeSeconds)
        {
            this.Slides.RemoveAll(s => s is IndexBasedSlide && ((IndexBasedSlide)s).Index == index);

            var slide = new IndexBasedSlide(index, this.GetSlideUri, this.GetThumbnailUri) { Time = timeSeconds };
            // After any slide at or before the same time, so the list stays in time order.
            int position = this.Slides.FindLastIndex(s => s.Time <= slide.Time) + 1;
            this.Slides.Insert(position, slide);
        }

        private Uri GetSlideUri(int index)
        {
            return this.SlideUriStrategy.GetSlideUriFromIndex(this, index);
        }

        private Uri GetThumbnailUri(int index, int width, int height)
        {
            return this.SlideUriStrategy.GetThumbnailUriFromIndex(this, index, width, height);
        }

        #endregion

        #region Interactivity

        public bool PollingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the address of the polls page, relative to the server root or absolute.
        /// </summary>
        public string PollingLocation { get; set; }

        public bool ForumEnabled { get; set; }

        public bool SharingEnabled { get; set; }

        public bool SearchPresentationTextOnServer { get; set; }

        #endregion

        #region Reading

        /// <summary>
        /// Reads a manifest from its XML.
        /// </summary>
        /// <param name="stream">The manifest XML.</param>
        /// <param name="playbackTicket">The ticket that slide addresses carry.</param>
        /// <param name="slideUriStrategy">Builds the addresses of index-based slides.</param>
        /// <exception cref="InvalidOperationException">The XML is not a manifest.</exception>
        public static Manifest Deserialize(Stream stream, string playbackTicket, ISlideUriStrategy slideUriStrategy)
        {
            var manifest = (Manifest)serializer.Deserialize(stream);
            manifest.SlidePlaybackTicketId = playbackTicket;
            manifest.SlideUriStrategy = slideUriStrategy;

            // The index is the slide's place in the document, taken before sorting by time.
            manifest.Slides = manifest.XmlSlides
                .Select((xmlSlide, index) => xmlSlide.ConvertToSlide(index, manifest.GetSlideUri, manifest.GetThumbnailUri))
                .OrderBy(slide => slide.Time)
                .ToList();

            manifest.Transcript.ForEach(transcriptEvent => transcriptEvent.FormatText());
            manifest.Transcript = manifest.Transcript.OrderBy(transcriptEvent => transcriptEvent.Time).ToList();
            return manifest;
        }

        /// <summary>
        /// Fetches and reads a manifest over HTTP. The callback gets the error or the manifest, on
        /// the caller's dispatcher. The server's Date header sets ServerClockSkew.
        /// </summary>
        public static void OpenReadAsync(Uri uri, string playbackTicket, ISlideUriStrategy slideUriStrategy, Action<Exception, Manifest> callback)
        {
            var context = SynchronizationContext.Current;
            httpClient.GetAsync(uri).ContinueWith(task =>
            {
                Exception error = null;
                byte[] content = null;
                TimeSpan skew = TimeSpan.Zero;
                try
                {
                    using (var response = task.Result)
                    {
                        response.EnsureSuccessStatusCode();
                        content = response.Content.ReadAsByteArrayAsync().Result;
                        if (response.Headers.Date.HasValue)
                        {
                            skew = DateTimeOffset.UtcNow - response.Headers.Date.Value;
                        }
                    }
                }
                catch (AggregateException ex)
                {
                    error = ex.InnerException;
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                Post(context, () =>
                {
                    Manifest manifest = null;
                    if (error == null)
                    {
                        try
                        {
                            manifest = Deserialize(new MemoryStream(content), playbackTicket, slideUriStrategy);
                            manifest.ServerClockSkew = skew;
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    }

                    callback(error, manifest);
                });
            });
        }

        /// <summary>
        /// Runs the action on the captured context, else on the root visual's dispatcher.
        /// </summary>
        private static void Post(SynchronizationContext context, Action action)
        {
            if (context != null)
            {
                context.Post(state => action(), null);
            }
            else if (Application.Current != null && Application.Current.RootVisual != null)
            {
                Application.Current.RootVisual.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        #endregion
    }
}
