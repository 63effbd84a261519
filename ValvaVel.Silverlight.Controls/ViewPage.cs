/*
 * Provides a base page that creates its view model when loaded, stores it as the DataContext and
 * announces it through ViewModelChanged; subclasses override CreateViewModel, Options and the hook
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Silverlight.Controls
{
    public class ViewPage : UserControl, IView
    {
        public class ViewModelChangedEventArgs : EventArgs
        {
            public IViewModel ViewModel { get; set; }
        }
        public event EventHandler<ViewModelChangedEventArgs> ViewModelChanged;
        public ViewPage()
        {
            this.Loaded += new RoutedEventHandler(ViewPage_Loaded);
        }

        /// <summary>
        /// Null whenever DataContext is not an IViewModel, e.g. after the default CreateViewModel
        /// returns null.
        /// </summary>
        public IViewModel ViewModel { get { return DataContext as IViewModel; } }

        public IDictionary<string, string> InitParams { get; set; }

        public virtual IViewModel CreateViewModel() { return null; }

        public virtual ViewOptions Options { get { return null; } }

        public virtual void ViewModelAttached(IViewModel viewModel)
        {
            var args = new ViewModelChangedEventArgs() { ViewModel = viewModel };
            var handler = ViewModelChanged;
            if (handler != null) { handler(this, args); }
        }

        public virtual void OptionsLoaded() { }

        bool IView.Focus()
        {
            return this.Focus();
        }

        Dispatcher IView.Dispatcher
        {
            get { return this.Dispatcher; }
        }

        /// <summary>
        /// Runs on each Loaded event and builds a fresh view model every time; DataContext is set
        /// before ViewModelAttached, so handlers already see the new model through ViewModel.
        /// </summary>
        void ViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = CreateViewModel();
            this.DataContext = viewModel;
            ViewModelAttached(viewModel);
        }

    }
}
