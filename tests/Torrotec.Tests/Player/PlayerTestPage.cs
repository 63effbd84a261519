/*
 * Serves as the host page the player talks to in tests: page functions run the bodies a test puts
 * into Functions, and calls are logged to Calls as readable strings. Tests assert on that log to
 * see what the player asked of the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Browser;

namespace Torrotec.Tests.Player
{
    /// <summary>
    /// The web page of the player tests: the page functions it knows are given by the test
    /// (name → body); every call the player makes on the page is recorded.
    /// </summary>
    internal sealed class PlayerTestPage : IHostPage
    {
        /// <summary>
        /// Keyed by the page function name the player invokes; a test can replace an entry before
        /// starting the player.
        /// </summary>
        public readonly Dictionary<string, Func<object[], object>> Functions = new Dictionary<string, Func<object[], object>>();
        /// <summary>
        /// Entries are kept in call order, one per Invoke, SetProperty, Eval, Navigate or
        /// CreateInstance.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public Uri DocumentUri { get { return new Uri("http://localhost/ClientBin/Player.html"); } }

        public string UserAgent { get { return "Torrotec.Tests"; } }

        public string Platform { get { return "Tests"; } }

        public bool IsPopupWindowAllowed { get { return false; } }

        public object Invoke(ScriptObject target, string name, object[] args)
        {
            // The name is recorded before lookup, so calls to functions the test did not supply
            // still show up.
            Calls.Add(name);
            Func<object[], object> function;
            // A null name or a name with no entry returns null instead of throwing.
            return name != null && Functions.TryGetValue(name, out function) ? function(args) : null;
        }

        public object GetProperty(ScriptObject target, string name) { return null; }

        public void SetProperty(ScriptObject target, string name, object value) { Calls.Add(target + "." + name + "=" + value); }

        public object Eval(string code) { Calls.Add(code); return null; }

        public object Navigate(Uri uri, string target, string features) { Calls.Add("navigate " + uri); return null; }

        /// <summary>
        /// The log format is "new Type(a, b)"; the arguments are turned into text by string.Join.
        /// </summary>
        public ScriptObject CreateInstance(string typeName, object[] args) { Calls.Add("new " + typeName + "(" + string.Join(", ", args) + ")"); return null; }

        /// <summary>
        /// Popups are refused, matching IsPopupWindowAllowed returning false.
        /// </summary>
        public object PopupWindow(Uri uri, string target, HtmlPopupWindowOptions options) { return null; }
    }
}
