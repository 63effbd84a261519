// Stand-in for Silverlight's Application (System.Windows): Current, Host, RootVisual (joining it to the
// live tree raises Loaded), Resources, the Startup/Exit/UnhandledException life cycle that the host
// program raises, and resources read from assemblies and from zip packages (.xap). LoadComponent is in
// the XAML part of this partial class.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs(IDictionary<string, string> initParams) { InitParams = initParams; }

        /// <summary>The page's initParams ("a=1,b=2" of the plug-in's object tag).</summary>
        public IDictionary<string, string> InitParams { get; private set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public partial class Application
    {
        static Application current;

        UIElement rootVisual;
        ResourceDictionary resources;
        EventHandler<ApplicationUnhandledExceptionEventArgs> unhandledException;

        public Application()
        {
            // A new application is a new start of the plug-in: the previous one stops receiving
            // errors, and settings are read again from the store.
            if (current != null && current.unhandledException != null)
                HostClock.Unhandled -= current.OnClockUnhandled;
            current = this;
            Host = new SilverlightHost();
            IsolatedStorageSettings.DropLoaded();
        }

        public static Application Current => current;

        public SilverlightHost Host { get; private set; }

        public ResourceDictionary Resources
        {
            get => resources ??= new ResourceDictionary();
            set => resources = value;
        }

        /// <summary>The main UI; it can be set once, and joins the live tree (Loaded) when set.</summary>
        public UIElement RootVisual
        {
            get => rootVisual;
            set
            {
                if (value == rootVisual)
                    return;
                if (rootVisual != null)
                    throw new InvalidOperationException("RootVisual can be set only once.");
                rootVisual = value ?? throw new InvalidOperationException("RootVisual must be a UIElement.");
                rootVisual.JoinLiveTree();
            }
        }

        public event StartupEventHandler Startup;

        public event EventHandler Exit;

        /// <summary>Errors thrown by work on the dispatcher (and by Startup) come here while a handler is attached.</summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException
        {
            add
            {
                if (unhandledException == null && current == this)
                    HostClock.Unhandled += OnClockUnhandled;
                unhandledException += value;
            }
            remove
            {
                unhandledException -= value;
                if (unhandledException == null)
                    HostClock.Unhandled -= OnClockUnhandled;
            }
        }

        void OnClockUnhandled(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = (Exception)e.ExceptionObject;
            if (!ReportUnhandled(ex))
                ExceptionDispatchInfo.Capture(ex).Throw();
        }

        /// <summary>Hands an error to UnhandledException; true when a handler marked it handled.</summary>
        internal bool ReportUnhandled(Exception ex)
        {
            var handler = unhandledException;
            if (handler == null)
                return false;
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            handler(this, args);
            return args.Handled;
        }

        /// <summary>Raises Startup on the current application with the page's init params (host program).</summary>
        internal static void RaiseStartup(IDictionary<string, string> initParams)
        {
            Application app = current ?? throw new InvalidOperationException("No application has been created.");
            var args = new StartupEventArgs(new Dictionary<string, string>(initParams ?? new Dictionary<string, string>()));
            try
            {
                app.Startup?.Invoke(app, args);
            }
            catch (Exception ex)
            {
                if (!app.ReportUnhandled(ex))
                    throw;
            }
        }

        /// <summary>Raises Exit as the plug-in does when the page closes, then saves the settings.</summary>
        internal static void RaiseExit()
        {
            Application app = current ?? throw new InvalidOperationException("No application has been created.");
            app.Exit?.Invoke(app, EventArgs.Empty);
            IsolatedStorageSettings.SaveLoaded();
        }

        /// <summary>The application package (.xap) that relative resource URIs are read from (host program).</summary>
        internal static StreamResourceInfo Package { get; set; }

        /// <summary>
        /// Reads a resource: "/Assembly;component/path" from that assembly's embedded resources,
        /// any other relative URI from the application package. Null when there is no such resource.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource == null)
                throw new ArgumentNullException(nameof(uriResource));
            if (uriResource.IsAbsoluteUri)
                throw new ArgumentException("The resource URI must be relative.", nameof(uriResource));
            string path = uriResource.OriginalString;
            if (path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase) < 0)
                return Package == null ? null : GetResourceStream(Package, uriResource);
            Stream stream = XamlTypes.OpenComponentResource(uriResource, null);
            return stream == null ? null : new StreamResourceInfo(stream, ContentTypeOf(path));
        }

        /// <summary>Reads an entry out of a zip package (such as a downloaded .xap); null when it holds no such entry.</summary>
        public static StreamResourceInfo GetResourceStream(StreamResourceInfo zipPackageStreamResourceInfo, Uri uriResource)
        {
            if (zipPackageStreamResourceInfo?.Stream == null)
                throw new ArgumentException("The package has no stream.", nameof(zipPackageStreamResourceInfo));
            if (uriResource == null)
                throw new ArgumentNullException(nameof(uriResource));
            string path = Uri.UnescapeDataString(uriResource.OriginalString).Replace('\\', '/').TrimStart('/');
            Stream package = Seekable(zipPackageStreamResourceInfo.Stream);
            lock (package)
            {
                using (var zip = new ZipArchive(package, ZipArchiveMode.Read, leaveOpen: true))
                {
                    ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => string.Equals(e.FullName.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase));
                    if (entry == null)
                        return null;
                    var copy = new MemoryStream();
                    using (Stream s = entry.Open())
                        s.CopyTo(copy);
                    copy.Position = 0;
                    return new StreamResourceInfo(copy, ContentTypeOf(path));
                }
            }
        }

        static readonly ConditionalWeakTable<Stream, MemoryStream> buffered = new ConditionalWeakTable<Stream, MemoryStream>();

        /// <summary>A zip needs to seek: a download stream is read once into memory and kept for later calls.</summary>
        static Stream Seekable(Stream stream)
        {
            if (stream.CanSeek)
                return stream;
            lock (buffered)
            {
                if (!buffered.TryGetValue(stream, out MemoryStream copy))
                {
                    copy = new MemoryStream();
                    stream.CopyTo(copy);
                    buffered.Add(stream, copy);
                }
                return copy;
            }
        }

        static string ContentTypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xaml": return "application/xaml+xml";
                case ".xml": return "text/xml";
                case ".dll": return "application/x-msdownload";
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                default: return "application/octet-stream";
            }
        }
    }
}
