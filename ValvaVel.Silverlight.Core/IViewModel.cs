using System.ComponentModel;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// A view model: the data context of an IView, which it tells of changes through
    /// PropertyChanged.
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged
    {
    }
}
