// Stand-in for Silverlight's TextBox and PasswordBox (System.Windows.Controls): the text is a
// dependency property (bindable, styleable) and TextChanged is raised whenever it changes, whether
// code or the host's typing set it. No caret, selection or drawing.
namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
        internal TextChangedEventArgs() { }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(string.Empty, (d, e) => ((TextBox)d).RaiseTextChanged()));

        public TextBox()
        {
            DefaultStyleKey = typeof(TextBox);
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public event TextChangedEventHandler TextChanged;

        void RaiseTextChanged() => TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
    }

    public sealed class PasswordBox : Control
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox), new PropertyMetadata(string.Empty));

        public PasswordBox()
        {
            DefaultStyleKey = typeof(PasswordBox);
        }

        public string Password { get => (string)GetValue(PasswordProperty); set => SetValue(PasswordProperty, value); }
    }
}
