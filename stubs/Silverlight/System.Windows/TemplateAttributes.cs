// Stand-in for Silverlight's TemplatePartAttribute and TemplateVisualStateAttribute (System.Windows):
// the parts and states a control's template is expected to have (the visual state manager reads the
// declared groups of states that no template holds).
namespace System.Windows
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }
}
