// Stand-in for the Silverlight browser plug-in: the web page around the plug-in. Every call the
// application makes on the page is printed ("page: ..."). The page's own script functions that the
// player calls are answered: in stand-alone mode LoadMyManifest and LoadMyPlayerOptions hand the files
// named on the command line back through the player's script API, as the product's page does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Browser;

namespace SilverlightHost
{
    public sealed class HostPage : IHostPage
    {
        readonly Action<string> print;
        readonly Dictionary<string, Func<object[], object>> functions = new Dictionary<string, Func<object[], object>>(StringComparer.Ordinal);
        int windows;

        public HostPage(Uri documentUri, Action<string> print)
        {
            DocumentUri = documentUri;
            this.print = print;
            functions["LoadMyManifest"] = args => HandBack("manifest", ManifestFile, "LoadManifest");
            functions["LoadMyPlayerOptions"] = args => HandBack("player options", OptionsFile, "LoadOptions");
        }

        public Uri DocumentUri { get; private set; }

        public string UserAgent => "Mozilla/5.0 (compatible; SilverlightHost)";

        public string Platform => "Win32";

        public bool IsPopupWindowAllowed => true;

        /// <summary>The manifest file that the page's LoadMyManifest hands to the player (stand-alone mode).</summary>
        public string ManifestFile { get; set; }

        /// <summary>The player options file that the page's LoadMyPlayerOptions hands to the player.</summary>
        public string OptionsFile { get; set; }

        /// <summary>The screen's size (screen.width, screen.height; the plug-in's size in full screen).</summary>
        public Size Screen { get; set; } = new Size(1920, 1080);

        /// <summary>Every call printed so far, without the "page: " prefix.</summary>
        public List<string> Calls { get; } = new List<string>();

        public object Invoke(ScriptObject target, string name, object[] args)
        {
            string callee = name == null ? Describe(target) : IsWindow(target) ? name : Describe(target) + "." + name;
            Print("Invoke " + callee + "(" + string.Join(", ", args.Select(Format)) + ")");
            return name != null && IsWindow(target) && functions.TryGetValue(name, out var function) ? function(args) : null;
        }

        public object GetProperty(ScriptObject target, string name)
        {
            Print("Get " + Describe(target) + "." + name);
            return null;
        }

        public void SetProperty(ScriptObject target, string name, object value)
        {
            Print("Set " + Describe(target) + "." + name + " = " + Format(value));
        }

        public object Eval(string code)
        {
            Print("Eval " + code);
            switch (code.Trim().TrimEnd(';'))
            {
                case "screen.width": return Screen.Width;
                case "screen.height": return Screen.Height;
                default: return null;
            }
        }

        public object Navigate(Uri uri, string target, string features)
        {
            Print("Navigate " + uri + " " + target + (string.IsNullOrEmpty(features) ? string.Empty : " " + features));
            return target == "_self" || target == "_top" || target == "_parent" ? null : "window" + (++windows);
        }

        public ScriptObject CreateInstance(string typeName, object[] args)
        {
            Print("new " + typeName + "(" + string.Join(", ", args.Select(Format)) + ")");
            return new ScriptObject(typeName + (++windows));
        }

        public object PopupWindow(Uri uri, string target, HtmlPopupWindowOptions options)
        {
            Print("PopupWindow " + uri + " " + target + (options == null ? string.Empty : " " + options.Width + "x" + options.Height));
            return "popup" + (++windows);
        }

        /// <summary>The page's function body: reads the file and calls the player's stand-alone script API with its text.</summary>
        object HandBack(string what, string file, string member)
        {
            if (string.IsNullOrEmpty(file))
            {
                Print("no " + what + " file was given to the page");
                return null;
            }
            HtmlPage.CallScriptable("StandAloneScriptApi", member, File.ReadAllText(file));
            return null;
        }

        void Print(string call)
        {
            Calls.Add(call);
            print("page: " + call);
        }

        static bool IsWindow(ScriptObject target) => target == null || Equals(target.Handle, "window");

        static string Describe(ScriptObject target) => target == null ? "window" : Convert.ToString(target.Handle, CultureInfo.InvariantCulture);

        internal static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r") + "\"";
                case bool b: return b ? "true" : "false";
                case ScriptObject o: return Describe(o);
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
