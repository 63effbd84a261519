/*
 * A base Silverlight player view that stacks overlays on a Grid named LayoutRoot as the
 * application moves through its states. The overlays are a transparent cover glass, a dimming
 * player glass, a loading spinner, a blocked-content message, a play cover and a login redirect,
 * ordered by the Z-index constants. SetApplicationState drives the overlays. ViewModelAttached
 * wires media-open handling and keyboard shortcuts to a PlayerViewModel, and
 * HandleKeyboardShortcut passes key presses to the shortcut manager. When ShowLogin, ShowCover or
 * SetApplicationState has a subscribed event, it hands off to that event entirely, so a host can
 * replace the built-in overlays. The player glass is reference counted, and IsReadyForInteraction
 * becomes true when that count returns to zero.
 */
using System.Windows.Media;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Silverlight.Controls;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Core.Animation;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using ValvaVel.Silverlight.Core.Localization;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer
{
	public class BasePlayer : UserControl, IPlayerView, IView
	{
		public delegate void IsReadyForInteractionChangedHandler(bool ready);

		public delegate void SetVideoHandler(VideoBrush videoBrush);

		public delegate void ShowCoverHandler();

		public delegate void ShowLoginHandler(Uri loginUrl);

		public delegate void SetApplicationStateHandler(ApplicationState state);

		public delegate void ViewModelAttachedHandler(IViewModel viewModel);

		/// <summary>
		/// Higher values draw above lower ones. The login view covers everything, the error text
		/// sits over both glasses and the cover, and the player glass is the lowest of these
		/// overlays.
		/// </summary>
		private const int LoginZIndex = 1050;
		private const int ErrorScreenZIndex = 1040;
		private const int CoverGlassZIndex = 1030;
		private const int CoverZIndex = 1020;
		private const int LoadingScreenZIndex = 1010;
		private const int PlayerGlassZIndex = 1000;

		private PlayerApplication playerApplication;
		private Grid layoutRoot;

		private bool isReadyForInteraction;
		private FrameworkElement glassCover;
		private FrameworkElement glassPlayer;
		/// <summary>
		/// Counts outstanding ShowPlayerGlass calls; the glass is removed only when HidePlayerGlass
		/// brings this back to zero.
		/// </summary>
		private int glassPlayerUsage;

		private FrameworkElement loadingScreen;
		private FrameworkElement errorScreen;

		protected KeyboardShortcutManager Shortcuts { get; private set; }

		private Strings strings = new Strings();

		public BasePlayer()
		{
			// With AutoSizeToFit off, Initialize leaves the control's own Width, Height and
			// alignment alone.
			AutoResolveCurrentSlide = true;
			AutoSizeToFit = false;
			AutoPlay = true;
			Shortcuts = new KeyboardShortcutManager();
		}

		protected PlayerApplication PlayerApplication
		{
			get
			{
				// Resolved on first access and then cached, so later reads reuse the same instance
				// once InstanceFor has returned one.
				if (playerApplication == null)
				{
					playerApplication = PlayerApplication.InstanceFor(this);
				}
				return playerApplication;
			}
		}

		public bool IsReadyForInteraction
		{
			get
			{
				return isReadyForInteraction;
			}
			private set
			{
				isReadyForInteraction = value;
				// Raised on every assignment, even when the value is unchanged, and
				// HidePlayerGlass assigns it on every call.
				if (IsReadyForInteractionChanged != null) IsReadyForInteractionChanged(value);
			}
		}

		public event IsReadyForInteractionChangedHandler IsReadyForInteractionChanged;

		public virtual ViewOptions Options { get; set; }

		public virtual void ViewModelAttached(IViewModel viewModel)
		{
            // Subscribers are notified for any view model, before the PlayerViewModel check, so
            // they also see attachments that the rest of this method ignores.
            if (ViewModelChanged != null)
            {
                ViewModelChanged(viewModel);
            }

			var playerViewModel = viewModel as PlayerViewModel;
			if (playerViewModel == null)
				return;

			// If the media has not opened yet, the cover glass stays until MediaOpened fires;
			// otherwise it is removed right away. The handler is added on each attachment that
			// reaches this branch.
			if (playerViewModel.MediaState == MediaElementState.Closed || playerViewModel.MediaState == MediaElementState.Opening)
				playerViewModel.MediaOpened += playerViewModel_MediaOpened;
			else
				HideCoverGlass();

            // Help is bound to KeyDown explicitly; the other shortcuts take the default event, KeyDown too.
            Shortcuts.SetShortcut(Key.H, KeyEvent.KeyDown, playerViewModel.Help);
            Shortcuts.SetShortcut(ModifierKeys.Control, Key.F1, KeyEvent.KeyDown, playerViewModel.Help);

			// SetShortcut replaces any earlier action for the same trigger, so a later attachment
			// rebinds these keys instead of stacking handlers. Because modifiers must match
			// exactly, plain Left and Right skip while Ctrl+Left and Ctrl+Right change slide.
			Shortcuts.SetShortcut(Key.Space, playerViewModel.TogglePlay);
            Shortcuts.SetShortcut(Key.Left, playerViewModel.SkipBack);
            Shortcuts.SetShortcut(Key.Right, playerViewModel.SkipForward);
            Shortcuts.SetShortcut(ModifierKeys.Control, Key.Left, playerViewModel.GoToPreviousSlide);
            Shortcuts.SetShortcut(ModifierKeys.Control, Key.Right, playerViewModel.GoToNextSlide);
            Shortcuts.SetShortcut(Key.M, playerViewModel.ToggleMute);
            Shortcuts.SetShortcut(ModifierKeys.Control, Key.Up, playerViewModel.NudgeEffectiveVolumeUp);
            Shortcuts.SetShortcut(ModifierKeys.Control, Key.Down, playerViewModel.NudgeEffectiveVolumeDown);
            Shortcuts.SetShortcut(ModifierKeys.Control, Key.Z, playerViewModel.UseScreenReaderView);
		}

        /// <summary>
        /// The (optional) player to display when the user toggles launches video full screen.
        /// </summary>
		public virtual Type FullScreenPlayer { get; set; }

		public virtual bool AutoSizeToFit { get; set; }

		public virtual bool AutoResolveCurrentSlide { get; set; }

		public virtual bool AutoPlay { get; set; }

		/// <summary>
		/// When ShowLoginRequested has a subscriber it takes over, and the Uri is built outside the
		/// try, so a malformed loginUrl throws to the caller. In the built-in path the same
		/// failure, or a null layoutRoot, is caught and logged.
		/// </summary>
		public virtual void ShowLogin(string loginUrl, string iframeTarget)
		{
			if (ShowLoginRequested != null)
			{
				ShowLoginRequested(new Uri(loginUrl));
				return;
			}

			try
			{
                // bring up a full-screen iframe chrome-less view of our login page.
                var loginRedirect = new LoginRedirectControl();
                loginRedirect.RedirectUrl = new Uri(loginUrl);
				loginRedirect.TargetName = iframeTarget;

                // Uses the highest overlay Z-index, so the login view covers the error text and
                // both glasses.
                loginRedirect.SetValue(Canvas.ZIndexProperty, LoginZIndex);
                layoutRoot.Children.Add(loginRedirect);
            }
			catch (Exception e)
			{
				PlayerLog.Instance.Append(LogLevel.Error, "The LoginRedirectControl could not be added to the layout tree.", e);
			}
		}

		public virtual void ShowCover()
		{
			if (ShowCoverRequested != null)
			{
				ShowCoverRequested();
				return;
			}

			// Takes a player-glass reference for the cover, and each button handler below releases
			// it. The glass outlives the cover only if other references remain.
			ShowPlayerGlass();

			var cover = new PlayCoverControl();
			cover.Play += (sender, args) =>
			{
				// Removal happens only inside this check, so the cover stays in place when the
				// DataContext is not a PlayerViewModel.
				var playerViewModel = layoutRoot.DataContext as PlayerViewModel;
				if (playerViewModel != null)
				{
					playerViewModel.Play.Execute(null);

					layoutRoot.Children.Remove(cover);
					// Example: Initializing takes the count to 1, ShowCover to 2, Ready back to 1,
					// and this call to 0, which fades the glass out and sets
					// IsReadyForInteraction.
					HidePlayerGlass(true);
				}
			};

			cover.PlayFullScreen += (sender, args) =>
			{
				var playerViewModel = layoutRoot.DataContext as PlayerViewModel;
				if (playerViewModel != null)
				{
					// Here the cover and glass are removed first, without a fade, and the
					// full-screen command runs last.
					layoutRoot.Children.Remove(cover);
					HidePlayerGlass(false);
					playerViewModel.PlayFullScreen.Execute(null);
				}
			};

            cover.SetValue(Canvas.ZIndexProperty, CoverZIndex);
            layoutRoot.Children.Add(cover);
		}

		/// <summary>
		/// The manager ignores key combinations that have no registered trigger.
		/// </summary>
		public virtual void HandleKeyboardShortcut(ModifierKeys modifiers, Key key, KeyEvent keyEvent)
		{
            Shortcuts.Execute(modifiers, key, keyEvent);
		}

		public virtual void OptionsLoaded()
		{
		
		}

		public event SetVideoHandler VideoBrushChanged;

		public event ShowLoginHandler ShowLoginRequested;

		public event ShowCoverHandler ShowCoverRequested;

		public event SetApplicationStateHandler ApplicationStateChanged;

		public event ViewModelAttachedHandler ViewModelChanged;

		/// <summary>
		/// There is no built-in behaviour here; the brush reaches the screen only through a
		/// VideoBrushChanged subscriber.
		/// </summary>
		public virtual void SetVideo(VideoBrush videoBrush)
		{
			if (VideoBrushChanged != null)
			{
				VideoBrushChanged(videoBrush);
			}
		}

		public virtual void SetApplicationState(ApplicationState state)
		{
			if (ApplicationStateChanged != null)
			{
				ApplicationStateChanged(state);
				return;
			}

			// Initializing must come first. It is the only place layoutRoot is looked up, and
			// every overlay below adds to it or removes from it.
			switch (state)
			{
				case ValvaVel.Torrotec.SilverlightPlayer.Core.ApplicationState.Initializing:
					Initialize();
					ShowCoverGlass();
					// Takes the first player-glass reference, which Ready releases again.
					ShowPlayerGlass();
					break;
				case ValvaVel.Torrotec.SilverlightPlayer.Core.ApplicationState.LoadingPresentation:
					ShowLoadingScreen();
					break;
				case ValvaVel.Torrotec.SilverlightPlayer.Core.ApplicationState.PresentationNotAvailable:
					// Removes the spinner at once, without fading, before the message text is
					// added.
					HideLoadingScreen(false);
					ShowBlockedPresentationScreen(strings.ContentNotFoundMessage);
					break;
				case ValvaVel.Torrotec.SilverlightPlayer.Core.ApplicationState.NotAuthorized:
					HideLoadingScreen(false);
					ShowBlockedPresentationScreen(strings.NotAuthorizedMessage);
					break;
				case ValvaVel.Torrotec.SilverlightPlayer.Core.ApplicationState.ConnectionLimitExceeded:
					HideLoadingScreen(false);
					ShowBlockedPresentationScreen(strings.ConnectionLimitReachedMessage);
					break;
				case ValvaVel.Torrotec.SilverlightPlayer.Core.ApplicationState.Ready:
					// Fades out the spinner and the glass and drops the cover glass.
					// IsReadyForInteraction turns true only if no other glass reference remains,
					// such as one held by a cover that is still shown.
					HideLoadingScreen(true);
					HidePlayerGlass(true);
					HideCoverGlass();
					break;
			}
		}

		public virtual void Activate()
		{

		}

		private void Initialize()
		{
			// FindName returns null when no element has that name; the cast throws if the element
			// exists but is not a Grid.
			layoutRoot = (Grid)FindName("LayoutRoot");
			if (AutoSizeToFit)
			{
				// When the player view is bound for auto sizing, it's up to the container to
				// determine the width and height. Our only job is to get out of the way and
				// allow the container full rendering control.

				Height = double.NaN;
				// double.NaN is the auto value for Width and Height, so layout sizes the control
				// from its container.
				Width = double.NaN;

				HorizontalAlignment = HorizontalAlignment.Stretch;
				VerticalAlignment = VerticalAlignment.Stretch;
			}
		}

		private void playerViewModel_MediaOpened(object sender, EventArgs e)
		{
			HideCoverGlass();
		}

		/// <summary>
		/// Builds a Rectangle in layoutRoot. With hit testing on, it takes mouse input away from
		/// everything at a lower Z-index, even when fully transparent.
		/// </summary>
		private FrameworkElement AddGlass(int zIndex, Color color, bool hittestVisible)
		{
			var element = new Rectangle();
			element.SetValue(Canvas.ZIndexProperty, zIndex);
			element.Fill = new SolidColorBrush(color);
			element.IsHitTestVisible = hittestVisible;
			layoutRoot.Children.Add(element);
			return element;
		}

		private void ShowBlockedPresentationScreen(string message)
		{
			// Only the first blocked message is shown; later calls made while the error screen
			// exists leave its text unchanged.
			if (errorScreen == null)
			{
				var textBlock = new TextBlock();
				textBlock.HorizontalAlignment = HorizontalAlignment.Center;
				textBlock.VerticalAlignment = VerticalAlignment.Center;
				textBlock.TextWrapping = TextWrapping.Wrap;
				textBlock.FontWeight = FontWeights.Bold;
				// White at alpha 128 of 255, roughly half opacity.
				textBlock.Foreground = new SolidColorBrush(Color.FromArgb(128, 255, 255, 255));
				textBlock.Text = message;
				
				errorScreen = textBlock;

				errorScreen.SetValue(Canvas.ZIndexProperty, ErrorScreenZIndex);
				layoutRoot.Children.Add(errorScreen);
			}
		}

		private void ShowLoadingScreen()
		{
			if (loadingScreen == null)
			{
				loadingScreen = MakeLoadingScreen();

				loadingScreen.SetValue(Canvas.ZIndexProperty, LoadingScreenZIndex);
				// Both spans are int.MaxValue, so the loading screen covers every row and column
				// of the grid whatever its definitions.
				loadingScreen.SetValue(Grid.ColumnSpanProperty, int.MaxValue);
				loadingScreen.SetValue(Grid.RowSpanProperty, int.MaxValue);
				layoutRoot.Children.Add(loadingScreen);
			}

            // Runs on every call, including when the screen already existed, animating Opacity to
            // 1 with a duration argument of 0.5.
            DoubleAnimationHelper.Animate(loadingScreen, OpacityProperty, 1, 0.5, DoubleAnimationHelper.LinearInterpolation, null);
		}

		private FrameworkElement MakeLoadingScreen()
		{
			// The text here and the background below use alpha 204 of 255, which is 80 percent
			// opacity.
			var spinner = new LoadingSpinner()
				{
					Content = new TextBlock()
						{
							Text = strings.LoadingSpinnerMessage,
							FontSize = 16,
							Foreground = new SolidColorBrush(Color.FromArgb(204, 255, 255, 255)),
							Margin = new Thickness(5, 0, 0, 0)
						},
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
					Margin = new Thickness(10, 8, 13, 8)
				};

			var background = new Rectangle()
				{
					HorizontalAlignment = HorizontalAlignment.Stretch,
					VerticalAlignment = VerticalAlignment.Stretch,
					Fill = new SolidColorBrush(Color.FromArgb(204, 0, 0, 0)),
					RadiusX = 21,
					RadiusY = 21,
				};

			// A centred Grid, so the rounded background stretches to the size of the spinner that
			// shares its cell.
			var root = new Grid()
				{
					VerticalAlignment = VerticalAlignment.Center,
					HorizontalAlignment = HorizontalAlignment.Center
				};

			root.Children.Add(background);
			root.Children.Add(spinner);

			return root;
		}

		private void HideLoadingScreen(bool animate)
		{
			if (loadingScreen != null)
			{
				if (animate)
					DoubleAnimationHelper.Hide(loadingScreen, 0, 0.5, DoubleAnimationHelper.LinearInterpolation, true);
				else
					layoutRoot.Children.Remove(loadingScreen);

				// Cleared in both branches, so the next ShowLoadingScreen builds a new screen
				// instead of reusing one that is fading out.
				loadingScreen = null;
			}
		}

		private void ShowPlayerGlass()
		{
			if (glassPlayer == null)
			{
				glassPlayer = AddGlass(PlayerGlassZIndex, Color.FromArgb(128, 0, 0, 0), true);
			}
			glassPlayerUsage++;
		}

		private void HidePlayerGlass(bool animate)
		{
			// Clamped at zero, so extra hides cannot push the count negative and force extra shows
			// later.
			glassPlayerUsage = Math.Max(glassPlayerUsage - 1, 0);
			if (glassPlayerUsage == 0 && glassPlayer != null)
			{
				if (animate)
				{
					DoubleAnimationHelper.Hide(glassPlayer, 0, 1, DoubleAnimationHelper.LinearInterpolation, true);
				}
				else
				{
					layoutRoot.Children.Remove(glassPlayer);
				}
				glassPlayer = null;
			}
			// Example: with a count of 2, a hide leaves 1, the glass stays and this reports false;
			// the next hide reaches 0 and reports true.
			IsReadyForInteraction = (glassPlayerUsage == 0);
		}

		private void ShowCoverGlass()
		{
			// Fully transparent (alpha 0) but hit-test visible, so it blocks input to everything
			// below it without dimming anything. It stays until the media opens or the state
			// becomes Ready.
			glassCover = AddGlass(CoverGlassZIndex, Color.FromArgb(0, 0, 0, 0), true);
		}

		private void HideCoverGlass()
		{
			if (glassCover != null)
			{
				layoutRoot.Children.Remove(glassCover);
				glassCover = null;
			}
		}

		/// <summary>
		/// The explicit IView members forward to the UserControl's own Focus and Dispatcher.
		/// </summary>
		bool IView.Focus()
		{
			return Focus();
		}

		System.Windows.Threading.Dispatcher IView.Dispatcher
		{
			get { return Dispatcher; }
		}
	}
}
