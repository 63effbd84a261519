/*
 * Base for option objects that raise PropertyChanged for a single given name, copying the handler
 * to a local before the null check.
 */
using System.ComponentModel;

namespace ValvaVel.Silverlight.Core
{
	public class ViewOptions : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyChange(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if(handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
