// Stand-in only (no Silverlight counterpart): the web page that hosts the plug-in. The host program,
// or a test, supplies it through HtmlPage.HostPage; everything the application asks of the page is
// handed to it, and it decides what happens (the host program prints it).
namespace System.Windows.Browser
{
    public interface IHostPage
    {
        /// <summary>The page's address (document.location).</summary>
        Uri DocumentUri { get; }

        /// <summary>navigator.userAgent and navigator.platform.</summary>
        string UserAgent { get; }
        string Platform { get; }

        /// <summary>Whether the page lets the plug-in open pop-up windows.</summary>
        bool IsPopupWindowAllowed { get; }

        /// <summary>Calls a member of a page object, or the object itself (a function) when <paramref name="name"/> is null.</summary>
        object Invoke(ScriptObject target, string name, object[] args);

        object GetProperty(ScriptObject target, string name);

        void SetProperty(ScriptObject target, string name, object value);

        /// <summary>Runs script text in the window (window.eval); numbers come back as double.</summary>
        object Eval(string code);

        /// <summary>
        /// Loads <paramref name="uri"/> into the window or frame <paramref name="target"/> (window.open with
        /// <paramref name="features"/>); the page's handle for that window, or null.
        /// </summary>
        object Navigate(Uri uri, string target, string features);

        /// <summary>new typeName(args) in the page.</summary>
        ScriptObject CreateInstance(string typeName, object[] args);

        /// <summary>Opens a pop-up window; the page's handle for it, or null when it was blocked.</summary>
        object PopupWindow(Uri uri, string target, HtmlPopupWindowOptions options);
    }
}
