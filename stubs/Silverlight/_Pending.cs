// Stand-in placeholders: each type here is moved to its own file, written for real, by its owner.
using System.Collections.Generic;

namespace System.Windows
{
    public struct Point { public Point(double x, double y) { X = x; Y = y; } public double X { get; set; } public double Y { get; set; } }
    public struct Size { public Size(double w, double h) { Width = w; Height = h; } public double Width { get; set; } public double Height { get; set; } public static bool operator ==(Size a, Size b) => a.Width == b.Width && a.Height == b.Height; public static bool operator !=(Size a, Size b) => !(a == b); public override bool Equals(object o) => o is Size s && s == this; public override int GetHashCode() => 0; }
    public struct Rect { public Rect(double x, double y, double w, double h) { X = x; Y = y; Width = w; Height = h; } public double X { get; set; } public double Y { get; set; } public double Width { get; set; } public double Height { get; set; } }
    public struct Thickness { }
    public struct CornerRadius { }
    public struct FontWeight { }
    public class ResourceDictionary : DependencyObject { readonly Dictionary<object, object> d = new Dictionary<object, object>(); public bool Contains(object k) => d.ContainsKey(k); public object this[object k] { get => d[k]; set => d[k] = value; } }
    public class Application { public static Application Current { get; set; } public ResourceDictionary Resources { get; } = new ResourceDictionary(); }
}
namespace System.Windows.Media
{
    public abstract class Brush : DependencyObject { }
    public abstract class GeneralTransform : DependencyObject { }
    public abstract class Transform : GeneralTransform { }
    public sealed class MatrixTransform : Transform { }
    public abstract class Projection : DependencyObject { }
    public abstract class Geometry : DependencyObject { }
    public class FontFamily { }
}
namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs { public bool Handled { get; set; } }
    public class MouseButtonEventArgs : MouseEventArgs { }
    public class MouseWheelEventArgs : MouseEventArgs { }
    public class KeyEventArgs : RoutedEventArgs { public bool Handled { get; set; } }
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public sealed class Cursor { }
    public static class FocusManager { internal static void SetFocus(System.Windows.Controls.Control c) { } }
}
namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }
    public class Binding { public BindingMode Mode { get; set; } }
    public class BindingExpression
    {
        internal BindingExpression(FrameworkElement target, DependencyProperty dp, Binding binding) { Mode = binding.Mode; }
        internal BindingMode Mode { get; }
        internal bool IsUpdatingTarget { get; }
        internal void UpdateSource(object value) { }
        internal void Attach() { }
        internal void Detach() { }
    }
}
namespace System.Windows.Markup
{
    internal static class ValueConverter { internal static object ConvertTo(object value, Type type) => value; }
    internal static class Themes { internal static Style FindDefaultStyle(object key) => null; }
}
