// Stand-in for the type and resource look-ups of Silverlight's XAML parser (System.Windows.Markup):
// XML namespaces to CLR types (the presentation namespace to the stand-in's System.Windows.* types,
// "clr-namespace:NS;assembly=Asm" to that assembly's types), and component URIs
// ("/Assembly;component/path.xaml") to the resources that Silverlight.targets embeds under that name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Windows.Markup
{
    internal static class XamlTypes
    {
        internal const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string ClientNs = "http://schemas.microsoft.com/client/2007";
        const string InteractivityNs = "http://schemas.microsoft.com/expression/2010/interactivity";
        const string InteractionsNs = "http://schemas.microsoft.com/expression/2010/interactions";

        static Dictionary<string, Type> presentation;
        static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        /// <summary>A type of the presentation namespace by its name ("Grid"), or null.</summary>
        internal static Type ResolvePresentation(string name) => Resolve(PresentationNs, name, null);

        /// <summary>The type that an XML namespace and local name stand for, or null.</summary>
        internal static Type Resolve(string ns, string name, Assembly localAssembly)
        {
            string key = ns + "|" + name + "|" + localAssembly?.FullName;
            lock (cache)
            {
                if (cache.TryGetValue(key, out Type found))
                    return found;
                found = ResolveCore(ns, name, localAssembly);
                if (found != null)
                    cache[key] = found;
                return found;
            }
        }

        static Type ResolveCore(string ns, string name, Assembly localAssembly)
        {
            if (ns.StartsWith("clr-namespace:"))
            {
                string clrNs = null, assemblyName = null;
                foreach (string part in ns.Substring("clr-namespace:".Length).Split(';'))
                {
                    if (part.Trim().StartsWith("assembly=")) assemblyName = part.Trim().Substring("assembly=".Length);
                    else if (clrNs == null) clrNs = part.Trim();
                }
                string fullName = clrNs + "." + name;
                if (string.IsNullOrEmpty(assemblyName))
                    return localAssembly?.GetType(fullName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
                return FindAssembly(assemblyName)?.GetType(fullName);
            }
            string root = ns == InteractivityNs ? "System.Windows.Interactivity"
                        : ns == InteractionsNs ? "Microsoft.Expression.Interactivity"
                        : ns == PresentationNs || ns == ClientNs || ns.Length == 0 ? "System.Windows"
                        : null;
            if (root == null)
                return null;
            if (presentation == null)
            {
                presentation = new Dictionary<string, Type>();
                foreach (Type type in typeof(DependencyObject).Assembly.GetExportedTypes().OrderBy(t => t.Namespace, StringComparer.Ordinal))
                    foreach (string r in new[] { "System.Windows", "System.Windows.Interactivity", "Microsoft.Expression.Interactivity" })
                        if (type.Namespace == r || type.Namespace.StartsWith(r + ".", StringComparison.Ordinal))
                            presentation.TryAdd(r + "|" + type.Name, type);
            }
            return presentation.TryGetValue(root + "|" + name, out Type result) ? result : null;
        }

        internal static Assembly FindAssembly(string name)
        {
            if (name == "mscorlib" || name == "System.Runtime")
                return typeof(object).Assembly;
            Assembly found = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                return found;
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens a component resource: "/Assembly;component/path/file.xaml" (the LogicalName that
        /// Silverlight.targets gives), or a path without assembly, in <paramref name="defaultAssembly"/>.
        /// The match ignores case, as Silverlight's does. Null when there is no such resource.
        /// </summary>
        internal static Stream OpenComponentResource(Uri uri, Assembly defaultAssembly)
        {
            string text = uri.IsAbsoluteUri ? uri.AbsolutePath : uri.OriginalString;
            text = text.Replace('\\', '/').TrimStart('/');
            Assembly assembly = defaultAssembly;
            string path = text;
            int marker = text.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (marker >= 0)
            {
                string assemblyName = text.Substring(0, marker);
                path = text.Substring(marker + ";component/".Length);
                assembly = defaultAssembly != null && string.Equals(defaultAssembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase)
                    ? defaultAssembly : FindAssembly(assemblyName);
            }
            if (assembly == null)
                return null;
            string wanted = "/" + assembly.GetName().Name + ";component/" + path;
            // Each component is looked up as a manifest resource of its own, named by its path. An
            // assembly built by Silverlight's own tools keeps its components inside one
            // .g.resources resource, and this lookup does not open that resource.
            string resource = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, wanted, StringComparison.OrdinalIgnoreCase));
            return resource == null ? null : assembly.GetManifestResourceStream(resource);
        }
    }
}
