// Stand-in for Silverlight's ItemsControl, ItemCollection, ItemContainerGenerator and ItemsPresenter
// (System.Windows.Controls). Items holds the items, or mirrors ItemsSource (following its
// INotifyCollectionChanged, and then read-only). Each item gets a container through the override
// pipeline (IsItemItsOwnContainerOverride, GetContainerForItemOverride,
// PrepareContainerForItemOverride, ClearContainerForItemOverride) as soon as it is added; a generated
// container gets the item as DataContext, and as Content with ItemTemplate (or a DisplayMemberPath
// text) when it shows content. The containers are tree children: in the panel of the template's
// ItemsPresenter (a vertical StackPanel), or, without one, of the control itself.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).RegenerateContainers()));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).RegenerateContainers()));

        readonly ItemCollection items = new ItemCollection();
        readonly ItemContainerGenerator generator;
        ItemsPresenter itemsPresenter;
        bool revertingSource;

        public ItemsControl()
        {
            generator = new ItemContainerGenerator(this);
            items.CollectionChanged += OnItemCollectionChanged;
        }

        public ItemCollection Items => items;
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public ItemContainerGenerator ItemContainerGenerator => generator;

        protected virtual bool IsItemItsOwnContainerOverride(object item) => item is UIElement;

        protected virtual DependencyObject GetContainerForItemOverride() => new ContentPresenter();

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (element == item)
                return;
            DataTemplate template = ItemTemplate ?? DisplayMemberTemplate();
            if (element is ContentControl control)
            {
                if (template != null && control.ReadLocalValue(ContentControl.ContentTemplateProperty) == DependencyProperty.UnsetValue)
                    control.ContentTemplate = template;
                control.Content = item;
            }
            else if (element is ContentPresenter presenter)
            {
                if (template != null && presenter.ReadLocalValue(ContentPresenter.ContentTemplateProperty) == DependencyProperty.UnsetValue)
                    presenter.ContentTemplate = template;
                presenter.Content = item;
            }
            if (element is FrameworkElement container && !(item is UIElement))
                container.DataContext = item;
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element == item)
                return;
            if (element is ContentControl control)
                control.ClearValue(ContentControl.ContentProperty);
            else if (element is ContentPresenter presenter)
                presenter.ClearValue(ContentPresenter.ContentProperty);
        }

        /// <summary>Runs after Items changed and the containers followed (Selector keeps its selection in step here).</summary>
        internal virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        /// <summary>Runs after a container was prepared for its item (Selector marks it selected here).</summary>
        internal virtual void OnContainerPrepared(DependencyObject container, object item) { }

        internal bool IsOwnContainer(object item) => item is DependencyObject && IsItemItsOwnContainerOverride(item);
        internal DependencyObject NewContainer() => GetContainerForItemOverride();

        internal void Prepare(DependencyObject container, object item)
        {
            PrepareContainerForItemOverride(container, item);
            OnContainerPrepared(container, item);
        }

        internal void Clear(DependencyObject container, object item) => ClearContainerForItemOverride(container, item);

        DataTemplate DisplayMemberTemplate()
        {
            string path = DisplayMemberPath;
            if (string.IsNullOrEmpty(path))
                return null;
            return new DataTemplate
            {
                Factory = _ =>
                {
                    var text = new TextBlock();
                    text.SetBinding(TextBlock.TextProperty, new Binding(path));
                    return text;
                }
            };
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (revertingSource)
                return;
            if (oldSource == null && newSource != null && items.Count > 0)
            {
                revertingSource = true;
                SetValueCore(ItemsSourceProperty, null);
                revertingSource = false;
                throw new InvalidOperationException("Items collection must be empty before using ItemsSource.");
            }
            if (oldSource is INotifyCollectionChanged oldNotifier)
                oldNotifier.CollectionChanged -= OnSourceCollectionChanged;
            if (newSource is INotifyCollectionChanged newNotifier)
                newNotifier.CollectionChanged += OnSourceCollectionChanged;
            items.IsSourceView = newSource != null;
            items.Edit(() =>
            {
                items.Clear();
                if (newSource != null)
                    foreach (object item in newSource)
                        items.Add(item);
            });
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            items.Edit(() =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        int at = e.NewStartingIndex < 0 ? items.Count : e.NewStartingIndex;
                        foreach (object item in e.NewItems)
                            items.Insert(at++, item);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        RemoveFromItems(e.OldItems, e.OldStartingIndex);
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            int index = e.OldStartingIndex >= 0 ? e.OldStartingIndex + i : items.IndexOf(e.OldItems[i]);
                            items[index] = e.NewItems[i];
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        RemoveFromItems(e.OldItems, e.OldStartingIndex);
                        int to = e.NewStartingIndex;
                        foreach (object item in e.NewItems)
                            items.Insert(to++, item);
                        break;
                    default:
                        items.Clear();
                        foreach (object item in (IEnumerable)sender)
                            items.Add(item);
                        break;
                }
            });
        }

        void RemoveFromItems(IList removed, int index)
        {
            foreach (object item in removed)
            {
                if (index >= 0)
                    items.RemoveAt(index);
                else
                    items.Remove(item);
            }
        }

        void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    generator.Insert(e.NewStartingIndex, e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    generator.Remove(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    generator.Remove(e.NewStartingIndex);
                    generator.Insert(e.NewStartingIndex, e.NewItems[0]);
                    break;
                default:
                    generator.RemoveAll();
                    for (int i = 0; i < items.Count; i++)
                        generator.Insert(i, items[i]);
                    break;
            }
            OnItemsChanged(e);
        }

        /// <summary>Makes every container again (after ItemTemplate or DisplayMemberPath changed).</summary>
        void RegenerateContainers()
        {
            generator.RemoveAll();
            for (int i = 0; i < items.Count; i++)
                generator.Insert(i, items[i]);
        }

        internal override IEnumerable<UIElement> TreeChildren()
        {
            foreach (UIElement child in base.TreeChildren())
                yield return child;
            foreach (DependencyObject container in generator.Containers)
                if (container is UIElement element && element.parent == this)
                    yield return element;
        }

        /// <summary>Puts a new container into the tree, at the position of its item.</summary>
        internal void AddToHost(DependencyObject container, int index)
        {
            if (!(container is UIElement element))
                return;
            if (itemsPresenter != null)
                itemsPresenter.Panel.Children.Insert(generator.ElementIndex(index), element);
            else
                AddTreeChild(element);
        }

        internal void RemoveFromHost(DependencyObject container)
        {
            if (!(container is UIElement element))
                return;
            if (element.parent == this)
                RemoveTreeChild(element);
            else if (itemsPresenter != null && element.parent == itemsPresenter.Panel)
                itemsPresenter.Panel.Children.Remove(element);
        }

        internal override void OnTemplateApplied()
        {
            base.OnTemplateApplied();
            ItemsPresenter found = TemplateTree.FindPart<ItemsPresenter>(this);
            if (found == itemsPresenter)
                return;
            if (itemsPresenter != null)
            {
                var old = itemsPresenter;
                itemsPresenter = null;
                foreach (DependencyObject container in generator.Containers)
                    if (container is UIElement element && element.parent == old.Panel)
                    {
                        old.Panel.Children.Remove(element);
                        AddTreeChild(element);
                    }
                old.Disconnect();
            }
            if (found == null)
                return;
            found.Connect();
            itemsPresenter = found;
            foreach (DependencyObject container in generator.Containers)
                if (container is UIElement element && element.parent == this)
                {
                    RemoveTreeChild(element);
                    found.Panel.Children.Add(element);
                }
        }
    }

    /// <summary>The items of an ItemsControl; read-only while it mirrors ItemsSource.</summary>
    public sealed class ItemCollection : PresentationFrameworkCollection<object>
    {
        int editing;

        internal ItemCollection() { }

        internal bool IsSourceView { get; set; }

        internal override void CheckWritable()
        {
            if (IsSourceView && editing == 0)
                throw new InvalidOperationException("Operation not supported on read-only collection.");
        }

        /// <summary>Changes the items on behalf of ItemsSource.</summary>
        internal void Edit(Action edit)
        {
            editing++;
            try
            {
                edit();
            }
            finally
            {
                editing--;
            }
        }
    }

    /// <summary>Maps the items of an ItemsControl to their containers, in the items' order.</summary>
    public sealed class ItemContainerGenerator
    {
        readonly ItemsControl owner;
        readonly List<object> items = new List<object>();
        readonly List<DependencyObject> containers = new List<DependencyObject>();

        internal ItemContainerGenerator(ItemsControl owner) { this.owner = owner; }

        internal IReadOnlyList<DependencyObject> Containers => containers;

        public DependencyObject ContainerFromIndex(int index) => index >= 0 && index < containers.Count ? containers[index] : null;

        public DependencyObject ContainerFromItem(object item)
        {
            int index = items.IndexOf(item);
            return index < 0 ? null : containers[index];
        }

        public int IndexFromContainer(DependencyObject container) => containers.IndexOf(container);

        public object ItemFromContainer(DependencyObject container)
        {
            int index = containers.IndexOf(container);
            return index < 0 ? DependencyProperty.UnsetValue : items[index];
        }

        /// <summary>The position among the element containers of the container for the item at <paramref name="index"/>.</summary>
        internal int ElementIndex(int index)
        {
            int position = 0;
            for (int i = 0; i < index; i++)
                if (containers[i] is UIElement)
                    position++;
            return position;
        }

        internal void Insert(int index, object item)
        {
            // Here a container is made, prepared and put in the tree as soon as its item is
            // inserted, even before any template is applied. In Silverlight containers are
            // generated only once the ItemsPresenter's panel is realized, so ContainerFromItem can
            // return null there until the control has loaded.
            DependencyObject container = owner.IsOwnContainer(item) ? (DependencyObject)item : owner.NewContainer();
            items.Insert(index, item);
            containers.Insert(index, container);
            owner.Prepare(container, item);
            owner.AddToHost(container, index);
        }

        internal void Remove(int index)
        {
            object item = items[index];
            DependencyObject container = containers[index];
            items.RemoveAt(index);
            containers.RemoveAt(index);
            owner.RemoveFromHost(container);
            owner.Clear(container, item);
        }

        internal void RemoveAll()
        {
            for (int i = containers.Count - 1; i >= 0; i--)
                Remove(i);
        }
    }

    /// <summary>Where an ItemsControl's template puts the item containers: a panel of its own.</summary>
    public sealed class ItemsPresenter : FrameworkElement
    {
        Panel panel;

        internal Panel Panel => panel;

        internal override IEnumerable<UIElement> TreeChildren()
        {
            if (panel != null)
                yield return panel;
        }

        internal void Connect()
        {
            // The panel is always a new vertical StackPanel, because this stub has no ItemsPanel
            // property. In Silverlight, ItemsControl.ItemsPanel chooses the panel, with a
            // StackPanel only as its default.
            panel = new StackPanel();
            AddTreeChild(panel);
        }

        internal void Disconnect()
        {
            RemoveTreeChild(panel);
            panel = null;
        }
    }
}
