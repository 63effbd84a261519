using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ValvaVel.Silverlight.Controls
{
    internal static class CollectionHelper
    {
        /// <summary>
        /// Inserts an item into the collection at the specified index.
        /// </summary>
        /// <param name="collection">The collection to insert the item into.</param>
        /// <param name="index">The index at which to insert the item.</param>
        /// <param name="item">The item to insert into the collection.</param>
        public static void Insert(this IEnumerable collection, int index, object item)
        {
            ICollectionView collectionView = collection as ICollectionView;
            if (collectionView != null)
            {
                collectionView.SourceCollection.Insert(index, item);
                return;
            }

            // The interface is matched by name so that IList<T> can be found for any T through
            // reflection.
            Type genericType = collection.GetType().GetInterfaces().Where(interfaceType => interfaceType.FullName.StartsWith("System.Collections.Generic.IList`1", System.StringComparison.Ordinal)).FirstOrDefault();
            if (genericType != null)
            {
                genericType.GetMethod("Insert").Invoke(collection, new object[] { index, item });
                return;
            }

            IList iList = collection as IList;
            iList.Insert(index, item);            
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="collection">The collection to remove the item from.</param>
        /// <param name="item">The item to remove.</param>
        public static void Remove(this IEnumerable collection, object item)
        {
            ICollectionView collectionView = collection as ICollectionView;
            if (collectionView != null)
            {
                collectionView.SourceCollection.Remove(item);
                return;
            }

            Type genericType = collection.GetType().GetInterfaces().Where(interfaceType => interfaceType.FullName.StartsWith("System.Collections.Generic.IList`1", System.StringComparison.Ordinal)).FirstOrDefault();
            if (genericType != null)
            {
                // IndexOf and RemoveAt are used instead of Remove(item) because the IList<T>
                // interface can be called by reflection with boxed arguments.
                int index = (int)genericType.GetMethod("IndexOf").Invoke(collection, new object[] { item });
                if (index != -1)
                {
                    genericType.GetMethod("RemoveAt").Invoke(collection, new object[] { index });
                    return;
                }
            }
            else
            {
                IList iList = collection as IList;
                iList.Remove(item);
            }
        }
    }
}
