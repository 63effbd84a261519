/*
 * Downloads a XAP package asynchronously, loads every AssemblyPart listed in its AppManifest.xaml
 * into AssemblyDictionary, then raises XapLoaded. Callers subscribe to XapLoaded before calling
 * Load. Once the event arrives with no Error, they use CreateInstance or GetType with a manifest
 * Source name as the key. AssemblyDictionary is the only state and is shared by every Load on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Resources;
using System.Xml;

namespace ValvaVel.Torrotec.SilverlightPlayer.Interop
{
    public class XapLoader
    {
        #region Events

        /// <summary>
        /// Backing delegate that the explicit add and remove accessors forward to.
        /// </summary>
        EventHandler<XapLoaderEventArgs> XapLoadedEvent;
        public event EventHandler<XapLoaderEventArgs> XapLoaded
        {
            add { XapLoadedEvent += value; }
            remove { XapLoadedEvent -= value; }
        }

        #endregion Events

        #region Properties

        /// <summary>
        /// Keys are the Source text exactly as written in the manifest, so a part with Source
        /// "Player.dll" is stored under "Player.dll".
        /// </summary>
        public Dictionary<string, Assembly> AssemblyDictionary { get; set; }

        #endregion Properties

        #region Constructor

        public XapLoader()
        {
            AssemblyDictionary = new Dictionary<string, Assembly>();
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Returns at once; results and errors arrive only through XapLoaded.
        /// </summary>
        public void Load(Uri xapUri)
        {
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
            wc.OpenReadAsync(xapUri);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// A failed or cancelled download loads nothing; XapLoaded is raised all the same, with the
        /// download's error.
        /// </summary>
        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled)
            {
                LoadManifestAssemblies(e.Result);
            }
            // Raised after loading, so handlers already see the filled dictionary.
            RaiseXapLoadedEvent(e.Error);
        }

        void LoadManifestAssemblies(Stream xapStream)
        {
            // Reads the manifest out of the package that was just downloaded.
            StreamResourceInfo sri = Application.GetResourceStream(new StreamResourceInfo(xapStream, null), new Uri("AppManifest.xaml", UriKind.Relative));
            string result = new StreamReader(sri.Stream).ReadToEnd();
            XmlReader reader = XmlReader.Create(new StringReader(result));
            while (reader.Read())
            {
                if (reader.IsStartElement("AssemblyPart"))
                {
                    reader.MoveToAttribute("Source");
                    // Leaves reader.Value holding the Source text, which is used both to find the
                    // DLL and as the dictionary key.
                    reader.ReadAttributeValue();
                    // Each part is looked up in the same package stream.
                    var zipStream = new StreamResourceInfo(xapStream, "application/binary");
                    StreamResourceInfo dllStream = Application.GetResourceStream(zipStream, new Uri(reader.Value, UriKind.Relative));
                    var assemblyPart = new AssemblyPart();
                    var assembly = assemblyPart.Load(dllStream.Stream);
                    // Add throws for a Source name that is already present, which ends loading
                    // before XapLoaded is raised.
                    AssemblyDictionary.Add(reader.Value, assembly);
                }
            }
        }

        void RaiseXapLoadedEvent(Exception error)
        {
            //Raise event
            if (XapLoadedEvent != null)
            {
                XapLoadedEvent(this, new XapLoaderEventArgs(this) { Error = error });
            }
        }

        /// <summary>
        /// Creates an instance of the specified type in the specified loaded assembly
        /// </summary>
        /// <param name="assemblyName">the assembly name</param>
        /// <param name="typeName">the type name</param>
        /// <returns></returns>
        public object CreateInstance(string assemblyName, string typeName)
        {
            // Throws KeyNotFoundException for a name that was never loaded.
            Assembly assembly = AssemblyDictionary[assemblyName];
            // Uses the type's parameterless constructor and returns null if the type is not found.
            return assembly.CreateInstance(typeName);
        }

        public Type GetType(string assemblyName, string typeName)
        {
            Assembly assembly = AssemblyDictionary[assemblyName];
            // Returns null if the assembly has no type with that name.
            return assembly.GetType(typeName);
        }

        #endregion Private methods
    }
}
