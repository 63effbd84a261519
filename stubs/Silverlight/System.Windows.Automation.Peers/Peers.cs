// Stand-in for Silverlight's automation peers (System.Windows.Automation.Peers). CreatePeerForElement
// makes (once per element; FromElement returns it after) a ButtonAutomationPeer for a Button, a
// HyperlinkButtonAutomationPeer for a HyperlinkButton and a ScrollViewerAutomationPeer for a
// ScrollViewer; other elements have none. Invoke clicks the button (OnClick runs, so overrides and the
// command do too); Scroll moves the ScrollViewer a line (16 pixels) or a page (its viewport).
using System.Runtime.CompilerServices;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace System.Windows.Automation.Peers
{
    public enum PatternInterface
    {
        Invoke = 0, Selection = 1, Value = 2, RangeValue = 3, Scroll = 4, ScrollItem = 5, ExpandCollapse = 6, Grid = 7,
        GridItem = 8, MultipleView = 9, Window = 10, SelectionItem = 11, Dock = 12, Table = 13, TableItem = 14, Toggle = 15,
        Transform = 16,
    }

    public abstract class AutomationPeer : DependencyObject
    {
        protected AutomationPeer() { }

        /// <summary>The object that provides <paramref name="patternInterface"/>, or null when the peer has no such pattern.</summary>
        public object GetPattern(PatternInterface patternInterface) => GetPatternCore(patternInterface);

        protected virtual object GetPatternCore(PatternInterface patternInterface) => null;
    }

    public class FrameworkElementAutomationPeer : AutomationPeer
    {
        static readonly ConditionalWeakTable<UIElement, AutomationPeer> peers = new ConditionalWeakTable<UIElement, AutomationPeer>();

        public FrameworkElementAutomationPeer(FrameworkElement owner)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        public UIElement Owner { get; private set; }

        public static AutomationPeer CreatePeerForElement(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            if (peers.TryGetValue(element, out AutomationPeer existing))
                return existing;
            AutomationPeer peer = element switch
            {
                Button button => new ButtonAutomationPeer(button),
                HyperlinkButton hyperlink => new HyperlinkButtonAutomationPeer(hyperlink),
                ScrollViewer scrollViewer => new ScrollViewerAutomationPeer(scrollViewer),
                _ => null,
            };
            if (peer != null)
                peers.AddOrUpdate(element, peer);
            return peer;
        }

        public static AutomationPeer FromElement(UIElement element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            return peers.TryGetValue(element, out AutomationPeer peer) ? peer : null;
        }
    }

    public abstract class ButtonBaseAutomationPeer : FrameworkElementAutomationPeer
    {
        protected ButtonBaseAutomationPeer(ButtonBase owner) : base(owner) { }

        /// <summary>Clicks the owner as a user would; a disabled button refuses.</summary>
        internal void InvokeOwner()
        {
            var button = (ButtonBase)Owner;
            if (!button.IsEnabled)
                throw new ElementNotEnabledException();
            button.PerformClick();
        }
    }

    public class ButtonAutomationPeer : ButtonBaseAutomationPeer, IInvokeProvider
    {
        public ButtonAutomationPeer(Button owner) : base(owner) { }

        protected override object GetPatternCore(PatternInterface patternInterface) => patternInterface == PatternInterface.Invoke ? this : base.GetPatternCore(patternInterface);

        void IInvokeProvider.Invoke() => InvokeOwner();
    }

    public class HyperlinkButtonAutomationPeer : ButtonBaseAutomationPeer, IInvokeProvider
    {
        public HyperlinkButtonAutomationPeer(HyperlinkButton owner) : base(owner) { }

        protected override object GetPatternCore(PatternInterface patternInterface) => patternInterface == PatternInterface.Invoke ? this : base.GetPatternCore(patternInterface);

        void IInvokeProvider.Invoke() => InvokeOwner();
    }

    public class ScrollViewerAutomationPeer : FrameworkElementAutomationPeer, IScrollProvider
    {
        public ScrollViewerAutomationPeer(ScrollViewer owner) : base(owner) { }

        ScrollViewer Viewer => (ScrollViewer)Owner;

        protected override object GetPatternCore(PatternInterface patternInterface) => patternInterface == PatternInterface.Scroll ? this : base.GetPatternCore(patternInterface);

        bool IScrollProvider.HorizontallyScrollable => Viewer.ScrollableWidth > 0;

        bool IScrollProvider.VerticallyScrollable => Viewer.ScrollableHeight > 0;

        /// <summary>Scrolls each direction by its amount; asking to move a direction that cannot scroll is an error.</summary>
        void IScrollProvider.Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            if (!Viewer.IsEnabled)
                throw new ElementNotEnabledException();
            if (horizontalAmount != ScrollAmount.NoAmount && !(Viewer.ScrollableWidth > 0) || verticalAmount != ScrollAmount.NoAmount && !(Viewer.ScrollableHeight > 0))
                throw new InvalidOperationException("The ScrollViewer cannot scroll in that direction.");
            Viewer.ScrollBy(horizontalAmount, verticalAmount);
        }
    }
}
