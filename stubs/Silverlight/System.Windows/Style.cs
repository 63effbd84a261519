// Stand-in for Silverlight's styles and templates (System.Windows, System.Windows.Controls): a style
// sets its setters' values where the element holds none of its own; a template builds a new element
// tree (with its own name scope) each time a control applies it.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows
{
    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        public Style() { }

        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; } = new SetterBaseCollection();

        internal void ApplyTo(FrameworkElement element)
        {
            BasedOn?.ApplyTo(element);
            foreach (SetterBase setterBase in Setters)
                if (setterBase is Setter setter && setter.Property != null && element.ReadLocalValue(setter.Property) == DependencyProperty.UnsetValue)
                    element.SetValue(setter.Property, setter.Value);
        }
    }

    public abstract class SetterBase : DependencyObject { }

    public sealed class Setter : SetterBase
    {
        public Setter() { }

        public Setter(DependencyProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public DependencyProperty Property { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase> { }

    public abstract class FrameworkTemplate : DependencyObject
    {
        /// <summary>Builds the template's tree for the element that applies it (set by the XAML reader).</summary>
        internal Func<FrameworkElement, UIElement> Factory { get; set; }

        internal UIElement LoadContent(FrameworkElement templatedParent) => Factory?.Invoke(templatedParent);
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() => LoadContent(null);
    }
}

namespace System.Windows.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }
}

namespace System.Windows.Markup
{
    /// <summary>Names the property that a XAML element's children go into.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }

        public string Name { get; }
    }
}
