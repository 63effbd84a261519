/*
 * Shows one row of the flattened tree and expands or collapses it by inserting or removing its
 * children's rows in the parent view's shared flat list. PrepareItem ties the container to a
 * TreeNodeContext, and the node, not the container, keeps the expanded flag. Expanding reads the
 * child collection by reflection through the parent's ChildItemSourcePath, adds a node one level
 * deeper for each child below this row, and follows changes to that collection while expanded. A
 * double click, the Space key or the template's expander toggle flips IsExpanded, whose change
 * handler updates the rows and raises the parent's expanded or collapsed event.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace ValvaVel.Silverlight.Controls
{
    ///<summary>
    /// Virtualizing Tree View item
    ///</summary>
    [TemplatePart(Name = "Indentation", Type = typeof(Rectangle))]
    [TemplatePart(Name = "ExpanderButton", Type = typeof(ToggleButton))]
    [TemplateVisualState(Name = "HasItems", GroupName = "HasItemsStates")]
    [TemplateVisualState(Name = "NoItems", GroupName = "HasItemsStates")]
    public class VirtualizingTreeViewItem : ListBoxItem
    {
        /// <summary>
        /// Identifies  the IsExpanded dependency property
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(VirtualizingTreeViewItem), new PropertyMetadata(false, OnIsExpandedChanged));
        
        // Indentation given to each level of nodes in the tree
        private const double IndentationSize = 16.0;

        // Reference back to the VirtualizingTreeView instance
        private VirtualizingTreeView parent;

        // Node displayed by this item
        private TreeNodeContext context;

        // Information about the child collection
        private PropertyInfo childCollectionProperty;

        // Notifications from the child collection
        private INotifyCollectionChanged childrenNotificationList;

        // Used to detect double click
        private DoubleClickNotifier doubleClick;

        /// <summary>
        /// Offset below this node's row where the next generated child row goes; 1 means directly
        /// beneath, and each generated child moves it down one.
        /// </summary>
        private int lastChildItemCreatedIndex = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualizingTreeViewItem"/> class.
        ///</summary>
        ///<param name="parent"></param>
        public VirtualizingTreeViewItem(VirtualizingTreeView parent)
        {
            this.DefaultStyleKey = typeof(VirtualizingTreeViewItem);
            this.parent = parent;

            // Uses the notifier's 500 ms default window; a second click at the same position on
            // this item within it toggles IsExpanded.
            this.doubleClick = new DoubleClickNotifier();
            this.doubleClick.DoubleClick += this.doubleClick_DoubleClick;

            this.KeyUp += VirtualizingTreeViewItem_KeyUp;
        }

        #region properties
        /// <summary>
        /// Setting this runs OnIsExpandedChanged, which adds or removes the child rows in the
        /// parent's flat list.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VirtualizingTreeViewItem)d).OnIsExpandedChanged(e);
        }

        private void OnIsExpandedChanged(DependencyPropertyChangedEventArgs e)
        {
            // A node already in this state (shown again in a new container) keeps its rows.
            if (this.context != null && this.context.IsExpanded == this.IsExpanded)
            {
                return;
            }

            this.ExpandCollapseItem();

            if (this.IsExpanded)
            {
                // Both events pass the node's data object, not this container, as the sender.
                this.parent.InvokeNodeExpanded(this.context.Data);
            }
            else
            {
                this.parent.InvokeNodeCollapsed(this.context.Data);
            }
        }




        #endregion

        #region base class overrides

        /// <summary>
        /// When implemented in a derived class, is invoked whenever application code or internal processes 
        /// (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // We need to bind the expander IsChecked property to the IsExpanded property of this item
            var expanderButton = this.GetTemplateChild("ExpanderButton") as ToggleButton;

            if (expanderButton != null)
            {
                // The two-way binding lets the template's toggle button set IsExpanded and also
                // reflect changes made by double click or Space.
                var binding = new Binding("IsExpanded") { Source = this, Mode = BindingMode.TwoWay };
                expanderButton.SetBinding(ToggleButton.IsCheckedProperty, binding);
                // Indentation and expander state are refreshed here only when the template has an
                // ExpanderButton.
                this.UpdateIndentation();
                this.UpdateExpanderVisibility();
            }
        }

        /// <summary>
        /// Called when the value of the <see cref="P:System.Windows.Controls.ContentControl.Content"/> property changes.
        /// </summary>
        /// <param name="oldContent">The old value of the <see cref="P:System.Windows.Controls.ContentControl.Content"/> property.</param>
        /// <param name="newContent">The new value of the <see cref="P:System.Windows.Controls.ContentControl.Content"/> property.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseLeftButtonDown"/> event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Do not partake if Ctrl is pressed
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                // Ctrl-clicks are marked handled and never count toward a double click; the base
                // handler still runs below.
                e.Handled = true;
            }
            else
            {
                // Fire double click
                this.doubleClick.Click(this, e);
            }

            base.OnMouseLeftButtonDown(e);
        }

        void doubleClick_DoubleClick(object sender, DoubleClickEventArgs e)
        {
            // Toggling here goes through OnIsExpandedChanged, so rows and events follow just as
            // for the expander button.
            this.IsExpanded = !this.IsExpanded;
        }
        #endregion

        private void VirtualizingTreeViewItem_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // The key is marked handled and the node toggles, as with a double click.
                e.Handled = true;
                this.IsExpanded = !this.IsExpanded;
            }
        }

        #region internal methods

        internal void PrepareItem(TreeNodeContext context)
        {
            // This set fires OnIsExpandedChanged only when the value was true, which collapses the
            // rows of the node this container showed before. The container then shows the new
            // node's own state, which leaves that node's rows as they are.
            this.IsExpanded = false;
            this.context = context;
            this.IsExpanded = context.IsExpanded;
            this.UpdateIndentation();
            this.UpdateExpanderVisibility();
        }

        #endregion

        private void UpdateIndentation()
        {
            Rectangle indentation = this.GetTemplateChild("Indentation") as Rectangle;

            if (indentation != null)
            {
                // Width grows 16 pixels per level: a node at level 2 gets a 32-pixel indent, a
                // root gets none.
                indentation.Width = this.context.Level * IndentationSize;
            }
        }

        private void UpdateExpanderVisibility()
        {
            // Only a child collection that implements IList is counted; other enumerables, a
            // missing property or a null value all show the NoItems state.
            var childList = this.GetChildList() as System.Collections.IList;
            bool hasItems = childList != null && childList.Count > 0;

            if (hasItems)
            {
                VisualStateManager.GoToState(this, "HasItems", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "NoItems", true);
            }
        }

        private void ExpandCollapseItem()
        {
            if (this.context != null)
            {
                // The node keeps the flag so a container that later shows this node takes the same
                // state through PrepareItem.
                this.context.IsExpanded = this.IsExpanded;
            }

            if (this.IsExpanded)
            {
                this.GenerateAllListItems();
            }
            else
            {
                this.RemoveAllListItems();
            }
        }

        private IEnumerable GetChildList()
        {
            IEnumerable result = null;

            if (!string.IsNullOrEmpty(this.parent.ChildItemSourcePath))
            {
                // The property is looked up by name on the data's runtime type on every call, so
                // items of different types can each expose their own property of that name.
                this.childCollectionProperty = this.context.Data.GetType().GetProperty(this.parent.ChildItemSourcePath);

                if (this.childCollectionProperty == null)
                {
                    return null;
                }

                object collectionValue = this.childCollectionProperty.GetValue(this.context.Data, null);

                if (collectionValue == null)
                {
                    return null;
                }

                // A value that is not IEnumerable yields null, as does an empty path.
                result = collectionValue as IEnumerable;
            }

            return result;
        }

        /// <summary>
        /// Detaches from the collection that was last subscribed; the field itself is left set.
        /// </summary>
        private void UnregisterCollectionNotifications()
        {
            if (this.childrenNotificationList != null)
            {
                this.childrenNotificationList.CollectionChanged -= this.CollectionChanged;
            }
        }

        #region methods that generate and remove list items

        private void GenerateAllListItems()
        {
            IEnumerable childList = this.GetChildList();

            if (childList != null)
            {
                foreach (object o in childList)
                {
                    this.GenerateSingleItem(o);
                }

                // Listening starts only after the existing children are added, and lasts until the
                // rows are removed on collapse.
                this.childrenNotificationList = childList as INotifyCollectionChanged;

                if (this.childrenNotificationList != null)
                {
                    this.childrenNotificationList.CollectionChanged += this.CollectionChanged;
                }
            }
        }

        private void RemoveAllListItems()
        {
            if (this.context.ChildItems != null)
            {
                // Walks backwards because RemoveSingleItem also drops each child from ChildItems,
                // which would shift entries still to be visited.
                for (int i = this.context.ChildItems.Count - 1; i >= 0; i--)
                {
                    TreeNodeContext context = this.context.ChildItems[i];
                    this.RemoveSingleItem(context);
                }

                this.UnregisterCollectionNotifications();

                // Resetting to 1 makes the next expansion start inserting directly below this row
                // again.
                this.lastChildItemCreatedIndex = 1;
            }
        }

        private void GenerateSingleItem(object item)
        {
            // If this node is not in the flat list, no child node is created.
            int index = this.parent.FlattenedList.IndexOf(this.context);

            if (index != -1)
            {
                var node = new TreeNodeContext(this.context.Level + 1, item);
                this.context.ChildItems.Add(node);
                // Children are placed one after another below the row: with this node at index 4,
                // three children land at 5, 6 and 7. Newly made children are collapsed, so no
                // grandchild rows sit between them.
                this.parent.FlattenedList.Insert(index + lastChildItemCreatedIndex, node);
                this.lastChildItemCreatedIndex++;
            }
        }

        private bool RemoveSingleItem(TreeNodeContext context)
        {
            int index = this.parent.FlattenedList.IndexOf(context);

            if (index != -1)
            {
                // The node's row and then each of its descendant rows slide into the same index,
                // so ChildrenCount plus one removals clear the block: a child at index 7 with two
                // descendants loses rows 7, 8 and 9.
                for (int i = 0; i < context.ChildrenCount; i++)
                {
                    this.parent.FlattenedList[index].IsExpanded = false;
                    this.parent.FlattenedList.RemoveAt(index);
                }

                this.parent.FlattenedList[index].IsExpanded = false;
                this.parent.FlattenedList.RemoveAt(index);
                this.context.ChildItems.Remove(context);
                // Keeps the insertion offset in step for children generated later.
                this.lastChildItemCreatedIndex--;

                return true;
            }

            return false;
        }

        #endregion

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A notification arriving after this node collapsed detaches the handler and changes
            // nothing.
            if (this.context.IsExpanded == false)
            {
                this.UnregisterCollectionNotifications();
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    if (e.NewItems != null)
                    {
                        int i = 0;

                        foreach (object o in e.NewItems)
                        {
                            // Math.Min clamps a position past the end so the item is appended
                            // after the last child.
                            int insertIndex = Math.Min(e.NewStartingIndex + i, this.context.ChildItems.Count);
                            // Counting starts at 1 for this node's own row, then adds each earlier
                            // sibling with its descendants. Example: this node at index 10,
                            // inserting at child position 2, child 0 has three descendants and
                            // child 1 none: 1 + 4 + 1 = 6, so the row goes to index 16.
                            int nodeCount = 1;
                            for (int index = insertIndex - 1; index >= 0; index--)
                            {
                                nodeCount += this.context.ChildItems[index].ChildrenCount + 1;
                            }

                            insertIndex = nodeCount + this.parent.FlattenedList.IndexOf(this.context);

                            TreeNodeContext node = new TreeNodeContext(this.context.Level + 1, o);
                            this.context.ChildItems.Insert(Math.Min(e.NewStartingIndex + i, this.context.ChildItems.Count), node);
                            this.parent.FlattenedList.Insert(insertIndex, node);

                            i++;
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:

                    // Only the child at OldStartingIndex, with its descendant rows, is removed.
                    if (this.context.ChildItems.Count > e.OldStartingIndex)
                    {
                        TreeNodeContext node = this.context.ChildItems[e.OldStartingIndex];
                        this.RemoveSingleItem(node);
                    }

                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    // Replace and Reset rebuild every child row from the current collection.
                    this.RemoveAllListItems();
                    this.GenerateAllListItems();
                    break;
            }

            // Recomputed after every change so, for instance, removing the last child switches to
            // the NoItems state.
            this.UpdateExpanderVisibility();
        }
    }
}
