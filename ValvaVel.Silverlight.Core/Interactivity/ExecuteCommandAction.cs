/*
 * Executes an ICommand obtained from a binding when its trigger fires. The Command binding is held
 * by a BindingListener rather than a dependency property. The listener receives the associated
 * element on attach, and its element and binding are both cleared on detach.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
	public class ExecuteCommandAction : TriggerAction<FrameworkElement>
  {
    private BindingListener commandListener;

    public ExecuteCommandAction() 
    {
      this.commandListener = new BindingListener();
    }

    public Binding Command
    {
      get
      {
        return this.commandListener.Binding;
      }
      set
      {
        this.commandListener.Binding = value;
      }
    }
    
    public object CommandParameter
    {
      get { return this.GetValue(CommandParameterProperty); }
      set { this.SetValue(CommandParameterProperty, value); }
    }
    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register("CommandParameter", typeof(object), typeof(ExecuteCommandAction),
          null);

    protected override void OnAttached()
    {
      base.OnAttached();

      commandListener.Element = AssociatedObject;
    }

    protected override void OnDetaching()
    {
      commandListener.Element = null;
      commandListener.Binding = null;

      base.OnDetaching();
    }

    /// <summary>
    /// The trigger's parameter is ignored, and CommandParameter is passed to both CanExecute and
    /// Execute. Nothing runs when the listener's value is not an ICommand or when CanExecute
    /// returns false.
    /// </summary>
    protected override void Invoke(object parameter)
    {
      ICommand command = commandListener.Value as ICommand;

      if (command != null && command.CanExecute(this.CommandParameter))
      {
        command.Execute(this.CommandParameter);
      }
    }
  }
}
