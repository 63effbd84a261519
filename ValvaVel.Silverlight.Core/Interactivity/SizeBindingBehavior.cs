using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Controls;
using System.Reflection;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// A behavior that allows a view model to track the ActualWidth and ActualHeight of a FrameworkElement in its
    /// view via a Size type binding.
    /// </summary>
    public class SizeBindingBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// This must be the name of your Size type property in your ViewModel.
        /// </summary>
        public static readonly DependencyProperty BindingProperty =
            DependencyProperty.Register("Binding", typeof(string), typeof(SizeBindingBehavior), null);
        /// <summary>
        /// Pushes the size again when the DataContext changes, because a new view model would
        /// otherwise not receive it until the next SizeChanged.
        /// </summary>
        private DataContextChangeDetector detector;

        /// <summary>
        /// This must be the name of your Size type property in your ViewModel.
        /// </summary>
        public string Binding
        {
            get { return (string)GetValue(BindingProperty); }
            set { SetValue(BindingProperty, value); }
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.SizeChanged += AssociatedObject_SizeChanged;
                detector = new DataContextChangeDetector(AssociatedObject);
                detector.DataContextChanged += detector_DataContextChanged;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
            {
                AssociatedObject.SizeChanged -= AssociatedObject_SizeChanged;
                detector.DataContextChanged -= detector_DataContextChanged;
            }
        }

        /// <summary>
        /// Returns true only when the size was written. Binding must name a public writable Size
        /// property on the DataContext. A missing property, a wrong type or a throwing setter all
        /// end up returning false.
        /// </summary>
        private bool UpdateValue()
        {
            if (AssociatedObject != null && AssociatedObject.DataContext != null)
            {
                try
                {
                    // Writes on every SizeChanged, without comparing against the previous value.
                    AssociatedObject.DataContext.GetType().GetProperty(Binding).SetValue(AssociatedObject.DataContext, GetActualSize(AssociatedObject), null);
                    return true;
                }
                catch (Exception)
                {
                    // This isn't the greatest, but its more important that if the size is
                    // not set correctly, we don't break the application.
                }
            }
            return false;
        }

        private Size GetActualSize(FrameworkElement element)
        {
            // Reads AssociatedObject rather than the parameter; every caller here passes
            // AssociatedObject, so both are the same object.
            return new Size(AssociatedObject.ActualWidth, AssociatedObject.ActualHeight);
        }

        private void AssociatedObject_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateValue();
        }

        private void detector_DataContextChanged(object sender, EventArgs e)
        {
            UpdateValue();
        }
    }
}
