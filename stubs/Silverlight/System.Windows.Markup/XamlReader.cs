// Stand-in for Silverlight's XamlReader (System.Windows.Markup): builds the objects of a XAML text
// (see XamlLoader); the root gets its own name scope, so FindName on it finds the text's x:Names.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object Load(string xaml)
        {
            if (xaml == null) throw new ArgumentNullException(nameof(xaml));
            return XamlLoader.Load(xaml, Assembly.GetCallingAssembly());
        }
    }
}
