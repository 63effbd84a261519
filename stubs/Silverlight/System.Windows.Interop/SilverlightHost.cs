// Stand-in for Silverlight's plug-in host objects (System.Windows.Interop): SilverlightHost with the
// package Source and Settings that the host program gives, and Content, whose full-screen state
// raises FullScreenChanged when it changes and whose size the host program sets.
namespace System.Windows.Interop
{
    public enum FullScreenOptions
    {
        None = 0,
        StaysFullScreenWhenUnfocused = 1
    }

    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Content = new Content();
            Settings = new Settings();
        }

        /// <summary>The address of the application package (.xap).</summary>
        public Uri Source { get; internal set; }

        public Content Content { get; private set; }

        public Settings Settings { get; private set; }
    }

    public class Content
    {
        bool isFullScreen;

        /// <summary>Setting it raises FullScreenChanged, only when the value changes.</summary>
        public bool IsFullScreen
        {
            get => isFullScreen;
            set
            {
                if (isFullScreen == value)
                    return;
                isFullScreen = value;
                FullScreenChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public FullScreenOptions FullScreenOptions { get; set; }

        /// <summary>The plug-in's size, set by the host program.</summary>
        public double ActualWidth { get; internal set; }
        public double ActualHeight { get; internal set; }

        public event EventHandler FullScreenChanged;
    }

    public class Settings
    {
        /// <summary>The object tag's windowless parameter, set by the host program.</summary>
        public bool Windowless { get; internal set; }
    }
}
