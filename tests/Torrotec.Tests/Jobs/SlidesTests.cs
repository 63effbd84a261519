/*
 * Checks what the viewer sees beside the video while the player runs the one-minute demo, driving
 * it with the host's commands and reading the printed tree and the script API. Each test starts
 * its own ConnectedPlayer through Start, which waits until the service has printed that the demo
 * opened, so the presentation has loaded before the first command. StageSlide and Position read
 * the two values that most tests follow: the address of the slide on the stage, and the playback
 * position in milliseconds. Some tests rewrite files in the player's data folder before Start, so
 * that the service serves the changed presentation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Torrotec.Tests.Service;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Controls.StageControl;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Jobs
{
    /// <summary>
    /// What the viewer sees beside the video, in the whole player as a page starts it (connected to
    /// the service stand-in's one-minute "demo": slides at 0, 20 and 40 s, captions at 2, 22 and 42 s,
    /// chapters at 0 and 20 s, one presenter): the slides, the filmstrip and its preview, slide zoom,
    /// captions, the search, and the information, links and chapters panels, driven by the host's
    /// commands.
    /// </summary>
    public class SlidesTests : IDisposable
    {
        private const string Demo = "id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";

        private readonly ConnectedPlayer player = new ConnectedPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        private void Start()
        {
            player.Start(Demo);
            // The service output becomes the failure message when the open report never appears.
            Assert.True(player.ServicePrinted("report: demo open"), player.ServiceOutput);
        }

        private int Position()
        {
            return Convert.ToInt32(player.Host.Call("PlayerScriptApi.GetCurrentPosition"));
        }

        /// <summary>The address of the slide that the stage shows (the brush of the last slide image that opened).</summary>
        private string StageSlide()
        {
            // Yields null while the stage has no image brush, or while its source is not a bitmap
            // with an address, so RunUntil keeps waiting instead of throwing.
            var brush = ((Stage)player.Host.Find("Stage")).SlideBrush as ImageBrush;
            return ((brush?.ImageSource as BitmapImage)?.UriSource?.AbsolutePath);
        }

        [Fact]
        public void Slides_FollowThePosition_AndTheFilmstripAndCtrlArrowsSeek()
        {
            Start();
            // The first slide starts at 0 s, so it is the first one that the stage shows.
            Assert.True(player.RunUntil(() => StageSlide() == "/Presentation/demo/slide_0001_full.png"), StageSlide());

            // Seventeen more seconds must carry playback past the slide change at 20 s.
            player.Host.Execute("advance 17");
            Assert.True(player.RunUntil(() => StageSlide() == "/Presentation/demo/slide_0002_full.png"), StageSlide());
            // Filmstrip thumbnails count from zero, so index 1 is the second slide, which is now
            // selected.
            Assert.Contains("states=Selected", player.Host.Tree("Filmstrip/CustomImageControl[1]"));

            player.Host.Execute("click PauseButton");
            player.Host.Execute("key Right ctrl");
            // With playback paused, Ctrl+Right jumps to the next slide's start at 40 s.
            Assert.Equal(40000, Position());
            player.Host.Execute("advance 1");
            player.Host.Execute("key Left ctrl");
            // Even when paused exactly at 40 s, Ctrl+Left goes to the previous slide at 20 s
            // rather than staying at the start of the current slide.
            Assert.Equal(20000, Position());

            player.Host.Execute("click Filmstrip/CustomImageControl[0]");
            // Clicking the first thumbnail seeks to its start at 0 s, and the stage then changes
            // back to slide 1.
            Assert.Equal(0, Position());
            Assert.True(player.RunUntil(() => StageSlide() == "/Presentation/demo/slide_0001_full.png"), StageSlide());
        }

        [Fact]
        public void SlidePreview_HoveringAThumbnailShowsItsSlideUntilThePointerLeaves()
        {
            Start();
            var preview = player.Host.Find("SlidePreview/LayoutRoot");

            player.Host.Execute("hover Filmstrip/CustomImageControl[2]");
            // The advance lets the preview open before its opacity is read.
            player.Host.Execute("advance 1");
            Assert.Equal(1, preview.Opacity);
            string shown = player.Host.Tree("SlidePreview");
            // The third thumbnail previews the slide at 40 s together with that slide's title.
            Assert.Contains("slide_0003_full.png", shown);
            Assert.Contains("text=\"Outlook\"", shown);

            player.Host.Execute("leave Filmstrip/CustomImageControl[2]");
            player.Host.Execute("advance 1");
            Assert.Equal(0, preview.Opacity);
        }

        [Fact]
        public void SlideZoom_TheButtonsZoomTheCurrentSlideInAndBackOut()
        {
            // A slide larger than the stage's fit, so that there are levels to zoom in to.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "Slide1024x768.png"), Path.Combine(player.Data, "demo", "slide_0001_full.png"), true);
            Start();
            var canvas = player.Host.Find("SlideZoom/SlideCanvas");
            // Waits until the first zoom-in button is enabled; if it never is, the SlideZoom tree
            // becomes the failure message.
            Assert.True(player.RunUntil(() => ((Control)player.Host.Find("ZoomInButton1")).IsEnabled), player.Host.Tree("SlideZoom"));
            // While the small HUD is showing, the zoom canvas stays hidden.
            Assert.Equal(0, canvas.Opacity);

            player.Host.Execute("click ZoomInButton1");
            Assert.Contains("states=FullHUDVisible", player.Host.Tree("SlideZoom"));
            // The first zoom-in opens the full HUD at 100% and shows the canvas; one more step
            // leads to 150%.
            Assert.Contains("text=\"100%\"", player.Host.Tree("PercentageText"));
            Assert.Equal(1, canvas.Opacity);
            player.Host.Execute("click ZoomInButton");
            Assert.Contains("text=\"150%\"", player.Host.Tree("PercentageText"));

            player.Host.Execute("click ZoomOutButton");
            player.Host.Execute("click ZoomOutButton");
            // The first step out goes from 150% back to 100%, and the second leaves the full HUD,
            // hiding the canvas again.
            Assert.Contains("states=TinyHUDVisible", player.Host.Tree("SlideZoom"));
            Assert.Equal(0, canvas.Opacity);
        }

        [Fact]
        public void Captions_TheButtonTurnsThemOnToFollowThePosition_AndShiftCTurnsThemOff()
        {
            Start();
            player.Host.Execute("advance 2");
            // Captions start turned off: they are still collapsed after the first caption's time
            // of 2 s.
            Assert.Contains("[Collapsed]", player.Host.Tree("Captions"));

            player.Host.Execute("click CaptionsButton");
            Assert.Contains("checked=true", player.Host.Tree("CaptionsButton"));
            // Once turned on, the captions show the line at 2 s, which may take some host time to
            // appear.
            Assert.True(player.RunUntil(() => player.Host.Tree("Captions").Contains("text=\"Good afternoon, and welcome.\"")), player.Host.Tree("Captions"));
            player.Host.Execute("advance 21");
            // Twenty-one more seconds pass the caption at 22 s.
            Assert.Contains("text=\"Revenue rose by ten percent in every region.\"", player.Host.Tree("Captions"));

            player.Host.Execute("key C shift");
            Assert.Contains("[Collapsed]", player.Host.Tree("Captions"));
            // Shift+C both collapses the captions and unchecks the button, so the two stay in
            // step.
            Assert.Contains("checked=false", player.Host.Tree("CaptionsButton"));
        }

        [Fact]
        public void Search_SlideTextAndCaptionsInTimeOrder_AndAResultSeeks()
        {
            Start();
            player.Host.Execute("click SearchButton");
            player.Host.Execute("advance 1");
            player.Host.Execute("type QueryTextBox revenue");
            player.Host.Execute("key Enter");

            // The service finds the slides at 0:20 and 0:40 (slides.xml); the player, the caption at 0:22.
            Assert.True(player.RunUntil(() => player.Host.Tree("SearchPanel").Contains("CaptionText")), player.Host.Tree("SearchPanel"));
            // Results must come in time order, mixing the service's slide hits with the player's
            // caption hit; [\s\S]* lets each match run across the tree's lines.
            Assert.Matches("TimeText\" text=\"0:20\"\\s+TextBlock \"TypeText\" text=\"Slide\"[\\s\\S]*"
                + "TimeText\" text=\"0:22\"\\s+TextBlock \"TypeText\" text=\"Caption\"[\\s\\S]*"
                + "TimeText\" text=\"0:40\"\\s+TextBlock \"TypeText\" text=\"Slide\"", player.Host.Tree("SearchPanel"));

            player.Host.Execute("click SearchPanel/ContentPresenter[1]/Button");
            // The second result is the caption at 0:22, so clicking it seeks to 22000 ms.
            Assert.Equal(22000, Position());
        }

        [Fact]
        public void Panels_InfoShowsThePresentationAndEachPresentersPhoto_LinksOpenTheirPage_AndAChapterSeeks()
        {
            string manifest = Path.Combine(player.Data, "demo", "manifest.xml");
            // Adds a second presenter with a photo, and an external link, to the manifest before
            // the service reads it.
            File.WriteAllText(manifest, File.ReadAllText(manifest)
                .Replace("</Presenters>", "<Presenter><FirstName>Charles</FirstName><LastName>Babbage</LastName><ImageUrl>/Presentation/demo/babbage.png</ImageUrl></Presenter></Presenters>")
                .Replace("</MetaData>", "<ExternalLinks><ExternalLink><Name>Annual report</Name><Url>http://example.com/report</Url></ExternalLink></ExternalLinks></MetaData>"));
            Start();

            player.Host.Execute("click InfoButton");
            string info = player.Host.Tree("InfoPanel");
            Assert.Contains("text=\"Quarterly Results\"", info);
            Assert.Contains("text=\"The results of the quarter, with questions.\"", info);
            Assert.Contains("text=\"Ada Lovelace\"", info);
            // The second presenter button shows that presenter's photo.
            player.Host.Execute("click InfoPanel/Button[1]");
            Assert.Contains("/Presentation/demo/babbage.png", player.Host.Tree("InfoPanel/Image"));
            var presenters = (InfoPanelPresenterList)player.Host.Find("InfoPanel/InfoPanelPresenterList");
            presenters.Presenters = new List<Presenter> { new Presenter { FirstName = "Grace", LastName = "Hopper", ImageUrl = "/Presentation/demo/hopper.png" } };
            // Replacing the list in code also updates the photo that is shown.
            Assert.Contains("/Presentation/demo/hopper.png", player.Host.Tree("InfoPanel/Image"));
            player.Host.Execute("key I");
            Assert.Contains("InfoPanel \"InfoPanel\" [Collapsed]", player.Host.Tree("SidePanels"));

            player.Host.Execute("key L");
            player.Host.Execute("click LinksList/HyperlinkButton");
            // The link opens through the page in a new window (_blank).
            Assert.Contains("Navigate http://example.com/report _blank", player.Host.Page.Calls);

            player.Host.Execute("key C");
            player.Host.Execute("click ChaptersControl/Button[1]");
            // The second chapter starts at 20 s.
            Assert.Equal(20000, Position());
        }
    }
}
