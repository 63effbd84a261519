// Stand-in for Silverlight's XAML parser (System.Windows.Markup): builds objects from XAML by reflection.
// Elements are types (XamlTypes), attributes are properties (CLR or dependency), attached properties
// ("Grid.Row"), or events hooked to a method of the loaded component; property elements, content
// ([ContentProperty] or a collection), resources (x:Key, x:Name, a Style's TargetType), x:Name in the
// loaded root's name scope, markup extensions ({Binding}, {StaticResource}, {TemplateBinding},
// {x:Null}). ControlTemplate and DataTemplate keep their XML and build a new tree on each use.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal sealed class XamlLoader
    {
        const string DesignNs = "http://schemas.microsoft.com/expression/blend/2008";
        const string CompatibilityNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        readonly string source;
        readonly Assembly localAssembly;
        readonly object component;
        readonly FrameworkElement templatedParent;
        readonly List<object> outerAncestors;
        readonly List<object> ancestors = new List<object>();
        readonly Dictionary<string, object> pendingNames = new Dictionary<string, object>();
        readonly List<Action> deferred = new List<Action>();
        readonly List<Storyboard> storyboards = new List<Storyboard>();
        object scopeRoot;

        XamlLoader(string source, Assembly localAssembly, object component, FrameworkElement templatedParent, List<object> outerAncestors)
        {
            this.source = source;
            this.localAssembly = localAssembly;
            this.component = component;
            this.templatedParent = templatedParent;
            this.outerAncestors = outerAncestors ?? new List<object>();
        }

        /// <summary>XamlReader.Load: the root object of a XAML text, with its own name scope.</summary>
        internal static object Load(string xaml, Assembly localAssembly)
        {
            XElement root = Parse(new StringReader(xaml), "XAML text");
            var loader = new XamlLoader("XAML text", localAssembly, null, null, null);
            return loader.Finish(loader.Build(root, null));
        }

        /// <summary>Application.LoadComponent: the component is the XAML's root element.</summary>
        internal static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null) throw new ArgumentNullException(nameof(component));
            if (resourceLocator == null) throw new ArgumentNullException(nameof(resourceLocator));
            Assembly assembly = component.GetType().Assembly;
            using Stream stream = XamlTypes.OpenComponentResource(resourceLocator, assembly)
                ?? throw new ArgumentException("No XAML resource '" + resourceLocator.OriginalString + "' in " + assembly.GetName().Name + ".", nameof(resourceLocator));
            XElement root = Parse(new StreamReader(stream), resourceLocator.OriginalString);
            var loader = new XamlLoader(resourceLocator.OriginalString, assembly, component, null, null) { scopeRoot = component };
            loader.Finish(loader.Build(root, component));
        }

        /// <summary>Loads a resource XAML (a theme's generic.xaml) of <paramref name="assembly"/>.</summary>
        internal static object LoadResource(Stream stream, string name, Assembly assembly)
        {
            XElement root = Parse(new StreamReader(stream), name);
            var loader = new XamlLoader(name, assembly, null, null, null);
            return loader.Finish(loader.Build(root, null));
        }

        static XElement Parse(TextReader reader, string name)
        {
            try
            {
                return XDocument.Load(reader, LoadOptions.SetLineInfo).Root;
            }
            catch (XmlException e)
            {
                throw new InvalidOperationException(name + ": " + e.Message, e);
            }
        }

        object Finish(object root)
        {
            if (root is FrameworkElement fe)
            {
                foreach (var pair in pendingNames)
                    fe.RegisterScopedName(pair.Key, pair.Value);
                foreach (Storyboard storyboard in storyboards)
                    storyboard.NameScopeElement ??= fe;
            }
            foreach (Action action in deferred)
                action();
            return root;
        }

        Exception Error(XObject at, string message, Exception inner = null)
        {
            var line = (IXmlLineInfo)at;
            // Load errors come out as InvalidOperationException, with the message starting with
            // the source and its line and position. Silverlight raises XamlParseException, so a
            // catch for that type sees none of these.
            return new InvalidOperationException(source + "(" + line.LineNumber + "," + line.LinePosition + "): " + message, inner);
        }

        // ---- objects ----

        Type TypeOf(XElement e) => TypeOf(e.Name, e);

        Type TypeOf(XName name, XObject at)
        {
            return XamlTypes.Resolve(name.NamespaceName, name.LocalName, localAssembly)
                ?? throw Error(at, "Unknown XAML type '" + name.LocalName + "' in namespace '" + name.NamespaceName + "'.");
        }

        /// <summary>Builds the object of an element (or fills <paramref name="instance"/>, a loaded component).</summary>
        object Build(XElement e, object instance)
        {
            Type type = TypeOf(e);
            if (instance == null)
            {
                if ((type.IsValueType || type == typeof(string)) && !e.HasElements)
                    return ConvertText(e.Value.Trim(), type, e);
                try
                {
                    instance = Activator.CreateInstance(type);
                }
                catch (Exception ex) when (ex is MissingMethodException || ex is TargetInvocationException)
                {
                    throw Error(e, "Cannot create " + type + ": " + (ex.InnerException ?? ex).Message, ex.InnerException ?? ex);
                }
            }
            else if (!type.IsInstanceOfType(instance))
                throw Error(e, "The root element " + type.Name + " does not fit " + instance.GetType() + ".");
            else
                type = instance.GetType();

            scopeRoot ??= instance;
            if (instance is Storyboard storyboard)
                storyboards.Add(storyboard);
            ancestors.Add(instance);
            try
            {
                // Name on a DependencyObject is its XAML name, as x:Name is (a VideoBrush in Resources).
                bool nameIsDirective = instance is DependencyObject;
                string name = (string)e.Attribute(XName.Get("Name", XamlTypes.XamlNs)) ?? (nameIsDirective ? (string)e.Attribute("Name") : null);
                if (name != null)
                {
                    RegisterName(name, instance);
                    PropertyInfo nameProperty = XMember.Find(type, "Name")?.Property;
                    if (nameProperty?.SetMethod != null && nameProperty.PropertyType == typeof(string))
                        nameProperty.SetValue(instance, name);
                }
                if (instance is Setter setter)
                    SetSetter(setter, e);
                foreach (XAttribute attribute in e.Attributes())
                    if (!IsDirective(attribute) && !(nameIsDirective && attribute.Name == "Name")
                        && !(instance is Setter && (attribute.Name == "Property" || attribute.Name == "Value")))
                        SetAttribute(instance, type, attribute, e);
                if (instance is FrameworkTemplate template)
                    DefineTemplate(template, e);
                else
                    BuildChildren(instance, type, e);
                if (instance is Setter built && built.Value is string text && built.Property != null)
                    built.Value = ConvertText(text, built.Property.PropertyType, e);
            }
            finally
            {
                ancestors.RemoveAt(ancestors.Count - 1);
            }
            return instance;
        }

        static bool IsDirective(XAttribute attribute)
        {
            string ns = attribute.Name.NamespaceName;
            return attribute.IsNamespaceDeclaration || ns == XamlTypes.XamlNs || ns == DesignNs || ns == CompatibilityNs || ns == XNamespace.Xml.NamespaceName;
        }

        void RegisterName(string name, object instance)
        {
            if (scopeRoot is FrameworkElement root)
                root.RegisterScopedName(name, instance);
            else
                pendingNames[name] = instance;
        }

        // ---- attributes ----

        void SetAttribute(object instance, Type type, XAttribute attribute, XElement e)
        {
            string name = attribute.Name.LocalName;
            XMember member = name.Contains('.')
                ? DottedMember(type, attribute.Name.NamespaceName.Length > 0 ? attribute.Name.NamespaceName : e.Name.NamespaceName, name, attribute)
                : XMember.Find(type, name);
            if (member == null)
                throw Error(attribute, type.Name + " has no property or event '" + name + "'.");
            try
            {
                if (member.Event != null)
                    HookEvent(instance, member.Event, attribute.Value, attribute);
                else
                    Assign(instance, member, Value(attribute.Value, member.ValueType, e), attribute);
            }
            catch (Exception ex) when (!(ex is InvalidOperationException) || !ex.Message.StartsWith(source))
            {
                throw Error(attribute, "Cannot set " + type.Name + "." + name + " to '" + attribute.Value + "': " + (ex.InnerException ?? ex).Message, ex);
            }
        }

        /// <summary>"Owner.Property": the element's own property when Owner is its type or a base, else attached.</summary>
        XMember DottedMember(Type type, string ns, string dotted, XObject at)
        {
            int dot = dotted.LastIndexOf('.');
            Type owner = TypeOf(XName.Get(dotted.Substring(0, dot), ns), at);
            string name = dotted.Substring(dot + 1);
            if (owner.IsAssignableFrom(type))
            {
                XMember own = XMember.Find(type, name);
                if (own != null)
                    return own;
            }
            return XMember.FindAttached(owner, name);
        }

        void HookEvent(object instance, EventInfo info, string handlerName, XObject at)
        {
            if (component == null)
                throw Error(at, "Event " + info.Name + " needs the component whose method handles it (Application.LoadComponent).");
            for (Type type = component.GetType(); type != null; type = type.BaseType)
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (method.Name == handlerName && Delegate.CreateDelegate(info.EventHandlerType, component, method, false) is Delegate handler)
                    {
                        info.AddEventHandler(instance, handler);
                        return;
                    }
            throw Error(at, component.GetType() + " has no method " + handlerName + " that fits " + info.EventHandlerType.Name + ".");
        }

        /// <summary>Sets a member to a built value: a binding, a template binding or a plain value.</summary>
        void Assign(object instance, XMember member, object value, XObject at)
        {
            if (value is Binding binding)
            {
                var fe = instance as FrameworkElement;
                // Silverlight 4 and later also bind dependency properties of a DependencyObject
                // that is not a FrameworkElement, such as a transform's Angle; this stub throws
                // for those.
                if (fe == null || member.Dp == null)
                    throw Error(at, "{Binding} needs a dependency property of a FrameworkElement.");
                if (string.IsNullOrEmpty(binding.ElementName))
                    fe.SetBinding(member.Dp, binding);
                else
                    deferred.Add(() => fe.SetBinding(member.Dp, binding));
            }
            else if (value is TemplateBindingValue templateBinding)
            {
                if (templatedParent == null)
                    return;
                DependencyProperty from = DependencyProperty.Find(templatedParent.GetType(), templateBinding.Property)
                    ?? throw Error(at, templatedParent.GetType().Name + " has no dependency property " + templateBinding.Property + ".");
                FrameworkElement parent = templatedParent;
                member.Set(instance, parent.GetValue(from));
                parent.PropertyValueChanged += (s, e) =>
                {
                    if (e.Property == from)
                        member.Set(instance, e.NewValue);
                };
            }
            else
                member.Set(instance, value);
        }

        /// <summary>The value of attribute text: a markup extension, or text converted to the type.</summary>
        object Value(string text, Type type, XElement context)
        {
            if (text.StartsWith("{}"))
                return ConvertText(text.Substring(2), type, context);
            if (text.StartsWith("{"))
            {
                int position = 0;
                return Evaluate(MarkupNode.Parse(text, ref position), context);
            }
            return ConvertText(text, type, context);
        }

        object ConvertText(string text, Type type, XElement context)
        {
            if (type == typeof(Type))
                return TypeName(text, context);
            return ValueConverter.ConvertTo(text, type);
        }

        /// <summary>A type written as "Button" or "local:Foo", resolved in the element's namespaces.</summary>
        Type TypeName(string text, XElement context)
        {
            int colon = text.IndexOf(':');
            XNamespace ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(text.Substring(0, colon));
            if (ns == null)
                throw Error(context, "Unknown prefix in '" + text + "'.");
            return TypeOf(ns + text.Substring(colon + 1), context);
        }

        // ---- setters ----

        void SetSetter(Setter setter, XElement e)
        {
            string property = (string)e.Attribute("Property");
            if (property == null)
                return;
            property = property.Trim().Trim('(', ')');
            int dot = property.LastIndexOf('.');
            DependencyProperty dp;
            if (dot < 0)
            {
                Type target = ancestors.OfType<Style>().LastOrDefault()?.TargetType
                    ?? throw Error(e, "Setter.Property '" + property + "' needs the Style's TargetType.");
                dp = XMember.Find(target, property)?.Dp;
            }
            else
                dp = XMember.FindAttached(TypeName(property.Substring(0, dot), e), property.Substring(dot + 1))?.Dp;
            setter.Property = dp ?? throw Error(e, "No dependency property '" + property + "' for the Setter.");
            XAttribute value = e.Attribute("Value");
            if (value != null)
            {
                object built = Value(value.Value, dp.PropertyType, e);
                // Silverlight 5 accepts a {Binding} as a Setter's value; this stub throws instead.
                if (built is Binding || built is TemplateBindingValue)
                    throw Error(value, "A Setter's value cannot be a binding.");
                setter.Value = built;
            }
        }

        // ---- children ----

        void BuildChildren(object instance, Type type, XElement e)
        {
            XMember content = null;
            bool contentFound = false;
            foreach (XNode node in e.Nodes())
            {
                if (node is XElement child)
                {
                    if (IsIgnored(child))
                        continue;
                    if (child.Name.LocalName.Contains('.'))
                    {
                        BuildPropertyElement(instance, type, child);
                        continue;
                    }
                    if (!contentFound)
                    {
                        content = ContentMember(type);
                        contentFound = true;
                    }
                    AddContent(instance, type, content, child, null);
                }
                else if (node is XText textNode && !string.IsNullOrWhiteSpace(textNode.Value))
                {
                    string text = string.Join(" ", textNode.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                    if (!contentFound)
                    {
                        content = ContentMember(type);
                        contentFound = true;
                    }
                    AddContent(instance, type, content, null, text);
                }
            }
        }

        static bool IsIgnored(XElement e) => e.Name.NamespaceName == DesignNs || e.Name.NamespaceName == CompatibilityNs;

        static XMember ContentMember(Type type)
        {
            var attribute = type.GetCustomAttribute<ContentPropertyAttribute>(true);
            return attribute == null ? null : XMember.Find(type, attribute.Name);
        }

        /// <summary>A child element or text of an object: into its content property, its collection or dictionary.</summary>
        void AddContent(object instance, Type type, XMember content, XElement child, string text)
        {
            // When the content property holds a single value, a second child or piece of text
            // replaces the first without error. Silverlight's parser rejects setting a property
            // twice.
            if (content != null)
            {
                // Text goes to a string Text property when the content property takes neither
                // string nor object, and each piece of text replaces the one before. Silverlight's
                // TextBlock instead turns each piece into a Run among its Inlines.
                if (child == null && content.ValueType != typeof(string) && content.ValueType != typeof(object)
                    && XMember.Find(type, "Text") is XMember textMember && textMember.ValueType == typeof(string))
                    textMember.Set(instance, text);
                else if (AddsToCollection(instance, content, child))
                    AddItem(content.Get(instance), child, text);
                else if (child != null)
                    Assign(instance, content, Build(child, null), child);
                else
                    content.Set(instance, ConvertText(text, content.ValueType, null));
                return;
            }
            if (instance is IList || instance is IDictionary<object, object> || instance is IDictionary)
            {
                AddItem(instance, child, text);
                return;
            }
            throw Error((XObject)child ?? new XText(text ?? ""), type.Name + " takes no content.");
        }

        /// <summary>True when a member's children go into the collection it holds rather than replacing it.</summary>
        bool AddsToCollection(object instance, XMember member, XElement firstChild)
        {
            Type valueType = member.ValueType;
            bool collection = typeof(IList).IsAssignableFrom(valueType) || typeof(IDictionary<object, object>).IsAssignableFrom(valueType) || typeof(IDictionary).IsAssignableFrom(valueType);
            if (!collection || member.Get(instance) == null)
                return false;
            if (!member.CanWrite || firstChild == null)
                return true;
            Type childType = TypeOf(firstChild);
            return !valueType.IsAssignableFrom(childType);
        }

        /// <summary>Adds a built child to a list, or to a dictionary under its key.</summary>
        void AddItem(object collection, XElement child, string text)
        {
            object item = child == null ? text : Build(child, null);
            if (collection is IList list)
            {
                list.Add(item);
                return;
            }
            string name = child == null ? null : (string)child.Attribute(XName.Get("Key", XamlTypes.XamlNs))
                ?? (string)child.Attribute(XName.Get("Name", XamlTypes.XamlNs)) ?? (string)child.Attribute("Name");
            // Only a Style may go without an x:Key or a name, and it is keyed by its TargetType.
            // Silverlight 5 also keys a DataTemplate by its DataType, which throws here.
            object key = (object)name ?? (item as Style)?.TargetType;
            if (key == null)
                throw Error((XObject)child ?? new XText(text), "A resource needs an x:Key.");
            // A key used twice keeps the later item, whereas Silverlight's parser rejects a
            // duplicate key in one dictionary.
            if (collection is IDictionary<object, object> generic)
                generic[key] = item;
            else
                ((IDictionary)collection)[key] = item;
        }

        void BuildPropertyElement(object instance, Type type, XElement e)
        {
            XMember member = DottedMember(type, e.Name.NamespaceName, e.Name.LocalName, e)
                ?? throw Error(e, type.Name + " has no property '" + e.Name.LocalName + "'.");
            List<XElement> children = e.Elements().Where(c => !IsIgnored(c)).ToList();
            if (AddsToCollection(instance, member, children.FirstOrDefault()))
            {
                object collection = member.Get(instance);
                foreach (XElement child in children)
                    AddItem(collection, child, null);
                return;
            }
            if (children.Count > 1)
                throw Error(e, e.Name.LocalName + " takes one element.");
            object value = children.Count == 1 ? Build(children[0], null) : ConvertText(e.Value.Trim(), member.ValueType, e);
            Assign(instance, member, value, e);
        }

        // ---- templates ----

        void DefineTemplate(FrameworkTemplate template, XElement e)
        {
            XElement content = e.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains('.') && !IsIgnored(c));
            if (content == null)
                return;
            var context = new List<object>(outerAncestors);
            context.AddRange(ancestors);
            string source = this.source;
            Assembly assembly = localAssembly;
            object owner = component;
            template.Factory = parent =>
            {
                var loader = new XamlLoader(source, assembly, owner, parent, context);
                object root = loader.Finish(loader.Build(content, null));
                return root as UIElement ?? throw loader.Error(content, "A template's root must be a UIElement.");
            };
        }

        // ---- markup extensions ----

        object Evaluate(MarkupNode node, XElement context)
        {
            int colon = node.Name.IndexOf(':');
            string local = colon < 0 ? node.Name : node.Name.Substring(colon + 1);
            string ns = colon < 0 ? context.GetDefaultNamespace().NamespaceName : context.GetNamespaceOfPrefix(node.Name.Substring(0, colon))?.NamespaceName;
            if (ns == XamlTypes.XamlNs && local == "Null")
                return null;
            switch (local)
            {
                case "StaticResource":
                    return FindResource(Argument(node, "ResourceKey", context), context);
                case "TemplateBinding":
                    return new TemplateBindingValue((string)Argument(node, "Property", context));
                case "Binding":
                    var binding = new Binding();
                    if (node.Positional.Count > 0)
                        binding.Path = new PropertyPath(node.Positional[0] as string);
                    foreach (var pair in node.Named)
                    {
                        object value = pair.Value is MarkupNode inner ? Evaluate(inner, context) : pair.Value;
                        switch (pair.Key)
                        {
                            case "Path": binding.Path = new PropertyPath((string)value); break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)value, true); break;
                            case "Source": binding.Source = value; break;
                            case "ElementName": binding.ElementName = (string)value; break;
                            case "Converter": binding.Converter = (IValueConverter)value; break;
                            case "ConverterParameter": binding.ConverterParameter = value; break;
                            // Silverlight's Binding also takes RelativeSource, StringFormat,
                            // FallbackValue, TargetNullValue and the validation flags; any of them
                            // throws here.
                            default: throw Error(context, "Binding." + pair.Key + " is not supported by the stand-in.");
                        }
                    }
                    return binding;
            }
            // Silverlight 5 also runs custom markup extensions (classes implementing
            // IMarkupExtension); here any other name throws.
            throw Error(context, "Unknown markup extension {" + node.Name + "}.");
        }

        object Argument(MarkupNode node, string name, XElement context)
        {
            object value = node.Positional.Count > 0 ? node.Positional[0] : node.Named.FirstOrDefault(p => p.Key == name).Value;
            return value is MarkupNode inner ? Evaluate(inner, context) : value;
        }

        /// <summary>{StaticResource}: the XAML being loaded (innermost first), the templated parent's tree, the application.</summary>
        object FindResource(object key, XObject at)
        {
            for (int i = ancestors.Count - 1; i >= 0; i--)
                if (TryResource(ancestors[i], key, out object found))
                    return found;
            for (int i = outerAncestors.Count - 1; i >= 0; i--)
                if (TryResource(outerAncestors[i], key, out object found))
                    return found;
            if (templatedParent?.FindResource(key) is object fromTree)
                return fromTree;
            ResourceDictionary application = Application.Current?.Resources;
            if (application != null && application.Contains(key))
                return application[key];
            throw Error(at, "No resource with key '" + key + "'.");
        }

        static bool TryResource(object holder, object key, out object found)
        {
            ResourceDictionary dictionary = holder as ResourceDictionary ?? (holder as FrameworkElement)?.Resources ?? (holder as Application)?.Resources;
            found = dictionary != null && dictionary.Contains(key) ? dictionary[key] : null;
            return dictionary != null && dictionary.Contains(key);
        }

        sealed class TemplateBindingValue
        {
            internal TemplateBindingValue(string property) { Property = property; }
            internal string Property { get; }
        }

        /// <summary>A parsed markup extension: {Name positional, Key=value, Key={Nested}}.</summary>
        sealed class MarkupNode
        {
            internal string Name;
            internal readonly List<object> Positional = new List<object>();
            internal readonly List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

            internal static MarkupNode Parse(string text, ref int pos)
            {
                var node = new MarkupNode();
                pos++;
                SkipSpace(text, ref pos);
                int start = pos;
                while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && text[pos] != '}' && text[pos] != ',')
                    pos++;
                node.Name = text.Substring(start, pos - start);
                while (true)
                {
                    SkipSpace(text, ref pos);
                    if (pos >= text.Length)
                        throw new FormatException("Unclosed markup extension: " + text);
                    if (text[pos] == '}')
                    {
                        pos++;
                        return node;
                    }
                    if (text[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    string key = null;
                    int save = pos;
                    while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.' || text[pos] == ':'))
                        pos++;
                    int end = pos;
                    SkipSpace(text, ref pos);
                    if (end > save && pos < text.Length && text[pos] == '=')
                    {
                        key = text.Substring(save, end - save);
                        pos++;
                        SkipSpace(text, ref pos);
                    }
                    else
                        pos = save;
                    object value = ParseValue(text, ref pos);
                    if (key == null)
                        node.Positional.Add(value);
                    else
                        node.Named.Add(new KeyValuePair<string, object>(key, value));
                }
            }

            static object ParseValue(string text, ref int pos)
            {
                if (pos < text.Length && text[pos] == '{')
                    return Parse(text, ref pos);
                var value = new StringBuilder();
                if (pos < text.Length && (text[pos] == '\'' || text[pos] == '"'))
                {
                    char quote = text[pos++];
                    while (pos < text.Length && text[pos] != quote)
                    {
                        if (text[pos] == '\\' && pos + 1 < text.Length)
                            pos++;
                        value.Append(text[pos++]);
                    }
                    pos++;
                    return value.ToString();
                }
                while (pos < text.Length && text[pos] != ',' && text[pos] != '}')
                {
                    if (text[pos] == '\\' && pos + 1 < text.Length)
                        pos++;
                    value.Append(text[pos++]);
                }
                return value.ToString().Trim();
            }

            static void SkipSpace(string text, ref int pos)
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }
        }
    }

    /// <summary>A property, dependency property, attached property or event that XAML names.</summary>
    internal sealed class XMember
    {
        internal PropertyInfo Property;
        internal DependencyProperty Dp;
        internal EventInfo Event;
        internal MethodInfo AttachedGetter, AttachedSetter;

        internal Type ValueType => Property?.PropertyType ?? Dp?.PropertyType ?? AttachedSetter?.GetParameters()[1].ParameterType ?? AttachedGetter?.ReturnType;

        internal bool CanWrite => Property?.GetSetMethod() != null || Dp != null || AttachedSetter != null;

        /// <summary>A member of <paramref name="type"/> itself (the most derived one where "new" hides another).</summary>
        internal static XMember Find(Type type, string name)
        {
            var member = new XMember();
            for (Type t = type; t != null && member.Property == null; t = t.BaseType)
            {
                PropertyInfo info = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (info != null && info.GetIndexParameters().Length == 0)
                    member.Property = info;
            }
            if (typeof(DependencyObject).IsAssignableFrom(type))
                member.Dp = DependencyProperty.Find(type, name);
            if (member.Property == null && member.Dp == null)
            {
                for (Type t = type; t != null && member.Event == null; t = t.BaseType)
                    member.Event = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (member.Event == null)
                    return null;
            }
            return member;
        }

        /// <summary>An attached property of <paramref name="owner"/>: its static NameProperty field, registration or Get/Set methods.</summary>
        internal static XMember FindAttached(Type owner, string name)
        {
            var member = new XMember
            {
                Dp = owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as DependencyProperty
                     ?? DependencyProperty.Find(owner, name),
                AttachedGetter = owner.GetMethod("Get" + name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy),
                AttachedSetter = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy),
            };
            if (member.AttachedGetter?.GetParameters().Length != 1) member.AttachedGetter = null;
            if (member.AttachedSetter?.GetParameters().Length != 2) member.AttachedSetter = null;
            return member.Dp == null && member.AttachedGetter == null && member.AttachedSetter == null ? null : member;
        }

        internal object Get(object target)
        {
            if (Property != null && Property.GetGetMethod() != null)
                return Property.GetValue(target);
            if (AttachedGetter != null)
                return AttachedGetter.Invoke(null, new[] { target });
            return Dp != null && target is DependencyObject d ? d.GetValue(Dp) : null;
        }

        internal void Set(object target, object value)
        {
            if (Property != null && Property.GetSetMethod() != null)
                Property.SetValue(target, Convert(value, Property.PropertyType));
            else if (Dp != null && target is DependencyObject d)
                d.SetValue(Dp, value);
            else if (AttachedSetter != null)
                AttachedSetter.Invoke(null, new[] { target, Convert(value, AttachedSetter.GetParameters()[1].ParameterType) });
            else
                throw new InvalidOperationException("The property cannot be set.");
        }

        static object Convert(object value, Type type)
        {
            if (value == null && type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                throw new ArgumentException("Null is not a " + type.Name + ".");
            return value == null || type.IsInstanceOfType(value) ? value : ValueConverter.ConvertTo(value, type);
        }
    }
}
