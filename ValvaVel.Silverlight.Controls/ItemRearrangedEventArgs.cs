/*
 * Carries the item moved by a drag and the index it was reinserted at, for
 * SortableListBox.ItemsRearranged.
 */
using System;

namespace ValvaVel.Silverlight.Controls
{
    public class ItemRearrangedEventArgs : EventArgs
    {
        public object Item { get; private set; }
        public int NewIndex { get; private set; }

        public ItemRearrangedEventArgs(object item, int newIndex)
        {
            this.Item = item;
            this.NewIndex = newIndex;
        }
    }
}
