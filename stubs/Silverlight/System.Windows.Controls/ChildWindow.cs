// Stand-in for Silverlight's ChildWindow (System.Windows.Controls, from the SDK): Show puts the window
// in an open Popup over the root visual (so it joins the live tree and the host prints it); Close
// raises Closing (which may cancel), closes the popup and raises Closed. Setting DialogResult closes
// the window. No overlay or animation.
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(ChildWindow), null);

        Popup popup;
        bool? dialogResult;

        public ChildWindow()
        {
            DefaultStyleKey = typeof(ChildWindow);
        }

        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public bool? DialogResult
        {
            get => dialogResult;
            set
            {
                if (dialogResult == value)
                    return;
                dialogResult = value;
                Close();
            }
        }

        public event EventHandler Closed;
        public event EventHandler<CancelEventArgs> Closing;

        bool IsShown => popup != null && popup.IsOpen;

        public void Show()
        {
            if (IsShown)
                return;
            if (popup == null)
                popup = new Popup { Child = this };
            popup.IsOpen = true;
        }

        public void Close()
        {
            if (!IsShown)
                return;
            var closing = new CancelEventArgs();
            OnClosing(closing);
            if (closing.Cancel)
            {
                dialogResult = null;
                return;
            }
            popup.IsOpen = false;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosing(CancelEventArgs e) => Closing?.Invoke(this, e);

        protected virtual void OnClosed(EventArgs e) => Closed?.Invoke(this, e);
    }
}
