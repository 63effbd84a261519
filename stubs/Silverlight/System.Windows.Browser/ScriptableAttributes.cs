// Stand-in for Silverlight's ScriptableTypeAttribute and ScriptableMemberAttribute
// (System.Windows.Browser): they mark what HtmlPage lets page script call on a registered object.
namespace System.Windows.Browser
{
    /// <summary>All public properties, methods and events of the type are scriptable.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ScriptableTypeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false, Inherited = true)]
    public sealed class ScriptableMemberAttribute : Attribute { }
}
