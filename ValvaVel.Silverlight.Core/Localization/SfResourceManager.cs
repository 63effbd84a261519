/*
 * Loads localized strings from per-culture XML files and keeps one shared manager per module name.
 * A lookup resolves the requested culture, loading its file on first use and falling back to en-US
 * when that file could not be loaded. It then reads a dictionary keyed by culture and resource
 * name. Each culture's file is attempted at most once per manager, whether or not it loads, and
 * all resolution and lookup run under one per-instance lock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Xml.Linq;

namespace ValvaVel.Silverlight.Core.Localization
{
  public class SfResourceManager
  {
    #region Fields

    /// <summary>
    /// Dictionary keys join culture and resource name, so culture fr-FR and resource Title give the
    /// key fr-FR_Title.
    /// </summary>
    const string resourceKeyFormat = "{0}_{1}";    
    const string defaultCultureName = "en-US";

    /// <summary>
    /// Shared across all callers and guarded by instancesLock; entries are never removed.
    /// </summary>
    static Dictionary<string, SfResourceManager> instances = new Dictionary<string, SfResourceManager>();
    static object instancesLock = new object();

    /// <summary>
    /// Per instance. It serialises file loads so that each culture is read at most once, and
    /// guards the lists and the dictionary.
    /// </summary>
    object cultureLoadLock = new object();
    /// <summary>
    /// Cultures whose file loaded; every entry here was added to attemptedCultures first.
    /// </summary>
    List<string> loadedCultures;
    /// <summary>
    /// Cultures whose load was tried, whether or not it succeeded; a culture listed here is never
    /// reloaded.
    /// </summary>
    List<string> attemptedCultures;
    Dictionary<string, string> resourceDictionary;
    string moduleName;

    static CultureInfo defaultCulture;
    static CultureInfo cultureOverride;

    #endregion Fields

    #region Constructors

    SfResourceManager(string moduleName)
    {
      this.loadedCultures = new List<string>();
      this.attemptedCultures = new List<string>();
      this.resourceDictionary = new Dictionary<string, string>();
      this.moduleName = moduleName;
    }

    /// <summary>
    /// Creates the manager for a module on first request and returns that same instance afterwards;
    /// a null module name throws from the dictionary.
    /// </summary>
    public static SfResourceManager GetInstance(string moduleName)
    {
      lock (instancesLock)
      {
        if (!instances.ContainsKey(moduleName))
        {
          instances.Add(moduleName, new SfResourceManager(moduleName));
        }

        return instances[moduleName];
      }  
    }

    #endregion Constructors

    #region Properties

    static string LocalizationFolder
    {
      get { return "Localization"; }
    }

    public static CultureInfo DefaultCulture
    {
      get
      {
        if (defaultCulture == null)
        {
          defaultCulture = new CultureInfo(defaultCultureName);
        }

        return defaultCulture;
      }
    }

    public static CultureInfo CurrentUICulture
    {
      get
      {
        if (cultureOverride != null)
        {
          return cultureOverride;
        }

        // Without an override, the culture comes from whichever thread calls this.
        return Thread.CurrentThread.CurrentUICulture;
      }
    }

    #endregion Properties

    #region Methods

    public static void SetApplicationCulture(CultureInfo overrideCulture)
    {
      cultureOverride = overrideCulture;
    }

    public static void SetApplicationCulture(string cultureOverrideName)
    {
      cultureOverride = new CultureInfo(cultureOverrideName);
    }

    public string LoadResourceString(string resourceName)
    {
      // The culture name comes from CultureInfo.ToString, for example en-US.
      return this.LoadResourceString(CurrentUICulture.ToString(), resourceName);
    }

    public string LoadResourceString(string culture, string resourceName)
    {
      lock (cultureLoadLock)
      {
        culture = this.ResolveCultureName(culture);

        string localizedString;
        if (!resourceDictionary.TryGetValue(string.Format(resourceKeyFormat, culture, resourceName), out localizedString))
        {
          // A missing key yields a marker string rather than null or an exception. For example,
          // Title requested for fr-FR that resolved to en-US with no entry returns "Title en-US
          // resource missing".
          localizedString = String.Format("{0} {1} resource missing", resourceName, culture);
        }

        return localizedString;
      }
    }

    public bool IsLoadResourceStringDefined(string resourceName)
    {
      return this.IsLoadResourceStringDefined(CurrentUICulture.ToString(), resourceName);
    }

    public bool IsLoadResourceStringDefined(string culture, string resourceName)
    {
      lock (cultureLoadLock)
      {
        culture = this.ResolveCultureName(culture);

        return resourceDictionary.ContainsKey(string.Format(resourceKeyFormat, culture, resourceName));
      }
    }

    string ResolveCultureName(string cultureName)
    {
      // Callers hold cultureLoadLock, so a culture that another thread is loading is waited for,
      // and the lists and the dictionary are not read while it writes them.
      if (!WasCultureLoadAttempted(cultureName))
      {
        LoadCultureResources(cultureName);
      }

      // After a failed load the requested name is not used. A failed fr-FR recurses once to en-US,
      // and a failed en-US returns en-US anyway, so lookups miss and produce the marker string.
      if (IsCultureLoaded(cultureName))
      {
        return cultureName;
      }
      else if (cultureName.Equals(defaultCultureName, StringComparison.InvariantCultureIgnoreCase))
      {
        // default culture resources are missing; stop falling back
        return defaultCultureName;
      }
      else
      {
        // try to use the default culture
        return this.ResolveCultureName(defaultCultureName);
      }
    }

    void LoadCultureResources(string cultureName)
    {
      // double check locking pattern was not catching all double load cases so switched to a full lock
      lock (cultureLoadLock)
      {
        if (WasCultureLoadAttempted(cultureName))
        {
          return;
        }

        // track that we've attempted to load a culture's resources so we do not retry on failure
        this.attemptedCultures.Add(cultureName);

        // load resource file from Localization/CULTURE/moduleName.resource.xml
        string resourceFile = GetCultureResourceFilePath(cultureName);
        // The culture counts as loaded only if its file parsed; on failure it stays in the
        // attempted list and is never retried.
        if (this.LoadResourceXmlFile(cultureName, resourceFile))
        {
          this.loadedCultures.Add(cultureName);
        }
      }      
    }
    
    bool IsCultureLoaded(string cultureName)
    {
      return this.loadedCultures.Contains(cultureName);
    }

    bool WasCultureLoadAttempted(string cultureName)
    {
      return this.attemptedCultures.Contains(cultureName);
    }

    string GetCultureResourceFilePath(string cultureName)
    {
      // For module Shell and culture de-DE the path is Localization/de-DE/Shell.resource.xml, a
      // relative path passed to XDocument.Load.
      string fileName = string.Format("{0}.resource.xml", moduleName);
      return string.Format("{0}/{1}/{2}", LocalizationFolder, cultureName, fileName);
    }

    bool LoadResourceXmlFile(string culture, string file)
    {
      XDocument doc;
      try
      {
        doc = XDocument.Load(file);
      }
      catch (System.Exception)
      {
        // Any failure to open or parse the file is reported as false, and no entries are added for
        // this culture.
        return false;
      }

      var descendants = doc.Descendants("item");
      foreach (var resourceItem in descendants)
      {
        // skip comment element type
        if (resourceItem.NodeType != System.Xml.XmlNodeType.Comment)
        {
          try
          {
            // When a name repeats, Dictionary.Add throws, and the catch keeps the first value that
            // was read.
            resourceDictionary.Add(
              string.Format(resourceKeyFormat, culture, resourceItem.Attribute("name").Value),
              resourceItem.Value);
          }
          catch (ArgumentException)
          {            
            // ignore duplicate keys
          }
        }
      }

      return true;
    }

    #endregion Methods
  }
}
