/*
 * Drives the core library's binding helpers and interactivity pieces against bare Borders and
 * Grids, then asserts what each one exposes after DataContext changes, attachment, invocation or
 * clock advances. Source and DialogOwner serve as data contexts. CountAction records how often a
 * trigger fires its actions. Tests that depend on time reset HostClock first and then move it
 * forward explicitly. The mouse-wheel test installs a host page and an application, and clears the
 * page again in a finally block.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using Torrotec.Tests.Player;
using ValvaVel.Silverlight.Core;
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

        public class DialogOwner
        {
            public DelegateCommand Dismissed { get; set; }
        }

        /// <summary>
        /// Counts each Invoke, so a test can read how many times the trigger holding this action
        /// fired.
        /// </summary>
        private class CountAction : TriggerAction<FrameworkElement>
        {
            public int Count;

            protected override void Invoke(object parameter)
            {
                Count++;
            }
        }

        [Fact]
        public void BindingListener_FollowsTheBoundValueOfItsElementsDataContext()
        {
            var element = new Border { DataContext = new Source { Command = "first" } };
            var listener = new BindingListener { Binding = new Binding("Command") };
            int changes = 0;
            listener.Changed += (s, e) => changes++;

            // Nothing is evaluated until Element is set: this assignment reads Command from the
            // Border's DataContext, which gives Value "first" and raises the first Changed event.
            listener.Element = element;
            Assert.Equal("first", listener.Value);

            element.DataContext = new Source { Command = "second" };
            Assert.Equal("second", listener.Value);
            // Two changes in all: one from setting Element and one from replacing the DataContext.
            Assert.Equal(2, changes);

            listener.Element = null;
            // Detaching from the element clears Value instead of keeping the last bound string.
            Assert.Null(listener.Value);
        }

        [Fact]
        public void DataContextChangeDetector_ReportsInheritedDataContextChanges()
        {
            var child = new Border();
            var parent = new Border { Child = child };
            int changes = 0;
            // The detector watches only the child, while the change is made on the parent, so a
            // count of one shows that inherited DataContext changes are reported, and reported
            // once.
            new DataContextChangeDetector(child).DataContextChanged += (s, e) => changes++;

            parent.DataContext = new Source();

            Assert.Equal(1, changes);
        }
    

        [Fact]
        public void ShowChildWindowAction_ClosingOnADataContextChangeRunsTheShownViewModelsCommand()
        {
            var element = new Border();
            int dismissed = 0;
            element.DataContext = new DialogOwner { Dismissed = new DelegateCommand(() => dismissed++) };
            var action = new ShowChildWindowAction { ChildWindow = new ChildWindow(), DismissedCommandPath = "Dismissed", CloseOnDataContextChange = true };
            action.Attach(element);
            action.CallInvoke(null);

            // The new DataContext is a Source with no Dismissed property, so the single counted
            // run is the command on the DialogOwner that was the DataContext when the action was
            // invoked.
            element.DataContext = new Source();

            Assert.Equal(1, dismissed);
        }

        [Fact]
        public void PropertyChangeTrigger_AttachesBeforeItsBindingIsSet()
        {
            var element = new Border { DataContext = new Source { Command = "first" } };
            var trigger = new PropertyChangeTrigger();
            var action = new CountAction();
            trigger.Actions.Add(action);

            Interaction.GetTriggers(element).Add(trigger);
            // The trigger is already attached to the Border at this point; the binding arrives
            // afterwards and must still be connected to the element's DataContext.
            trigger.Binding = new Binding("Command");
            element.DataContext = new Source { Command = "second" };

            // One action run in total across setting the binding and the single DataContext
            // change.
            Assert.Equal(1, action.Count);
        }

        [Fact]
        public void FlipTriggerAction_FlipsTopToBottomInASecondWhenNoDurationIsSet()
        {
            HostClock.Reset();
            var front = new Border { Name = "Front" };
            var back = new Border { Name = "Back", Visibility = Visibility.Collapsed };
            var root = new Grid();
            root.Children.Add(front);
            root.Children.Add(back);
            var action = new FlipTriggerAction { FrontElementName = "Front", BackElementName = "Back", FlipDirection = FlipDirection.TopToBottom };
            action.Attach(root);

            action.CallInvoke(null);
            // The clock moves 1.1 s rather than 1 s, so it ends past the one-second default
            // duration that the test name describes.
            HostClock.Advance(TimeSpan.FromSeconds(1.1));

            Assert.Equal(Visibility.Collapsed, front.Visibility);
            Assert.Equal(Visibility.Visible, back.Visibility);
            // The back face is turned about the axis the container turns about, so it ends upright.
            var backFace = (PlaneProjection)back.Projection;
            Assert.Equal(180, backFace.RotationX);
            Assert.Equal(0, backFace.RotationY);
        }

        [Fact]
        public void MouseWheelScrollBehavior_LeavesThePageWheelWhenTheScrollViewerIsGone()
        {
            // The behavior reaches the page and the application host, so both are supplied before
            // it attaches; HostPage is reset in finally so later tests start without it.
            HtmlPage.HostPage = new PlayerTestPage();
            try
            {
                new Application();
                Application.Current.Host.Settings.Windowless = true;
                var element = new Border { Child = new ScrollViewer() };
                Interaction.GetBehaviors(element).Add(new MouseWheelScrollBehavior());

                element.RaiseMouse("MouseEnter", new System.Windows.Input.MouseEventArgs());
                // Removing the ScrollViewer between enter and leave checks that leaving still
                // releases the page wheel when the element it scrolled is gone.
                element.Child = null;
                element.RaiseMouse("MouseLeave", new System.Windows.Input.MouseEventArgs());

                Assert.False(HtmlPage.Document.RaiseEvent("onmousewheel", null));
            }
            finally
            {
                HtmlPage.HostPage = null;
            }
        }
    }
}
