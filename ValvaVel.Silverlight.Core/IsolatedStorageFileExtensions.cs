using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// Keeps objects as XML files in isolated storage, written and read with XmlSerializer.
    /// </summary>
    public static class IsolatedStorageFileExtensions
    {
        /// <summary>
        /// Writes obj to path, replacing the file if it exists. The folder must exist.
        /// </summary>
        public static void XmlSerialize<T>(this IsolatedStorageFile store, string path, T obj)
        {
            using (Stream stream = store.OpenFile(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }

        /// <summary>
        /// Reads path back; a missing or unreadable file gives default(T) (null for classes).
        /// </summary>
        public static T XmlDeserialize<T>(this IsolatedStorageFile store, string path)
        {
            return XmlDeserialize(store, path, default(T));
        }

        /// <summary>
        /// Reads path back; a missing or unreadable file gives defaultValue.
        /// </summary>
        public static T XmlDeserialize<T>(this IsolatedStorageFile store, string path, T defaultValue)
        {
            try
            {
                if (!store.FileExists(path))
                    return defaultValue;

                using (Stream stream = store.OpenFile(path, FileMode.Open, FileAccess.Read))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer wraps malformed or foreign XML in an InvalidOperationException.
                return defaultValue;
            }
            catch (IsolatedStorageException)
            {
                return defaultValue;
            }
            catch (IOException)
            {
                return defaultValue;
            }
        }
    }
}
