/*
 * Checks DelegateCommand and DelegateCommand<int>. CanExecute must reflect the supplied predicate
 * at call time, RaiseCanExecuteChanged must notify subscribers, and the generic form must convert
 * its object parameter before calling its delegates.
 */
using ValvaVel.Silverlight.Core;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class DelegateCommandTests
    {
        [Fact]
        public void CanExecute_FollowsItsFunctionAndRaiseCanExecuteChangedTellsListeners()
        {
            bool allowed = false;
            int runs = 0, changes = 0;
            var command = new DelegateCommand(() => runs++, () => allowed);
            command.CanExecuteChanged += (s, e) => changes++;

            Assert.False(command.CanExecute(null));
            allowed = true;
            // CanExecute reads allowed on each call; the event only tells listeners to ask again,
            // and it fires exactly once here.
            command.RaiseCanExecuteChanged();
            command.Execute(null);

            Assert.True(command.CanExecute(null));
            Assert.Equal(1, changes);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void GenericCommand_HandsItsFunctionsTheParameterConvertedToItsType()
        {
            int received = 0;
            var command = new DelegateCommand<int>(p => received = p, p => p > 2);

            // 2 > 2 is false; the string "3" is converted to 3 and passes.
            Assert.False(command.CanExecute(2));
            Assert.True(command.CanExecute("3"));
            command.Execute("7");

            Assert.Equal(7, received);
        }
    }
}
