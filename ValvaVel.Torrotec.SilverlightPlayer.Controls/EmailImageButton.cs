/*
 * Defines an image button whose checked state can only stick while the UseServerForSMTP dependency
 * property is true, which a click handler wired in the constructor enforces.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ValvaVel.Silverlight.Controls;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
	public class EmailImageButton : ImageButton
	{
		public EmailImageButton()
		{
			Click += EmailImageButton_Click;
		}

		void EmailImageButton_Click(object sender, RoutedEventArgs e)
		{
			// Without server SMTP the button cannot stay checked, so a click that checks it is
			// undone.
			if(IsChecked && !UseServerForSMTP)
			{
				IsChecked = false;
			}
		}

		public bool UseServerForSMTP
		{
			get { return (bool) GetValue(UseServerForSMTPProperty); }
			set { SetValue(UseServerForSMTPProperty, value); }
		}

		/// <summary>
		/// The default is false, so every click that checks the button is reverted until this
		/// property is set.
		/// </summary>
		public static readonly DependencyProperty UseServerForSMTPProperty =
			DependencyProperty.Register("UseServerForSMTP", typeof (bool), typeof (EmailImageButton),
			                            new PropertyMetadata(false));

	}
}
