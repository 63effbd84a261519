using System;
using System.Reflection;

namespace ValvaVel.Silverlight.Core.Localization
{
  /// <summary>
  /// A base object containing the LocalizableStringAttribute class for automating the localization of resources.
  /// </summary>
  public class LocalizableResourcesBase
  {
    /// <summary>
    /// Receives the full resource name, already prefixed with the category, and returns the text to
    /// assign.
    /// </summary>
    private Func<string, string> getLocalizedStringByName;
    private string defaultCategory;

    #region Constructors

    /// <summary>
    /// Creates a LocalizableResourcesBase object that will automatically attach properties to string properties marked with the LocalizableStringAttribute.
    /// </summary>
    /// <param name="defaultCatagory">Value of the default resource category prefix.</param>
    public LocalizableResourcesBase(string defaultCatagory)
    {
      // One manager exists per module name string, so every resource class in the same module
      // shares the loaded cultures.
      var instance = SfResourceManager.GetInstance(GetType().Module.ToString());
      this.getLocalizedStringByName = instance.LoadResourceString;
      this.defaultCategory = defaultCatagory;

      // This runs in the base constructor: after derived field initializers, but before derived
      // constructor bodies. A value set in a derived constructor body overwrites the loaded
      // string.
      this.LoadLocalizableProperties();
    }

    /// <summary>
    /// Creates a LocalizableResourcesBase object that will use the SfResourceManager to automatically load the resources for string properties mark with the LocalizableStringAttribute.
    /// </summary>
    public LocalizableResourcesBase() : this((string)null) { }

    /// <summary>
    /// Creates a LocalizeableResourcesBase object that will use the provided function to automatically load the resources for string properties mark with the LocalizableStringAttribute.
    /// <remarks>This is a placeholder constructor for when a provider other than the SfResourceManager is used.</remarks>
    /// </summary>
    /// <param name="getLocalizedStringByName">Func that accepts a string property name and returns resources.</param>
    public LocalizableResourcesBase(Func<string, string> getLocalizedStringByName, string defaultCategory)
    {
      // A null function throws NullReferenceException as soon as a marked property is found.
      this.getLocalizedStringByName = getLocalizedStringByName;
      this.defaultCategory = defaultCategory;
      this.LoadLocalizableProperties();
    }

    public LocalizableResourcesBase(Func<string, string> getLocalizedStringByName)
      : this(getLocalizedStringByName, null)
    {
    }

    #endregion Constructors

    #region Methods

    private void LoadLocalizableProperties()
    {
      // GetProperties returns public properties only. The attribute has no effect on non-public
      // ones.
      var propertyInfos = this.GetType().GetProperties();
      foreach (var info in propertyInfos)
      {
        if (info.CanWrite)
        {
          var attr = info.GetCustomAttributes(typeof(LocalizableStringAttribute), true);
          LocalizableStringAttribute sAttr = (attr != null && attr.Length > 0) ? attr[0] as LocalizableStringAttribute : null;
          if (sAttr != null)
          {
            // The attribute's own category wins over the default. An empty string counts as not
            // set.
            string category = string.IsNullOrEmpty(sAttr.Category) ? this.defaultCategory : sAttr.Category;
            string resourceName = string.IsNullOrEmpty(sAttr.ResourceName) ? (info.Name) : sAttr.ResourceName;
           
            // For example, category "Login" and property "Title" give "Login.Title". With no
            // category the name stays "Title".
            resourceName = string.IsNullOrEmpty(category) ? resourceName : string.Format("{0}.{1}", category, resourceName);
            // load resource and set it
            var localString = this.getLocalizedStringByName(resourceName);
            // The returned value is assigned as is, including the "resource missing" text from
            // SfResourceManager.
            info.SetValue(this, localString, null);
          }
        }
      }
    }

    #endregion Methods

    #region Nested Types

    /// <summary>
    /// Indicates this property should be localized into the type provided;
    /// </summary>
    protected class LocalizableStringAttribute : Attribute
    {
      /// <summary>
      /// With no arguments, the property name is used as the resource name and the default category
      /// applies.
      /// </summary>
      public LocalizableStringAttribute() { }

      public LocalizableStringAttribute(string resourceName)
        : this(resourceName, null)
      { }

      public LocalizableStringAttribute(string resourceName, string category)
      {
        this.ResourceName = resourceName;
        this.Category = category;
      }

      public String ResourceName { get; set; }
      public String Category { get; set; }
    }

    #endregion Nested Types
  }
}
