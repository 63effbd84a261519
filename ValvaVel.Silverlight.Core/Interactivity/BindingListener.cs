using System;
using System.Windows;
using System.Windows.Data;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// Evaluates a Binding against an element that is not its target, for classes that are not
    /// elements themselves (such as trigger actions): once both Binding and Element are set, Value
    /// follows the bound value and Changed is raised when it changes.
    /// </summary>
    public class BindingListener
    {
        private Binding binding;
        private FrameworkElement element;
        private PropertyChangeDetector detector;

        public event EventHandler<BindingChangedEventArgs> Changed;

        public Binding Binding
        {
            get { return binding; }
            set
            {
                binding = value;
                Attach();
            }
        }

        /// <summary>
        /// The element whose DataContext (or named elements) the binding is resolved against.
        /// </summary>
        public FrameworkElement Element
        {
            get { return element; }
            set
            {
                element = value;
                Attach();
            }
        }

        /// <summary>
        /// The bound value; null while Binding or Element is not set.
        /// </summary>
        public object Value { get; private set; }

        private void Attach()
        {
            if (detector != null)
            {
                detector.Dispose();
                detector = null;
            }
            Value = null;

            if (binding != null && element != null)
                detector = new PropertyChangeDetector(element, binding, OnValueChanged);
        }

        private void OnValueChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Value = e.NewValue;
            EventHandler<BindingChangedEventArgs> handler = Changed;
            if (handler != null)
                handler(this, new BindingChangedEventArgs(e));
        }
    }
}
