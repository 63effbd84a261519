using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Browser;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Core
{
    public static class PopupHelper
    {
        public static void LaunchPopUp(Uri uri, string target, int width, int height)
        {
            LaunchPopUp(uri, target, width, height, false, false);
        }

        public static void LaunchPopUp(Uri uri, string target, int width, int height, bool scrollbars, bool locationbar)
        {
            // Centres the window on the screen; with a 1280 screen width and a 400 width, left is
            // (1280 - 400) / 2 = 440.
            int left = Convert.ToInt32(((double)(HtmlPage.Window.Eval("screen.width")) - width) / 2);
            int top = Convert.ToInt32(((double)(HtmlPage.Window.Eval("screen.height")) - height) / 2);

            // These are substring tests on the user agent, so any agent containing "WebKit" or
            // "MSIE" takes that branch.
            bool isWebKit = HtmlPage.BrowserInformation.UserAgent.Contains("WebKit");
            bool isIE = HtmlPage.BrowserInformation.UserAgent.Contains("MSIE");
            bool isFile = uri.Scheme == "file";

            //  Use PopUp command if allowed by Silverlight and Window.Open is not a file
            // allow always false for webkit to avoid blocking and allow targets for IE
            if (HtmlPage.IsPopupWindowAllowed && !isWebKit && !isIE && !isFile)
            {
                HtmlPopupWindowOptions winoptions = new HtmlPopupWindowOptions();
                winoptions.Width = width;
                winoptions.Height = height;
                winoptions.Top = top;
                winoptions.Left = left;
                winoptions.Directories = false;
                winoptions.Status = false;
                winoptions.Toolbar = false;
                winoptions.Location = locationbar;
                winoptions.Menubar = false;
                winoptions.Scrollbars = scrollbars;
                winoptions.Resizeable = true;

                HtmlPage.PopupWindow(uri, target, winoptions);
            }
                // Plays purely at the mercy of IE. IE was the only browser to completely break window.open
                // window.open is /supposed/ to be blocked unless there is:
                // 1. a user-initiated event (mouse click)
                // 2. Silverlight thinks it has an event after the mouse click, or one in the queue, even
                //    if it doesn't really. This is all about Silverlight's message pump . . .
            else if (isIE == true)
            {
                string locationOption = (locationbar) ? "yes" : "no";
                string scrollbarsOption = (scrollbars) ? "yes" : "no";

                // The IE path passes a window.open style feature string, mirroring the options set
                // on the Silverlight popup path above.
                string features = string.Format("width={0},height={1},top={2},left={3},directories=" +
                    "no,status=no,toolbar=no,location={4},menubar=no,scrollbars={5},resizable=yes",
                    width, height, top, left, locationOption, scrollbarsOption);

                HtmlPage.Window.Navigate(uri, target, features);
            }
                // For whatever reason Chrome now applies horrible pop up blocking any time Window.Open is used
                // so fall back to the HyperlinkButton approach
            else
            {
                // The button is never added to the visual tree; it is clicked through its
                // automation peer so the browser sees an ordinary hyperlink navigation.
                HyperlinkButton linkButton = new HyperlinkButton();
                linkButton.NavigateUri = uri;
                linkButton.TargetName = target;
                AutomationPeer peer = FrameworkElementAutomationPeer.CreatePeerForElement(linkButton);
                IInvokeProvider invokeProv = (IInvokeProvider)peer.GetPattern(PatternInterface.Invoke);
                invokeProv.Invoke();
            }

            // This will disable going full screen if anything has popped up.
            AutoStopTimer resetTimer = new AutoStopTimer {Interval = TimeSpan.FromMilliseconds(100)};
            // The timer is assumed to stop itself after ticking, so this probably runs once, 100
            // ms after the window opens, and leaves full screen if it is on.
            resetTimer.Tick += (s, e) =>
            {
                if (Application.Current.Host.Content.IsFullScreen == true)
                {
                    Application.Current.Host.Content.IsFullScreen = false;
                }
            };
            resetTimer.Start();
        }
    }
}
