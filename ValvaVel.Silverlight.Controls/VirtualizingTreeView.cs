namespace ValvaVel.Silverlight.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A <see cref="ListBox"/> control that can display
    /// hierarchical data in a tree structure.
    /// </summary>
    public class VirtualizingTreeView : ListBox
    {
        /// <summary>
        /// Identifies the HierarchicalItemSource dependency property. 
        /// </summary>
        public static readonly DependencyProperty HierarchicalItemSourceProperty =
            DependencyProperty.Register("HierarchicalItemSource", typeof(System.Collections.IEnumerable), typeof(VirtualizingTreeView), new PropertyMetadata(null, OnHierarchicalItemSourceChanged));

        /// <summary>
        /// Identifies the ChildItemSourcePath dependency property. 
        /// </summary>
        public static readonly DependencyProperty ChildItemSourcePathProperty =
            DependencyProperty.Register("ChildItemSourcePath", typeof(string), typeof(VirtualizingTreeView), null);

        /// <summary>
        /// Every visible row, at every level, in display order: each expanded node is followed
        /// directly by all of its descendants. This collection is what the base ListBox binds to,
        /// so rows stay virtualized.
        /// </summary>
        private ObservableCollection<TreeNodeContext> flattenedList = new ObservableCollection<TreeNodeContext>();
        /// <summary>
        /// Top-level nodes in source order, kept parallel to the HierarchicalItemSource so source
        /// indexes can be mapped to flattened positions.
        /// </summary>
        private List<TreeNodeContext> roots;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualizingTreeView"/> class.
        /// </summary>
        public VirtualizingTreeView()
        {
            DefaultStyleKey = typeof(VirtualizingTreeView);
            // Single selection only, because SelectedItem maps one row back to one data object.
            SelectionMode = SelectionMode.Single;
        }

        #region events

        /// <summary>
        /// Occurs when a node is expanded.
        /// </summary>
        public event EventHandler ItemExpanded;

        /// <summary>
        /// Occurs when a node is collapsed.
        /// </summary>
        public event EventHandler ItemCollapsed;

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the item source.
        /// </summary>
        /// <value>The item source.</value>
        public System.Collections.IEnumerable HierarchicalItemSource
        {
            get { return (System.Collections.IEnumerable)GetValue(HierarchicalItemSourceProperty); }
            set { SetValue(HierarchicalItemSourceProperty, value); }
        }

        private static void OnHierarchicalItemSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VirtualizingTreeView)d).OnHierarchicalItemSourceChanged(e);
        }

        /// <summary>
        /// The flattened list is rebuilt before the collection subscriptions are moved, so a change
        /// on the new source is always applied to lists that already hold its items.
        /// </summary>
        private void OnHierarchicalItemSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            this.GenerateItemsSource(e.OldValue as System.Collections.IEnumerable, e.NewValue as System.Collections.IEnumerable);
        }

        /// <summary>
        /// Gets or sets the path to the child collection relative to the item source.
        /// </summary>
        /// <value>The path to the child collection.</value>
        public string ChildItemSourcePath
        {
            get { return (string)GetValue(ChildItemSourcePathProperty); }
            set { SetValue(ChildItemSourcePathProperty, value); }
        }

        /// <summary>
        /// Gets the flattened list of nodes represented by the hierarchical source collection.
        /// </summary>
        /// <value>The flattened list.</value>
        internal ObservableCollection<TreeNodeContext> FlattenedList
        {
            get { return this.flattenedList; }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public new object SelectedItem
        {
            // The base class holds TreeNodeContext wrappers, so the getter unwraps them to the
            // user's data object.
            get
            {
                TreeNodeContext selected = base.SelectedItem as TreeNodeContext;
                return selected != null ? selected.Data : null;
            }

            // Only rows currently in the flattened list can be matched, so data inside a collapsed
            // node is never selected. Matching uses reference equality, and a value that has no
            // row leaves the selection unchanged.
            set
            {
                foreach (TreeNodeContext context in this.Items)
                {
                    if (context.Data == value)
                    {
                        base.SelectedItem = context;
                        break;
                    }
                }
            }
        }

        #endregion

        #region base class overrides

        /// <summary>
        /// Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>True if the item is (or is eligible to be) its own container; otherwise, false. </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Wrappers are never VirtualizingTreeView instances, so every row gets a
            // VirtualizingTreeViewItem from GetContainerForItemOverride.
            return item is VirtualizingTreeView;
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Controls.ContentControl"/> object, 
        /// for display in the ListBox. When providing an automation peer for custom controls, the customer is free 
        /// to return a default <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>, or can provide their own <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Controls.ContentControl"/> object, for display in the ListBox. 
        /// When providing an automation peer for custom controls, the customer is free to return a default <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>, 
        /// or can provide their own <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // The container keeps a reference to this tree so it can edit FlattenedList and raise
            // the expand and collapse events.
            return new VirtualizingTreeViewItem(this);
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            VirtualizingTreeViewItem treeViewItem = element as VirtualizingTreeViewItem;
            TreeNodeContext context = item as TreeNodeContext;

            // PrepareItem runs before the base call and resets IsExpanded to false, then takes the
            // node's own state. A recycled container therefore never carries the expanded state
            // of an earlier node. The base call is passed the data object rather than the wrapper,
            // so the row template binds to the user's data.
            treeViewItem.PrepareItem(context);
            base.PrepareContainerForItemOverride(element, context.Data);
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Invokes the ItemExpanded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        internal void InvokeNodeExpanded(object sender)
        {
            if (this.ItemExpanded != null)
            {
                this.ItemExpanded(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invokes the ItemCollapsed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        internal void InvokeNodeCollapsed(object sender)
        {
            if (this.ItemCollapsed != null)
            {
                this.ItemCollapsed(sender, EventArgs.Empty);
            }
        }

        #endregion

        private void GenerateItemsSource(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            this.ResetItemsSource(newValue);

            INotifyCollectionChanged oldNotificationList = oldValue as INotifyCollectionChanged;

            if (oldNotificationList != null)
            {
                oldNotificationList.CollectionChanged -= this.CollectionChanged;
            }

            INotifyCollectionChanged newNotificationList = newValue as INotifyCollectionChanged;

            if (newNotificationList != null)
            {
                newNotificationList.CollectionChanged += this.CollectionChanged;
            }
        }

        /// <summary>
        /// With a null source the items are cleared. The flattened list and roots are kept
        /// untouched in that case and get rebuilt the next time a non-null source is set.
        /// </summary>
        private void ResetItemsSource(System.Collections.IEnumerable itemSource)
        {
            if (itemSource != null)
            {
                this.flattenedList.Clear();

                if (this.roots == null)
                {
                    this.roots = new List<TreeNodeContext>();
                }
                else
                {
                    this.roots.Clear();
                }

                foreach (object o in itemSource)
                {
                    TreeNodeContext node = new TreeNodeContext(0, o);
                    this.flattenedList.Add(node);
                    this.roots.Add(node);
                }

                // The same collection instance is reassigned on every call. Later edits then reach
                // the ListBox through ObservableCollection notifications alone.
                this.ItemsSource = this.flattenedList;
            }
            else
            {
                this.ItemsSource = null;
            }
        }

        /// <summary>
        /// Handles changes to the root collection only. Changes to child collections are handled by
        /// each expanded VirtualizingTreeViewItem.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        int i = 0;

                        foreach (object o in e.NewItems)
                        {
                            // Root index clamped to Count, so an index past the end appends.
                            int insertIndex = Math.Min(e.NewStartingIndex + i, this.roots.Count);
                            int nodeCount = 0;
                            // The flattened position is the number of rows taken by every earlier
                            // root, each counted as itself plus its ChildrenCount. Example: if
                            // roots 0 and 1 have 3 and 0 visible descendants, a new root at index
                            // 2 goes at flattened index (3+1)+(0+1)=5.
                            for (int index = insertIndex - 1; index >= 0; index--)
                            {
                                nodeCount += this.roots[index].ChildrenCount + 1;
                            }

                            insertIndex = nodeCount;
                            TreeNodeContext node = new TreeNodeContext(0, o);
                            this.roots.Insert(Math.Min(e.NewStartingIndex + i, this.roots.Count), node);
                            this.flattenedList.Insert(insertIndex, node);

                            i++;
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:

                    // Only the first removed item at OldStartingIndex is handled. Out-of-range
                    // indexes are ignored.
                    if (e.OldStartingIndex >= 0 && this.roots.Count > e.OldStartingIndex)
                    {
                        TreeNodeContext node = this.roots[e.OldStartingIndex];
                        int removeIndex = this.flattenedList.IndexOf(node);

                        if (removeIndex != -1)
                        {
                            // The root's descendants occupy the rows directly after it. Removing
                            // at the same index ChildrenCount times clears them, and the final
                            // RemoveAt takes the root.
                            for (int i = 0; i < node.ChildrenCount; i++)
                            {
                                this.flattenedList.RemoveAt(removeIndex);
                            }

                            this.flattenedList.RemoveAt(removeIndex);
                        }

                        this.roots.RemoveAt(e.OldStartingIndex);
                    }

                    break;

                case NotifyCollectionChangedAction.Replace:
                // Both actions rebuild the roots from the sender. Any expansion state of the roots
                // is lost.
                case NotifyCollectionChangedAction.Reset:
                    this.ResetItemsSource(sender as System.Collections.IEnumerable);
                    break;
            }
        }
    }
}
