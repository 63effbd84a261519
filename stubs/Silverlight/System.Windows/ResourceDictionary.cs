// Stand-in for Silverlight's ResourceDictionary (System.Windows): keyed resources of an element, of the
// application or of a theme (generic.xaml); a missing key reads as null, as in Silverlight.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// Silverlight's ResourceDictionary also has MergedDictionaries and Source; this stub has
    /// neither, so the indexer and TryGetValue see only the entries added to this dictionary
    /// itself.
    /// </summary>
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>
    {
        readonly Dictionary<object, object> entries = new Dictionary<object, object>();

        public int Count => entries.Count;
        public bool IsReadOnly => false;
        public ICollection<object> Keys => entries.Keys;
        public ICollection<object> Values => entries.Values;

        public object this[object key]
        {
            get => entries.TryGetValue(key, out object value) ? value : null;
            set => entries[key] = value;
        }

        public void Add(object key, object value) => entries.Add(key, value);

        public bool Contains(object key) => entries.ContainsKey(key);

        public bool ContainsKey(object key) => entries.ContainsKey(key);

        public bool Remove(object key) => entries.Remove(key);

        public void Clear() => entries.Clear();

        public bool TryGetValue(object key, out object value) => entries.TryGetValue(key, out value);

        void ICollection<KeyValuePair<object, object>>.Add(KeyValuePair<object, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item) => ((ICollection<KeyValuePair<object, object>>)entries).Contains(item);
        void ICollection<KeyValuePair<object, object>>.CopyTo(KeyValuePair<object, object>[] array, int index) => ((ICollection<KeyValuePair<object, object>>)entries).CopyTo(array, index);
        bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item) => ((ICollection<KeyValuePair<object, object>>)entries).Remove(item);
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() => entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => entries.GetEnumerator();
    }
}
