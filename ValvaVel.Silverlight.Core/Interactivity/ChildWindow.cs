using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Reflection;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Core.Interactivity 
{
    /// <summary>
    /// Event handler based dialog result
    /// </summary>
    public class ChildWindowResult
    {
        /// <summary>
        /// May be null, in which case DialogResult reports null.
        /// </summary>
        private readonly ChildWindow childWindow;

        public bool? DialogResult
        {
            get { return childWindow == null ? (bool?) null : childWindow.DialogResult; }
        }

        public ChildWindowResult(ChildWindow childWindow)
        {
            this.childWindow = childWindow;
        }
    }

    /// <summary>
    /// Indicates a public property of the child window that should be used to retrieve the child window result.
    /// </summary>
    public class ChildWindowResultAttribute : System.Attribute
    {

    }

    /// <summary>
    /// As a TriggerAction it can be associated with a visual trigger to raise the display of a ChildWindow; this is an MVVM style replacement for element
    /// binding as it lives in the view model.
    /// </summary>
    public class ShowChildWindowAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Only the type of this window is used. Each Invoke creates a new instance through its
        /// public parameterless constructor, and Activator throws if the type has no such
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty ChildWindowProperty =
          DependencyProperty.Register("ChildWindow", typeof(ChildWindow),
            typeof(ShowChildWindowAction), null);
        /// <summary>
        /// Must name a single public property of the DataContext type, because it is read by
        /// reflection in ResolveProperty. The same string is also used as a binding path.
        /// </summary>
        public static readonly DependencyProperty BindingPathProperty =
          DependencyProperty.Register("BindingPath", typeof(string),
            typeof(ShowChildWindowAction), null);
        /// <summary>
        /// Names a public ICommand property on the DataContext the dialog was shown for that is run
        /// when the dialog closes. If it is empty, or that DataContext is null, nothing runs.
        /// </summary>
        public static readonly DependencyProperty DismissedCommandPathProperty =
          DependencyProperty.Register("DismissedCommandPath", typeof(string),
            typeof(ShowChildWindowAction), null);
        public static readonly DependencyProperty CloseOnDataContextChangeProperty =
          DependencyProperty.Register("CloseOnDataContextChange", typeof(bool),
            typeof(ShowChildWindowAction), new PropertyMetadata(false));


        private ChildWindow childWindow;
        private PropertyChangeDetector detector;
        // The element's DataContext when the dialog was shown; the dismissed command is read from it.
        private object shownDataContext;

        public ChildWindow ChildWindow
        {
            get { return (ChildWindow)GetValue(ChildWindowProperty); }
            set { SetValue(ChildWindowProperty, value); }
        }

        public string BindingPath
        {
            get { return (string)GetValue(BindingPathProperty); }
            set { SetValue(BindingPathProperty, value); }
        }

        public string DismissedCommandPath
        {
            get { return (string)GetValue(DismissedCommandPathProperty); }
            set { SetValue(DismissedCommandPathProperty, value); }
        }

        public bool CloseOnDataContextChange
        {
            get { return (bool)GetValue(CloseOnDataContextChangeProperty); }
            set { SetValue(CloseOnDataContextChangeProperty, value); }
        }


        /// <summary>
        /// Displays the child window and sets it's DataContext to the bound view model.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (ChildWindow != null)
            {
                FrameworkElement element = AssociatedObject;
                if (element != null)
                {
                    // Captured at show time and compared by reference in the close-on-change
                    // handler below.
                    object dataContext;
                    // create a new instance of the dialog so that it can be safely shared between action executions

                    childWindow = (ChildWindow) Activator.CreateInstance(ChildWindow.GetType());
                    shownDataContext = element.DataContext;
                    if (!String.IsNullOrEmpty(BindingPath))
                    {
                        childWindow.SetBinding(FrameworkElement.DataContextProperty, new Binding(BindingPath));
                        // If BindingPath does not name a property, GetProperty returns null and
                        // reading the value throws.
                        dataContext = ResolveProperty<object>(element.DataContext, BindingPath);
                    }
                    else
                    {
                        dataContext = element.DataContext;
                    }

                    childWindow.DataContext = dataContext;
                    childWindow.Closed += childWindow_Closed;
                    childWindow.Show();

                    if (CloseOnDataContextChange)
                    {
                        // An empty Binding tracks the DataContext itself. Because the comparison
                        // is by reference, an equal but different object also closes the dialog.
                        if (detector != null)
                            detector.Dispose();
                        detector = new PropertyChangeDetector(element,
							                                  String.IsNullOrEmpty(BindingPath) ? new Binding() : new Binding(BindingPath),
                                                              (s, e) =>
                                                              {
                                                                  if (childWindow != null && e.NewValue != dataContext)
                                                                  {
                                                                      // Setting DialogResult closes the window, which
                                                                      // raises Closed and runs the dismissed command.
                                                                      childWindow.DialogResult = false;
                                                                  }
                                                              });
                    }
                }
            }
        }

        private void childWindow_Closed(object sender, EventArgs e)
        {
            ICommand command = ResolveProperty<ICommand>(shownDataContext, DismissedCommandPath);
            if (command != null)
            {
                // Only instances of generic command types receive a result. Non-generic commands
                // get null.
                object parameter = command.GetType().IsGenericType ? GetChildWindowResult((ChildWindow)sender) : null;
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
            // The detector is disposed after the command has run, so later DataContext changes no
            // longer affect a closed window. It belongs to the latest dialog only.
            if (detector != null && sender == childWindow)
            {
                detector.Dispose();
                detector = null;
            }
        }

        private object GetChildWindowResult(ChildWindow window)
        {
            // The first public instance property marked with ChildWindowResultAttribute supplies
            // the result. GetProperties returns properties in no guaranteed order, so mark only
            // one. Without any marked property, a ChildWindowResult wrapper is returned.
            foreach (PropertyInfo info in window.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object[] attributes = info.GetCustomAttributes(typeof(ChildWindowResultAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    return info.GetValue(window, null);
                }
            }
            return new ChildWindowResult(window);
        }

        private T ResolveProperty<T>(object source, string propertyPath)
        {
            // Reads one top-level property of source, a DataContext, by name. A null source or an
            // empty path gives default(T). A value of another type throws InvalidCastException.
            if (source != null && !string.IsNullOrEmpty(propertyPath))
                return (T)source.GetType().GetProperty(propertyPath).GetValue(source, null);
			else
				return default(T);
        }
    }

}
