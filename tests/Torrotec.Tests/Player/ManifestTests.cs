/*
 * Reads the example manifest from Data/Manifest.xml into a Manifest, then checks slide order and
 * addresses, index-based slides, the cleaned transcript, the chapters, and inserting a live slide.
 * Each test reads the file afresh through ReadExample, so a change made by one test never reaches
 * another.
 */
using System;
using System.IO;
using System.Linq;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Player
{
    /// <summary>
    /// Reading the example manifest (Data/Manifest.xml) with the stand-alone slide addresses
    /// ("Content/" + the manifest's slide file name).
    /// </summary>
    public class ManifestTests
    {
        /// <summary>
        /// The path is relative to the working directory, so Data/Manifest.xml must be copied next
        /// to the test output.
        /// </summary>
        internal static Manifest ReadExample()
        {
            using (var stream = File.OpenRead(Path.Combine("Data", "Manifest.xml")))
            {
                return Manifest.Deserialize(stream, "ticket-1", new StandAloneSlideUriStrategy());
            }
        }

        [Fact]
        public void Slides_AreInTimeOrderAndKeepTheirOwnAddress()
        {
            Manifest manifest = ReadExample();

            // Slides come out sorted by time, whatever their order in the file.
            Assert.Equal(new[] { 0.0, 20.0, 45.0 }, manifest.Slides.Select(s => s.Time));
            Assert.Equal(new[] { "Welcome", "Agenda" }, manifest.Slides.Take(2).Select(s => s.Title));
            // A slide that names its own image keeps that absolute address unchanged by the slide
            // address strategy.
            Assert.Equal(new Uri("http://www.example.com/agenda.png"), manifest.Slides[1].ImageUri);
        }

        [Fact]
        public void IndexBasedSlides_TakeAddressAndTitleFromTheirPlaceInTheManifest()
        {
            Manifest manifest = ReadExample();

            // The third slide by time is the second of the document: slide number 2.
            var slide = Assert.IsType<IndexBasedSlide>(manifest.Slides[2]);
            // Index is zero-based: Index 1 is slide number 2, which gives the file name slide_0002
            // and the title "Slide 2".
            Assert.Equal(1, slide.Index);
            Assert.Equal("Content/slide_0002_full.jpg", slide.ImageUri.OriginalString);
            Assert.Equal("Slide 2", slide.Title);
            Assert.Equal("Revenue by region", slide.Content);
        }

        [Fact]
        public void Transcript_IsCleanedAndInTimeOrder()
        {
            Manifest manifest = ReadExample();

            // Transcript entries are sorted by time, as slides are.
            Assert.Equal(new[] { 2.0, 12.5 }, manifest.Transcript.Select(t => t.Time));
            // The expected text has an Environment.NewLine inside it, so the cleaned text carries
            // the platform line break at that point.
            Assert.Equal("Revenue rose by ten" + Environment.NewLine + "percent.", manifest.Transcript[1].Text);
        }

        [Fact]
        public void Chapters_AreReadWithTimeAndTitle()
        {
            Manifest manifest = ReadExample();

            // Each chapter time is joined to its title here, so whole seconds print without a
            // fraction, as in "40 Revenue".
            Assert.Equal(new[] { "0 Introduction", "40 Revenue" }, manifest.Chapters.Select(c => c.Time + " " + c.Title));
        }

        [Fact]
        public void InsertSlide_AddsALiveSlideInTimeOrderOnce()
        {
            Manifest manifest = ReadExample();

            // The same insert is made twice on purpose. The second call must not add a duplicate,
            // so four slides remain, not five.
            manifest.InsertSlide(5, 30);
            manifest.InsertSlide(5, 30);

            Assert.Equal(new[] { 0.0, 20.0, 30.0, 45.0 }, manifest.Slides.Select(s => s.Time));
            // The live slide at 30 s falls between 20 and 45, at position 2. Its number 5 maps to
            // slide_0006 by the same index-plus-one rule as above.
            Assert.Equal("Content/slide_0006_full.jpg", manifest.Slides[2].ImageUri.OriginalString);
        }
    }
}
