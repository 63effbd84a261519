// Stand-in for Silverlight's HTML bridge objects (System.Windows.Browser): ScriptObject, HtmlObject,
// HtmlWindow, HtmlDocument, HtmlEventArgs and HtmlPopupWindowOptions. Every call on a page object is
// handed to the page (IHostPage); DOM events attached here are raised by the host program.
using System.Collections.Generic;

namespace System.Windows.Browser
{
    public class ScriptObject
    {
        /// <summary>Stand-in only: a page object, known to the page by <paramref name="handle"/>.</summary>
        public ScriptObject(object handle) { Handle = handle; }

        /// <summary>Stand-in only: what the page knows this object by.</summary>
        public object Handle { get; private set; }

        public virtual object Invoke(string name, params object[] args)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("A member name is required.", nameof(name));
            return HtmlPage.Page.Invoke(this, name, args ?? new object[0]);
        }

        public virtual object InvokeSelf(params object[] args) => HtmlPage.Page.Invoke(this, null, args ?? new object[0]);

        public object GetProperty(string name) => HtmlPage.Page.GetProperty(this, name);

        public void SetProperty(string name, object value) => HtmlPage.Page.SetProperty(this, name, value);

        public override string ToString() => Handle?.ToString() ?? base.ToString();
    }

    public class HtmlObject : ScriptObject
    {
        readonly Dictionary<string, List<EventHandler<HtmlEventArgs>>> handlers = new Dictionary<string, List<EventHandler<HtmlEventArgs>>>();

        internal HtmlObject(object handle) : base(handle) { }

        public bool AttachEvent(string eventName, EventHandler<HtmlEventArgs> handler)
        {
            if (string.IsNullOrEmpty(eventName))
                throw new ArgumentException("An event name is required.", nameof(eventName));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            if (!handlers.TryGetValue(eventName, out var list))
                handlers[eventName] = list = new List<EventHandler<HtmlEventArgs>>();
            list.Add(handler);
            return true;
        }

        public void DetachEvent(string eventName, EventHandler<HtmlEventArgs> handler)
        {
            if (handlers.TryGetValue(eventName, out var list))
                list.Remove(handler);
        }

        /// <summary>Raises a DOM event on this object (host program); false when nothing listened.</summary>
        internal bool RaiseEvent(string eventName, ScriptObject eventObject)
        {
            if (!handlers.TryGetValue(eventName, out var list) || list.Count == 0)
                return false;
            var args = new HtmlEventArgs(eventObject);
            foreach (var handler in list.ToArray())
                handler(this, args);
            return true;
        }
    }

    /// <summary>
    /// Silverlight's HtmlWindow also has Alert, Confirm and Prompt, which this stub does not
    /// provide.
    /// </summary>
    public sealed class HtmlWindow : HtmlObject
    {
        internal HtmlWindow(object handle) : base(handle) { }

        public void Navigate(Uri navigateToUri) => Navigate(navigateToUri, "_self", string.Empty);

        public void Navigate(Uri navigateToUri, string target) => Navigate(navigateToUri, target, string.Empty);

        public HtmlWindow Navigate(Uri navigateToUri, string target, string targetFeatures)
        {
            if (navigateToUri == null)
                throw new ArgumentNullException(nameof(navigateToUri));
            object window = HtmlPage.Page.Navigate(navigateToUri, target ?? "_self", targetFeatures ?? string.Empty);
            return window == null ? null : window as HtmlWindow ?? new HtmlWindow(window);
        }

        public object Eval(string code) => HtmlPage.Page.Eval(code);

        public ScriptObject CreateInstance(string typeName, params object[] args) => HtmlPage.Page.CreateInstance(typeName, args ?? new object[0]);
    }

    /// <summary>
    /// This stub's HtmlDocument gives only the page address and its query string. Silverlight's
    /// also exposes the DOM through members such as GetElementById, CreateElement, Body and
    /// Cookies.
    /// </summary>
    public sealed class HtmlDocument : HtmlObject
    {
        internal HtmlDocument(object handle) : base(handle) { }

        public Uri DocumentUri => HtmlPage.Page.DocumentUri;

        /// <summary>The page address's query string, names and values decoded.</summary>
        public IDictionary<string, string> QueryString
        {
            get
            {
                var result = new Dictionary<string, string>();
                string query = DocumentUri?.Query;
                if (string.IsNullOrEmpty(query))
                    return result;
                foreach (string pair in query.TrimStart('?').Split('&'))
                {
                    if (pair.Length == 0)
                        continue;
                    int eq = pair.IndexOf('=');
                    string name = eq < 0 ? pair : pair.Substring(0, eq);
                    string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                    result[Decode(name)] = Decode(value);
                }
                return result;
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    /// <summary>
    /// Only the raw DOM event object is kept here. Silverlight's HtmlEventArgs also reports values
    /// such as Type, ClientX, ClientY, KeyCode and the modifier keys, which this stub does not.
    /// </summary>
    public class HtmlEventArgs : EventArgs
    {
        internal HtmlEventArgs(ScriptObject eventObject) { EventObject = eventObject; }

        /// <summary>The DOM event object.</summary>
        public ScriptObject EventObject { get; private set; }

        public void PreventDefault() => EventObject?.Invoke("preventDefault");

        public void StopPropagation() => EventObject?.Invoke("stopPropagation");
    }

    public sealed class HtmlPopupWindowOptions
    {
        public bool Directories { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public bool Location { get; set; }
        public bool Menubar { get; set; }
        public bool Resizeable { get; set; }
        public bool Scrollbars { get; set; }
        public bool Status { get; set; }
        public bool Toolbar { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
    }
}
