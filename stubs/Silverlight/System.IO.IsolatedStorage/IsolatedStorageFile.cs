// Stand-in for Silverlight's isolated storage (System.IO.IsolatedStorage): the site and application
// stores as folders under StoreRoot, which the host program names, so that files last from one start to
// the next. It takes the place of .NET's own (whose GetUserStoreForSite throws): Silverlight.targets
// drops .NET's System.IO.IsolatedStorage reference from the projects that use this stand-in.
#pragma warning disable CS0436 // in the stand-in's own build these take the place of .NET's types of the same names
using System.Linq;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageException : Exception
    {
        public IsolatedStorageException() : base("Operation not permitted.") { }
        public IsolatedStorageException(string message) : base(message) { }
        public IsolatedStorageException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class IsolatedStorageFile : IDisposable
    {
        readonly string root;
        bool disposed;

        IsolatedStorageFile(string scope)
        {
            root = Path.GetFullPath(Path.Combine(StoreRoot, scope));
            try
            {
                Directory.CreateDirectory(root);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new IsolatedStorageException("Unable to create the store.", ex);
            }
        }

        /// <summary>Stand-in only: the folder that holds the stores (the host program sets it).</summary>
        public static string StoreRoot { get; set; } = Path.Combine(Path.GetTempPath(), "SilverlightIsolatedStorage");

        /// <summary>The store shared by the applications of the site.</summary>
        public static IsolatedStorageFile GetUserStoreForSite() => new IsolatedStorageFile("site");

        /// <summary>The store of this application.</summary>
        public static IsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile("application");

        public bool FileExists(string path) => File.Exists(Resolve(path));

        public bool DirectoryExists(string path) => Directory.Exists(Resolve(path));

        public void CreateDirectory(string dir) => Guard(() => Directory.CreateDirectory(Resolve(dir)), "Unable to create directory.");

        public void DeleteFile(string file)
        {
            string full = Resolve(file);
            if (!File.Exists(full))
                throw new IsolatedStorageException("Unable to delete file.");
            Guard(() => File.Delete(full), "Unable to delete file.");
        }

        /// <summary>The names (without folder) of the files that match a pattern such as "dir/*.xml".</summary>
        public string[] GetFileNames(string searchPattern)
        {
            if (searchPattern == null)
                throw new ArgumentNullException(nameof(searchPattern));
            string normal = searchPattern.Replace('\\', '/');
            int slash = normal.LastIndexOf('/');
            string dir = Resolve(slash < 0 ? string.Empty : normal.Substring(0, slash));
            string pattern = slash < 0 ? normal : normal.Substring(slash + 1);
            if (!Directory.Exists(dir))
                return new string[0];
            return Directory.GetFiles(dir, pattern.Length == 0 ? "*" : pattern).Select(Path.GetFileName).ToArray();
        }

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode) => new IsolatedStorageFileStream(path, mode, this);

        public IsolatedStorageFileStream OpenFile(string path, FileMode mode, FileAccess access) => new IsolatedStorageFileStream(path, mode, access, this);

        public IsolatedStorageFileStream CreateFile(string path) => new IsolatedStorageFileStream(path, FileMode.Create, this);

        public void Dispose() => disposed = true;

        /// <summary>The file system path of a store path; paths that leave the store are refused.</summary>
        internal string Resolve(string path)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(IsolatedStorageFile));
            if (path == null)
                throw new ArgumentNullException(nameof(path));
            string full = Path.GetFullPath(Path.Combine(root, path.Replace('\\', '/').TrimStart('/')));
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                throw new IsolatedStorageException("Operation not permitted: the path leaves the store.");
            return full;
        }

        static void Guard(Action action, string message)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw new IsolatedStorageException(message, ex);
            }
        }
    }

    public class IsolatedStorageFileStream : FileStream
    {
        public IsolatedStorageFileStream(string path, FileMode mode, IsolatedStorageFile isf)
            : this(path, mode, mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite, isf) { }

        public IsolatedStorageFileStream(string path, FileMode mode, FileAccess access, IsolatedStorageFile isf)
            : base(Check(path, mode, isf), mode, access, FileShare.Read) { }

        /// <summary>Refuses, as Silverlight does, to open a missing file or a file in a missing folder.</summary>
        static string Check(string path, FileMode mode, IsolatedStorageFile isf)
        {
            if (isf == null)
                throw new ArgumentNullException(nameof(isf));
            string full = isf.Resolve(path);
            if (!Directory.Exists(Path.GetDirectoryName(full)))
                throw new IsolatedStorageException("Operation not permitted on IsolatedStorageFileStream: the folder does not exist.");
            if ((mode == FileMode.Open || mode == FileMode.Truncate) && !File.Exists(full))
                throw new IsolatedStorageException("Operation not permitted on IsolatedStorageFileStream: the file does not exist.");
            return full;
        }
    }
}
