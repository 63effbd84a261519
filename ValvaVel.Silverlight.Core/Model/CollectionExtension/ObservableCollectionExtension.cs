using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValvaVel.Silverlight.Core.Model.CollectionExtension
{
  /// <summary>
  /// These helpers assume the collection is already sorted with the same comparer used to search or
  /// insert.
  /// </summary>
  public static class ObservableCollectionExtension
  {
    /// <summary>
    /// Performs a binary search programmatically, due to ObservableCollection not having an act binary search
    /// </summary>
    /// <typeparam name="T">Type of ObservableCollection.</typeparam>
    /// <param name="collection">ObservableCollection to search thru.</param>
    /// <param name="item">The value to search on.</param>
    /// <param name="comparer">The comparer function to determine if the value is met.</param>
    /// <returns>Returns the bitwise complement of the insertion index if not found, otherwise returns the index if found.</returns>
    public static int BinarySearch<T>(this ObservableCollection<T> collection, T item, Func<T, T, int> comparer)
    {
      int lo = 0;
      int hi = collection.Count - 1;
      while (lo <= hi)
      {
        int i = (lo + hi) / 2;
        // A negative result means the element at i sorts before item, so the search moves right.
        int c = comparer(collection[i], item);
        if (c == 0)
        {
          return i;
        }
        if (c < 0)
        {
          lo = i + 1;
        }
        else if (c > 0)
        {
          hi = i - 1;
        }
      }

      // ~lo is negative for every lo >= 0, including ~0 == -1, so any negative result means "not
      // found". For example, searching 5 in [1, 3, 7] ends with lo = 2 and returns -3.
      return ~lo;
    }

    /// <summary>
    /// Performs an insert on the spot used from a ques from a binary sort.
    /// </summary>
    /// <typeparam name="T">Type of ObservableCollection.</typeparam>
    /// <param name="collection">ObservableCollection to insert into.</param>
    /// <param name="item">The value to insert.</param>
    /// <param name="comparer">The comparer function to determine searching using a binary sort.</param>
    public static void SortedInsert<T>(this ObservableCollection<T> collection, T item, Func<T, T, int> comparer)
    {
      var index = collection.BinarySearch(item, comparer);
      if (index < 0)
      {
        // -index - 1 equals ~index and gives back the insertion point. A result of -3 inserts at
        // 2.
        collection.Insert(-index - 1, item);
      }
      else
      {
        // When an equal element exists, the new item goes just before the element found. With
        // duplicates, that may be any one of them.
        collection.Insert(index, item);
      }
    }

    /// <summary>
    /// Merges two collections only updates/creates/removes changed values.
    /// </summary>
    /// <typeparam name="T1">Collection1 type.</typeparam>
    /// <typeparam name="T2">Collection2 type.</typeparam>
    /// <param name="collection1">First collection the user wishes to merge into.</param>
    /// <param name="key1">Function to determine they key to use from the first collection.</param>
    /// <param name="collection2">The second collection the user wishes to merge the data from.</param>
    /// <param name="key2">Unction to determine they key to use from the second collection.</param>
    /// <param name="update">The function that will perform the update on new elements and any existing ones.</param>
    public static void Merge<T1, T2>(this ObservableCollection<T1> collection1, Func<T1, string> key1,
      IEnumerable<T2> collection2, Func<T2, string> key2, Action<T1, T2> update, Func<T1, T1, int> comparer)
    {
      // Keys in collection1 must be unique and non-null, or Dictionary.Add throws
      // ArgumentException or ArgumentNullException.
      var collection1Lookup = new Dictionary<string, T1>();
      foreach (var item in collection1)
      {
        collection1Lookup.Add(key1(item), item);
      }

      // Each matched key is removed from the lookup. A key repeated in collection2 is therefore
      // treated as a new item the second time.
      foreach (var item in collection2)
      {
        var key = key2(item);
        if (collection1Lookup.ContainsKey(key))
        {
          var item1 = collection1Lookup[key];
          // An existing item stays where it is after the update, even when a comparer is given and
          // the sort key changed.
          update(item1, item);
          collection1Lookup.Remove(key);
        }
        else // not found - add it
        {
          // T1 needs a public parameterless constructor. The update runs before the insert so that
          // the comparer sees the item's filled-in values.
          var newItem1 = Activator.CreateInstance<T1>();
          update(newItem1, item);
          if (comparer != null)
          {
            collection1.SortedInsert(newItem1, comparer);
          }
          else
          {
            collection1.Add(newItem1);
          }
        }
      }

      // now that we've looked up items in the first collection that are in our updated data
      // we can remove any items that are left - since they are not in our update
      foreach (var item in collection1Lookup)
      {
        collection1.Remove(item.Value);    
      }
    }

    /// <summary>
    /// Converts an IEnumerable object to an ObservableCollection
    /// </summary>
    /// <typeparam name="T">Type of enumerable.</typeparam>
    /// <param name="enumerable">The enumerable object to convert.</param>
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
    {
      // Items keep the source's enumeration order, and the source is enumerated once.
      var collection = new ObservableCollection<T>();
      foreach (T item in enumerable)
      {
        collection.Add(item);
      }

      return collection;
    } 
  }
}
