// Stand-in for Silverlight's ListBox, ListBoxItem, ComboBox, ComboBoxItem and SelectionMode
// (System.Windows.Controls). A left-button press on an item selects it (Single), toggles it
// (Multiple), or with Extended selects it alone, toggles it with Ctrl or selects the range from the
// last clicked item with Shift. Up/Down/Home/End move the selection of a ListBox. Choosing an item of a
// ComboBox closes its drop-down (IsDropDownOpen is stored; there is no popup of items).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public enum SelectionMode { Single = 0, Multiple = 1, Extended = 2 }

    public class ListBox : Selector
    {
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListBox), new PropertyMetadata(SelectionMode.Single));

        object anchor;

        public ListBox()
        {
            DefaultStyleKey = typeof(ListBox);
        }

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }

        public IList SelectedItems => selection;

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;

        protected override DependencyObject GetContainerForItemOverride() => new ListBoxItem();

        internal override void OnItemClicked(ListBoxItem container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue)
                return;
            bool control = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            if (SelectionMode == SelectionMode.Multiple || SelectionMode == SelectionMode.Extended && control)
                Select(selection.Contains(item) ? selection.Where(other => !Equals(other, item)).ToList() : selection.Concat(new[] { item }).ToList());
            else if (SelectionMode == SelectionMode.Extended && shift && anchor != null && Items.Contains(anchor))
            {
                int from = Items.IndexOf(anchor), to = Items.IndexOf(item);
                var range = new List<object>();
                for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                    range.Add(Items[i]);
                Select(range);
                return;
            }
            else
                Select(new List<object> { item });
            anchor = item;
        }

        internal override void OnContainerSelectedChanged(ListBoxItem container, bool selected)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue || SelectionMode == SelectionMode.Single)
            {
                base.OnContainerSelectedChanged(container, selected);
                return;
            }
            Select(selected ? selection.Concat(new[] { item }).ToList() : selection.Where(other => !Equals(other, item)).ToList());
        }

        /// <summary>
        /// Only Up, Down, Home and End are handled here; Silverlight's ListBox also moves the
        /// selection by a page with PageUp and PageDown.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || Items.Count == 0)
                return;
            int index = SelectedIndex, target;
            switch (e.Key)
            {
                case Key.Up: target = Math.Max(0, index - 1); break;
                case Key.Down: target = Math.Min(Items.Count - 1, index + 1); break;
                case Key.Home: target = 0; break;
                case Key.End: target = Items.Count - 1; break;
                default: return;
            }
            e.Handled = true;
            anchor = Items[target];
            Select(new List<object> { Items[target] });
        }
    }

    public class ListBoxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(false, (d, e) => ((ListBoxItem)d).OnIsSelectedChanged((bool)e.NewValue)));

        bool syncing;

        public ListBoxItem()
        {
            DefaultStyleKey = typeof(ListBoxItem);
        }

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

        /// <summary>The ListBox or ComboBox that made this container.</summary>
        internal Selector ParentSelector { get; set; }

        /// <summary>Shows the selector's selection without telling the selector back.</summary>
        internal void SetSelected(bool selected)
        {
            syncing = true;
            try
            {
                IsSelected = selected;
            }
            finally
            {
                syncing = false;
            }
        }

        void OnIsSelectedChanged(bool selected)
        {
            if (!syncing)
                ParentSelector?.OnContainerSelectedChanged(this, selected);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
                return;
            e.Handled = true;
            Focus();
            ParentSelector?.OnItemClicked(this);
        }
    }

    public class ComboBox : Selector
    {
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ComboBox), new PropertyMetadata(false));

        public ComboBox()
        {
            DefaultStyleKey = typeof(ComboBox);
        }

        /// <summary>
        /// IsDropDownOpen is only stored: setting it shows no popup and raises no DropDownOpened or
        /// DropDownClosed event, unlike Silverlight's ComboBox.
        /// </summary>
        public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ComboBoxItem;

        protected override DependencyObject GetContainerForItemOverride() => new ComboBoxItem();

        internal override void OnItemClicked(ListBoxItem container)
        {
            base.OnItemClicked(container);
            IsDropDownOpen = false;
        }
    }

    public class ComboBoxItem : ListBoxItem
    {
        public ComboBoxItem()
        {
            DefaultStyleKey = typeof(ComboBoxItem);
        }
    }
}
