/*
 * Moves values between string key/value parameters and the public properties of any object,
 * choosing properties by the web argument attributes. GetValues fills properties from parameters,
 * matching names case-insensitively and parsing by property type. GenerateParameterDictionary
 * reads WebArgument properties back into a dictionary, which the two Generate...ArgumentList
 * methods turn into a query string or a comma-separated list. Every attribute test goes through
 * HasAttribute, using reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValvaVel.Silverlight.Core
{
    public class WebArgumentFactory
    {
        public static void GetValues(IDictionary<string, string> parameters, object initParams)
        {
            // Make all keys lower case for comparison
            Dictionary<string, string> caseParams = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                // Two keys that differ only in case collide here, and Dictionary.Add throws
                // ArgumentException.
                caseParams.Add(parameter.Key.ToLower(), parameter.Value);
            }

            foreach (PropertyInfo pi in initParams.GetType().GetProperties())
            {
                // Properties with neither attribute are skipped, so WebArgumentRequired alone has
                // no effect.
                if ((HasAttribute(pi, typeof(WebArgumentAttribute))) ||
                    (HasAttribute(pi, typeof(WebArgumentReadOnlyAttribute))))
                {
                    string piName = pi.Name.ToLower();

                    if (caseParams.ContainsKey(piName))
                    {
                        string typeName = pi.PropertyType.Name;

                        // For Nullable<T> the switch uses the inner type name, so an int? property
                        // is parsed as "Int32".
                        if (pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            Type[] generics = pi.PropertyType.GetGenericArguments();
                            if (generics.Length > 0)
                            {
                                typeName = generics[0].Name;
                            }
                        }

                        string value = caseParams[piName];
                        // Int32.Parse and Boolean.Parse throw on text they cannot read, such as
                        // "abc" or "1" for a bool; the exception ends the loop with earlier
                        // properties already set.
                        switch (typeName)
                        {
                            case "String":
                                pi.SetValue(initParams, value, null);
                                break;
                            case "Int32":
                                pi.SetValue(initParams, Int32.Parse(value), null);
                                break;
                            case "Boolean":
                                pi.SetValue(initParams, Boolean.Parse(value), null);
                                break;
                            default:
                                // could still be an enum, lets try it!
                                if (pi.PropertyType.IsEnum)
                                {
                                    // A value that is not a name or number of the enum, matched
                                    // ignoring case, leaves the property unchanged.
                                    try
                                    {
                                        object ev = Enum.Parse(pi.PropertyType, value, true);
                                        pi.SetValue(initParams, ev, null);
                                    }
                                    catch 
                                    {                                        
                                    }
                                }   
                                break;
                        }
                    }
                    else if (HasAttribute(pi, typeof(WebArgumentRequiredAttribute)))
                    {
                        // Reached only when the key is absent; a present but empty value does not
                        // throw.
                        throw new ArgumentNullException(pi.Name, string.Format("Missing web argument {0}", pi.Name));
                    }
                }
            }
        }

        public static string GenerateWebRequestArgumentList(object initParams)
        {
            // Keys and values are URL-encoded, so a value holding '&', '=' or a space stays one value.
            return GenerateParameterDictionary(initParams).ToQueryString();
        }

        public static string GenerateSilverlightArgumentList(object initParams)
        {
            // Produces "Name=value" pairs joined by commas, such as "Width=300,Autoplay=True",
            // using the property's own casing.
            return GenerateDelimitedKeyValueList(GenerateParameterDictionary(initParams), ",");
        }

        public static string GenerateDelimitedKeyValueList(IDictionary<string, string> parameters, string delimiter)
        {
            // Entries with a null value are dropped, and the delimiter goes only between written
            // entries: {a=1, b=null, c=2} with "," gives "a=1,c=2". Keys and values are written as
            // they are.
            string retString = "";
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                if (parameter.Value != null)
                {
                    if (retString.Length > 0)
                        retString += delimiter;

                    retString += string.Format("{0}={1}", parameter.Key, parameter.Value);
                }
            }

            return retString;
        }

        public static Dictionary<string, string> GenerateParameterDictionary(object initParams)
        {
            Dictionary<string, string> argParams = new Dictionary<string, string>();

            if (initParams == null)
                return argParams;

            foreach (PropertyInfo pi in initParams.GetType().GetProperties())
            {
                // Only WebArgument properties are exported; WebArgumentReadOnly ones are read in
                // by GetValues but never written out.
                if (HasAttribute(pi, typeof(WebArgumentAttribute)))
                {
                    if (pi.PropertyType.IsGenericType && (pi.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    {
                        // if we don't have a value in initParams, don't plug it in here!
                        if (pi.GetValue(initParams, null) == null)
                            continue;
                    }

                    object value = pi.GetValue(initParams, null);
                    if (value != null)
                    {
                        // Keys keep the property name's original case, and values come from
                        // ToString.
                        argParams.Add(pi.Name, value.ToString());
                    }
                }
            }

            return argParams;
        }

        private static bool HasAttribute(PropertyInfo pi, Type attributeType)
        {
            return (pi.GetCustomAttributes(attributeType, false).Length >= 1);
        }
    }
}
