// Stand-in for Silverlight's HtmlPage and BrowserInformation (System.Windows.Browser): the bridge to
// the hosting page. The page is the IHostPage that the host program or a test sets in HostPage; with
// none, IsEnabled is false. Objects registered with RegisterScriptableObject can be called by the page,
// member by name (CallScriptable), as page script calls them.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace System.Windows.Browser
{
    /// <summary>
    /// Of Silverlight's HtmlPage members, this stub has neither Plugin nor RegisterCreateableType.
    /// So page script cannot create managed types here, and it reaches registered objects only
    /// through CallScriptable.
    /// </summary>
    public static class HtmlPage
    {
        static readonly Dictionary<string, object> scriptableObjects = new Dictionary<string, object>();
        static IHostPage hostPage;
        static HtmlWindow window;
        static HtmlDocument document;

        /// <summary>Stand-in only: the page hosting the plug-in (null: no HTML access).</summary>
        public static IHostPage HostPage
        {
            get => hostPage;
            set
            {
                if (value == hostPage)
                    return;
                hostPage = value;
                window = value == null ? null : new HtmlWindow("window");
                document = value == null ? null : new HtmlDocument("document");
            }
        }

        internal static IHostPage Page => hostPage ?? throw new InvalidOperationException("The DOM/scripting bridge is disabled.");

        public static bool IsEnabled => hostPage != null;

        public static HtmlWindow Window { get { _ = Page; return window; } }

        public static HtmlDocument Document { get { _ = Page; return document; } }

        public static BrowserInformation BrowserInformation => new BrowserInformation(Page.UserAgent, Page.Platform);

        public static bool IsPopupWindowAllowed => hostPage != null && hostPage.IsPopupWindowAllowed;

        public static HtmlWindow PopupWindow(Uri navigateToUri, string target, HtmlPopupWindowOptions options)
        {
            if (navigateToUri == null)
                throw new ArgumentNullException(nameof(navigateToUri));
            if (!IsPopupWindowAllowed)
                throw new InvalidOperationException("Pop-up windows are not allowed.");
            object handle = Page.PopupWindow(navigateToUri, target, options);
            return handle == null ? null : handle as HtmlWindow ?? new HtmlWindow(handle);
        }

        public static void RegisterScriptableObject(string scriptKey, object instance)
        {
            if (scriptKey == null)
                throw new ArgumentNullException(nameof(scriptKey));
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));
            Type type = instance.GetType();
            if (!type.IsPublic && !type.IsNestedPublic)
                throw new ArgumentException("Only public types can be registered.", nameof(instance));
            if (!ScriptableMembers(type).Any())
                throw new ArgumentException("The object has no scriptable entry points.", nameof(instance));
            lock (scriptableObjects)
                scriptableObjects[scriptKey] = instance;
        }

        /// <summary>Stand-in only: the keys of the registered scriptable objects.</summary>
        public static IEnumerable<string> ScriptableObjectNames
        {
            get { lock (scriptableObjects) return scriptableObjects.Keys.ToList(); }
        }

        /// <summary>
        /// Stand-in only: what page script does with a registered object. A method is called with
        /// <paramref name="args"/>; a property is read (no argument) or set (one argument); an event
        /// gets the script function in args[0] (a ScriptObject) as a handler. Strings and numbers are
        /// converted to the parameter types, as the bridge converts script values.
        /// </summary>
        public static object CallScriptable(string scriptKey, string memberName, params object[] args)
        {
            object instance;
            lock (scriptableObjects)
                if (!scriptableObjects.TryGetValue(scriptKey, out instance))
                    throw new ArgumentException("No scriptable object is registered as '" + scriptKey + "'.", nameof(scriptKey));
            args ??= new object[0];
            MemberInfo[] members = ScriptableMembers(instance.GetType()).Where(m => m.Name == memberName).ToArray();
            if (members.Length == 0)
                throw new MissingMemberException(scriptKey, memberName);

            foreach (MethodInfo method in members.OfType<MethodInfo>())
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != args.Length)
                    continue;
                if (TryConvertAll(args, parameters.Select(p => p.ParameterType).ToArray(), out object[] converted))
                    return Unwrap(() => method.Invoke(instance, converted));
            }
            if (members.OfType<PropertyInfo>().FirstOrDefault() is PropertyInfo property)
            {
                if (args.Length == 0)
                    return Unwrap(() => property.GetValue(instance));
                if (args.Length == 1 && TryConvert(args[0], property.PropertyType, out object value))
                {
                    Unwrap(() => { property.SetValue(instance, value); return null; });
                    return null;
                }
            }
            if (members.OfType<EventInfo>().FirstOrDefault() is EventInfo eventInfo && args.Length == 1 && args[0] is ScriptObject function)
            {
                eventInfo.AddEventHandler(instance, ScriptHandler(eventInfo.EventHandlerType, function));
                return null;
            }
            throw new ArgumentException("The arguments do not fit " + scriptKey + "." + memberName + ".");
        }

        /// <summary>The public members script may use: all of a [ScriptableType], else those marked [ScriptableMember].</summary>
        static IEnumerable<MemberInfo> ScriptableMembers(Type type)
        {
            bool wholeType = type.IsDefined(typeof(ScriptableTypeAttribute), true);
            return type.GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m is MethodInfo method ? !method.IsSpecialName && method.DeclaringType != typeof(object) : m is PropertyInfo || m is EventInfo)
                .Where(m => wholeType || m.IsDefined(typeof(ScriptableMemberAttribute), true));
        }

        static object Unwrap(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        static bool TryConvertAll(object[] values, Type[] types, out object[] converted)
        {
            converted = new object[values.Length];
            for (int i = 0; i < values.Length; i++)
                if (!TryConvert(values[i], types[i], out converted[i]))
                    return false;
            return true;
        }

        static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return !type.IsValueType || target != type;
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (target.IsEnum)
                    result = value is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    result = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                else
                    return false;
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>A delegate of the event's type that calls the script function with (sender, args).</summary>
        static Delegate ScriptHandler(Type handlerType, ScriptObject function)
        {
            MethodInfo invoke = handlerType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var call = Linq.Expressions.Expression.Call(
                Linq.Expressions.Expression.Constant(function),
                typeof(ScriptObject).GetMethod(nameof(ScriptObject.InvokeSelf)),
                Linq.Expressions.Expression.NewArrayInit(typeof(object), parameters.Select(p => Linq.Expressions.Expression.Convert(p, typeof(object)))));
            return Linq.Expressions.Expression.Lambda(handlerType, call, parameters).Compile();
        }
    }

    /// <summary>
    /// This stub has only UserAgent and Platform, both taken from the host page. Silverlight's
    /// BrowserInformation also reports the browser's Name, BrowserVersion and CookiesEnabled, which
    /// have no counterpart here.
    /// </summary>
    public sealed class BrowserInformation
    {
        internal BrowserInformation(string userAgent, string platform)
        {
            UserAgent = userAgent;
            Platform = platform;
        }

        public string UserAgent { get; private set; }
        public string Platform { get; private set; }
    }
}
