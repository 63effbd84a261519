using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// A behavior that allows a mouse wheel event to affect the vertical scroll amount of a scrollable object.
    /// </summary>
    public class MouseWheelScrollBehavior : Behavior<UIElement>
    {
        // To support scrollable parents, use DOM Events for mouse wheel over "hot regions" determined by:
        // - on onMouseEnter or onMouseMove: Windowless Windows Mozilla, !FullScreen (always fire), Mac !IE8
        // To support Safari on the Mac, use MouseMove event to help update DOM Events through Javascript bridge.


        private IScrollProvider scrollProvider;
        /// <summary>
        /// True while the document-level wheel handlers are meant to be attached. It prevents
        /// attaching or detaching them twice.
        /// </summary>
        private bool usingDOMEvents;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseWheel += OnMouseWheel;
            // The DOM bridge needs HtmlPage. Without it, only Silverlight's own MouseWheel event
            // scrolls.
            if (HtmlPage.IsEnabled)
            {
                this.AssociatedObject.MouseEnter += OnMouseEnter;
                this.AssociatedObject.MouseLeave += OnMouseLeave;
                this.AssociatedObject.MouseMove += OnMouseMove;
            }
        }

        protected override void OnDetaching()
        {
            // The document handlers are removed first; otherwise they would keep scrolling after
            // the behavior is detached.
            UpdateDOMEventHandlers(false);
            this.AssociatedObject.MouseWheel -= OnMouseWheel;
            this.AssociatedObject.MouseEnter -= OnMouseEnter;
            this.AssociatedObject.MouseLeave -= OnMouseLeave;
            this.AssociatedObject.MouseMove -= OnMouseMove;
            base.OnDetaching();
            
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The provider is looked up on every wheel event. The event is marked handled only
            // when something can scroll, so otherwise it keeps bubbling to parents.
            scrollProvider = ScrollHelper.GetScrollProvider(this.AssociatedObject);
            if (scrollProvider != null)
            {
                this.UpdateScrollOffset(e.Delta);
                e.Handled = true;
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (UseDOMEventHandlers()) this.UpdateDOMEventHandlers(true);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if(UseDOMEventHandlers()) this.UpdateDOMEventHandlers(false);
        }

        /// <summary>
        /// The MouseMove event is to support OSX+Safari DOM event handling through the Javascript bridge (see #13492).
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (UseDOMEventHandlers()) this.UpdateDOMEventHandlers(true);
        }

        private bool UseDOMEventHandlers()
        {
            // Mac hosts are treated as windowless below, whatever the plug-in setting says.
            bool isMac = HtmlPage.BrowserInformation.Platform.StartsWith("Mac");
            bool isIE = HtmlPage.BrowserInformation.UserAgent.Contains("MSIE");
            bool isFullScreen = Application.Current.Host.Content.IsFullScreen;
            bool isWindowless = Application.Current.Host.Settings.Windowless;
            
            // for Mac OS X force isWindowless = true no matter what
            isWindowless = isWindowless || isMac;

            if (isFullScreen) return false; // don't use DOM event handlers in FullScreen
            if (isIE) return false; // don't use DOM event handlers in IE
            return isWindowless;
        }

        private void UpdateDOMEventHandlers(bool activate)
        {
            // MouseMove calls this repeatedly with true, and this comparison turns those repeats
            // into no-ops.
            if (usingDOMEvents != activate)
            {
                usingDOMEvents = activate;
                scrollProvider = ScrollHelper.GetScrollProvider(this.AssociatedObject);
                if (activate && scrollProvider != null)
                {
                    // Note that we always get HtmlPage.IsEnabled == true in Web browser hosts and FullScreen mode.
                    HtmlPage.Document.AttachEvent("DOMMouseScroll", OnBrowserDOMMouseScroll);
                    HtmlPage.Document.AttachEvent("onmousewheel", OnBrowserMouseWheel);
                }
                else if (!activate)
                {
                    // Detached even when the element no longer yields a provider (detaching a
                    // handler that was never attached does nothing).
                    scrollProvider = null;
                    HtmlPage.Document.DetachEvent("DOMMouseScroll", OnBrowserDOMMouseScroll);
                    HtmlPage.Document.DetachEvent("onmousewheel", OnBrowserMouseWheel);
                }
            }
        }

        private void OnBrowserDOMMouseScroll(object sender, HtmlEventArgs e)
        {
            // DOMMouseScroll reports detail as positive when scrolling down, usually 3 per notch.
            // Dividing by -3 gives -1 for one notch down, which matches the sign of
            // MouseWheelEventArgs.Delta.
            double delta = (double)e.EventObject.GetProperty("detail") / -3.0;
            UpdateScrollOffset(delta);
            // Cancelling the event and stopping propagation keeps the page itself from scrolling
            // as well.
            e.PreventDefault();
            e.StopPropagation();
        }

        private void OnBrowserMouseWheel(object sender, HtmlEventArgs e)
        {
            // wheelDelta is 120 per notch and negative when scrolling down, so one notch down
            // gives -1.
            double delta = (double)e.EventObject.GetProperty("wheelDelta") / 120.0;
            UpdateScrollOffset(delta);
            // Setting returnValue to false is the IE-style way of cancelling the default page
            // scroll.
            e.EventObject.SetProperty("returnValue", false);
            e.StopPropagation();
        }

        private void UpdateScrollOffset(double delta)
        {
            // A negative delta means wheel down, which scrolls the content forward (an increment).
            // A magnitude of 240 or more, for example two 120 notches, asks for a large step
            // instead of a small one.
            bool wheelDown = delta < 0.0;
            bool fastScroll = Math.Abs(delta) >= 240.0;
            ScrollAmount scrollAmount = wheelDown ?
                (fastScroll ? ScrollAmount.LargeIncrement : ScrollAmount.SmallIncrement) :
                (fastScroll ? ScrollAmount.LargeDecrement : ScrollAmount.SmallDecrement);
            // Only the vertical axis is scrolled; the horizontal amount is always NoAmount.
            if (scrollProvider.VerticallyScrollable)
            {
                scrollProvider.Scroll(ScrollAmount.NoAmount, scrollAmount);
            }
        }
    }
}
