using System.Windows;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A named element that holds one value, placed in a template so that item templates can
    /// bind to it by ElementName, for example to reach a command that the control sets in code.
    /// </summary>
    public class BindingProxy : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(BindingProxy), null);

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
