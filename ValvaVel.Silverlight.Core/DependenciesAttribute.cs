using System;
using System.Collections.Generic;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// Names what a view model property depends on, for example [Dependencies("Price, model.Tax")].
    /// ViewModel turns these into edges of its dependency graph: NotifyChange of a named field or
    /// property also raises PropertyChanged (or RaiseCanExecuteChanged) for the marked property,
    /// and, where the property has a setter, NotifyChange of the property also raises the names.
    /// On a get or set method alone only that direction applies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DependenciesAttribute : Attribute
    {
        public DependenciesAttribute(string commaSeparatedFields)
        {
            Fields = ParseCommaSeparatedFields(commaSeparatedFields);
        }

        /// <summary>
        /// The names, trimmed, in the order given.
        /// </summary>
        public List<string> Fields { get; private set; }

        /// <summary>
        /// Splits "a, b,c" into a, b and c. Empty entries are dropped; null gives an empty list.
        /// </summary>
        public static List<string> ParseCommaSeparatedFields(string commaSeparatedFields)
        {
            var fields = new List<string>();
            if (commaSeparatedFields == null)
                return fields;

            foreach (string field in commaSeparatedFields.Split(','))
            {
                string name = field.Trim();
                if (name.Length > 0)
                    fields.Add(name);
            }
            return fields;
        }
    }
}
