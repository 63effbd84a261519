// Stand-in for Silverlight's Selector (System.Windows.Controls.Primitives) with SelectionChangedEventArgs
// (System.Windows.Controls). SelectedItem, SelectedIndex and the selected items are kept in step with
// each other and with the items: an item that leaves Items leaves the selection, moved items keep it.
// Every change raises SelectionChanged with the items removed from and added to the selection, after
// SelectedItem and SelectedIndex hold their new values. A SelectedItem that is not an item is ignored;
// a SelectedIndex outside the items throws.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems ?? throw new ArgumentNullException(nameof(removedItems));
            AddedItems = addedItems ?? throw new ArgumentNullException(nameof(addedItems));
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    /// <summary>
    /// Silverlight's Selector also has SelectedValue and SelectedValuePath, and this stub does not,
    /// so a selection here is set only by item, index, container or the selected-items collection.
    /// </summary>
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, (d, e) => ((Selector)d).OnSelectedIndexChanged(e)));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(null, (d, e) => ((Selector)d).OnSelectedItemChanged(e)));

        internal readonly SelectedItemCollection selection;
        bool updating;

        internal Selector()
        {
            selection = new SelectedItemCollection(this);
        }

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public event SelectionChangedEventHandler SelectionChanged;

        void OnSelectedItemChanged(DependencyPropertyChangedEventArgs e)
        {
            if (updating)
                return;
            object item = e.NewValue;
            if (item != null && !Items.Contains(item))
            {
                Restore(SelectedItemProperty, e.OldValue);
                return;
            }
            Select(item == null ? new List<object>() : new List<object> { item });
        }

        void OnSelectedIndexChanged(DependencyPropertyChangedEventArgs e)
        {
            if (updating)
                return;
            int index = (int)e.NewValue;
            if (index < -1 || index >= Items.Count)
            {
                Restore(SelectedIndexProperty, e.OldValue);
                throw new ArgumentOutOfRangeException("value", "SelectedIndex must be -1 or the index of an item.");
            }
            Select(index < 0 ? new List<object>() : new List<object> { Items[index] });
        }

        void Restore(DependencyProperty dp, object value)
        {
            updating = true;
            try
            {
                SetValueCore(dp, value);
            }
            finally
            {
                updating = false;
            }
        }

        /// <summary>Makes <paramref name="newSelection"/> the selection, then raises SelectionChanged if it changed.</summary>
        internal void Select(IList<object> newSelection)
        {
            newSelection = newSelection.Where(item => Items.Contains(item)).ToList();
            var removed = selection.Where(item => !newSelection.Contains(item)).ToList();
            var added = newSelection.Where(item => !selection.Contains(item)).Distinct().ToList();
            selection.Reset(newSelection.Distinct());
            updating = true;
            try
            {
                object first = selection.Count > 0 ? selection[0] : null;
                SetValue(SelectedItemProperty, first);
                SetValue(SelectedIndexProperty, first == null ? -1 : Items.IndexOf(first));
            }
            finally
            {
                updating = false;
            }
            foreach (DependencyObject container in ItemContainerGenerator.Containers)
                if (container is ListBoxItem listBoxItem)
                    listBoxItem.SetSelected(selection.Contains(ItemContainerGenerator.ItemFromContainer(container)));
            if (removed.Count > 0 || added.Count > 0)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        /// <summary>Called by a ListBoxItem that was clicked (ListBox: with the selection mode's rules).</summary>
        internal virtual void OnItemClicked(ListBoxItem container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item != DependencyProperty.UnsetValue)
                Select(new List<object> { item });
        }

        /// <summary>Called when code sets a container's IsSelected.</summary>
        internal virtual void OnContainerSelectedChanged(ListBoxItem container, bool selected)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue)
                return;
            if (selected)
                Select(new List<object> { item });
            else
                Select(selection.Where(other => !Equals(other, item)).ToList());
        }

        internal override void OnContainerPrepared(DependencyObject container, object item)
        {
            base.OnContainerPrepared(container, item);
            if (container is ListBoxItem listBoxItem)
            {
                listBoxItem.ParentSelector = this;
                listBoxItem.SetSelected(selection.Contains(item));
            }
        }

        internal override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var kept = selection.Where(item => Items.Contains(item)).ToList();
            if (kept.Count != selection.Count)
                Select(kept);
            else if (selection.Count > 0 && SelectedIndex != Items.IndexOf(selection[0]))
            {
                updating = true;
                try
                {
                    SetValue(SelectedIndexProperty, Items.IndexOf(selection[0]));
                }
                finally
                {
                    updating = false;
                }
            }
        }
    }

    /// <summary>The selected items, in the order they were selected; adding or removing one changes the selection.</summary>
    internal sealed class SelectedItemCollection : Collection<object>
    {
        readonly Selector owner;
        bool resetting;

        internal SelectedItemCollection(Selector owner) { this.owner = owner; }

        internal void Reset(IEnumerable<object> items)
        {
            resetting = true;
            try
            {
                ClearItems();
                foreach (object item in items)
                    Add(item);
            }
            finally
            {
                resetting = false;
            }
        }

        protected override void InsertItem(int index, object item)
        {
            if (resetting)
                base.InsertItem(index, item);
            else if (!Contains(item))
                owner.Select(this.Concat(new[] { item }).ToList());
        }

        protected override void RemoveItem(int index)
        {
            if (resetting)
                base.RemoveItem(index);
            else
                owner.Select(this.Where((_, i) => i != index).ToList());
        }

        protected override void SetItem(int index, object item)
        {
            if (resetting)
                base.SetItem(index, item);
            else
                owner.Select(this.Select((old, i) => i == index ? item : old).ToList());
        }

        protected override void ClearItems()
        {
            if (resetting)
                base.ClearItems();
            else
                owner.Select(new List<object>());
        }
    }
}
