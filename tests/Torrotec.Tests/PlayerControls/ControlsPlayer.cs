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
using PlayerService;
using Torrotec.Tests.Player;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The player as a page starts it, connected to the service stand-in (in-process, on a copy of
    /// its sample data: the one-minute "demo" with slides at 0, 20 and 40 s and captions at 2, 22
    /// and 42 s), playing from the start. The controls under test go into the player's view, bound
    /// to its view model as the player's view binds them.
    /// </summary>
    internal sealed class ControlsPlayer : IDisposable
    {
        private readonly string data = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.PlayerControls." + Guid.NewGuid().ToString("N"));
        private readonly string previousStoreRoot = IsolatedStorageFile.StoreRoot;
        private readonly SynchronizationContext previousContext = SynchronizationContext.Current;

        public ControlsPlayer()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "ServiceSample");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(sample, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Service = PlayerServiceHost.Start(data);

            IsolatedStorageFile.StoreRoot = Path.Combine(data, "store");
            HostClock.Reset();
            HostClock.InstallSynchronizationContext();
            new Application().Host.Source = new Uri(Service.BaseUri, "ClientBin/Player.xap");
            HtmlPage.HostPage = new PlayerTestPage();

            var parameters = new Dictionary<string, string>
            {
                { "id", "demo" }, { "manifest", "/demo/manifest.xml" }, { "playerservice", "/PlayerService.svc" },
                { "identityticket", "viewer-1" }
            };
            PlayerApplicationHelper.StartupPlayerAsRootVisual<PlayerTestView, PlayerViewModel>(parameters);
            Player = (PlayerApplication)Application.Current.RootVisual;
            View = (PlayerTestView)((Grid)Player.FindName("GridPlayerContainer")).Children[0];
            RunUntil(() => ViewModel != null && ViewModel.Duration > 0 && ViewModel.IsPlaying);
        }

        public PlayerServiceHost Service { get; private set; }

        public PlayerApplication Player { get; private set; }

        public PlayerTestView View { get; private set; }

        public PlayerViewModel ViewModel
        {
            get { return View.DataContext as PlayerViewModel; }
        }

        /// <summary>
        /// Puts a control into the player's view (in a grid, as the view's layout holds it).
        /// </summary>
        public T Show<T>(T control) where T : FrameworkElement
        {
            // The test's own calls (a click that calls the service) hand their replies to the
            // player's queue, not to the test framework's context.
            HostClock.InstallSynchronizationContext();
            var grid = new Grid();
            grid.Children.Add(control);
            View.Content = grid;
            return control;
        }

        /// <summary>
        /// Lets the player run, a quarter second of its clock at a time, with the service's replies
        /// coming in, until the condition holds (fails after 30 s of the clock).
        /// </summary>
        public static void RunUntil(Func<bool> done)
        {
            for (int step = 0; step < 120; step++)
            {
                if (HostClock.RunUntil(done, TimeSpan.FromMilliseconds(100)))
                    return;
                HostClock.Advance(TimeSpan.FromMilliseconds(250));
            }
            if (!done())
                throw new TimeoutException("The player did not get there.");
        }

        public void Dispose()
        {
            HtmlPage.HostPage = null;
            HostClock.Reset();
            SynchronizationContext.SetSynchronizationContext(previousContext);
            Service.Stop();
            IsolatedStorageFile.StoreRoot = previousStoreRoot;
            Directory.Delete(data, true);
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
    }
}
