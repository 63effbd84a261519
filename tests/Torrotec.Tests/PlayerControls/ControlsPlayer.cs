using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Torrotec.Tests.Player;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The player as the page starts it (stand-alone, playing from the start), on a presentation
    /// the test makes: two minutes of MP4 media, three slides (PNG files) at 0, 20 and 45 seconds,
    /// two captions at 2 and 12.5 seconds. The controls under test go into the player's view, bound
    /// to its view model as the player's view binds them. The clock is advanced by the test.
    /// </summary>
    internal sealed class ControlsPlayer : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.PlayerControls." + Guid.NewGuid().ToString("N"));
        private readonly string previousStoreRoot = IsolatedStorageFile.StoreRoot;
        private readonly PlayerTestPage page = new PlayerTestPage();
        private readonly SynchronizationContext previousContext = SynchronizationContext.Current;

        public ControlsPlayer()
        {
            Directory.CreateDirectory(folder);
            IsolatedStorageFile.StoreRoot = Path.Combine(folder, "store");
            HostClock.Reset();
            HostClock.InstallSynchronizationContext();
            new Application().Host.Source = new Uri("http://localhost/ClientBin/Player.xap");

            File.WriteAllBytes(Path.Combine(folder, "presentation.mp4"), Mp4Header(TimeSpan.FromMinutes(2)));
            string slides = "";
            foreach (var slide in new[] { "0|Welcome", "20|Agenda", "45|Revenue by region" })
            {
                string[] parts = slide.Split('|');
                string png = Path.Combine(folder, "slide" + parts[0] + ".png");
                File.WriteAllBytes(png, PngHeader(800, 600));
                slides += "<Slide Time=\"" + parts[0] + "\" Title=\"" + parts[1] + "\" Uri=\"" + new Uri(png).AbsoluteUri + "\" />";
            }
            string manifest =
                "<Manifest><Id>demo-1</Id><PlayStatus>OnDemand</PlayStatus><Duration>120</Duration>" +
                "<MetaData><Title>Quarterly Results</Title><Description>The quarter.</Description></MetaData>" +
                "<VideoStreams><VideoStream><MimeType>video/mp4</MimeType><Location>" + new Uri(Path.Combine(folder, "presentation.mp4")).AbsoluteUri + "</Location></VideoStream></VideoStreams>" +
                "<HasSlideContent>true</HasSlideContent><SlideUriFormat>slide_{0:0000}.png</SlideUriFormat><Slides>" + slides + "</Slides>" +
                "<Transcript><TranscriptEvent Time=\"2\">Good afternoon.</TranscriptEvent><TranscriptEvent Time=\"12.5\">Revenue rose by ten percent.</TranscriptEvent></Transcript>" +
                "<ForumEnabled>true</ForumEnabled><SharingEnabled>true</SharingEnabled><SearchPresentationTextOnServer>true</SearchPresentationTextOnServer></Manifest>";
            page.Functions["LoadMyPlayerOptions"] = args => HtmlPage.CallScriptable("StandAloneScriptApi", "LoadOptions", "<ArrayOfOptionEntry />");
            page.Functions["LoadMyManifest"] = args => HtmlPage.CallScriptable("StandAloneScriptApi", "LoadManifest", manifest);
            HtmlPage.HostPage = page;

            var parameters = new Dictionary<string, string>
            {
                { "id", "demo-1" }, { "manifest", "Manifest.xml" }, { "playerservice", "PlayerService.svc" },
                { "playbackticket", "ticket-1" }, { "isstandalone", "true" }
            };
            PlayerApplicationHelper.StartupPlayerAsRootVisual<PlayerTestView, PlayerViewModel>(parameters);
            Player = (PlayerApplication)Application.Current.RootVisual;
            HostClock.Advance(TimeSpan.FromSeconds(1));
            View = (PlayerTestView)((Grid)Player.FindName("GridPlayerContainer")).Children[0];
            ViewModel = (PlayerViewModel)View.DataContext;
        }

        public PlayerApplication Player { get; private set; }

        public PlayerTestView View { get; private set; }

        public PlayerViewModel ViewModel { get; private set; }

        /// <summary>
        /// Puts a control into the player's view (in a grid, as the view's layout holds it).
        /// </summary>
        public T Show<T>(T control) where T : FrameworkElement
        {
            var grid = new Grid();
            grid.Children.Add(control);
            View.Content = grid;
            return control;
        }

        /// <summary>
        /// Lets the player's service calls go to the given service, as the connected player's do.
        /// </summary>
        public void UseService(TestPlayerService service)
        {
            Player.DataStrategy = new ConnectedDataStrategy(() => service.Address);
        }

        public void Dispose()
        {
            HtmlPage.HostPage = null;
            HostClock.Reset();
            SynchronizationContext.SetSynchronizationContext(previousContext);
            IsolatedStorageFile.StoreRoot = previousStoreRoot;
            Directory.Delete(folder, true);
        }

        public static void Bind(FrameworkElement element, DependencyProperty property, string path, BindingMode mode = BindingMode.OneWay)
        {
            element.SetBinding(property, new Binding(path) { Mode = mode });
        }

        /// <summary>
        /// A named part of a control's template.
        /// </summary>
        public static T Part<T>(Control control, string name) where T : class
        {
            return ((FrameworkElement)control.TemplateRoot).FindName(name) as T;
        }

        /// <summary>
        /// A left-button click on an element, as the user's mouse makes it.
        /// </summary>
        public static void Click(UIElement element)
        {
            element.RaiseMouse("MouseLeftButtonDown", new MouseButtonEventArgs());
            element.RaiseMouse("MouseLeftButtonUp", new MouseButtonEventArgs());
        }

        /// <summary>
        /// Waits (in real time) for the service's replies to come back through the player's queue.
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            if (!HostClock.RunUntil(done, TimeSpan.FromSeconds(20)))
                throw new TimeoutException("The player did not get there.");
        }

        private static byte[] PngHeader(int width, int height)
        {
            var png = new byte[33];
            new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            WriteBigEndian(png, 16, (uint)width);
            WriteBigEndian(png, 20, (uint)height);
            png[24] = 8;
            png[25] = 6;
            return png;
        }

        private static byte[] Mp4Header(TimeSpan duration)
        {
            var mvhd = new byte[100];
            WriteBigEndian(mvhd, 12, 1000);
            WriteBigEndian(mvhd, 16, (uint)duration.TotalMilliseconds);
            var moov = new MemoryStream();
            WriteBox(moov, "mvhd", mvhd);
            var stream = new MemoryStream();
            WriteBox(stream, "ftyp", new byte[] { (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0 });
            WriteBox(stream, "moov", moov.ToArray());
            return stream.ToArray();
        }

        private static void WriteBox(Stream stream, string type, byte[] content)
        {
            var header = new byte[8];
            WriteBigEndian(header, 0, (uint)(content.Length + 8));
            for (int i = 0; i < 4; i++)
                header[4 + i] = (byte)type[i];
            stream.Write(header, 0, 8);
            stream.Write(content, 0, content.Length);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            for (int i = 0; i < 4; i++)
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
        }
    }
}
