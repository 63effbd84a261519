// Stand-in for Silverlight's PropertyPath (System.Windows): the path of a binding or of an animation's
// target property, given as text ("Options.Volume", "(UIElement.Opacity)") or as a dependency property.
namespace System.Windows
{
    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path)
        {
            Path = path ?? string.Empty;
        }

        public PropertyPath(DependencyProperty property)
        {
            Property = property ?? throw new ArgumentNullException(nameof(property));
            Path = property.Name;
        }

        public string Path { get; private set; }

        /// <summary>The property itself, where the path was made from one.</summary>
        internal DependencyProperty Property { get; private set; }

        public override string ToString() => Path;
    }
}
