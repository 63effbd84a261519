// Stand-in for Silverlight's ICollectionView (System.ComponentModel): a view over a source collection,
// as a PagedCollectionView or CollectionViewSource.View is. Only SourceCollection, which the code reads
// to reach the collection behind a view, is declared; nothing in the stand-in implements it.
using System.Collections;
using System.Collections.Specialized;

namespace System.ComponentModel
{
    public interface ICollectionView : IEnumerable, INotifyCollectionChanged
    {
        /// <summary>The collection the view is built over.</summary>
        IEnumerable SourceCollection { get; }
    }
}
