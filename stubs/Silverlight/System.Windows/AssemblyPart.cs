// Stand-in for Silverlight's AssemblyPart (System.Windows): loads an assembly of an application
// package from its bytes into the one load context; an assembly of the same name that is already
// loaded is returned instead, and assemblies loaded this way resolve each other's references.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.Loader;

namespace System.Windows
{
    public sealed class AssemblyPart : DependencyObject
    {
        static readonly Dictionary<string, Assembly> loadedParts = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        static AssemblyPart()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                lock (loadedParts)
                    return loadedParts.TryGetValue(name.Name, out Assembly assembly) ? assembly : null;
            };
        }

        /// <summary>The path of the assembly inside the package (AppManifest.xaml's Source).</summary>
        public string Source { get; set; }

        public Assembly Load(Stream assemblyStream)
        {
            if (assemblyStream == null)
                throw new ArgumentNullException(nameof(assemblyStream));
            var bytes = new MemoryStream();
            assemblyStream.CopyTo(bytes);

            bytes.Position = 0;
            AssemblyName name;
            using (var pe = new PEReader(bytes, PEStreamOptions.LeaveOpen))
                name = pe.GetMetadataReader().GetAssemblyDefinition().GetAssemblyName();

            lock (loadedParts)
            {
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
                    ?? LoadFromProgram(name);
                if (assembly == null)
                {
                    bytes.Position = 0;
                    assembly = AssemblyLoadContext.Default.LoadFromStream(bytes);
                }
                loadedParts[name.Name] = assembly;
                return assembly;
            }
        }

        /// <summary>The program's own copy, when it ships the same assembly (a test that references the application).</summary>
        static Assembly LoadFromProgram(AssemblyName name)
        {
            try
            {
                return AssemblyLoadContext.Default.LoadFromAssemblyName(new AssemblyName(name.Name));
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }
    }
}
