// Stand-in for Silverlight's UIElement and FrameworkElement (System.Windows): the element tree with
// parents, name scopes and FindName, Resources, the inherited DataContext, bindings, and Loaded
// raised when an element joins the root visual's tree. No layout or drawing: sizes are stored.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), null);
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), null);
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);
        public static readonly DependencyProperty UseLayoutRoundingProperty = DependencyProperty.Register("UseLayoutRounding", typeof(bool), typeof(UIElement), new PropertyMetadata(true));

        internal DependencyObject parent;

        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Visibility Visibility { get => (Visibility)GetValue(VisibilityProperty); set => SetValue(VisibilityProperty, value); }
        public bool IsHitTestVisible { get => (bool)GetValue(IsHitTestVisibleProperty); set => SetValue(IsHitTestVisibleProperty, value); }
        public Transform RenderTransform { get => (Transform)GetValue(RenderTransformProperty); set => SetValue(RenderTransformProperty, value); }
        public Point RenderTransformOrigin { get => (Point)GetValue(RenderTransformOriginProperty); set => SetValue(RenderTransformOriginProperty, value); }
        public Projection Projection { get => (Projection)GetValue(ProjectionProperty); set => SetValue(ProjectionProperty, value); }
        public Geometry Clip { get => (Geometry)GetValue(ClipProperty); set => SetValue(ClipProperty, value); }
        public bool UseLayoutRounding { get => (bool)GetValue(UseLayoutRoundingProperty); set => SetValue(UseLayoutRoundingProperty, value); }

        internal override DependencyObject InheritanceParent => parent;

        /// <summary>The children in the element tree (panel children, content, template root).</summary>
        internal virtual IEnumerable<UIElement> TreeChildren() { yield break; }

        internal override IEnumerable<DependencyObject> InheritanceChildren() => TreeChildren();

        /// <summary>Makes <paramref name="child"/> a child of this element in the tree.</summary>
        internal void AddTreeChild(UIElement child)
        {
            if (child == null)
                return;
            if (child.parent != null && child.parent != this)
                throw new InvalidOperationException("Element is already the child of another element.");
            child.parent = this;
            child.OnParentChanged();
            if (IsInLiveTree)
                child.JoinLiveTree();
        }

        internal void RemoveTreeChild(UIElement child)
        {
            if (child == null || child.parent != this)
                return;
            child.parent = null;
            child.OnParentChanged();
            if (child.IsInLiveTree)
                child.LeaveLiveTree();
        }

        internal virtual void OnParentChanged()
        {
            foreach (DependencyProperty dp in new[] { FrameworkElement.DataContextProperty })
                OnInheritedValueChanged(dp, DependencyProperty.UnsetValue);
        }

        /// <summary>True while the element is under the application's root visual (or a popup).</summary>
        internal bool IsInLiveTree { get; private set; }

        internal void JoinLiveTree()
        {
            if (IsInLiveTree)
                return;
            IsInLiveTree = true;
            OnJoiningLiveTree();
            foreach (UIElement child in TreeChildren().ToList())
                child.JoinLiveTree();
            OnJoinedLiveTree();
        }

        internal void LeaveLiveTree()
        {
            if (!IsInLiveTree)
                return;
            IsInLiveTree = false;
            foreach (UIElement child in TreeChildren().ToList())
                child.LeaveLiveTree();
            OnLeftLiveTree();
        }

        internal virtual void OnJoiningLiveTree() { }
        internal virtual void OnJoinedLiveTree() { }
        internal virtual void OnLeftLiveTree() { }

        public Size DesiredSize { get; internal set; }
        public Size RenderSize { get; internal set; }

        public void Measure(Size availableSize)
        {
            DesiredSize = MeasureCore(availableSize);
        }

        public void Arrange(Rect finalRect)
        {
            RenderSize = ArrangeCore(finalRect);
        }

        internal virtual Size MeasureCore(Size availableSize) => new Size(0, 0);
        internal virtual Size ArrangeCore(Rect finalRect) => new Size(finalRect.Width, finalRect.Height);

        /// <summary>
        /// These three do nothing in this stub. In Silverlight, UpdateLayout runs a layout pass at
        /// once and the Invalidate calls mark the element for the next pass. Here DesiredSize and
        /// RenderSize change only through explicit Measure and Arrange calls.
        /// </summary>
        public void UpdateLayout() { }
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }

        /// <summary>
        /// Ignores visual and always returns a new MatrixTransform. Silverlight instead returns the
        /// transform from this element's coordinates to those of visual.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual) => new MatrixTransform();

        /// <summary>
        /// Always returns true and records no capture. Silverlight returns false when capture
        /// cannot be taken, and while capture holds it sends mouse input to the capturing element.
        /// </summary>
        public bool CaptureMouse() => true;
        public void ReleaseMouseCapture() { }

        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseWheelEventHandler MouseWheel;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent("MouseLeftButtonDown");
        public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent("MouseLeftButtonUp");
        public static readonly RoutedEvent KeyDownEvent = new RoutedEvent("KeyDown");
        public static readonly RoutedEvent KeyUpEvent = new RoutedEvent("KeyUp");

        readonly List<KeyValuePair<RoutedEvent, Delegate>> handledTooHandlers = new List<KeyValuePair<RoutedEvent, Delegate>>();

        /// <summary>Adds a handler that runs even for events already marked handled.</summary>
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            handledTooHandlers.Add(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler));
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            handledTooHandlers.RemoveAll(p => p.Key == routedEvent && p.Value == handler);
        }

        internal virtual void OnMouseEvent(string name, MouseEventArgs e) { }
        internal virtual void OnKeyEvent(bool down, KeyEventArgs e) { }

        /// <summary>Raises a mouse event here and bubbles it up the tree, as input would.</summary>
        internal void RaiseMouse(string name, MouseEventArgs e)
        {
            HostClock.UseQueueContext();
            for (UIElement element = this; element != null; element = element.parent as UIElement)
            {
                e.Source ??= element;
                element.OnMouseEvent(name, e);
                switch (name)
                {
                    case "MouseEnter": element.MouseEnter?.Invoke(element, e); return;
                    case "MouseLeave": element.MouseLeave?.Invoke(element, e); return;
                    case "MouseMove": element.MouseMove?.Invoke(element, e); break;
                    case "MouseWheel": if (!e.Handled) element.MouseWheel?.Invoke(element, (MouseWheelEventArgs)e); break;
                    case "MouseLeftButtonDown":
                        if (!e.Handled) element.MouseLeftButtonDown?.Invoke(element, (MouseButtonEventArgs)e);
                        element.InvokeHandledToo(MouseLeftButtonDownEvent, e);
                        break;
                    case "MouseLeftButtonUp":
                        if (!e.Handled) element.MouseLeftButtonUp?.Invoke(element, (MouseButtonEventArgs)e);
                        element.InvokeHandledToo(MouseLeftButtonUpEvent, e);
                        break;
                }
            }
        }

        /// <summary>Raises KeyDown or KeyUp here and bubbles it up the tree.</summary>
        internal void RaiseKey(bool down, KeyEventArgs e)
        {
            HostClock.UseQueueContext();
            for (UIElement element = this; element != null; element = element.parent as UIElement)
            {
                if (!e.Handled)
                {
                    element.OnKeyEvent(down, e);
                    if (!e.Handled)
                        (down ? element.KeyDown : element.KeyUp)?.Invoke(element, e);
                }
                element.InvokeHandledToo(down ? KeyDownEvent : KeyUpEvent, e);
            }
        }

        void InvokeHandledToo(RoutedEvent routedEvent, RoutedEventArgs e)
        {
            foreach (var pair in handledTooHandlers.ToList())
                if (pair.Key == routedEvent)
                    pair.Value.DynamicInvoke(this, e);
        }

        internal void RaiseGotFocus(RoutedEventArgs e) => GotFocus?.Invoke(this, e);
        internal void RaiseLostFocus(RoutedEventArgs e) => LostFocus?.Invoke(this, e);
    }

    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name) { Name = name; }
        internal string Name { get; }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).DataContextChangedInternal?.Invoke(d, EventArgs.Empty)));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null, (d, e) => { if (!(d is Controls.Control)) ((Style)e.NewValue)?.ApplyTo((FrameworkElement)d); }));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty CursorProperty = DependencyProperty.Register("Cursor", typeof(Cursor), typeof(FrameworkElement), null);

        static FrameworkElement()
        {
            DataContextProperty.Inherits = true;
        }

        ResourceDictionary resources;
        internal Dictionary<string, object> nameScope;
        Size lastSize;

        public object DataContext { get => GetValue(DataContextProperty); set => SetValue(DataContextProperty, value); }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        public double MinWidth { get => (double)GetValue(MinWidthProperty); set => SetValue(MinWidthProperty, value); }
        public double MinHeight { get => (double)GetValue(MinHeightProperty); set => SetValue(MinHeightProperty, value); }
        public double MaxWidth { get => (double)GetValue(MaxWidthProperty); set => SetValue(MaxWidthProperty, value); }
        public double MaxHeight { get => (double)GetValue(MaxHeightProperty); set => SetValue(MaxHeightProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public HorizontalAlignment HorizontalAlignment { get => (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); set => SetValue(HorizontalAlignmentProperty, value); }
        public VerticalAlignment VerticalAlignment { get => (VerticalAlignment)GetValue(VerticalAlignmentProperty); set => SetValue(VerticalAlignmentProperty, value); }
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
        public object Tag { get => GetValue(TagProperty); set => SetValue(TagProperty, value); }
        public Cursor Cursor { get => (Cursor)GetValue(CursorProperty); set => SetValue(CursorProperty, value); }

        public DependencyObject Parent => parent;

        public ResourceDictionary Resources
        {
            get => resources ??= new ResourceDictionary();
            set => resources = value;
        }

        /// <summary>The size the element was given: its Width and Height where set, else what the host set.</summary>
        public double ActualWidth => !double.IsNaN(Width) ? Width : RenderSize.Width;
        /// <summary>
        /// Like ActualWidth, this returns Height as soon as it is set, even before any layout. In
        /// Silverlight both stay 0 until the element is laid out, and they then hold the laid-out
        /// size, which can differ from Width and Height.
        /// </summary>
        public double ActualHeight => !double.IsNaN(Height) ? Height : RenderSize.Height;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;

        /// <summary>Raised when the effective DataContext changes (stand-in hook for bindings).</summary>
        internal event EventHandler DataContextChangedInternal;

        /// <summary>Raised when the element gets or loses its parent (stand-in hook for bindings).</summary>
        internal event EventHandler ParentChangedInternal;

        internal override void OnParentChanged()
        {
            base.OnParentChanged();
            ParentChangedInternal?.Invoke(this, EventArgs.Empty);
        }

        internal override void OnJoinedLiveTree()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal override void OnLeftLiveTree()
        {
            Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>Gives the element a size, as a layout pass would, raising SizeChanged.</summary>
        internal override Size ArrangeCore(Rect finalRect)
        {
            // Only the width and height of finalRect are kept. Its position, Margin, the
            // alignments and the Min and Max limits are not applied, unlike Silverlight, which
            // places the element at the rect's position within those limits.
            var size = new Size(finalRect.Width, finalRect.Height);
            Size old = lastSize;
            lastSize = size;
            RenderSize = size;
            ArrangeOverride(size);
            if (old != size)
                SizeChanged?.Invoke(this, new SizeChangedEventArgs(old, size) { OriginalSource = this });
            // Here LayoutUpdated fires only on the element being arranged, once per Arrange call.
            // In Silverlight, every LayoutUpdated handler in the tree is raised after any layout
            // pass.
            LayoutUpdated?.Invoke(this, EventArgs.Empty);
            return size;
        }

        internal override Size MeasureCore(Size availableSize) => MeasureOverride(availableSize);

        /// <summary>
        /// Unlike Silverlight's base MeasureOverride, which returns a zero size, this measures each
        /// tree child with the full availableSize and takes the largest width and height. Width and
        /// Height replace those where they are set, and Margin and the Min and Max limits are
        /// ignored.
        /// </summary>
        protected virtual Size MeasureOverride(Size availableSize)
        {
            double w = 0, h = 0;
            foreach (UIElement child in TreeChildren())
            {
                child.Measure(availableSize);
                w = Math.Max(w, child.DesiredSize.Width);
                h = Math.Max(h, child.DesiredSize.Height);
            }
            if (!double.IsNaN(Width)) w = Width;
            if (!double.IsNaN(Height)) h = Height;
            return new Size(w, h);
        }

        /// <summary>
        /// Arranges every tree child at the origin with the whole finalSize, unlike Silverlight's
        /// base ArrangeOverride, which arranges no children and leaves that to panels and controls.
        /// </summary>
        protected virtual Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in TreeChildren())
                child.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            return finalSize;
        }

        public virtual void OnApplyTemplate() { }

        /// <summary>Finds a named element in this element's name scope (XAML or template).</summary>
        public object FindName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // Walks up to the nearest element that owns a name scope and returns at once on a hit
            // there. On a miss, or when no scope exists, it falls back to searching this element's
            // own subtree by the Name property. Silverlight has no such fallback: there, a name
            // set in code after loading is not in any scope, and FindName returns null for it.
            for (DependencyObject scope = this; scope != null; scope = (scope as UIElement)?.parent)
            {
                if (scope is FrameworkElement fe && fe.nameScope != null)
                {
                    if (fe.nameScope.TryGetValue(name, out object found))
                        return found;
                    break;
                }
            }
            return FindInSubtree(this, name);
        }

        static object FindInSubtree(UIElement element, string name)
        {
            if (element is FrameworkElement fe && fe.Name == name)
                return fe;
            foreach (UIElement child in element.TreeChildren())
            {
                // A template or a loaded XAML file below keeps its names to itself.
                if (child is FrameworkElement scope && scope.nameScope != null)
                    continue;
                object found = FindInSubtree(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Registers a name in the name scope that this element owns.</summary>
        internal void RegisterScopedName(string name, object element)
        {
            (nameScope ??= new Dictionary<string, object>())[name] = element;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            var expression = new BindingExpression(this, dp, binding);
            SetBindingExpression(dp, expression);
            expression.Attach();
            return expression;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp) => base.GetBindingExpression(dp);

        /// <summary>Looks a resource up here, in the ancestors and then in the application.</summary>
        internal object FindResource(object key)
        {
            for (DependencyObject d = this; d != null; d = (d as UIElement)?.parent)
                if (d is FrameworkElement fe && fe.resources != null && fe.resources.Contains(key))
                    return fe.resources[key];
            var app = Application.Current;
            return app != null && app.Resources.Contains(key) ? app.Resources[key] : null;
        }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
        internal object Source { get; set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
}
