/*
 * Builds and starts the player as the application's root visual. It parses the host init
 * parameters into TorrotecPlayerArguments and copies them onto a new PlayerApplication, resolving
 * service and manifest addresses against the server root. It then chooses the data and reporting
 * strategies for skin-preview, stand-alone or normal connected mode. It wires full-screen syncing,
 * the screen-reader trigger and unhandled-exception reporting, and only then calls Startup with
 * the view and view-model types.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Interop;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
   public static class PlayerApplicationHelper
   {
      public static void StartupPlayerAsRootVisual<Tv, Tvm>(IDictionary<string, string> initParams)
         where Tv : FrameworkElement, IPlayerView
         where Tvm : PlayerViewModel
      {
         Application.Current.Host.Content.FullScreenOptions = FullScreenOptions.StaysFullScreenWhenUnfocused;

         var player = new PlayerApplication();
         // The player becomes RootVisual before the addresses are built, because GetServerRoot
         // finds the player through Application.Current.RootVisual.
         Application.Current.RootVisual = player;

         // parse the init parameters to get values like the presentation id
         var arguments = new TorrotecPlayerArguments();
         WebArgumentFactory.GetValues(initParams, arguments);
         // An explicit AutoStart wins; otherwise the player autostarts only when it is not
         // embedded, so an embedded player with no AutoStart gets false.
         arguments.AutoStart = arguments.AutoStart.HasValue ? arguments.AutoStart : !arguments.IsEmbedded;

         // copy the init parameters into the player application object
         player.PresentationId = arguments.Id;
         player.PlayerId = arguments.PlayerId;
         player.UrlReferrer = arguments.UrlReferrer;
         player.ManifestUri = new Uri(GetServerRoot(), arguments.Manifest);
         player.PlaybackTicket = arguments.PlaybackTicket;
         player.IdentityTicket = arguments.IdentityTicket;
         player.ShowCover = arguments.ShowCover;
         player.AutoPlay = arguments.AutoStart;
         player.PlayFrom = arguments.PlayFrom;
         player.ClipDuration = arguments.Duration;
         player.ReportAsEmbedded = arguments.IsEmbedded;
         player.LoginUrl = arguments.LoginUrl;
         player.NotAuthorized = arguments.NotAuthorized;
         player.IFrameTarget = arguments.IFrameTarget;
         player.IsPopOut = arguments.IsPopOut;
         player.PollForSlideUpdates = arguments.PollForSlideUpdates;
         player.ConnectionLimitExceeded = arguments.ConnectionLimitExceeded;
         player.NotAvailable = arguments.NotAvailable;
         player.InactivityTimeout = arguments.InactivityTimeout;
         player.PlayerServiceUri = new Uri(GetServerRoot(), arguments.PlayerService);
         player.HelpUri = MakeHelpUri(arguments.HelpUrl, "../../Help/Torrotec/OverviewFullVersion.htm");

         // set defaults
         player.AllowFullScreen = true;
         player.CanPopOut = true;
         player.InteractivityEnabled = true;
         player.EnableScriptApi = true;

         // provide defaults for implementations of the strategy classes
         player.DataStrategy = new ConnectedDataStrategy(() => player.PlayerServiceUri);
         player.ReportingStrategy = new ConnectedReportingStrategy(() => player.PlayerServiceUri);
         // Skin preview is checked first, so if both flags are set, the stand-alone branch is
         // skipped.
         if (arguments.IsSkinPreview)
         {
            player.DataStrategy = new SkinPreviewDataStrategy(() => player.PlayerServiceUri);
            player.ReportingStrategy = new NoReportingStrategy();
            player.InteractivityEnabled = false;
            player.NotAvailable = false;
            // Skin preview replaces the identity ticket with the empty GUID's string form and
            // forces NotAvailable off.
            player.IdentityTicket = Guid.Empty.ToString();
         }
         else if (arguments.IsStandAlone)
         {
            player.DataStrategy = new StandAloneDataStrategy();
            player.ReportingStrategy = new NoReportingStrategy();
            player.CanPopOut = false;
            player.InteractivityEnabled = false;
            // In stand-alone mode the help path is resolved from the package location without the
            // two parent-directory steps used in the default.
            player.HelpUri = MakeHelpUri(arguments.HelpUrl, "Help/Torrotec/OverviewFullVersion.htm");
         }

         // keep the plugin fullscreen setting in sync with the player
         player.UseFullScreenViewChanged += (s, e) => Application.Current.Host.Content.IsFullScreen = player.UseFullScreenView;
         Application.Current.Host.Content.FullScreenChanged += (s, e) => player.UseFullScreenView = Application.Current.Host.Content.IsFullScreen;

         // respond to load screen reader event
         player.UseScreenReaderViewChanged += (s, e) => HtmlPage.Window.Invoke("loadScreenReader");

         // handle unhandled exceptions and convert them into errors
         Application.Current.UnhandledException += (s, e) =>
         {
            // Exceptions already handled elsewhere are left alone; the rest are reported through
            // the player and marked handled so the runtime does not apply its default handling.
            if (e.Handled) return;
            player.ReportUnhandledException(e.ExceptionObject);
            e.Handled = true;
         };

         // Startup runs last, after every property, strategy and event handler is in place.
         player.Startup<Tv, Tvm>();
      }

      public static Uri GetServerRoot()
      {
         var player = Application.Current.RootVisual as PlayerApplication;
         // Returns null when the root visual is not a PlayerApplication; otherwise the current
         // data strategy decides the root.
         return player == null ? null : player.DataStrategy.GetServerRoot();
      }

      private static Uri MakeHelpUri(string initParam, string defaultPath)
      {
         // An empty or null init parameter falls back to defaultPath, and a relative path is
         // resolved against the address the application package was loaded from.
         var path = string.IsNullOrEmpty(initParam) ? defaultPath : initParam;
         return new Uri(Application.Current.Host.Source, path);
      }
   }
}
