using System;

namespace ValvaVel.Silverlight.Core
{
    /// <summary>
    /// Identifier to assist with decoupling our various plugins, controls, etc.
    /// Allows us to parse views in numerous places (Integration Installer, Player SDK Library, Portal)
    /// and present a unified way of identifying what values are needed to run it, and additionally
    /// how they should be edited (given control type).
    /// </summary>
    public class ViewOptionAttribute : Attribute
    {
        /// <summary>
        /// Key names the query string and config parameter; Usage defaults to Optional when the
        /// shorter constructor is used.
        /// </summary>
        public ViewOptionAttribute(string key, OptionCategory category, OptionUsage usage)
        {
            Key = key;
            Category = category;
            Usage = usage;
        }

        public ViewOptionAttribute(string key, OptionCategory category)
            : this(key, category, OptionUsage.Optional)
        {
        }

        /// <summary>
        /// Category tells editors what kind of value a view option holds and which control should
        /// edit it.
        /// </summary>
        public enum OptionCategory
        {
            Image,
            Uri,
            Text,
            Color,
            Number,
            Boolean,
            AspectRatio,
            Enumeration
        }

        /// <summary>
        /// Usage tells tools whether a value must be supplied, is left alone, is produced
        /// automatically or is kept out of view.
        /// </summary>
        public enum OptionUsage
        {
            Optional,
            Manadatory,
            Unused,
            Generated,
            Hidden
        }

        /// <summary>
        /// queryString parameter and config parameter
        /// </summary>
        public string Key { get; set; }
        public OptionCategory Category { get; set; }
        public OptionUsage Usage { get; set; }
    }
}
