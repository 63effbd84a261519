using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Torrotec.Tests.Controls
{
    /// <summary>
    /// A page for the control tests: a new application whose root visual is a grid, so a control
    /// added to it joins the live tree and gets its template from the controls' generic.xaml, as
    /// in the player. Input is raised as the plug-in raises it.
    /// </summary>
    internal sealed class ControlHost : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.Controls." + Guid.NewGuid().ToString("N"));

        public ControlHost()
        {
            HostClock.Reset();
            Directory.CreateDirectory(folder);
            Root = new Grid();
            new Application().RootVisual = Root;
        }

        public Grid Root { get; private set; }

        public T Add<T>(T element) where T : UIElement
        {
            Root.Children.Add(element);
            return element;
        }

        public void Dispose()
        {
            HostClock.Reset();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A named part of the control's applied template.
        /// </summary>
        public static T Part<T>(Control control, string name) where T : class
        {
            var templateRoot = (FrameworkElement)VisualTreeHelper.GetChild(control, 0);
            return templateRoot.FindName(name) as T;
        }

        public static void Click(UIElement element, double x, double y)
        {
            element.RaiseMouse("MouseLeftButtonDown", new MouseButtonEventArgs { Position = new Point(x, y) });
            element.RaiseMouse("MouseLeftButtonUp", new MouseButtonEventArgs { Position = new Point(x, y) });
        }

        public static void Mouse(UIElement element, string eventName)
        {
            element.RaiseMouse(eventName, new MouseEventArgs());
        }

        public static KeyEventArgs KeyDown(UIElement element, Key key)
        {
            var args = new KeyEventArgs { Key = key };
            element.RaiseKey(true, args);
            return args;
        }

        /// <summary>
        /// Writes the header of a PNG of the given width, which is all the stand-in reads.
        /// </summary>
        public Uri WritePng(string name, int width)
        {
            var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
                                   0, 0, 0, (byte)width, 0, 0, 0, 30, 8, 6, 0, 0, 0 };
            string path = Path.Combine(folder, name + ".png");
            File.WriteAllBytes(path, png);
            return new Uri(path);
        }
    }
}
