// Stand-in for Silverlight's Application.LoadComponent (System.Windows): the component (a UserControl,
// an Application) takes the properties and content of its XAML's root element; the XAML is the
// resource that Silverlight.targets embedded under the URI's name ("/Assembly;component/File.xaml").
using System.Windows.Markup;

namespace System.Windows
{
    public partial class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }
    }
}
