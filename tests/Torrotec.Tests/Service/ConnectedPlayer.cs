using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PlayerService;
using SilverlightHost;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace Torrotec.Tests.Service
{
    /// <summary>
    /// The player in connected mode as a page runs it: the service stand-in started in-process on a
    /// free loopback port over a copy of its sample data (which a test may change first), and the
    /// host on the .xap that the service serves, with the page's init parameters.
    /// </summary>
    internal sealed class ConnectedPlayer : IDisposable
    {
        public const string PackageName = "ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer.xap";

        public readonly string Data = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.Service." + Guid.NewGuid().ToString("N"));
        public readonly StringWriter Output = new StringWriter();
        public PlayerServiceHost Service;
        public PluginHost Host;

        public ConnectedPlayer()
        {
            string sample = Path.Combine(AppContext.BaseDirectory, "ServiceSample");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(Data, Path.GetRelativePath(sample, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        /// <summary>What the service has printed, one line each.</summary>
        public string ServiceOutput => string.Join("\n", Service.Operations.Output);

        /// <summary>The player's view (FullScreenPlayerControl).</summary>
        public IPlayerView View => (IPlayerView)((Grid)Host.Find("GridPlayerContainer")).Children[0];

        /// <summary>Starts the service (once), which serves the package at ClientBin/ (a hosting application may load it).</summary>
        public ConnectedPlayer StartService()
        {
            if (Service == null)
                Service = PlayerServiceHost.Start(Data, 0, FindPackage());
            return this;
        }

        /// <summary>
        /// Starts the service and the player with these init parameters, and lets it load. A second
        /// start closes the page and opens it again, on the same service and storage folder.
        /// <paramref name="configure"/> sets more on the host first (the page's files in stand-alone mode).
        /// </summary>
        public ConnectedPlayer Start(string initParams, Action<PluginHost> configure = null)
        {
            StartService();
            if (Host != null)
                Host.Dispose();
            Host = new PluginHost(Output)
            {
                Package = new Uri(Service.BaseUri, "ClientBin/" + PackageName).AbsoluteUri,
                StorageFolder = Path.Combine(Data, "store"),
                ErrorOutput = Output
            };
            PluginHost.ParseInitParams(initParams, Host.InitParams);
            configure?.Invoke(Host);
            Host.Start();
            Host.Advance(TimeSpan.FromSeconds(1));
            return this;
        }

        /// <summary>
        /// Lets the player run, a quarter second of its clock at a time, and the service's replies come
        /// in, until the condition holds (false after 20 s of clock time).
        /// </summary>
        public bool RunUntil(Func<bool> condition)
        {
            for (int step = 0; step < 80; step++)
            {
                if (Host.RunUntil(condition, TimeSpan.FromMilliseconds(100)))
                    return true;
                Host.Advance(TimeSpan.FromMilliseconds(250));
            }
            return condition();
        }

        /// <summary>Runs the player until the service has printed a line starting so.</summary>
        public bool ServicePrinted(string start)
        {
            return RunUntil(() => Service.Operations.Output.Any(line => line.StartsWith(start, StringComparison.Ordinal)));
        }

        public void Dispose()
        {
            if (Host != null)
                Host.Dispose();
            if (Service != null)
                Service.Stop();
            if (Directory.Exists(Data))
                Directory.Delete(Data, true);
        }

        /// <summary>The package beside the tests (a shared output folder), else in the application's own output folder.</summary>
        internal static string FindPackage()
        {
            string beside = Path.Combine(AppContext.BaseDirectory, PackageName);
            if (File.Exists(beside))
                return beside;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                if (!File.Exists(Path.Combine(dir.FullName, "Torrotec.sln")))
                    continue;
                string outputPath = Path.GetRelativePath(Path.Combine(dir.FullName, "tests", "Torrotec.Tests"), AppContext.BaseDirectory);
                string package = Path.Combine(dir.FullName, "ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer", outputPath, PackageName);
                if (File.Exists(package))
                    return package;
            }
            throw new FileNotFoundException("The player package was not built.", PackageName);
        }
    }
}
