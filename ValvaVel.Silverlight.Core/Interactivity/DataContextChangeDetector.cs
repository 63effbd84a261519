using System;
using System.Windows;
using System.Windows.Data;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// Raises DataContextChanged when the effective DataContext of an element changes, whether it
    /// is set on the element or inherited. Dispose it to release the element.
    /// </summary>
    public class DataContextChangeDetector : IDisposable
    {
        private readonly PropertyChangeDetector detector;

        public DataContextChangeDetector(FrameworkElement element)
        {
            // A binding without a path follows the DataContext itself.
            detector = new PropertyChangeDetector(element, new Binding(), (sender, e) => OnDataContextChanged());
        }

        public event EventHandler DataContextChanged;

        public void Dispose()
        {
            detector.Dispose();
        }

        private void OnDataContextChanged()
        {
            EventHandler handler = DataContextChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
