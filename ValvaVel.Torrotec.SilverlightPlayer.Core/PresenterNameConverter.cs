/*
 * Binding converter that turns a Presenter into one display string, joining its name parts with
 * single spaces and appending any additional info after a comma; any value that is not a Presenter
 * becomes an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class PresenterNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Presenter presenter = value as Presenter;
            if (presenter == null)
            {
                return string.Empty;
            }

            NameBuilder nameBuilder = new NameBuilder();
            nameBuilder
                .Add(presenter.Prefix)
                .Add(presenter.FirstName)
                .Add(presenter.MiddleName)
                .Add(presenter.LastName)
                .Add(presenter.Suffix);

            string name = nameBuilder.ToString();
            // AdditionalInfo is not trimmed, and only null or empty skips it. Example: Prefix "
            // Dr. ", FirstName "X", LastName "Y", AdditionalInfo "Z" gives "Dr. X Y, Z".
            if (!string.IsNullOrEmpty(presenter.AdditionalInfo))
            {
                name = name + ", " + presenter.AdditionalInfo;
            }

            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding would throw when it writes back.
            throw new NotImplementedException("A presenter name string cannot be converted to a Presenter instance.");
        }

        private class NameBuilder
        {
            private List<string> parts = new List<string>();

            public NameBuilder Add(string part)
            {
                // Parts that are null, empty or only whitespace are dropped, so the join never
                // produces double spaces.
                if (part != null && !string.IsNullOrEmpty(part.Trim()))
                {
                    parts.Add(part.Trim());
                }
                return this;
            }

            public override string ToString()
            {
                return string.Join(" ", parts.ToArray());
            }
        }
    }
}
