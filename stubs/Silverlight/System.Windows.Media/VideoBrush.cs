// Stand-in for Silverlight's VideoBrush (System.Windows.Media): a tile brush that paints the video of a
// MediaElement, named by SourceName or given with SetSource. Nothing is drawn: the brush keeps its
// source, so that the host can say what it paints.
using System.Windows.Controls;

namespace System.Windows.Media
{
    public sealed class VideoBrush : TileBrush
    {
        public static readonly DependencyProperty SourceNameProperty = DependencyProperty.Register("SourceName", typeof(string), typeof(VideoBrush), null);

        public string SourceName { get => (string)GetValue(SourceNameProperty); set => SetValue(SourceNameProperty, value); }

        /// <summary>The MediaElement given with SetSource (stand-in hook for the host).</summary>
        internal MediaElement Source { get; private set; }

        public void SetSource(MediaElement source)
        {
            Source = source;
            SourceName = source?.Name;
        }
    }
}
