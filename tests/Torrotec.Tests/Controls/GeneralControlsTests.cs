/*
 * Covers controls that need a template or live layout. The audio menu fills its radio buttons from
 * Inputs, and the image sequence swaps its frame pattern while playing. The trimmable text block
 * keeps its rich inlines, and the virtualizing tree keeps a row's expanded state across new
 * containers. Templates are parsed from XAML by Template, and each control joins a fresh
 * ControlHost page before its parts are read.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ValvaVel.Silverlight.Controls;
using Xunit;

namespace Torrotec.Tests.Controls
{
    /// <summary>
    /// The general controls that ship without a default template: each gets a small one here, as
    /// a skin would give it.
    /// </summary>
    public class GeneralControlsTests
    {
        /// <summary>
        /// Wraps the given part elements in a Grid inside a ControlTemplate that declares the
        /// presentation and x namespaces, so each part's x:Name can be found by ControlHost.Part.
        /// </summary>
        private static ControlTemplate Template(string parts)
        {
            return (ControlTemplate)XamlReader.Load(
                "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
                "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Grid>" + parts + "</Grid></ControlTemplate>");
        }

        [Fact]
        public void AudioMeterMenu_InputsSetBeforeTheTemplate_NameTheInputButtons()
        {
            using (var host = new ControlHost())
            {
                var menu = host.Add(new AudioMeterMenu
                {
                    Inputs = new ObservableCollection<string> { "Mic", "Line" },
                    SelectedInput = "Line",
                    Template = Template("<RadioButton x:Name=\"Input0\" /><RadioButton x:Name=\"Input1\" /><RadioButton x:Name=\"Input2\" />")
                });

                // There are two inputs and three buttons. The first button shows the first input,
                // the button for the selected Line is checked, and the spare third button is
                // collapsed.
                Assert.Equal("Mic", ControlHost.Part<RadioButton>(menu, "Input0").Content);
                Assert.Equal(true, ControlHost.Part<RadioButton>(menu, "Input1").IsChecked);
                Assert.Equal(Visibility.Collapsed, ControlHost.Part<RadioButton>(menu, "Input2").Visibility);
            }
        }

        [Fact]
        public void ImageSequence_PathFormatChangedWhilePlaying_PlaysTheNewFramesFromTheFirst()
        {
            using (var host = new ControlHost())
            {
                // Turning a0 into a{0} gives a path format whose index fills the frame number. Set
                // b has only the two frames b0 and b1, each 20 pixels wide.
                string a = host.WritePng("a0", 10).AbsoluteUri.Replace("a0", "a{0}");
                string b = host.WritePng("b0", 20).AbsoluteUri.Replace("b0", "b{0}");
                host.WritePng("b1", 20);
                var sequence = host.Add(new ImageSequence
                {
                    Template = Template("<Image x:Name=\"Image0\" /><Image x:Name=\"Image1\" />"),
                    ImagePathFormat = a,
                    IsPlaying = true
                });
                var images = new[] { ControlHost.Part<Image>(sequence, "Image0"), ControlHost.Part<Image>(sequence, "Image1") };
                HostClock.Advance(TimeSpan.FromSeconds(0.25));

                // After a quarter second of playing set a, the frame count and the pattern change.
                // Another quarter second must leave both images on b frames. The names are
                // compared sorted, since which image holds which frame is not asserted.
                sequence.TotalFrames = 2;
                sequence.ImagePathFormat = b;
                HostClock.Advance(TimeSpan.FromSeconds(0.25));

                var shown = images.Select(image => ((BitmapImage)image.Source).UriSource.Segments[^1]).OrderBy(name => name);
                Assert.Equal(new[] { "b0.png", "b1.png" }, shown);
            }
        }

        [Fact]
        public void TrimmableTextBlock_WithInlinesAndNoText_KeepsTheInlinesWhenMeasured()
        {
            using (var host = new ControlHost())
            {
                var text = new TrimmableTextBlock { TextTrimming = TextTrimming.WordEllipsis };
                text.Inlines.Add(new Run { Text = "Hello there" });
                host.Add(text);

                // A width of 20 is narrower than the text, so word trimming applies. With Text
                // left empty, the Run added to Inlines must survive the measure.
                text.Measure(new Size(20, 50));

                Assert.Equal("Hello there", ((Run)text.Inlines.Single()).Text);
            }
        }

        /// <summary>
        /// Tree data in which each node lists its children in an observable collection, read
        /// through ChildItemSourcePath.
        /// </summary>
        public class Node
        {
            public Node(params Node[] children)
            {
                Children = new ObservableCollection<Node>(children);
            }

            public ObservableCollection<Node> Children { get; private set; }
        }

        [Fact]
        public void VirtualizingTreeView_ExpandedNodeInANewContainer_CollapsesAndExpandsOnce()
        {
            using (var host = new ControlHost())
            {
                var tree = host.Add(new VirtualizingTreeView { ChildItemSourcePath = "Children", HierarchicalItemSource = new[] { new Node(new Node(), new Node()) } });
                ((VirtualizingTreeViewItem)tree.ItemContainerGenerator.ContainerFromIndex(0)).IsExpanded = true;
                // The tree shows its rows flat: the expanded root plus its two children make 3
                // items.
                Assert.Equal(3, tree.Items.Count);

                // A new row template makes every row's container again.
                tree.DisplayMemberPath = "Children";
                var item = (VirtualizingTreeViewItem)tree.ItemContainerGenerator.ContainerFromIndex(0);
                Assert.True(item.IsExpanded);
                item.IsExpanded = false;
                // Collapsing leaves only the root, 1 item. Expanding again gives 3 rather than 5,
                // so the children are added just once.
                Assert.Equal(1, tree.Items.Count);
                item.IsExpanded = true;
                Assert.Equal(3, tree.Items.Count);
            }
        }
    }
}
