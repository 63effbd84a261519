using System.ComponentModel;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Simple class that allows us to encapsulate something that needs to have support for INotifyPropertyChanged.
    /// </summary>
    public class BindingHelper : INotifyPropertyChanged
    {
        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private object value;
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get { return value; }
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged, so
                // bound targets refresh each time.
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
