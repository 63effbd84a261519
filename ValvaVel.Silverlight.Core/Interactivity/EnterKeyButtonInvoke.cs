/*
 * Lets an Enter key press invoke the target button through its UI automation invoke pattern. The
 * automation peer is looked up or created when the action attaches and again whenever the target
 * changes, and Invoke uses that cached peer.
 */
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
  public class EnterKeyButtonInvoke : TargetedTriggerAction<ButtonBase>
  {
    private AutomationPeer peer;

    protected override void OnAttached()
    {
      base.OnAttached();
      SetAutomationPeer();
    }

    protected override void OnTargetChanged(ButtonBase oldTarget, ButtonBase newTarget)
    {
      base.OnTargetChanged(oldTarget, newTarget);
      SetAutomationPeer();
    }

    protected override void Invoke(object parameter)
    {
      KeyEventArgs args = parameter as KeyEventArgs;
      if (args != null)
      {
        if (args.Key == Key.Enter)
        {
          if (peer != null)
          {
            Target.Focus();
            IInvokeProvider ip = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            // The invoke is queued on the dispatcher after focus moves to the target. IsEnabled is
            // checked when the queued call runs, not at the time of the key press.
            Dispatcher.BeginInvoke(() =>
            {
              if (Target.IsEnabled)
              {
                ip.Invoke();
              }
            });
          }
        }
      }
    }

    private void SetAutomationPeer()
    {
      if (Target == null)
      {
        peer = null;
        return;
      }

      // An existing peer is reused, and a new one is created only when the element has none.
      peer = FrameworkElementAutomationPeer.FromElement(Target);
      if (peer == null)
      {
        peer = FrameworkElementAutomationPeer.CreatePeerForElement(Target);
      }
    }
  }
}
