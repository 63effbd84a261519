/*
 * Wraps a DependencyPropertyChangedEventArgs in an EventArgs subclass so it can be carried by
 * standard EventHandler events.
 */
using System;
using System.Windows;

namespace ValvaVel.Silverlight.Core.Interactivity
{
  public class BindingChangedEventArgs : EventArgs
  {
    public BindingChangedEventArgs(DependencyPropertyChangedEventArgs e)
    {
      this.EventArgs = e;
    }

    public DependencyPropertyChangedEventArgs EventArgs { get; private set; }
  }
}
