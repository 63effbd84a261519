/*
 * Checks ViewModel change notification through OrderViewModel, whose Dependencies attributes list,
 * as comma-separated names, the properties or fields that each property follows. NotifyChange
 * raises PropertyChanged along the chain of dependents, for example from Price to Total to
 * TotalText. For command properties it raises CanExecuteChanged instead. Price itself appears in
 * the notifications, while the field name tax does not.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValvaVel.Silverlight.Core;
using Xunit;

namespace Torrotec.Tests.Core
{
    public class ViewModelTests
    {
        private class OrderViewModel : ViewModel
        {
            private readonly DelegateCommand buy;
            private double price;
            private double tax;

            public OrderViewModel()
            {
                // Buy is enabled only while Price is positive; its Dependencies entry on Price
                // keeps CanExecute listeners in step when Price changes.
                buy = new DelegateCommand(() => { }, () => Price > 0);
            }

            public double Price
            {
                get { return price; }
                set { price = value; NotifyChange("Price"); }
            }

            /// <summary>
            /// Names one property and one private field, so notifying either of them refreshes
            /// Total.
            /// </summary>
            [Dependencies("Price, tax")]
            public double Total
            {
                get { return price + tax; }
            }

            [Dependencies("Total")]
            public string TotalText
            {
                get { return Total.ToString(); }
            }

            [Dependencies("Price")]
            public ICommand Buy
            {
                get { return buy; }
            }

            public void SetTax(double value)
            {
                tax = value;
                // Notifies by field name; tax is not a property, so only its dependents are
                // raised.
                NotifyChange("tax");
            }
        }

        [Fact]
        public void NotifyChange_RaisesThePropertyAndEveryPropertyThatDependsOnItTransitively()
        {
            var model = new OrderViewModel();
            var raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            model.Price = 3;

            // The notifications are transitive and ordered: Total depends on Price, and TotalText
            // depends on Total.
            Assert.Equal(new[] { "Price", "Total", "TotalText" }, raised);
        }

        [Fact]
        public void NotifyChange_OfAFieldRaisesOnlyThePropertiesThatNameIt()
        {
            var model = new OrderViewModel();
            var raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            model.SetTax(1);

            Assert.Equal(new[] { "Total", "TotalText" }, raised);
        }

        [Fact]
        public void NotifyChange_RaisesCanExecuteChangedOnDependentCommandsInsteadOfPropertyChanged()
        {
            var model = new OrderViewModel();
            var raised = new List<string>();
            model.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            int canExecuteChanges = 0;
            model.Buy.CanExecuteChanged += (s, e) => canExecuteChanges++;

            Assert.False(model.Buy.CanExecute(null));
            model.Price = 5;

            Assert.Equal(1, canExecuteChanges);
            Assert.True(model.Buy.CanExecute(null));
            Assert.DoesNotContain("Buy", raised);
        }
    }
}
