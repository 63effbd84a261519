// Stand-in for Silverlight's default-style look-up (System.Windows.Markup): a control's DefaultStyleKey
// (its type) finds the Style for that type in the embedded themes/generic.xaml of the type's assembly,
// which is loaded once per assembly.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Windows.Markup
{
    internal static class Themes
    {
        static readonly Dictionary<Assembly, ResourceDictionary> themes = new Dictionary<Assembly, ResourceDictionary>();

        internal static Style FindDefaultStyle(object key)
        {
            if (!(key is Type type))
                return null;
            ResourceDictionary theme = ThemeOf(type.Assembly);
            if (theme == null)
                return null;
            return theme[type] as Style ?? theme.Values.OfType<Style>().FirstOrDefault(s => s.TargetType == type);
        }

        static ResourceDictionary ThemeOf(Assembly assembly)
        {
            lock (themes)
            {
                if (themes.TryGetValue(assembly, out ResourceDictionary theme))
                    return theme;
                themes[assembly] = null;
                string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(";component/themes/generic.xaml", StringComparison.OrdinalIgnoreCase));
                if (name == null)
                    return null;
                using (Stream stream = assembly.GetManifestResourceStream(name))
                    theme = XamlLoader.LoadResource(stream, name, assembly) as ResourceDictionary
                        ?? throw new InvalidOperationException(name + ": the theme's root must be a ResourceDictionary.");
                return themes[assembly] = theme;
            }
        }
    }
}
