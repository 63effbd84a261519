/*
 * Extends ListBox with a selection list that callers can bind, a switch for keyboard handling and
 * its own container type. The constructor's SelectionChanged handler copies each change's added
 * and removed items into BindableSelectedItems. Assigning a new list first replaces its contents
 * with the current SelectedItems, so later changes build on a matching starting state. While the
 * list is null, both paths do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvaVel.Silverlight.Controls
{
    public class BetterListBox : ListBox
    {
        /// <summary>
        /// Defaults to true, so key presses reach the ListBox's own handling unless this is set to
        /// false.
        /// </summary>
        public static readonly DependencyProperty HandleKeyEventsProperty =
            DependencyProperty.Register(
                "HandleKeyEvents",
                typeof(bool),
                typeof(BetterListBox),
                new PropertyMetadata(true));

        public bool HandleKeyEvents
        {
            get { return (bool)GetValue(HandleKeyEventsProperty); }
            set { SetValue(HandleKeyEventsProperty, value); }
        }

        /// <summary>
        /// Registered without a default value, so it stays null until a list is assigned.
        /// </summary>
        public static readonly DependencyProperty BindableSelectedItemsProperty =
            DependencyProperty.Register("BindableSelectedItems", typeof(IList), typeof(BetterListBox), 
            new PropertyMetadata(OnBindableSelectedItemsChanged));

        public IList BindableSelectedItems
        {
            get { return (IList)GetValue(BindableSelectedItemsProperty); }
            set { SetValue(BindableSelectedItemsProperty, value); }
        }

        private static void OnBindableSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BetterListBox)d).OnBindableSelectedItemsChanged(e);
        }

        /// <summary>
        /// The assigned list is not read as a selection to apply: its contents are discarded and
        /// refilled from base.SelectedItems, so it mirrors the control.
        /// </summary>
        private void OnBindableSelectedItemsChanged(DependencyPropertyChangedEventArgs e)
        {
            if (BindableSelectedItems != null)
            {
                BindableSelectedItems.Clear();

                foreach (object item in base.SelectedItems)
                {
                    BindableSelectedItems.Add(item);
                }
            }
        }
        
        public BetterListBox()
        {
            SelectionChanged +=
                delegate(object sender, SelectionChangedEventArgs e)
                {
                    UpdateSelectedItems(e.AddedItems, e.RemovedItems);
                };
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a BetterListBoxItem that is given this list box.
            return new BetterListBoxItem(this);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is BetterListBoxItem;
        }

        /// <summary>
        /// With HandleKeyEvents false the base handler is skipped, so ListBox keyboard navigation
        /// does not happen.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (HandleKeyEvents)
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (HandleKeyEvents)
            {
                base.OnKeyUp(e);
            }
        }

        /// <summary>
        /// Selects the container's item only when it is neither SelectedItem nor in SelectedItems,
        /// so pressing an item that is already part of a multiple selection leaves that selection
        /// as it is.
        /// </summary>
        public void SelectListBoxItem(ListBoxItem itemContainer)
        {
            object item = ItemContainerGenerator.ItemFromContainer(itemContainer);
            if (SelectedItem != item && !SelectedItems.Contains(item))
            {
                SelectedItem = item;
            }
        }

        /// <summary>
        /// Adds run before removes, and IList.Remove drops only the first equal entry.
        /// </summary>
        private void UpdateSelectedItems(IList addedItems, IList removedItems)
        {
            if (BindableSelectedItems != null)
            {
                if (addedItems != null)
                {
                    foreach (object item in addedItems)
                    {
                        BindableSelectedItems.Add(item);
                    }
                }
                
                if (removedItems != null)
                {
                    foreach (object item in removedItems)
                    {
                        BindableSelectedItems.Remove(item);
                    }
                }
            }
        }
    }
}
