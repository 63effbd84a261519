// Stand-in for the Silverlight browser plug-in: loads an application package (.xap) as the plug-in
// does (AppManifest.xaml's entry assembly and type, its assembly parts), gives the application its
// Host.Source, initParams, page, isolated storage folder and size, raises Startup and runs the
// dispatcher on the stand-in's clock. Commands (one a line) act as the user and the page: keys,
// clicks, typing, script calls, time passing, the element tree printed as text, full screen, closing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;

namespace SilverlightHost
{
    /// <summary>A command the host could not carry out (a bad argument, no such element): printed, not fatal.</summary>
    public sealed class HostCommandException : Exception
    {
        public HostCommandException(string message) : base(message) { }
    }

    public sealed class PluginHost : IDisposable
    {
        /// <summary>How often, in clock time, advancing lays the tree out again and lets network replies in.</summary>
        static readonly TimeSpan LayoutStep = TimeSpan.FromMilliseconds(250);

        readonly TextWriter output;
        readonly HashSet<Popup> popupsBefore = new HashSet<Popup>();
        HostPage page;
        bool changedProcess;
        SynchronizationContext previousContext;
        string previousStoreRoot;
        string contentFolder, previousDirectory;

        public PluginHost(TextWriter output)
        {
            this.output = output ?? TextWriter.Null;
        }

        #region Settings (before Start)

        /// <summary>The application package: a .xap file's path, or an http(s) address it is served from.</summary>
        public string Package { get; set; }

        /// <summary>The object tag's initParams.</summary>
        public IDictionary<string, string> InitParams { get; } = new Dictionary<string, string>();

        /// <summary>The page's address (its query string included); by default Player.html beside the package.</summary>
        public Uri PageUri { get; set; }

        /// <summary>The folder of the isolated stores; null keeps the stand-in's default.</summary>
        public string StorageFolder { get; set; }

        /// <summary>The plug-in's size on the page.</summary>
        public Size WindowSize { get; set; } = new Size(1280, 720);

        /// <summary>The screen's size: the plug-in's size in full screen.</summary>
        public Size ScreenSize { get; set; } = new Size(1920, 1080);

        /// <summary>The files the page hands to a stand-alone player (LoadMyManifest, LoadMyPlayerOptions).</summary>
        public string ManifestFile { get; set; }
        public string OptionsFile { get; set; }

        #endregion

        /// <summary>Where the details (stack traces) of errors go; the console's error stream by default.</summary>
        public TextWriter ErrorOutput { get; set; } = Console.Error;

        public Application Application { get; private set; }

        public HostPage Page => page;

        public bool IsClosed { get; private set; }

        /// <summary>Reads the command line: the package, then --initParams, --page, --storage, --size, --screen, --manifest, --options.</summary>
        public static PluginHost FromArguments(string[] args, TextWriter output)
        {
            var host = new PluginHost(output);
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (!arg.StartsWith("--", StringComparison.Ordinal))
                {
                    if (host.Package != null)
                        throw new ArgumentException("Only one package can be given: " + arg);
                    host.Package = arg;
                    continue;
                }
                if (i + 1 >= args.Length)
                    throw new ArgumentException(arg + " needs a value.");
                string value = args[++i];
                switch (arg.ToLowerInvariant())
                {
                    case "--initparams": ParseInitParams(value, host.InitParams); break;
                    case "--page": host.PageUri = new Uri(value, UriKind.Absolute); break;
                    case "--storage": host.StorageFolder = Path.GetFullPath(value); break;
                    case "--size": host.WindowSize = ParseSize(value); break;
                    case "--screen": host.ScreenSize = ParseSize(value); break;
                    case "--manifest": host.ManifestFile = Path.GetFullPath(value); break;
                    case "--options": host.OptionsFile = Path.GetFullPath(value); break;
                    default: throw new ArgumentException("Unknown option " + arg + ".");
                }
            }
            if (host.Package == null)
                throw new ArgumentException("The application package (.xap) is missing.");
            return host;
        }

        /// <summary>Splits "a=1,b=2" as the plug-in splits its initParams parameter.</summary>
        public static void ParseInitParams(string text, IDictionary<string, string> into)
        {
            foreach (string pair in text.Split(','))
            {
                if (pair.Trim().Length == 0)
                    continue;
                int eq = pair.IndexOf('=');
                if (eq <= 0)
                    throw new ArgumentException("initParams entries are key=value: '" + pair + "'.");
                into[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
        }

        static Size ParseSize(string text)
        {
            string[] parts = text.ToLowerInvariant().Split('x');
            if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double w)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double h) || w <= 0 || h <= 0)
                throw new ArgumentException("A size is WIDTHxHEIGHT, such as 1280x720: '" + text + "'.");
            return new Size(w, h);
        }

        #region Start

        /// <summary>Loads the package, creates the application, raises Startup and runs the work it queued.</summary>
        public void Start()
        {
            if (Application != null)
                throw new InvalidOperationException("The host has already started.");
            if (string.IsNullOrEmpty(Package))
                throw new InvalidOperationException("No application package was given.");

            FocusManager.SetFocus(null); // a new page starts with nothing focused (an earlier host's control may be)
            HostClock.Reset();
            changedProcess = true;
            previousContext = SynchronizationContext.Current;
            HostClock.InstallSynchronizationContext();
            foreach (Popup popup in Popup.OpenPopups)
                popupsBefore.Add(popup);
            previousStoreRoot = IsolatedStorageFile.StoreRoot;
            if (StorageFolder != null)
                IsolatedStorageFile.StoreRoot = StorageFolder;

            Uri source = PackageUri(Package);
            // The package is read or downloaded in full, synchronously, before anything else
            // happens. The plug-in instead downloads it asynchronously and reports download
            // progress to the page while it does.
            byte[] xap = source.IsFile ? File.ReadAllBytes(source.LocalPath) : Download(source);
            UnpackContent(xap);
            page = new HostPage(PageUri ?? new Uri(source, "Player.html"), Print)
            {
                ManifestFile = ManifestFile,
                OptionsFile = OptionsFile,
                Screen = ScreenSize
            };
            HtmlPage.HostPage = page;

            var package = new StreamResourceInfo(new MemoryStream(xap, false), "application/x-silverlight-app");
            Type entryType = LoadPackage(package, out string entryPointType);
            Application.Package = package;
            Application = Activator.CreateInstance(entryType) as Application
                ?? throw new InvalidDataException("The entry point type " + entryPointType + " is not an Application.");

            Application.Host.Source = source;
            // The host writes Content.ActualWidth and ActualHeight directly. In Silverlight these
            // are read-only and follow the plug-in's size on the page.
            Application.Host.Content.ActualWidth = WindowSize.Width;
            Application.Host.Content.ActualHeight = WindowSize.Height;
            Application.Host.Content.FullScreenChanged += OnFullScreenChanged;
            Application.UnhandledException += OnUnhandledException;
            Print("host: started " + entryPointType + " from " + source + " (page " + page.DocumentUri + ")");

            Application.RaiseStartup(InitParams);
            HostClock.RunPending();
            Layout();
        }

        /// <summary>
        /// The application reads its files (Localization/...) by relative path, which Silverlight resolves
        /// into the package: the package's files other than AppManifest.xaml and the assemblies are
        /// unpacked into a folder that is the current folder while the application runs.
        /// </summary>
        void UnpackContent(byte[] xap)
        {
            string folder = Path.Combine(Path.GetTempPath(), "SilverlightHost." + Guid.NewGuid().ToString("N"));
            using (var zip = new ZipArchive(new MemoryStream(xap, false), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.Length > 0 && e.FullName != "AppManifest.xaml" && !e.Name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)))
                {
                    string path = Path.GetFullPath(Path.Combine(folder, entry.FullName));
                    if (!path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                        continue;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path);
                }
            }
            if (!Directory.Exists(folder))
                return;
            contentFolder = folder;
            previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
        }

        static Uri PackageUri(string package)
        {
            if (Uri.TryCreate(package, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return uri;
            string path = Path.GetFullPath(package);
            if (!File.Exists(path))
                throw new FileNotFoundException("The application package does not exist: " + path, path);
            return new Uri(path);
        }

        static byte[] Download(Uri uri)
        {
            using (var http = new HttpClient())
                return http.GetByteArrayAsync(uri).GetAwaiter().GetResult();
        }

        /// <summary>Reads AppManifest.xaml, loads each assembly part and returns the entry point type.</summary>
        static Type LoadPackage(StreamResourceInfo package, out string entryPointType)
        {
            StreamResourceInfo manifestInfo = Application.GetResourceStream(package, new Uri("AppManifest.xaml", UriKind.Relative))
                ?? throw new InvalidDataException("The package holds no AppManifest.xaml.");
            XElement deployment;
            using (Stream stream = manifestInfo.Stream)
                deployment = XDocument.Load(stream).Root;
            if (deployment == null || deployment.Name.LocalName != "Deployment")
                throw new InvalidDataException("AppManifest.xaml is not a Deployment.");
            string entryAssembly = (string)deployment.Attribute("EntryPointAssembly");
            entryPointType = (string)deployment.Attribute("EntryPointType");
            if (string.IsNullOrEmpty(entryAssembly) || string.IsNullOrEmpty(entryPointType))
                throw new InvalidDataException("AppManifest.xaml names no EntryPointAssembly and EntryPointType.");

            Assembly entry = null;
            foreach (XElement partElement in deployment.Descendants().Where(e => e.Name.LocalName == "AssemblyPart"))
            {
                var part = new AssemblyPart { Source = (string)partElement.Attribute("Source") };
                StreamResourceInfo bytes = Application.GetResourceStream(package, new Uri(part.Source, UriKind.Relative))
                    ?? throw new InvalidDataException("The package holds no " + part.Source + ", which AppManifest.xaml names.");
                Assembly assembly;
                using (Stream stream = bytes.Stream)
                    assembly = part.Load(stream);
                if (string.Equals(assembly.GetName().Name, entryAssembly, StringComparison.OrdinalIgnoreCase))
                    entry = assembly;
            }
            if (entry == null)
                throw new InvalidDataException("No assembly part is the entry point assembly " + entryAssembly + ".");
            return entry.GetType(entryPointType, false)
                ?? throw new InvalidDataException("The entry point type " + entryPointType + " is not in " + entryAssembly + ".");
        }

        #endregion

        #region Running

        /// <summary>Moves the clock on frame by frame, running the work that falls due and letting network replies in.</summary>
        public void Advance(TimeSpan span)
        {
            TimeSpan end = HostClock.Now + span;
            TimeSpan nextLayout = HostClock.Now + LayoutStep;
            // Time on this clock moves only through Advance, in steps of at most HostClock.Frame,
            // so timers and animations run only as far as the command asks. In the plug-in they
            // follow real time.
            HostClock.RunUntil(() => false, TimeSpan.FromMilliseconds(20));
            while (HostClock.Now < end)
            {
                TimeSpan step = end - HostClock.Now < HostClock.Frame ? end - HostClock.Now : HostClock.Frame;
                HostClock.Advance(step);
                // Layout runs only when the clock passes each LayoutStep mark, and after each
                // command. Advancing 1 s lays out at 0.25, 0.5, 0.75 and 1.0 s, then once more at
                // line end. The plug-in instead lays out whenever the tree needs it, before a
                // frame is drawn.
                if (HostClock.Now >= nextLayout)
                {
                    nextLayout += LayoutStep;
                    Layout();
                    HostClock.RunUntil(() => false, TimeSpan.FromMilliseconds(2));
                }
            }
            Layout();
        }

        /// <summary>Runs queued work, waiting in real time for work posted by other threads (network replies), until <paramref name="done"/> holds.</summary>
        public bool RunUntil(Func<bool> done, TimeSpan realTimeout)
        {
            bool result = HostClock.RunUntil(done, realTimeout);
            Layout();
            return result;
        }

        /// <summary>Lays the root visual out at the plug-in's size (and open popups that are not in its tree), as a layout pass would.</summary>
        void Layout()
        {
            UIElement root = Application?.RootVisual;
            if (root == null)
                return;
            var size = new Size(Application.Host.Content.ActualWidth, Application.Host.Content.ActualHeight);
            root.Measure(size);
            root.Arrange(new Rect(0, 0, size.Width, size.Height));
            foreach (Popup popup in OwnPopups())
            {
                if (popup.Child == null || IsUnder(popup, root))
                    continue;
                popup.Child.Measure(size);
                popup.Child.Arrange(new Rect(0, 0, size.Width, size.Height));
            }
        }

        /// <summary>Prints each error that reaches Application.UnhandledException (the application's handlers decide what follows).</summary>
        void OnUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            Exception error = e.ExceptionObject;
            Exception cause = error;
            while (cause is TargetInvocationException && cause.InnerException != null)
                cause = cause.InnerException;
            Print("host: unhandled error: " + cause.GetType().Name + ": " + cause.Message);
            ErrorOutput?.WriteLine(error);
        }

        /// <summary>In full screen the plug-in takes the screen's size; back on the page, its own.</summary>
        void OnFullScreenChanged(object sender, EventArgs e)
        {
            Size size = Application.Host.Content.IsFullScreen ? ScreenSize : WindowSize;
            Application.Host.Content.ActualWidth = size.Width;
            Application.Host.Content.ActualHeight = size.Height;
            Print("host: full screen " + (Application.Host.Content.IsFullScreen ? "on" : "off"));
            Dispatcher.Main.BeginInvoke(Layout);
        }

        /// <summary>Raises Exit, as the plug-in does when the page closes, and saves the settings.</summary>
        public void Close()
        {
            if (IsClosed)
                return;
            IsClosed = true;
            if (Application != null)
            {
                Application.RaiseExit();
                Print("host: closed");
            }
        }

        /// <summary>Closes the page and gives back what the host changed for the process (page, store folder, synchronization context).</summary>
        public void Dispose()
        {
            Close();
            if (!changedProcess)
                return;
            changedProcess = false;
            if (HtmlPage.HostPage == page)
                HtmlPage.HostPage = null;
            IsolatedStorageFile.StoreRoot = previousStoreRoot;
            if (contentFolder != null)
            {
                Environment.CurrentDirectory = previousDirectory;
                Directory.Delete(contentFolder, true);
            }
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }

        #endregion

        #region The tree

        /// <summary>The root visual and the open popups the application opened that are not in its tree.</summary>
        IEnumerable<UIElement> Roots()
        {
            UIElement root = Application?.RootVisual;
            if (root != null)
                yield return root;
            foreach (Popup popup in OwnPopups())
                if (root == null || !IsUnder(popup, root))
                    yield return popup;
        }

        IEnumerable<Popup> OwnPopups() => Popup.OpenPopups.Where(p => !popupsBefore.Contains(p));

        static bool IsUnder(UIElement element, UIElement root)
        {
            for (UIElement e = element; e != null; e = e.parent as UIElement)
                if (e == root)
                    return true;
            return false;
        }

        /// <summary>
        /// The element that <paramref name="reference"/> names in the live tree (a shown one before a
        /// collapsed one), or null: "Name", "Name[i]" for the i-th of that name, or a path such as
        /// "Filmstrip/CustomImageControl[1]" (a step without such a name matches by type).
        /// </summary>
        public FrameworkElement Find(string reference) => ElementTree.Resolve(Roots(), reference);

        /// <summary>The element tree as text: everything, or the branch of the element named <paramref name="name"/>.</summary>
        public string Tree(string name = null)
        {
            var text = new StringBuilder();
            if (name != null)
            {
                ElementTree.Print(FindOrFail(name), text, 0);
                return text.ToString();
            }
            foreach (UIElement root in Roots())
            {
                if (root is Popup)
                    text.AppendLine("(popup)");
                ElementTree.Print(root, text, 0);
            }
            return text.ToString();
        }

        FrameworkElement FindOrFail(string reference) => Find(reference) ?? throw new HostCommandException("No element is named '" + reference + "'.");

        #endregion

        #region Commands

        public const string CommandHelp =
@"Commands (one a line):
  key <Key> [ctrl] [shift] [alt]   press and release a key (Space, Enter, Escape, Left, F, D1, ...)
  click <Name> [x y]               click the named element (a button through its click path)
  hover <Name> [x y]               move the pointer onto the named element
  leave <Name>                     move the pointer off the named element
  type <Name> <text>               type into the named TextBox or PasswordBox
  select <Name> <index>            select an item of the named list (click its item)
  slide <Name> <value>             drag the named slider to a value
  call <object>.<member> [args]    call a scriptable member from the page's script, printing the result
  advance <seconds>                let time pass on the clock (frames; network replies come in)
  wait <seconds>                   wait in real time for network replies, running what they bring
  tree [Name]                      print the element tree (or the named element's branch)
  fullscreen on|off                enter or leave full screen
  close                            close the page (raises Exit)
A <Name> is an element's name, Name[i] for the i-th element of that name (from 0), or a path such
as Filmstrip/CustomImageControl[1] (a step that no element is named matches elements by type).";

        /// <summary>
        /// Carries out one command line. A command that cannot be carried out prints "error: ...";
        /// an error of the application that it does not handle is fatal and is thrown.
        /// </summary>
        public void Execute(string line)
        {
            if (IsClosed)
                throw new InvalidOperationException("The page is closed.");
            List<string> words = Split(line);
            if (words.Count == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
                return;
            try
            {
                Run(words[0].ToLowerInvariant(), words.Skip(1).ToList(), line);
            }
            catch (HostCommandException ex)
            {
                Print("error: " + ex.Message);
            }
            if (!IsClosed)
            {
                HostClock.RunPending();
                Layout();
            }
        }

        void Run(string command, List<string> args, string line)
        {
            switch (command)
            {
                case "key":
                    Need(args, 1, "key <Key> [ctrl] [shift] [alt]");
                    PressKey(ParseKey(args[0]), ParseModifiers(args.Skip(1)));
                    break;
                case "click":
                    Need(args, 1, "click <Name> [x y]");
                    Click(FindShown(args[0]), args.Count >= 3 ? new Point(Number(args[1]), Number(args[2])) : new Point(0, 0));
                    break;
                case "hover":
                    Need(args, 1, "hover <Name> [x y]");
                    Hover(FindShown(args[0]), args.Count >= 3 ? new Point(Number(args[1]), Number(args[2])) : new Point(0, 0));
                    break;
                case "leave":
                    Need(args, 1, "leave <Name>");
                    FrameworkElement left = FindOrFail(args[0]);
                    Input(() => left.RaiseMouse("MouseLeave", new MouseEventArgs { OriginalSource = left }));
                    break;
                case "type":
                    Need(args, 1, "type <Name> <text>");
                    TypeText(FindShown(args[0]), RestAfter(line, 2));
                    break;
                case "select":
                    Need(args, 2, "select <Name> <index>");
                    Select(FindShown(args[0]), (int)Number(args[1]));
                    break;
                case "slide":
                    Need(args, 2, "slide <Name> <value>");
                    Slide(FindShown(args[0]), Number(args[1]));
                    break;
                case "call":
                    Need(args, 1, "call <object>.<member> [args]");
                    Call(args[0], args.Skip(1).Cast<object>().ToArray());
                    break;
                case "advance":
                    Need(args, 1, "advance <seconds>");
                    Advance(Seconds(args[0]));
                    Print("host: clock at " + ElementTree.Number(HostClock.Now.TotalSeconds) + "s");
                    break;
                case "wait":
                    Need(args, 1, "wait <seconds>");
                    RunUntil(() => false, Seconds(args[0]));
                    break;
                case "tree":
                    output.Write(Tree(args.Count > 0 ? args[0] : null));
                    break;
                case "fullscreen":
                    Need(args, 1, "fullscreen on|off");
                    if (args[0] != "on" && args[0] != "off")
                        throw new HostCommandException("fullscreen on|off");
                    // This command switches full screen on directly. The plug-in ignores a request
                    // to enter full screen unless it comes from a handler of user input, such as a
                    // click or a key press.
                    Application.Host.Content.IsFullScreen = args[0] == "on";
                    break;
                case "close":
                    Close();
                    break;
                case "help":
                    Print(CommandHelp);
                    break;
                default:
                    throw new HostCommandException("Unknown command '" + command + "' (help lists them).");
            }
        }

        /// <summary>
        /// KeyDown then KeyUp on the focused control, with the modifiers held. With nothing focused, the
        /// plug-in gives the focus to the first tab stop, else the key goes to the root visual.
        /// Escape in full screen is the plug-in's own: it leaves full screen.
        /// </summary>
        public void PressKey(Key key, ModifierKeys modifiers = ModifierKeys.None)
        {
            if (key == Key.Escape && Application.Host.Content.IsFullScreen)
            {
                Application.Host.Content.IsFullScreen = false;
                return;
            }
            var focused = FocusManager.GetFocusedElement() as UIElement;
            if ((focused == null || !focused.IsInLiveTree) && Application.RootVisual != null && FirstTabStop(Application.RootVisual) is Control first)
            {
                Input(() => first.Focus());
                focused = FocusManager.GetFocusedElement() as UIElement;
            }
            UIElement target = focused != null && focused.IsInLiveTree ? focused : Application.RootVisual;
            if (target == null)
                throw new HostCommandException("There is no root visual to take the key.");
            // In Silverlight, Keyboard.Modifiers is read-only and reflects the keys actually held.
            // Here the host sets it for the press and puts it back to None in the finally block.
            Keyboard.Modifiers = modifiers;
            try
            {
                Input(() => target.RaiseKey(true, new KeyEventArgs { Key = key, OriginalSource = target }));
                HostClock.RunPending();
                Input(() => target.RaiseKey(false, new KeyEventArgs { Key = key, OriginalSource = target }));
            }
            finally
            {
                Keyboard.Modifiers = ModifierKeys.None;
            }
        }

        /// <summary>The first enabled, shown Control with IsTabStop in tree order, or null.</summary>
        static Control FirstTabStop(UIElement element)
        {
            if (element.Visibility == Visibility.Collapsed || element is Control { IsEnabled: false })
                return null;
            if (element is Control { IsTabStop: true } control)
                return control;
            return element.TreeChildren().ToList().Select(FirstTabStop).FirstOrDefault(c => c != null);
        }

        /// <summary>The pointer moves onto the element, presses and releases the left button there.</summary>
        public void Click(FrameworkElement element, Point position = default)
        {
            CheckHittable(element);
            var button = element as ButtonBase;
            bool clicked = false;
            RoutedEventHandler onClick = (s, e) => clicked = true;
            if (button != null)
                button.Click += onClick;
            try
            {
                // The pointer is placed by a MouseMove alone, with no MouseEnter before it and no
                // MouseLeave after it, unlike a real pointer moving onto the element. Only the
                // hover and leave commands send those.
                Input(() => element.RaiseMouse("MouseMove", new MouseEventArgs { Position = position, OriginalSource = element }));
                Input(() => element.RaiseMouse("MouseLeftButtonDown", new MouseButtonEventArgs { Position = position, OriginalSource = element }));
                HostClock.RunPending();
                Input(() => element.RaiseMouse("MouseLeftButtonUp", new MouseButtonEventArgs { Position = position, OriginalSource = element }));
            }
            finally
            {
                if (button != null)
                    button.Click -= onClick;
            }
            if (button != null && !clicked)
                Print("host: " + Describe(element) + " took the press but did not click");
        }

        /// <summary>The pointer enters the element and moves on it (MouseEnter, then MouseMove bubbling up).</summary>
        public void Hover(FrameworkElement element, Point position = default)
        {
            CheckHittable(element);
            Input(() => element.RaiseMouse("MouseEnter", new MouseEventArgs { Position = position, OriginalSource = element }));
            Input(() => element.RaiseMouse("MouseMove", new MouseEventArgs { Position = position, OriginalSource = element }));
        }

        public void TypeText(FrameworkElement element, string text)
        {
            CheckHittable(element);
            switch (element)
            {
                case TextBox textBox:
                    // Text is set in one step, after focusing the box. Real typing sends key and
                    // text input events for each character.
                    Input(() => { textBox.Focus(); textBox.Text = text; });
                    break;
                case PasswordBox passwordBox:
                    Input(() => { passwordBox.Focus(); passwordBox.Password = text; });
                    break;
                default:
                    throw new HostCommandException(Describe(element) + " takes no typing.");
            }
        }

        /// <summary>Clicks the item's container where it is shown, else selects the index as the keyboard would.</summary>
        public void Select(FrameworkElement element, int index)
        {
            var selector = element as Selector ?? throw new HostCommandException(Describe(element) + " is not a list.");
            if (index < 0 || index >= selector.Items.Count)
                throw new HostCommandException(Describe(element) + " has " + selector.Items.Count + " items; there is no item " + index + ".");
            // When the item's container is not shown, the index is set directly. That selects the
            // item without any of the mouse or key events a user would cause.
            if (selector.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item && item.IsInLiveTree && ElementTree.IsShown(item))
                Click(item);
            else
                Input(() => selector.SelectedIndex = index);
        }

        public void Slide(FrameworkElement element, double value)
        {
            CheckHittable(element);
            var range = element as RangeBase ?? throw new HostCommandException(Describe(element) + " is not a slider.");
            // Value is set in one step. Dragging a real slider's thumb also raises the thumb's
            // drag events and passes through the values in between.
            Input(() => range.Value = value);
        }

        /// <summary>Calls a registered scriptable member as page script does; an error is the script's, printed.</summary>
        public object Call(string target, params object[] args)
        {
            int dot = target.IndexOf('.');
            if (dot <= 0 || dot == target.Length - 1)
                throw new HostCommandException("call <object>.<member>: '" + target + "'.");
            string key = target.Substring(0, dot), member = target.Substring(dot + 1);
            if (!HtmlPage.ScriptableObjectNames.Contains(key))
                throw new HostCommandException("No scriptable object is registered as '" + key + "' (registered: " + string.Join(", ", HtmlPage.ScriptableObjectNames) + ").");
            object result;
            try
            {
                result = HtmlPage.CallScriptable(key, member, args);
            }
            catch (Exception ex) when (ex is MissingMemberException || ex is ArgumentException)
            {
                throw new HostCommandException(ex.Message);
            }
            catch (Exception ex)
            {
                Print("page: script error from " + target + ": " + ex.GetType().Name + ": " + ex.Message);
                return null;
            }
            Print("page: " + target + (result == null ? " returned nothing" : " returned " + FormatResult(result)));
            return result;
        }

        static string FormatResult(object result)
        {
            if (result is System.Collections.IDictionary dictionary)
                return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => k + ": " + HostPage.Format(dictionary[k]))) + "}";
            return HostPage.Format(result);
        }

        /// <summary>Input runs application handlers: what they throw goes to Application.UnhandledException, as in the plug-in.</summary>
        void Input(Action deliver)
        {
            try
            {
                deliver();
            }
            catch (Exception ex) when (!(ex is HostCommandException))
            {
                Exception error = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                if (!Application.ReportUnhandled(error))
                    throw;
            }
        }

        FrameworkElement FindShown(string name)
        {
            FrameworkElement element = FindOrFail(name);
            if (!ElementTree.IsShown(element))
                throw new HostCommandException(Describe(element) + " is collapsed: it is not shown.");
            return element;
        }

        static void CheckHittable(FrameworkElement element)
        {
            if (!ElementTree.IsShown(element))
                throw new HostCommandException(Describe(element) + " is collapsed: it is not shown.");
            for (UIElement e = element; e != null; e = e.parent as UIElement)
            {
                if (!e.IsHitTestVisible)
                    throw new HostCommandException(Describe(element) + " cannot be hit (IsHitTestVisible is false" + (e == element ? string.Empty : " on " + Describe(e)) + ").");
                if (e is Control control && !control.IsEnabled)
                    throw new HostCommandException(Describe(element) + " is disabled" + (e == element ? string.Empty : " (in " + Describe(e) + ")") + ".");
            }
        }

        static string Describe(UIElement element)
        {
            string name = (element as FrameworkElement)?.Name;
            return element.GetType().Name + (string.IsNullOrEmpty(name) ? string.Empty : " \"" + name + "\"");
        }

        static Key ParseKey(string text)
        {
            if (text.Length == 1 && char.IsDigit(text[0]))
                text = "D" + text;
            if (Enum.TryParse(text, true, out Key key) && !int.TryParse(text, out _))
                return key;
            throw new HostCommandException("Unknown key '" + text + "' (keys are named as System.Windows.Input.Key: Space, Enter, Left, A, D1, F1, ...).");
        }

        static ModifierKeys ParseModifiers(IEnumerable<string> words)
        {
            var modifiers = ModifierKeys.None;
            foreach (string word in words)
            {
                switch (word.ToLowerInvariant())
                {
                    case "ctrl": case "control": modifiers |= ModifierKeys.Control; break;
                    case "shift": modifiers |= ModifierKeys.Shift; break;
                    case "alt": modifiers |= ModifierKeys.Alt; break;
                    default: throw new HostCommandException("Unknown modifier '" + word + "' (ctrl, shift, alt).");
                }
            }
            return modifiers;
        }

        static TimeSpan Seconds(string text) => TimeSpan.FromSeconds(Number(text));

        static double Number(string text)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) && !double.IsNaN(value) && !double.IsInfinity(value))
                return value;
            throw new HostCommandException("'" + text + "' is not a number.");
        }

        static void Need(List<string> args, int count, string usage)
        {
            if (args.Count < count)
                throw new HostCommandException("usage: " + usage);
        }

        /// <summary>Words separated by blanks; "double quotes" keep blanks in a word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line ?? string.Empty)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                        words.Add(word.ToString());
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            if (any)
                words.Add(word.ToString());
            return words;
        }

        /// <summary>The line after its first <paramref name="words"/> words, as typed (surrounding quotes taken off).</summary>
        static string RestAfter(string line, int words)
        {
            string rest = line.TrimStart();
            for (int i = 0; i < words && rest.Length > 0; i++)
            {
                int end = 0;
                bool quoted = false;
                while (end < rest.Length && (quoted || !char.IsWhiteSpace(rest[end])))
                {
                    if (rest[end] == '"')
                        quoted = !quoted;
                    end++;
                }
                rest = rest.Substring(end).TrimStart();
            }
            if (rest.Length >= 2 && rest[0] == '"' && rest[rest.Length - 1] == '"')
                rest = rest.Substring(1, rest.Length - 2);
            return rest;
        }

        void Print(string text) => output.WriteLine(text);

        #endregion
    }
}
