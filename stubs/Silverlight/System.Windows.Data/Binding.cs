// Stand-in for Silverlight's Binding, BindingMode and IValueConverter (System.Windows.Data): the
// description of a binding; BindingExpression makes it work.
using System.Globalization;

namespace System.Windows.Data
{
    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3,
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        /// <summary>The path from the source; none means the source itself.</summary>
        public PropertyPath Path { get; set; }

        public BindingMode Mode { get; set; } = BindingMode.OneWay;

        /// <summary>The source object; when null, the element named by ElementName or the target's DataContext.</summary>
        public object Source { get; set; }

        public string ElementName { get; set; }

        public IValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }
    }
}
