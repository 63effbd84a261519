using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Static helpers that load images by path and cross-fade between two Image elements.
    /// </summary>
    public class ImageControlHelpers
    {
        /// <summary>
        /// Seconds of a slow cross-fade, as a thumbnail uses when it shows a new slide.
        /// </summary>
        public const double AnimationTimeLong = 0.5;

        public static void SwitchImage(Image imageNew, Image imagePrev, ImageSource source, double transitionDuration)
        {
            DoubleAnimationHelper.Interpolator interpolator = new DoubleAnimationHelper.Interpolator(DoubleAnimationHelper.LinearInterpolation);

            imageNew.Opacity = 0;
            imageNew.Source = null;
            // Clearing Source first forces a reload even when the same source is passed again, so
            // the new image never shows a stale bitmap.
            imageNew.Source = source;

            // The incoming image is raised above the outgoing one so its fade-in is not hidden
            // behind the fade-out; this assumes both images sit in a Canvas.
            imageNew.SetValue(Canvas.ZIndexProperty, 1);
            imagePrev.SetValue(Canvas.ZIndexProperty, 0);

            // Both fades share one duration and interpolator, so the two opacities move in step
            // from 0/1 to 1/0.
            DoubleAnimationHelper.Animate(imageNew, Image.OpacityProperty, 1, transitionDuration, interpolator, null);
            DoubleAnimationHelper.Animate(imagePrev, Image.OpacityProperty, 0, transitionDuration, interpolator, null);
        }

        public static bool IsEmbeddedResource(string path)
        {
            // Any path not starting with "/", "http:" or "https:" counts as embedded. This
            // overload does not check for null, so a null path throws here.
            return !path.StartsWith("/") && !path.StartsWith("http:") && !path.StartsWith("https:");
        }

        public static Uri GetImageUri(string imagePath)
        {
            // A leading "/" is always treated as relative; other strings may parse as absolute
            // URIs.
            if (imagePath.StartsWith("/"))
            {
                return new Uri(imagePath, UriKind.Relative);
            }
            else
            {
                return new Uri(imagePath, UriKind.RelativeOrAbsolute);
            }
        }

        public static ImageSource GetImageSource(FrameworkElement element, string imagePath)
        {
            // Bad URIs are swallowed and give a null source instead of an exception. Decoding
            // failures arrive later through ImageFailed, not here. An embedded path is looked up
            // in the assemblies of the element and its parents; one not found there is loaded as
            // a relative URI.
            try
            {
                Stream stream = IsEmbeddedResource(imagePath) ? GetResourceStream(element, imagePath) : null;
                if (stream != null)
                {
                    BitmapImage image = new BitmapImage();
                    image.SetSource(stream);
                    return image;
                }

                Uri uri = GetImageUri(imagePath);
                return new BitmapImage(uri);
            }
            catch
            {
                //Do Nothing
            }

            return null;
        }
        
        private static Stream GetResourceStream(Type type, string resourcePath)
        {
            var resourceNames = type.Assembly.GetManifestResourceNames();
            // The manifest name is built as namespace plus path with slashes as dots, for example
            // "images/play.png" becomes "<Namespace>.images.play.png". The match is
            // case-insensitive.
            string resourceName = type.Namespace + "." + resourcePath.Replace('/', '.');
            foreach (string assemblyResourceName in resourceNames)
            {
                if (assemblyResourceName.ToLower() == resourceName.ToLower())
                {
                    return type.Assembly.GetManifestResourceStream(assemblyResourceName);
                }
            }

            return null;
        }

        // Get the resource stream by looking up the parent chain
        // for assemblies that have an image in the resource stream
        private static Stream GetResourceStream(FrameworkElement element, string resourcePath)
        {
            // This is the parent assembly name that we will search
            // after we found one, we will then check the parents and only check again when the assembly is different
            string parentAssemblyName = string.Empty;

            // Search the parents for an element, return as soon as we find a stream
            for (; element != null; element = VisualTreeHelper.GetParent(element) as FrameworkElement)
            {
                Type type = element.GetType();
                Stream stream = null;
                // A UserControl subclass's base type may live in another assembly, so that
                // assembly is searched first. Each assembly is searched only when it differs from
                // the one searched last, which avoids repeat scans while walking up the tree.
                if (typeof(UserControl).IsAssignableFrom(type.BaseType) &&
                    parentAssemblyName != type.BaseType.Assembly.FullName)
                {
                    stream = GetResourceStream(type.BaseType, resourcePath);
                    parentAssemblyName = type.BaseType.Assembly.FullName;
                }
                if (stream == null && parentAssemblyName != type.Assembly.FullName)
                {
                    stream = GetResourceStream(type, resourcePath);
                    parentAssemblyName = type.Assembly.FullName;
                }
                if (stream != null)
                {
                    return stream;
                }
            }

            return null;
        }
    }
}
