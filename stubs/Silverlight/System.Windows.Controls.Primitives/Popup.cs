// Stand-in for Silverlight's Popup and PlacementMode (System.Windows.Controls.Primitives). While a
// popup is open its child is in the live tree (Loaded), wherever the popup itself is, and the popup
// is listed in OpenPopups, where the host finds what to print over the page; closing takes the child
// out again. Offsets are stored.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls.Primitives
{
    public enum PlacementMode { Bottom = 2, Right = 4, Mouse = 7, Left = 9, Top = 10 }

    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), new PropertyMetadata(null, (d, e) => ((Popup)d).OnChildChanged((UIElement)e.OldValue, (UIElement)e.NewValue)));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(false, (d, e) => ((Popup)d).OnIsOpenChanged((bool)e.NewValue)));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(Popup), null);
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(Popup), null);

        static readonly List<Popup> open = new List<Popup>();

        public UIElement Child { get => (UIElement)GetValue(ChildProperty); set => SetValue(ChildProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public double HorizontalOffset { get => (double)GetValue(HorizontalOffsetProperty); set => SetValue(HorizontalOffsetProperty, value); }
        public double VerticalOffset { get => (double)GetValue(VerticalOffsetProperty); set => SetValue(VerticalOffsetProperty, value); }

        public event EventHandler Opened;
        public event EventHandler Closed;

        /// <summary>The open popups, oldest first (the host prints them over the root visual).</summary>
        internal static IReadOnlyList<Popup> OpenPopups => open.ToArray();

        internal override IEnumerable<UIElement> TreeChildren()
        {
            if (IsOpen && Child != null)
                yield return Child;
        }

        void OnChildChanged(UIElement oldChild, UIElement newChild)
        {
            if (oldChild != null && oldChild.parent == this)
            {
                oldChild.LeaveLiveTree();
                oldChild.parent = null;
                oldChild.OnParentChanged();
            }
            if (newChild == null)
                return;
            if (newChild.parent != null)
                throw new InvalidOperationException("Element is already the child of another element.");
            newChild.parent = this;
            newChild.OnParentChanged();
            if (IsOpen)
                newChild.JoinLiveTree();
        }

        void OnIsOpenChanged(bool isOpen)
        {
            if (isOpen)
            {
                open.Add(this);
                if (Child != null)
                {
                    // A closed popup's child hears of no inherited change (DataContext); opening brings it up to date.
                    Child.OnParentChanged();
                    Child.JoinLiveTree();
                }
                Opened?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                open.Remove(this);
                Child?.LeaveLiveTree();
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
