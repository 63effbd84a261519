using System.Windows.Threading;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A view that an application drives: it can take focus, owns a dispatcher, carries the
    /// options it is configured with and is told when its view model and options are in place.
    /// </summary>
    public interface IView
    {
        bool Focus();

        Dispatcher Dispatcher { get; }

        /// <summary>
        /// The view's options; the application fills the ones named by ViewOptionAttribute.
        /// </summary>
        ViewOptions Options { get; }

        void ViewModelAttached(IViewModel viewModel);

        /// <summary>
        /// Called once the options have been loaded into Options.
        /// </summary>
        void OptionsLoaded();
    }
}
