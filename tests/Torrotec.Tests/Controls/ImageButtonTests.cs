/*
 * Checks how the image button picks and shows its state images. The state image names are derived
 * from BaseImagePath. An image embedded in the assembly of the page holding the button is loaded
 * from there. The checked image follows IsChecked as clicks toggle it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ValvaVel.Silverlight.Controls;
using Xunit;

namespace Torrotec.Tests.Controls
{
    public class ImageButtonTests
    {
        /// <summary>
        /// Reads the original URI string of the BitmapImage shown by the named template part.
        /// </summary>
        private static string UriOf(ImageButton button, string part)
        {
            return ((BitmapImage)ControlHost.Part<Image>(button, part).Source).UriSource.OriginalString;
        }

        [Fact]
        public void BaseImagePath_NamesEachStateImageAfterIt()
        {
            using (var host = new ControlHost())
            {
                var button = host.Add(new ImageButton { BaseImagePath = "/images/zoom.in.png", CheckButton = true });

                Assert.Equal("/images/zoom.in.png", UriOf(button, "ImageBase"));
                // Each state name goes before the last dot, so zoom.in.png becomes
                // zoom.in.hover.png rather than zoom.hover.in.png.
                Assert.Equal("/images/zoom.in.hover.png", UriOf(button, "ImageHover"));
                Assert.Equal("/images/zoom.in.pressed.png", UriOf(button, "ImagePressed"));
                Assert.Equal("/images/zoom.in.checked.png", UriOf(button, "ImageChecked"));
            }
        }

        /// <summary>A page of this assembly, which embeds images/slide.png (Data/Slide1024x768.png).</summary>
        private sealed class EmbeddingPage : UserControl { }

        [Fact]
        public void BaseImagePath_OfAnEmbeddedImage_LoadsItFromThePagesAssembly()
        {
            using (var host = new ControlHost())
            {
                // A relative path with no leading slash, inside a page of this assembly, resolves
                // to that assembly's embedded image. A width of 1024 pixels shows the real file
                // was decoded.
                var button = new ImageButton { BaseImagePath = "images/slide.png" };
                host.Add(new EmbeddingPage { Content = button });

                Assert.Equal(1024, ((BitmapImage)ControlHost.Part<Image>(button, "ImageBase").Source).PixelWidth);
            }
        }

        [Fact]
        public void Click_OnACheckButton_TogglesItAndShowsTheCheckedImage()
        {
            using (var host = new ControlHost())
            {
                var button = host.Add(new ImageButton { CheckButton = true });
                var checkedImage = ControlHost.Part<Image>(button, "ImageChecked");
                int clicks = 0;
                button.Click += (s, e) => clicks++;

                ControlHost.Click(button, 1, 1);
                Assert.True(button.IsChecked);
                Assert.Equal(Visibility.Visible, checkedImage.Visibility);

                // The second click unchecks the button and collapses the checked image again.
                // Click fires on both clicks, 2 in all.
                ControlHost.Click(button, 1, 1);
                Assert.False(button.IsChecked);
                Assert.Equal(Visibility.Collapsed, checkedImage.Visibility);
                Assert.Equal(2, clicks);
            }
        }
    }
}
