using System.Windows.Controls;
using System.Windows.Input;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// List item that tells its BetterListBox when it is clicked, even when a child control has
    /// already handled the click.
    /// </summary>
    public class BetterListBoxItem : ListBoxItem
    {
        private BetterListBox parentListBox;

        #region Constructors
        public BetterListBoxItem(BetterListBox parentListBox)
        {
            this.parentListBox = parentListBox;
            // Passing true to AddHandler delivers events already marked handled, which a normal
            // handler would never see.
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(HandledMouseLeftButtonDown), true);
        }
        #endregion

        #region Methods
        // Handled events can only be caught when using an event handling proxy...
        private void HandledMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                // Even if this item was clicked on we need to keep track of it
                // so it can be made visible when needed.
                parentListBox.SelectListBoxItem(this);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Clears the flag set by the base class so the click keeps bubbling; the handled-event
            // handler above covers clicks a child consumed.
            e.Handled = false;
        }
        #endregion
    }
}
