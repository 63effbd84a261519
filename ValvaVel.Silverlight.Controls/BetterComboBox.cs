/*
 * Lets a combo box disable individual items: when IsEnabledMemberPath is set, each item container
 * it creates gets its IsEnabled bound one way to that path on its data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValvaVel.Silverlight.Controls
{
    public class BetterComboBox : ComboBox
    {
        #region IsEnabledMemberPath
        /// <summary>
        /// The default is null, which means no binding. A change only triggers a new measure pass.
        /// </summary>
        public static readonly DependencyProperty IsEnabledMemberPathProperty =
            DependencyProperty.Register(
            "IsEnabledMemberPath",
            typeof(string),
            typeof(BetterComboBox),
            new PropertyMetadata((string)null, OnIsEnabledMemberPathChanged));

        public string IsEnabledMemberPath
        {
            get { return (string)GetValue(IsEnabledMemberPathProperty); }
            set { SetValue(IsEnabledMemberPathProperty, value); }
        }
        #endregion IsEnabledMemberPath

        #region IsEnabledMemberPath Members

        static void OnIsEnabledMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BetterComboBox)d).OnIsEnabledMemberPathChanged(e);
        }

        void OnIsEnabledMemberPathChanged(DependencyPropertyChangedEventArgs e)
        {
            // The binding itself is attached only when a container is created in
            // GetContainerForItemOverride, so changing the path here affects only containers made
            // after the change.
            InvalidateMeasure();
        }

        #endregion IsEnabledMemberPath Members


        protected override DependencyObject GetContainerForItemOverride()
        {
            var container = new ComboBoxItem();

            // A null or empty path skips the binding, so the container keeps its own IsEnabled
            // value.
            if (!string.IsNullOrEmpty(IsEnabledMemberPath))
            {
                // The path is resolved against the container's data context. OneWay means the
                // container never writes IsEnabled back to the item.
                Binding b = new Binding(IsEnabledMemberPath) { Mode = BindingMode.OneWay };
                container.SetBinding(IsEnabledProperty, b);
            }

            return container;
        }

    }
}
