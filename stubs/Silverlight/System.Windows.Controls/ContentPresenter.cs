// Stand-in for Silverlight's ContentPresenter (System.Windows.Controls), and the part of ContentControl
// that shows its Content through one. A presenter in a ContentControl's template shows that
// control's Content and ContentTemplate (unless the template gives it others): an element becomes the
// presenter's child; data goes through the DataTemplate (its tree, with the data as DataContext) or,
// without one, into a TextBlock of its text. A ContentControl without a template holds an element
// content itself, and shows data content through a presenter of its own once it is in the tree.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Content")]
    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(null, (d, e) => ((ContentPresenter)d).OnLocalChanged()));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata(null, (d, e) => ((ContentPresenter)d).OnLocalChanged()));

        ContentControl owner;
        bool showsOwnerContent;
        bool showsOwnerTemplate;
        UIElement child;
        DataTemplate builtFrom;
        bool textChild;
        bool setDataContext;

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        /// <summary>The ContentControl whose content this presenter shows, if any.</summary>
        internal ContentControl Owner => owner;

        /// <summary>What the presenter shows: the content element, the template's tree or the text.</summary>
        internal UIElement Child => child;

        internal override IEnumerable<UIElement> TreeChildren()
        {
            if (child != null)
                yield return child;
        }

        object ShownContent => showsOwnerContent ? owner.Content : Content;
        DataTemplate ShownTemplate => showsOwnerTemplate ? owner.ContentTemplate : ContentTemplate;

        /// <summary>True when <paramref name="element"/> is shown here as the owner's content (not built here).</summary>
        internal bool PresentsOwnerContent(UIElement element) => owner != null && element == child && element == ShownContent;

        /// <summary>
        /// Starts showing <paramref name="control"/>'s content. A value the template copied from the
        /// control (a TemplateBinding) counts as the control's own, so later changes follow it.
        /// </summary>
        internal void Connect(ContentControl control)
        {
            owner = control;
            object localContent = ReadLocalValue(ContentProperty);
            object localTemplate = ReadLocalValue(ContentTemplateProperty);
            showsOwnerContent = localContent == DependencyProperty.UnsetValue || Equals(localContent, control.Content);
            showsOwnerTemplate = localTemplate == DependencyProperty.UnsetValue || Equals(localTemplate, control.ContentTemplate);
            control.PropertyValueChanged += OnOwnerPropertyChanged;
            Refresh();
        }

        /// <summary>Stops showing the control's content and lets go of it.</summary>
        internal void Disconnect()
        {
            if (owner == null)
                return;
            owner.PropertyValueChanged -= OnOwnerPropertyChanged;
            owner = null;
            showsOwnerContent = showsOwnerTemplate = false;
            ShowChild(null, null, false);
        }

        void OnOwnerPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == ContentControl.ContentTemplateProperty)
                Refresh();
        }

        void OnLocalChanged()
        {
            if (owner != null)
            {
                object localContent = ReadLocalValue(ContentProperty);
                object localTemplate = ReadLocalValue(ContentTemplateProperty);
                showsOwnerContent = localContent == DependencyProperty.UnsetValue || Equals(localContent, owner.Content);
                showsOwnerTemplate = localTemplate == DependencyProperty.UnsetValue || Equals(localTemplate, owner.ContentTemplate);
            }
            Refresh();
        }

        /// <summary>Builds or updates the child for the current content and template.</summary>
        internal void Refresh()
        {
            object content = ShownContent;
            DataTemplate template = ShownTemplate;
            if (content is UIElement element)
            {
                ClearOwnDataContext();
                ShowChild(element, null, false);
                return;
            }
            // Data content: the presenter's DataContext is the data, so the built tree binds to it.
            if (content == null && template == null)
                ClearOwnDataContext();
            else
            {
                setDataContext = true;
                SetValueCore(DataContextProperty, content);
            }
            if (template != null)
            {
                if (builtFrom != template || child == null)
                    ShowChild(template.LoadContent() as UIElement, template, false);
            }
            else if (content != null)
            {
                if (textChild && child is TextBlock text)
                    text.Text = content.ToString();
                else
                    ShowChild(new TextBlock { Text = content.ToString() }, null, true);
            }
            else
                ShowChild(null, null, false);
        }

        void ClearOwnDataContext()
        {
            if (!setDataContext)
                return;
            setDataContext = false;
            ClearValue(DataContextProperty);
        }

        void ShowChild(UIElement element, DataTemplate from, bool isText)
        {
            if (element != child)
            {
                UIElement old = child;
                child = null;
                if (old != null)
                    RemoveTreeChild(old);
                if (element != null)
                {
                    // Content shown elsewhere before (by its control, or by a presenter of an earlier template) moves here.
                    if (element.parent is ContentPresenter previous && previous != this)
                        previous.Release(element);
                    else if (element.parent is ContentControl holder && holder.Content == element)
                        holder.ReleaseContentElement(element);
                    child = element;
                    AddTreeChild(element);
                }
            }
            builtFrom = from;
            textChild = isText;
        }

        void Release(UIElement element)
        {
            if (child != element)
                return;
            child = null;
            builtFrom = null;
            textChild = false;
            RemoveTreeChild(element);
        }
    }

    public partial class ContentControl
    {
        /// <summary>The presenter that shows Content: the template's, or the control's own (implicit).</summary>
        ContentPresenter presenter;
        ContentPresenter implicitPresenter;

        internal ContentPresenter Presenter => presenter;

        internal void ReleaseContentElement(UIElement element) => RemoveTreeChild(element);

        internal override void OnTemplateApplied()
        {
            base.OnTemplateApplied();
            DropImplicitPresenter();
            ContentPresenter found = TemplateTree.FindPart<ContentPresenter>(this);
            if (presenter != null && presenter != found)
                presenter.Disconnect();
            presenter = found;
            if (found != null)
                found.Connect(this);
            else if (Content is UIElement element && element.parent == null)
                AddTreeChild(element);
        }

        internal override void OnJoiningLiveTree()
        {
            base.OnJoiningLiveTree();
            PresentContent();
        }

        /// <summary>
        /// Shows the content through a presenter when there is one, or makes the control's own for data
        /// content of a control without a template in the live tree; false leaves an element content to
        /// the control itself.
        /// </summary>
        bool PresentContent()
        {
            if (presenter == null)
            {
                bool data = Content != null && !(Content is UIElement);
                if (TemplateRoot != null || !IsInLiveTree || !(data || ContentTemplate != null && Content == null))
                    return false;
                implicitPresenter = presenter = new ContentPresenter();
                AddTreeChild(implicitPresenter);
                implicitPresenter.Connect(this);
                return true;
            }
            presenter.Refresh();
            return true;
        }

        void DropImplicitPresenter()
        {
            if (implicitPresenter == null)
                return;
            ContentPresenter dropped = implicitPresenter;
            implicitPresenter = null;
            if (presenter == dropped)
                presenter = null;
            dropped.Disconnect();
            RemoveTreeChild(dropped);
        }
    }

    /// <summary>Finds the parts of a control's template that belong to that control (no Silverlight counterpart).</summary>
    internal static class TemplateTree
    {
        /// <summary>The first element of type <typeparamref name="T"/> in the control's template tree whose templated parent is the control.</summary>
        internal static T FindPart<T>(Control control) where T : UIElement
        {
            var pending = new Stack<UIElement>();
            if (control.TemplateRoot != null)
                pending.Push(control.TemplateRoot);
            while (pending.Count > 0)
            {
                UIElement element = pending.Pop();
                if (element is T part && TemplatedParentOf(part) == control)
                    return part;
                var children = new List<UIElement>(element.TreeChildren());
                for (int i = children.Count - 1; i >= 0; i--)
                    pending.Push(children[i]);
            }
            return null;
        }

        /// <summary>
        /// The control whose template made <paramref name="element"/>. An element that is a control's
        /// content (directly or through a presenter) belongs to the template the control itself is in.
        /// </summary>
        internal static Control TemplatedParentOf(UIElement element)
        {
            UIElement current = element;
            while (true)
            {
                if (!(current.parent is UIElement parent))
                    return null;
                if (parent is Control control && control.TemplateRoot == current)
                    return control;
                if (parent is ContentPresenter presenter && presenter.PresentsOwnerContent(current))
                    current = presenter.Owner;
                else
                    current = parent;
            }
        }
    }
}
