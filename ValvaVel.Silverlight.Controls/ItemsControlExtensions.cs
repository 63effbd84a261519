/*
 * Routes inserts and removals to Items when no ItemsSource is set, and otherwise to the source
 * through the CollectionHelper extension methods.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Controls
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// Items cannot be changed directly while ItemsSource is in use, hence the split.
        /// </summary>
        internal static void InsertItem(this ItemsControl that, int index, object item)
        {
            if (that.ItemsSource == null)
            {
                that.Items.Insert(index, item);
            }
            else
            {
                that.ItemsSource.Insert(index, item);
            }
        }

        internal static void RemoveItem(this ItemsControl that, object item)
        {
            if (that.ItemsSource == null)
            {
                that.Items.Remove(item);
            }
            else
            {
                that.ItemsSource.Remove(item);
            }
        }
    }
}
