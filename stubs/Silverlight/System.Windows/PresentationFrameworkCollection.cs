// Stand-in for Silverlight's PresentationFrameworkCollection<T> (System.Windows): a list that tells
// its owner when items come and go, so children get their parent.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows
{
    public abstract class PresentationFrameworkCollection<T> : DependencyObject, IList<T>, IList, INotifyCollectionChanged
    {
        readonly List<T> items = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal virtual void OnAdded(T item) { }
        internal virtual void OnRemoved(T item) { }

        /// <summary>Called before every change; a read-only view (ItemCollection over ItemsSource) throws here.</summary>
        internal virtual void CheckWritable() { }

        public int Count => items.Count;
        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => items[index];
            set
            {
                CheckWritable();
                T old = items[index];
                OnRemoved(old);
                items[index] = value;
                OnAdded(value);
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public void Add(T item) => Insert(items.Count, item);

        public void Insert(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            CheckWritable();
            items.Insert(index, item);
            OnAdded(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            CheckWritable();
            T item = items[index];
            items.RemoveAt(index);
            OnRemoved(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            CheckWritable();
            var old = items.ToArray();
            items.Clear();
            foreach (T item in old)
                OnRemoved(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int IndexOf(T item) => items.IndexOf(item);
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        object IList.this[int index] { get => this[index]; set => this[index] = (T)value; }
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => items;
        int IList.Add(object value) { Add((T)value); return items.Count - 1; }
        bool IList.Contains(object value) => value is T t && Contains(t);
        int IList.IndexOf(object value) => value is T t ? IndexOf(t) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) { if (value is T t) Remove(t); }
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}
