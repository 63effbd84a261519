/*
 * Marker attributes for properties, read by WebArgumentFactory: WebArgument properties are read in
 * and written out, ReadOnly ones are only filled from parameters, and Required makes a missing
 * parameter throw.
 */
using System;

namespace ValvaVel.Silverlight.Core
{
    [AttributeUsage(AttributeTargets.Property)]
    public class WebArgumentAttribute : Attribute
    {
        public WebArgumentAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WebArgumentReadOnlyAttribute : Attribute
    {
        public WebArgumentReadOnlyAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WebArgumentRequiredAttribute : Attribute
    {
        public WebArgumentRequiredAttribute()
        {
        }
    }
}
