// Stand-in for Silverlight's Button, HyperlinkButton, CheckBox and RadioButton
// (System.Windows.Controls). A hyperlink click navigates the page through HtmlPage.Window.Navigate
// (the host prints it); a relative NavigateUri is taken relative to the application's Host.Source.
// Checking a radio button unchecks the others of its group: the same GroupName under the same root,
// or, without a GroupName, the same parent.
using System.Collections.Generic;
using System.Windows.Browser;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
        public Button()
        {
            DefaultStyleKey = typeof(Button);
        }
    }

    public class HyperlinkButton : ButtonBase
    {
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), null);
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), null);

        public HyperlinkButton()
        {
            DefaultStyleKey = typeof(HyperlinkButton);
        }

        public Uri NavigateUri { get => (Uri)GetValue(NavigateUriProperty); set => SetValue(NavigateUriProperty, value); }
        public string TargetName { get => (string)GetValue(TargetNameProperty); set => SetValue(TargetNameProperty, value); }

        protected override void OnClick()
        {
            base.OnClick();
            Uri uri = NavigateUri;
            if (uri == null)
                return;
            if (!uri.IsAbsoluteUri)
            {
                Uri root = Application.Current?.Host?.Source;
                if (root == null)
                    throw new NotSupportedException("A relative NavigateUri needs the application's source to resolve against.");
                uri = new Uri(root, uri);
            }
            HtmlPage.Window.Navigate(uri, string.IsNullOrEmpty(TargetName) ? "_self" : TargetName);
        }
    }

    public class CheckBox : ToggleButton
    {
        public CheckBox()
        {
            DefaultStyleKey = typeof(CheckBox);
        }
    }

    public class RadioButton : ToggleButton
    {
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), null);

        static readonly List<WeakReference<RadioButton>> all = new List<WeakReference<RadioButton>>();

        public RadioButton()
        {
            DefaultStyleKey = typeof(RadioButton);
            lock (all)
            {
                all.RemoveAll(r => !r.TryGetTarget(out _));
                all.Add(new WeakReference<RadioButton>(this));
            }
        }

        public string GroupName { get => (string)GetValue(GroupNameProperty); set => SetValue(GroupNameProperty, value); }

        /// <summary>A click only checks a radio button; it is unchecked by checking another of its group.</summary>
        protected internal override void OnToggle()
        {
            IsChecked = true;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            UncheckOthers();
            base.OnChecked(e);
        }

        void UncheckOthers()
        {
            var others = new List<RadioButton>();
            lock (all)
                foreach (var reference in all)
                    if (reference.TryGetTarget(out RadioButton other) && other != this && other.IsChecked == true && InSameGroup(other))
                        others.Add(other);
            foreach (RadioButton other in others)
                other.IsChecked = false;
        }

        bool InSameGroup(RadioButton other)
        {
            if (string.IsNullOrEmpty(GroupName))
                return string.IsNullOrEmpty(other.GroupName) && parent != null && other.parent == parent;
            return other.GroupName == GroupName && Root(other) == Root(this);
        }

        static DependencyObject Root(UIElement element)
        {
            DependencyObject root = element;
            while (root is UIElement e && e.parent != null)
                root = e.parent;
            return root;
        }
    }
}
