// Stand-in for Silverlight's ImageSource (System.Windows.Media): the base of the bitmaps that Image and
// ImageBrush show.
namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject
    {
        internal ImageSource() { }
    }
}
