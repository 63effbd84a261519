using System.Windows.Controls;
using System.Windows.Data;
using ValvaVel.Silverlight.Core.Interactivity;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class BindingListenerTests
    {
        public class Source
        {
            public string Command { get; set; }
        }

        [Fact]
        public void BindingListener_FollowsTheBoundValueOfItsElementsDataContext()
        {
            var element = new Border { DataContext = new Source { Command = "first" } };
            var listener = new BindingListener { Binding = new Binding("Command") };
            int changes = 0;
            listener.Changed += (s, e) => changes++;

            listener.Element = element;
            Assert.Equal("first", listener.Value);

            element.DataContext = new Source { Command = "second" };
            Assert.Equal("second", listener.Value);
            Assert.Equal(2, changes);

            listener.Element = null;
            Assert.Null(listener.Value);
        }

        [Fact]
        public void DataContextChangeDetector_ReportsInheritedDataContextChanges()
        {
            var child = new Border();
            var parent = new Border { Child = child };
            int changes = 0;
            new DataContextChangeDetector(child).DataContextChanged += (s, e) => changes++;

            parent.DataContext = new Source();

            Assert.Equal(1, changes);
        }
    }
}
