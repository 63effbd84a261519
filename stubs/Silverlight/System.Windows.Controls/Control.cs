// Stand-in for Silverlight's Control, ContentControl, UserControl, Panel and Border
// (System.Windows.Controls): default styles from the assembly's themes/generic.xaml, templates built
// when the control joins the tree (then OnApplyTemplate), GetTemplateChild, focus and key input.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(null, (d, e) => ((Control)d).OnTemplateChanged()));
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, (d, e) => ((Control)d).IsEnabledChanged?.Invoke(d, e)));
        public static readonly DependencyProperty IsTabStopProperty = DependencyProperty.Register("IsTabStop", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register("TabIndex", typeof(int), typeof(Control), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(11.0));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Control), null);
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), null);
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), null);

        UIElement templateRoot;
        bool styleApplied;

        public ControlTemplate Template { get => (ControlTemplate)GetValue(TemplateProperty); set => SetValue(TemplateProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsTabStop { get => (bool)GetValue(IsTabStopProperty); set => SetValue(IsTabStopProperty, value); }
        public int TabIndex { get => (int)GetValue(TabIndexProperty); set => SetValue(TabIndexProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
        public Brush BorderBrush { get => (Brush)GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontWeight FontWeight { get => (FontWeight)GetValue(FontWeightProperty); set => SetValue(FontWeightProperty, value); }
        public FontFamily FontFamily { get => (FontFamily)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public HorizontalAlignment HorizontalContentAlignment { get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }
        public VerticalAlignment VerticalContentAlignment { get => (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); set => SetValue(VerticalContentAlignmentProperty, value); }

        /// <summary>The key (a type) of the control's style in its assembly's themes/generic.xaml.</summary>
        protected object DefaultStyleKey { get; set; }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        /// <summary>The root of the applied template (stand-in hook for the tree).</summary>
        internal UIElement TemplateRoot => templateRoot;

        internal override IEnumerable<UIElement> TreeChildren()
        {
            if (templateRoot != null)
                yield return templateRoot;
        }

        internal override void OnJoiningLiveTree()
        {
            ApplyTemplate();
        }

        /// <summary>Applies the style, then builds the template and calls OnApplyTemplate.</summary>
        public bool ApplyTemplate()
        {
            ApplyStyle();
            if (templateRoot != null || Template == null)
                return false;
            templateRoot = Template.LoadContent(this);
            AddTreeChild(templateRoot);
            OnTemplateApplied();
            OnApplyTemplate();
            return true;
        }

        /// <summary>Runs after the template's tree joined the control, before OnApplyTemplate (presenters connect here).</summary>
        internal virtual void OnTemplateApplied() { }

        void ApplyStyle()
        {
            if (styleApplied)
                return;
            styleApplied = true;
            // An explicit Style replaces the default style from themes/generic.xaml here. So an
            // explicit Style without a Template setter leaves Template null and no template is
            // built. In Silverlight the default style still applies beneath the explicit Style as
            // its own layer of precedence.
            Style style = Style ?? (DefaultStyleKey == null ? null : Themes.FindDefaultStyle(DefaultStyleKey));
            style?.ApplyTo(this);
        }

        void OnTemplateChanged()
        {
            if (templateRoot == null)
                return;
            RemoveTreeChild(templateRoot);
            templateRoot = null;
            if (IsInLiveTree)
                ApplyTemplate();
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            return (templateRoot as FrameworkElement)?.FindName(childName) as DependencyObject;
        }

        public bool Focus()
        {
            // Unlike Silverlight, this stub does not check IsTabStop, so a control with IsTabStop
            // false can still take focus here. In Silverlight, Focus returns false for such a
            // control.
            if (!IsEnabled || Visibility != Visibility.Visible)
                return false;
            FocusManager.SetFocus(this);
            return true;
        }

        internal void RaiseGotFocusCore(RoutedEventArgs e)
        {
            OnGotFocus(e);
            RaiseGotFocus(e);
        }

        internal void RaiseLostFocusCore(RoutedEventArgs e)
        {
            OnLostFocus(e);
            RaiseLostFocus(e);
        }

        internal override void OnKeyEvent(bool down, KeyEventArgs e)
        {
            if (down) OnKeyDown(e); else OnKeyUp(e);
        }

        internal override void OnMouseEvent(string name, MouseEventArgs e)
        {
            switch (name)
            {
                case "MouseEnter": OnMouseEnter(e); break;
                case "MouseLeave": OnMouseLeave(e); break;
                case "MouseMove": OnMouseMove(e); break;
                case "MouseLeftButtonDown": if (!e.Handled) OnMouseLeftButtonDown((MouseButtonEventArgs)e); break;
                case "MouseLeftButtonUp": if (!e.Handled) OnMouseLeftButtonUp((MouseButtonEventArgs)e); break;
                case "MouseWheel": if (!e.Handled) OnMouseWheel((MouseWheelEventArgs)e); break;
            }
        }

        protected virtual void OnKeyDown(KeyEventArgs e) { }
        protected virtual void OnKeyUp(KeyEventArgs e) { }
        protected virtual void OnGotFocus(RoutedEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }
        protected virtual void OnMouseEnter(MouseEventArgs e) { }
        protected virtual void OnMouseLeave(MouseEventArgs e) { }
        protected virtual void OnMouseMove(MouseEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnMouseWheel(MouseWheelEventArgs e) { }
    }

    [ContentProperty("Content")]
    public partial class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null, (d, e) => ((ContentControl)d).ContentChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

        /// <summary>
        /// Content that is an element is a child of the control in the tree. Where the template has a
        /// ContentPresenter, that presenter shows it; without a template the control holds it directly.
        /// </summary>
        internal override IEnumerable<UIElement> TreeChildren()
        {
            foreach (UIElement child in base.TreeChildren())
                yield return child;
            if (implicitPresenter != null)
                yield return implicitPresenter;
            if (Content is UIElement element && element.parent == this)
                yield return element;
        }

        void ContentChanged(object oldContent, object newContent)
        {
            if (oldContent is UIElement oldElement)
                RemoveTreeChild(oldElement);
            if (!PresentContent() && newContent is UIElement newElement && newElement.parent == null)
                AddTreeChild(newElement);
            OnContentChanged(oldContent, newContent);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(null, (d, e) =>
        {
            var control = (UserControl)d;
            control.RemoveTreeChild(e.OldValue as UIElement);
            control.AddTreeChild(e.NewValue as UIElement);
        }));

        /// <summary>A user control is no tab stop of its own, as in Silverlight.</summary>
        public UserControl()
        {
            IsTabStop = false;
        }

        public UIElement Content { get => (UIElement)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override IEnumerable<UIElement> TreeChildren()
        {
            if (Content != null)
                yield return Content;
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);

        UIElementCollection children;

        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }

        public UIElementCollection Children => children ??= new UIElementCollection(this);

        internal override IEnumerable<UIElement> TreeChildren() => children ?? (IEnumerable<UIElement>)Array.Empty<UIElement>();
    }

    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        readonly UIElement owner;

        internal UIElementCollection(UIElement owner) { this.owner = owner; }

        internal override void OnAdded(UIElement item) => owner.AddTreeChild(item);

        internal override void OnRemoved(UIElement item) => owner.RemoveTreeChild(item);
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), new PropertyMetadata(null, (d, e) =>
        {
            var border = (Border)d;
            border.RemoveTreeChild(e.OldValue as UIElement);
            border.AddTreeChild(e.NewValue as UIElement);
        }));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Border), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Border), null);

        public UIElement Child { get => (UIElement)GetValue(ChildProperty); set => SetValue(ChildProperty, value); }
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public Brush BorderBrush { get => (Brush)GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
        public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        internal override IEnumerable<UIElement> TreeChildren()
        {
            if (Child != null)
                yield return Child;
        }
    }
}
