/*
 * A hyperlink button that adds a text tooltip with a vertical offset, opens links in a new window
 * while Control or Shift is held, and can leave full-screen mode after a click. OnClick sends FTP
 * and SFTP links, and navigations the base class refuses, through the browser window.
 * NavigationFailed handlers can swallow scheme-read and unsupported-navigation exceptions by
 * setting Handled. TargetName is changed temporarily during a click and restored after the
 * navigation.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ValvaVel.Silverlight.Controls
{
    public class Hyperlink : HyperlinkButton
    {
        #region Dependency Properties

        /// <summary>
        /// Both tooltip properties share one change callback, which builds the ToolTip from the
        /// current values of both.
        /// </summary>
        public static readonly DependencyProperty TooltipProperty = DependencyProperty.Register("Tooltip", typeof(string), typeof(Hyperlink), new PropertyMetadata(OnDependencyPropertyChanged));

        public static readonly DependencyProperty TooltipOffsetProperty = DependencyProperty.Register("TooltipOffset", typeof(double), typeof(Hyperlink), new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Defaults to false, so full-screen mode is kept unless this is turned on.
        /// </summary>
        public static readonly DependencyProperty ExitFullScreenOnClickProperty = DependencyProperty.Register("ExitFullScreenOnClick", typeof(bool), typeof(Hyperlink), new PropertyMetadata(false));

        #endregion Dependency Properties

        #region Events

        /// <summary>
        /// Occurs when reading the scheme of <see cref="HyperlinkButton.NavigateUri"/> or navigating
        /// in <see cref="OnClick"/> throws an exception.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> NavigationFailed;

        #endregion Events

        #region Properties

        public string Tooltip
        {
            get
            {
                return (string)GetValue(TooltipProperty);
            }
            set
            {
                SetValue(TooltipProperty, value);
            }
        }

        public double TooltipOffset
        {
            get
            {
                return (double)GetValue(TooltipOffsetProperty);
            }
            set
            {
                SetValue(TooltipOffsetProperty, value);
            }
        }

        public bool ExitFullScreenOnClick
        {
            get
            {
                return (bool)GetValue(ExitFullScreenOnClickProperty);
            }
            set
            {
                SetValue(ExitFullScreenOnClickProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Hyperlink hyperlink = d as Hyperlink;
            if (hyperlink != null)
            {
                if (e.Property == TooltipProperty || e.Property == TooltipOffsetProperty)
                {
                    hyperlink.OnTooltipChanged();
                }
            }
        }

        private void OnTooltipChanged()
        {
            // Only a non-empty Tooltip builds a ToolTip, and every such change replaces the
            // previous one with a fresh object.
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                ToolTip toolTip = new ToolTip();
                toolTip.Visibility = string.IsNullOrEmpty(this.Tooltip) ? Visibility.Collapsed : Visibility.Visible;
                toolTip.VerticalOffset = this.TooltipOffset;
                toolTip.Content = Tooltip;
                ToolTipService.SetToolTip(this, toolTip);
            }
        }

        /// <summary>
        /// Invokes the <see cref="HyperlinkButton.NavigateUri"/> when the <see cref="HyperlinkButton"/> is
        /// clicked.
        /// </summary>
        /// <remarks>
        /// Because this method handles all link behavior, it can be considered a replacement for the
        /// <see cref="ButtonBase.OnClick"/> method, which should not be called directly.
        /// </remarks>
        protected override void OnClick()
        {
            // Without a NavigateUri the click does nothing at all, including the full-screen exit
            // at the end.
            if (NavigateUri == null)
            {
                return;
            }
            // A missing target is treated as the current frame, which the modifier check below
            // relies on.
            if (TargetName == null)
            {
                TargetName = "_self";
            }

            // Open non-current windows when a modifier is down
            string saveTargetName = null;
            // The equality tests match Control alone or Shift alone; both together, or either with
            // Alt, leave the target unchanged. Only the frame-relative targets are redirected to a
            // new window, while a named target is kept.
            if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (TargetName == "_self" || TargetName == "_parent" || TargetName == "_top")
                {
                    saveTargetName = TargetName;
                    TargetName = "_blank";
                }
            }
            string scheme = null;
            try
            {
                // Uri.Scheme throws InvalidOperationException for a relative URI. If a handler
                // sets Handled, scheme stays null and the click falls through to the base
                // navigation.
                scheme = NavigateUri.Scheme;
            }
            catch (InvalidOperationException ex)
            {
                ExceptionEventArgs args = new ExceptionEventArgs(ex);
                RaiseEvent(NavigationFailed, args);
                if (!args.Handled)
                {
                    // A bare throw rethrows the same exception with its original stack trace.
                    throw;
                }
            }

            // FTP and SFTP links are opened through the browser.
            if (scheme == Uri.UriSchemeFtp || scheme == "sftp")
            {
                HtmlPage.Window.Navigate(NavigateUri, TargetName);
            }
            else
            {
                try
                {
                    // Performs the standard HyperlinkButton navigation, which may throw the two
                    // exceptions caught below.
                    base.OnClick();
                }
                catch (NotSupportedException ex)
                {
                    ExceptionEventArgs args = new ExceptionEventArgs(ex);
                    RaiseEvent(NavigationFailed, args);
                    if (!args.Handled)
                    {
                        throw;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Try using the browser if navigation is denied
                    HtmlPage.Window.Navigate(NavigateUri, TargetName);
                }
            }

            // Restore the target name
            if (saveTargetName != null)
            {
                TargetName = saveTargetName;
            }

            if (ExitFullScreenOnClick && Application.Current.Host.Content.IsFullScreen)
            {
                // Queued on the dispatcher, so full-screen mode ends after OnClick and the
                // navigation above have returned.
                Dispatcher.BeginInvoke(() =>
                {
                    Application.Current.Host.Content.IsFullScreen = false;
                });
            }
        }

        /// <summary>
        /// Helper method to raise events.
        /// </summary>
        private void RaiseEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            // The delegate arrives as a parameter, so the null check and the call use the same set
            // of subscribers.
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion Methods
    }
}
