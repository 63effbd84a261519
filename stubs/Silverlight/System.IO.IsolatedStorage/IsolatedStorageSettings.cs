// Stand-in for Silverlight's IsolatedStorageSettings (System.IO.IsolatedStorage): a dictionary kept in
// the site store's "__LocalSettings" file. It is read on first use in a start of the application and
// written by Save, and when the application exits, as Silverlight does.
#pragma warning disable CS0436 // in the stand-in's own build these take the place of .NET's types of the same names
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__LocalSettings";
        static readonly object gate = new object();
        static IsolatedStorageSettings siteSettings;

        readonly Func<IsolatedStorageFile> openStore;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        IsolatedStorageSettings(Func<IsolatedStorageFile> openStore)
        {
            this.openStore = openStore;
            Load();
        }

        /// <summary>The settings shared by the applications of the site.</summary>
        public static IsolatedStorageSettings SiteSettings
        {
            get
            {
                lock (gate)
                    return siteSettings ??= new IsolatedStorageSettings(IsolatedStorageFile.GetUserStoreForSite);
            }
        }

        /// <summary>Throws KeyNotFoundException for a key that holds no value.</summary>
        public object this[string key]
        {
            get => values[key ?? throw new ArgumentNullException(nameof(key))];
            set => values[key ?? throw new ArgumentNullException(nameof(key))] = value;
        }

        public bool Contains(string key) => values.ContainsKey(key ?? throw new ArgumentNullException(nameof(key)));

        public bool TryGetValue<T>(string key, out T value)
        {
            if (values.TryGetValue(key ?? throw new ArgumentNullException(nameof(key)), out object found) && found is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        public bool Remove(string key) => values.Remove(key ?? throw new ArgumentNullException(nameof(key)));

        /// <summary>Writes the settings to the store: per key the value's type and its data-contract XML.</summary>
        public void Save()
        {
            using (IsolatedStorageFile store = openStore())
            using (Stream stream = store.OpenFile(FileName, FileMode.Create))
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Settings");
                foreach (var pair in values)
                {
                    writer.WriteStartElement("Setting");
                    writer.WriteAttributeString("Key", pair.Key);
                    if (pair.Value != null)
                    {
                        Type type = pair.Value.GetType();
                        writer.WriteAttributeString("Type", type.AssemblyQualifiedName);
                        new DataContractSerializer(type).WriteObject(writer, pair.Value);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        void Load()
        {
            using (IsolatedStorageFile store = openStore())
            {
                if (!store.FileExists(FileName))
                    return;
                using (Stream stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true }))
                {
                    reader.MoveToContent();
                    if (reader.IsEmptyElement)
                        return;
                    reader.ReadStartElement("Settings");
                    while (reader.IsStartElement("Setting"))
                    {
                        string key = reader.GetAttribute("Key");
                        string typeName = reader.GetAttribute("Type");
                        if (reader.IsEmptyElement)
                        {
                            reader.Read();
                            values[key] = null;
                            continue;
                        }
                        reader.ReadStartElement("Setting");
                        // A value whose type is no longer there (a removed assembly) is dropped.
                        Type type = typeName == null ? null : Type.GetType(typeName, false);
                        if (type != null)
                            values[key] = new DataContractSerializer(type).ReadObject(reader);
                        else
                            while (reader.NodeType != XmlNodeType.EndElement)
                                reader.Skip();
                        reader.ReadEndElement();
                    }
                }
            }
        }

        /// <summary>Saves the settings read in this start (the application exits).</summary>
        internal static void SaveLoaded()
        {
            lock (gate)
                siteSettings?.Save();
        }

        /// <summary>Forgets the settings read in this start, so the next start reads them from the store again.</summary>
        internal static void DropLoaded()
        {
            lock (gate)
                siteSettings = null;
        }
    }
}
