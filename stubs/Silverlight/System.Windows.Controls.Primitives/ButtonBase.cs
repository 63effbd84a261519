// Stand-in for Silverlight's ButtonBase and ToggleButton (System.Windows.Controls.Primitives): Click is
// raised by a left-button press and release on the button, by Enter (key down) or Space (key up) while
// it has the focus, and by automation (Invoke); OnClick raises Click and then runs Command with
// CommandParameter when it can execute, and IsEnabled follows the command's CanExecute. A toggle button
// flips IsChecked on click and raises Checked/Unchecked/Indeterminate when IsChecked changes.
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// Unlike Silverlight's ButtonBase, this stub has no ClickMode and no IsPressed, so a click
    /// always comes from a release (mouse or Space), Enter or PerformClick, and the pressed state
    /// is kept only in private fields.
    /// </summary>
    public abstract class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), new PropertyMetadata(null, (d, e) => ((ButtonBase)d).OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue)));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), new PropertyMetadata(null, (d, e) => ((ButtonBase)d).UpdateCanExecute()));

        bool pressedByMouse;
        bool pressedBySpace;
        bool disabledByCommand;

        protected ButtonBase() { }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }

        /// <summary>Clicks the button as the user would (the host's "click" and automation's Invoke).</summary>
        internal void PerformClick()
        {
            HostClock.UseQueueContext();
            if (IsEnabled)
                OnClick();
        }

        void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= OnCanExecuteChanged;
            if (newCommand != null)
                newCommand.CanExecuteChanged += OnCanExecuteChanged;
            UpdateCanExecute();
        }

        void OnCanExecuteChanged(object sender, EventArgs e) => UpdateCanExecute();

        /// <summary>Disables the button while its command cannot execute, and enables it again after.</summary>
        void UpdateCanExecute()
        {
            ICommand command = Command;
            bool canExecute = command == null || command.CanExecute(CommandParameter);
            if (!canExecute && IsEnabled)
            {
                disabledByCommand = true;
                SetValueCore(IsEnabledProperty, false);
            }
            else if (canExecute && disabledByCommand)
            {
                disabledByCommand = false;
                SetValueCore(IsEnabledProperty, true);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || !IsEnabled)
                return;
            e.Handled = true;
            pressedByMouse = true;
            Focus();
            CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled || !pressedByMouse)
                return;
            e.Handled = true;
            pressedByMouse = false;
            ReleaseMouseCapture();
            // This stub clicks on any left-button release after a press on the button, wherever
            // the pointer is then. Silverlight's ButtonBase follows the pointer while it holds the
            // capture and clicks only when the release comes over the button.
            if (IsEnabled)
                OnClick();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || !IsEnabled)
                return;
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                OnClick();
            }
            else if (e.Key == Key.Space)
            {
                e.Handled = true;
                pressedBySpace = true;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Handled || e.Key != Key.Space || !pressedBySpace)
                return;
            e.Handled = true;
            pressedBySpace = false;
            if (IsEnabled)
                OnClick();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            pressedBySpace = false;
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, (d, e) => ((ToggleButton)d).OnIsCheckedChanged((bool?)e.NewValue)));

        public ToggleButton()
        {
            DefaultStyleKey = typeof(ToggleButton);
        }

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        /// <summary>Checked becomes unchecked; unchecked or indeterminate becomes checked.</summary>
        protected internal virtual void OnToggle()
        {
            // This stub has no IsThreeState, so a click never sets null and an indeterminate
            // button becomes checked. Silverlight's ToggleButton, with IsThreeState set, goes from
            // checked to indeterminate and from indeterminate to unchecked.
            IsChecked = IsChecked != true;
        }

        void OnIsCheckedChanged(bool? value)
        {
            var e = new RoutedEventArgs { OriginalSource = this };
            if (value == true)
                OnChecked(e);
            else if (value == false)
                OnUnchecked(e);
            else
                OnIndeterminate(e);
        }

        protected virtual void OnChecked(RoutedEventArgs e) => Checked?.Invoke(this, e);
        protected virtual void OnUnchecked(RoutedEventArgs e) => Unchecked?.Invoke(this, e);
        protected virtual void OnIndeterminate(RoutedEventArgs e) => Indeterminate?.Invoke(this, e);
    }
}
