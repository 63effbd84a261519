/*
 * A Silverlight share dialog lets the user send an invitation to a presentation by e-mail, either
 * through a bound send command or by opening the local mail client with a mailto link. When
 * IsActive turns true, the form is cleared and GetInvitationCommand runs. The host answers by
 * setting GetInvitationResult, which fills the sender, subject and body. The body's first link
 * containing /Play/ is kept in step with the start time field by rewriting its playFrom query
 * value in milliseconds. Send validates the form, copies the fields into the fetched invitation
 * and runs SendInvitationCommand, whose SendInvitationResult switches the template to the Success
 * or Error visual state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;
using System.Collections.ObjectModel;
using System.Text;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The template must supply every part listed here. OnApplyTemplate fetches each one through
    /// GetRequiredChild, which throws when a part is missing or has the wrong type. The three
    /// GeneralStates are entered by GoToNormalState, GoToSuccessState and GoToErrorState.
    /// </summary>
    [TemplatePart(Name = "FromBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "TimeBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "ErrorText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "SubjectBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "MessageBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "ToBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "TimeLabel", Type = typeof(TextBlock))]
    [TemplatePart(Name = "TimeStackPanel", Type = typeof(StackPanel))]
    [TemplatePart(Name = "EnableTimeCheckBox", Type = typeof(CheckBox))]
    [TemplatePart(Name = "CloseErrorButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "UseEmailButton", Type = typeof(ButtonBase))]
    [TemplateVisualState(GroupName = "GeneralStates", Name = "Success")]
    [TemplatePart(Name = "CloseSuccessButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "SendButton", Type = typeof(ButtonBase))]
    [TemplateVisualState(GroupName = "GeneralStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "GeneralStates", Name = "Error")]
    public class ShareControl : Control
    {        
        /// <summary>
        /// Group 1 is hours (any number of digits), group 2 is minutes and group 3 is seconds (one
        /// or two digits each). Leading parts and their colons are optional, so "45", "5:30" and
        /// "1:02:03" all match, while "1:2:3:4" or text with letters does not.
        /// </summary>
        private const string timeRegexPattern = @"^(?:(?:(?:(?:(\d+)){0,1}:){0,1}(?:(\d{1,2}))){0,1}:){0,1}(\d{1,2})$";
        /// <summary>
        /// Localized text for the validation and error messages shown in ErrorText.
        /// </summary>
        private readonly Strings strings = new Strings();
        /// <summary>
        /// Set just before SendInvitationCommand runs and cleared after its result is handled, so a
        /// SendInvitationResult change at any other time is ignored.
        /// </summary>
        private bool listenForSendInvitationResultChange;
        /// <summary>
        /// The same guard for GetInvitationCommand. Activate sets it before the command runs, so a
        /// result assigned during Execute itself is still caught.
        /// </summary>
        private bool listenForGetInvitationResultChange;
        /// <summary>
        /// The invitation returned by the get command. Send reuses it so that fields the form does
        /// not edit travel along, and creates an empty one if none arrived.
        /// </summary>
        private EmailMessage invite;
        /// <summary>
        /// Guards Activate and ApplyPlayStatus, which dependency property callbacks can reach
        /// before any template has been applied.
        /// </summary>
        private bool wereTemplatePartsLoaded;
        /// <summary>
        /// Template parts, assigned once in OnApplyTemplate.
        /// </summary>
        private TextBox SubjectBox;
        private TextBox MessageBox;
        private TextBox ToBox;
        private TextBox FromBox;
        private TextBlock TimeLabel;
        private StackPanel TimeStackPanel;
        private TextBox TimeBox;
        private CheckBox EnableTimeCheckBox;
        private TextBlock ErrorText;
        private ButtonBase UseEmailButton;
        private ButtonBase SendButton;
        private ButtonBase CloseSuccessButton;
        private ButtonBase CloseErrorButton;

        public ShareControl()
        {
            DefaultStyleKey = typeof (ShareControl);
        }

        /// <summary>
        /// Every part is fetched before the flag is set, so a missing part throws while the flag is
        /// still false. IsActive and PlayStatus may already have been set while there was no
        /// template, so both are applied again at the end.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            SubjectBox = GetRequiredChild<TextBox>("SubjectBox");
            MessageBox = GetRequiredChild<TextBox>("MessageBox");
            ToBox = GetRequiredChild<TextBox>("ToBox");
            FromBox = GetRequiredChild<TextBox>("FromBox");

            TimeLabel = GetRequiredChild<TextBlock>("TimeLabel");
            TimeStackPanel = GetRequiredChild<StackPanel>("TimeStackPanel");
            TimeBox = GetRequiredChild<TextBox>("TimeBox");
            EnableTimeCheckBox = GetRequiredChild<CheckBox>("EnableTimeCheckBox");

            ErrorText = GetRequiredChild<TextBlock>("ErrorText");

            UseEmailButton = GetRequiredChild<ButtonBase>("UseEmailButton");
            SendButton = GetRequiredChild<ButtonBase>("SendButton");
            CloseSuccessButton = GetRequiredChild<ButtonBase>("CloseSuccessButton");
            CloseErrorButton = GetRequiredChild<ButtonBase>("CloseErrorButton");

            wereTemplatePartsLoaded = true;

            EnableTimeCheckBox.Checked += EnableTimeCheckBox_Checked;
            EnableTimeCheckBox.Unchecked += EnableTimeCheckBox_Checked;
            TimeBox.TextChanged += TimeBox_TextChanged;

            UseEmailButton.Click += UseEmailButton_Click;
            SendButton.Click += SendButton_Click;
            CloseSuccessButton.Click += CloseSuccessButton_Click;
            CloseErrorButton.Click += CloseErrorButton_Click;

            // No transition on first display, so the template starts in Normal without animating.
            GoToNormalState(false);

            ApplyIsActive();
            ApplyPlayStatus();
        }

        /// <summary>
        /// FromBox is assigned in OnApplyTemplate, so this needs the template applied first.
        /// </summary>
        public void FocusFirstInput()
        {
            FromBox.Focus();
        }

        /// <summary>
        /// Returns the named template child cast to T. A missing child and a child of another type
        /// both give null, which raises InvalidOperationException naming the part and the type.
        /// </summary>
        private T GetRequiredChild<T>(string childName) where T : System.Windows.DependencyObject
        {
            var returnValue = GetTemplateChild(childName) as T;
            if (returnValue == null)
            {
                throw new InvalidOperationException(string.Format("The control template for this control must contain a child named '{0}' of type {1}", childName, typeof(T)));
            }

            return returnValue;
        }

        /// <summary>
        /// This event is fired when the user invokes the button to click on the email link.  It is for analytics purposes.
        /// </summary>
        public event EventHandler UsingEmailClient;

        #region Dependency Properties

        /// <summary>
        /// Represents the IsActive Dependency Property for the <see cref="ShareControl"/>.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ShareControl), new PropertyMetadata(OnIsActivePropertyChanged));

        /// <summary>
        /// Setting this to true starts a fresh share session through ApplyIsActive. On false the
        /// change callback does nothing further.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Represents the PlayStatus Dependency Property for the <see cref="ShareControl"/>.
        /// </summary>
        public static readonly DependencyProperty PlayStatusProperty =
            DependencyProperty.Register("PlayStatus", typeof(PresentationPlayStatus), typeof(ShareControl), new PropertyMetadata(OnPlayStatusPropertyChanged));

        /// <summary>
        /// Only OnDemand shows the start time controls and fills them from Position; any other
        /// status hides them.
        /// </summary>
        public PresentationPlayStatus PlayStatus 
        { 
            get { return (PresentationPlayStatus)GetValue(PlayStatusProperty); }
            set { SetValue(PlayStatusProperty, value); }
        }

        /// <summary>
        /// Executed with a null parameter each time a session starts. If it is left unset, no
        /// invitation arrives and the mail client button stays disabled.
        /// </summary>
        public static readonly DependencyProperty GetInvitationCommandProperty =
            DependencyProperty.Register("GetInvitationCommand", typeof(ICommand), typeof(ShareControl), null);

        public ICommand GetInvitationCommand
        {
            get { return (ICommand)GetValue(GetInvitationCommandProperty); }
            set { SetValue(GetInvitationCommandProperty, value); }
        }

        /// <summary>
        /// Set by the host after GetInvitationCommand runs; its change callback continues the flow.
        /// As a dependency property callback, it fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty GetInvitationResultProperty =
            DependencyProperty.Register("GetInvitationResult", typeof(CommandResult<EmailMessage>), typeof(ShareControl), new PropertyMetadata(OnGetInvitationResultPropertyChanged));

        public CommandResult<EmailMessage> GetInvitationResult
        {
            get { return (CommandResult<EmailMessage>)GetValue(GetInvitationResultProperty); }
            set { SetValue(GetInvitationResultProperty, value); }
        }

        /// <summary>
        /// Executed with the filled EmailMessage once Send passes validation.
        /// </summary>
        public static readonly DependencyProperty SendInvitationCommandProperty =
            DependencyProperty.Register("SendInvitationCommand", typeof(ICommand), typeof(ShareControl), null);

        public ICommand SendInvitationCommand
        {
            get { return (ICommand)GetValue(SendInvitationCommandProperty); }
            set { SetValue(SendInvitationCommandProperty, value); }
        }

        /// <summary>
        /// Follows the same pattern for sending; a non-null result is required once the send
        /// command has run.
        /// </summary>
        public static readonly DependencyProperty SendInvitationResultProperty =
            DependencyProperty.Register("SendInvitationResult", typeof(CommandResult), typeof(ShareControl), new PropertyMetadata(OnSendInvitationResultPropertyChanged));

        public CommandResult SendInvitationResult
        {
            get { return (CommandResult)GetValue(SendInvitationResultProperty); }
            set { SetValue(SendInvitationResultProperty, value); }
        }

        /// <summary>
        /// ValidateForm compares the parsed start time, in whole seconds, against this value.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(double), typeof(ShareControl), null);

        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
 
        /// <summary>
        /// Read when a session starts or the play status changes, to prefill the start time. Later
        /// changes do not update TimeBox.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(double), typeof(ShareControl), null);

        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(ShareControl), null);

        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty ModalMaskFillBrushProperty =
            DependencyProperty.Register("ModalMaskFillBrush", typeof(Brush), typeof(ShareControl), null);

        public Brush ModalMaskFillBrush
        { 
            get { return (Brush)GetValue(ModalMaskFillBrushProperty); }
            set { SetValue(ModalMaskFillBrushProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageBackgroundProperty =
            DependencyProperty.Register("ErrorMessageBackground", typeof(Brush), typeof(ShareControl), null);

        public Brush ErrorMessageBackground
        { 
            get { return (Brush)GetValue(ErrorMessageBackgroundProperty); }
            set { SetValue(ErrorMessageBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageBorderBrushProperty =
            DependencyProperty.Register("ErrorMessageBorderBrush", typeof(Brush), typeof(ShareControl), null);

        public Brush ErrorMessageBorderBrush
        { 
            get { return (Brush)GetValue(ErrorMessageBorderBrushProperty); }
            set { SetValue(ErrorMessageBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageForegroundProperty =
            DependencyProperty.Register("ErrorMessageForeground", typeof(Brush), typeof(ShareControl), null);

        public Brush ErrorMessageForeground
        { 
            get { return (Brush)GetValue(ErrorMessageForegroundProperty); }
            set { SetValue(ErrorMessageForegroundProperty, value); }
        }

        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(ShareControl), null);

        public Style ScrollViewerStyle
        { 
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Runs from the IsActive callback and again after the template loads, so an IsActive value
        /// set before the template existed still activates once the parts are there.
        /// </summary>
        private void ApplyIsActive()
        {
            if (IsActive)
            {
                Activate();
            }
        }

        /// <summary>
        /// Clears subject, message and recipients but leaves FromBox, which a successful invitation
        /// overwrites. Setting the check box and time here fires their handlers, but the message
        /// was just cleared, so UpdatePresentationUrl finds no link yet. The link is rewritten once
        /// the invitation body arrives.
        /// </summary>
        private void Activate()
        {
            if (!wereTemplatePartsLoaded) return;

            // start over
            GoToNormalState(false);

            SubjectBox.Text = string.Empty;
            MessageBox.Text = string.Empty;
            ToBox.Text = string.Empty;

            if (PlayStatus == PresentationPlayStatus.OnDemand)
            {
                EnableTimeCheckBox.IsChecked = true;
                TimeBox.Text = FormatTime(Position);
            }

            // The mail client button stays dimmed until GetCommandCompleted has an invitation to
            // fill the form from.
            UseEmailButton.IsEnabled = false;
            UseEmailButton.Opacity = 0.5;
            // Set before Execute so that a result assigned synchronously inside the command is
            // still handled.
            listenForGetInvitationResultChange = true;
            if (GetInvitationCommand != null)
            {
                GetInvitationCommand.Execute(null);
            }
        }

        private void ApplyPlayStatus()
        {
            if (!wereTemplatePartsLoaded) return;

            if (PlayStatus == PresentationPlayStatus.OnDemand)
            {
                EnableTimeCheckBox.IsEnabled = true;
                EnableTimeCheckBox.IsChecked = true;
                // Always true after the line above; the check box handler keeps the two in step
                // afterwards.
                TimeBox.IsEnabled = EnableTimeCheckBox.IsChecked.Value;
                TimeBox.Text = FormatTime(Position);
                TimeStackPanel.Visibility = Visibility.Visible;
                TimeLabel.Visibility = Visibility.Visible;
                // Brings the link in the body in line with the refreshed time.
                UpdatePresentationUrl();
            }
            else
            {
                TimeStackPanel.Visibility = Visibility.Collapsed;
                TimeLabel.Visibility = Visibility.Collapsed;
                UpdatePresentationUrl();
            }
        }

        /// <summary>
        /// Runs once per send, through OnSendInvitationResultChanged. Success selects the Success
        /// state; a failure shows its message, or the unknown-error text when the message is empty.
        /// </summary>
        private void SendCommandCompleted()
        {
            if (SendInvitationResult == null)
            {
                throw new InvalidOperationException("SendInvitationResult should not be null after the command completes.");
            }

            if (SendInvitationResult.Success)
            {
                GoToSuccessState();
            }
            else
            {
                GoToErrorState(SendInvitationResult.Message);
            }
        }

        /// <summary>
        /// A failed fetch shows its message and leaves the mail client button disabled. On success
        /// the invitation is stored, its null fields become empty strings in the boxes, and the
        /// body link gets the current playFrom before the button is enabled.
        /// </summary>
        private void GetCommandCompleted()
        {
            if (GetInvitationResult == null)
            {
                throw new InvalidOperationException("GetInvitationResult should not be null after the command completes.");
            }

            if (!GetInvitationResult.Success)
            {
                GoToErrorState(GetInvitationResult.Message);
                return;
            }

            if (GetInvitationResult.ReturnValue == null)
            {
                throw new InvalidOperationException("A CommandResult's ReturnValue should not be null when its Success property equals true.");
            }

            invite = GetInvitationResult.ReturnValue;            
            FromBox.Text = ValidationHelper.NullToEmptyString(invite.FromAddress);
            SubjectBox.Text = ValidationHelper.NullToEmptyString(invite.Subject);
            MessageBox.Text = ValidationHelper.NullToEmptyString(invite.MessageBody);
            UpdatePresentationUrl();

            UseEmailButton.IsEnabled = true;
            UseEmailButton.Opacity = 1.0;

            // When the server is not used for sending, the mail client opens straight away with
            // the prefilled fields.
            if (!invite.UseServerForSMTP)
            {
                UseEmailClient();
            }
        }

        /// <summary>
        /// Finds the first http or https link whose path contains /Play/, case-insensitively, and
        /// rebuilds its query. Any old playFrom is dropped, and a new one is added only when the
        /// time is above zero. Replace then runs over the whole text, so every link the pattern
        /// matches becomes this one rebuilt link. Example: a start time of 1:30 gives
        /// playFrom=90000, and unchecking the box removes it.
        /// </summary>
        private void UpdatePresentationUrl()
        {
            Regex urlExtractor = new Regex(@"\bhttps?://[-A-Z0-9+&@/%=~_|!:,.;]+/Play/[-A-Z0-9+&@#/%?=~_|!:,.;]+[-A-Z0-9+&@#/%=~_|]", RegexOptions.IgnoreCase);
                Match match = urlExtractor.Match(MessageBox.Text);
                if (match.Success)
                {
                    UriBuilder uriBuilder = new UriBuilder(match.Value);
                    IDictionary<string, string> parameters = uriBuilder.Query.ParseQueryString();

                    var playFromClause = GetPlayFromClause();

                    if (parameters.ContainsKey(playFromClause.Key))
                    {
                        parameters.Remove(playFromClause.Key);
                    }

                    if (playFromClause.Value > 0)
                    {
                        parameters.Add(playFromClause.Key, playFromClause.Value.ToString());
                    }

                    uriBuilder.Query = parameters.ToQueryString();

                    MessageBox.Text = urlExtractor.Replace(MessageBox.Text, uriBuilder.ToString());
                }
        }

        /// <summary>
        /// Seconds times 1000. ParseTimeNew caps seconds at int.MaxValue / 1000 = 2147483, so the
        /// product, at most 2147483000, stays inside int.
        /// </summary>
        private KeyValuePair<string, int> GetPlayFromClause()
        {
            return new KeyValuePair<string, int>("playFrom", this.GetTimeFromForm() * 1000); // convert to milliseconds            
        }

        /// <summary>
        /// Returns 0 when the box is unchecked or the text does not match the pattern, which
        /// UpdatePresentationUrl treats as no playFrom.
        /// </summary>
        private int GetTimeFromForm()
        {
            if (EnableTimeCheckBox.IsChecked.Value)
            {
                return ParseTimeNew(TimeBox.Text);
            }
            else
            {
                return 0;
            }
        }

        private bool IsValidTimeString(string text)
        {
            return Regex.IsMatch(text, timeRegexPattern);
        }

        /// <summary>
        /// Returns the total seconds, or 0 for text the pattern rejects. Missing hours or minutes
        /// count as 0. Minutes and seconds carry over, so minutes 0 and seconds 90 give 90. Any
        /// number of hour digits is read; a time past what playFrom's milliseconds can hold stops
        /// there, which is still past the end of any presentation.
        /// </summary>
        private int ParseTimeNew(string text)
        {
            var match = Regex.Match(text, timeRegexPattern);
            if (!match.Success)
            {
                return 0;
            }

            var getNumericPart = new Func<string, double>(part => string.IsNullOrEmpty(part) ? 0 : double.Parse(part));
            // Example: "1:02:03" gives 1*3600 + 2*60 + 3 = 3723 seconds.
            var totalSeconds =
                    getNumericPart(match.Groups[1].Value) * 3600 +
                    getNumericPart(match.Groups[2].Value) * 60 +
                    getNumericPart(match.Groups[3].Value);

            return Convert.ToInt32(Math.Min(totalSeconds, int.MaxValue / 1000));
        }

        private string FormatTime(double seconds)
        {
            return DoubleToTimeDisplayConverter.SecondsToTimeString(seconds);
        }

        /// <summary>
        /// Splits the recipient box on semicolons and trims each entry. Empty entries, such as the
        /// one after a trailing semicolon, are kept as empty strings.
        /// </summary>
        private ObservableCollection<string> SplitEmailAddresses(string joined)
        {
            var returnValue = new ObservableCollection<string>();
            string[] emails = ToBox.Text.Split(';');
            foreach (string email in emails)
            {
                returnValue.Add(email.Trim());
            }
            return returnValue;
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first. Returns null when there are
        /// none, otherwise a preamble plus one formatted line per error. The sender and each
        /// recipient entry are checked as addresses together, so one message lists all the bad
        /// ones.
        /// </summary>
        private string ValidateForm()
        {
            var errors = new List<string>();

            var addresses = new List<string>();
            if (ValidationHelper.IsBlank(FromBox.Text))
            {
                errors.Add(strings.ShareControl.ValidationErrorFrom);
            }
            else
            {
                addresses.Add(FromBox.Text.Trim());
            }
            
            if (ValidationHelper.IsBlank(ToBox.Text))
            {
                errors.Add(strings.ShareControl.ValidationErrorTo);
            }
            else
            {
                addresses.AddRange(SplitEmailAddresses(ToBox.Text));                
            }
            
            var invalidAddresses = addresses.Where(a => !ValidationHelper.IsValidEmailAddress(a)).ToArray();
            int invalidCount = invalidAddresses.Count();
            // The wording depends on the count: one and two bad addresses each use their own
            // format, and three or more are joined with the localized connector.
            if (invalidCount > 0)
            {
                if (invalidAddresses.Length == 1)
                {
                    errors.Add(string.Format(strings.ShareControl.InvalidAddressFormatSingle, invalidAddresses[0]));
                }
                else if (invalidAddresses.Length == 2)
                {
                    errors.Add(string.Format(strings.ShareControl.InvalidAddressFormatDouble, invalidAddresses[0], invalidAddresses[1]));
                }
                else
                {
                    errors.Add(string.Format(strings.ShareControl.InvalidAddressFormatMany, string.Join(strings.ShareControl.InvalidAddressConnector, invalidAddresses)));
                }
            }

            if (ValidationHelper.IsBlank(SubjectBox.Text))
            {
                errors.Add(strings.ShareControl.ValidationErrorSubject);
            }

            if (EnableTimeCheckBox.IsChecked.Value && !IsValidTimeString(TimeBox.Text))
            {
                errors.Add(strings.ShareControl.ValidationErrorTimeParsing);
            }

            // Text that does not parse gives 0 from GetTimeFromForm, so a bad time is reported
            // only by the parsing check above and not also as out of range.
            if (GetTimeFromForm() > Duration)
            {
                errors.Add(strings.ShareControl.ValidationErrorTimeOutOfRange);
            }

            if (ValidationHelper.IsBlank(MessageBox.Text))
            {
                errors.Add(strings.ShareControl.ValidationErrorMessage);
            }

            if (errors.Count == 0)
            {
                return null;
            }
            else
            {
                var errorMessage = new StringBuilder();
                errorMessage.AppendLine(strings.ShareControl.ValidationErrorsPreamble);
                foreach (var error in errors)
                {
                    errorMessage.AppendLine(string.Format(strings.ShareControl.ValidationErrorsItemFormat, error));
                }

                return errorMessage.ToString();
            }
        }

        /// <summary>
        /// A null or empty message falls back to the localized unknown-error text.
        /// </summary>
        private void GoToErrorState(string message)
        {
            message = string.IsNullOrEmpty(message) ? strings.ShareControl.UnknownErrorMessage : message;

            ErrorText.Text = message;

            VisualStateManager.GoToState(this, "Error", true);
        }

        private void GoToNormalState()
        {
            GoToNormalState(true);
        }

        private void GoToNormalState(bool useTransitions)
        {
            VisualStateManager.GoToState(this, "Normal", useTransitions);
        }

        private void GoToSuccessState()
        {
            VisualStateManager.GoToState(this, "Success", true);
        }

        #endregion

        #region Property Changed Handler

        /// <summary>
        /// Each property is registered with ShareControl as owner, so d is a ShareControl here.
        /// </summary>
        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShareControl).ApplyIsActive();
        }

        private static void OnPlayStatusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShareControl).ApplyPlayStatus();
        }

        private static void OnGetInvitationResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShareControl).OnGetInvitationResultChanged();
        }

        private static void OnSendInvitationResultPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShareControl).OnSendInvitationResultChanged();
        }

        /// <summary>
        /// Handles one result per command run. The flag is cleared after processing, so later
        /// changes, including the host resetting the result, are ignored.
        /// </summary>
        private void OnGetInvitationResultChanged()
        {
            if (this.listenForGetInvitationResultChange)
            {
                GetCommandCompleted();
                this.listenForGetInvitationResultChange = false;
            }
        }

        private void OnSendInvitationResultChanged()
        {
            if (this.listenForSendInvitationResultChange)
            {
                SendCommandCompleted();
                this.listenForSendInvitationResultChange = false;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each field is URL-encoded, then its plus signs are turned back into spaces, because
        /// UrlEncode writes a space as a plus sign. A literal plus in the text is encoded as %2B
        /// and is unaffected. Blank fields become empty.
        /// </summary>
        private void UseEmailClient()
        {
            string url = string.Format("mailto:{0}?subject={1}&body={2}",
                                       string.IsNullOrWhiteSpace(ToBox.Text) ? string.Empty : HttpUtility.UrlEncode(ToBox.Text).Replace("+", " "),
                                       string.IsNullOrWhiteSpace(SubjectBox.Text) ? string.Empty : HttpUtility.UrlEncode(SubjectBox.Text).Replace("+", " "),
                                       string.IsNullOrWhiteSpace(MessageBox.Text) ? string.Empty : HttpUtility.UrlEncode(MessageBox.Text).Replace("+", " "));

            // Over 2000 characters, the body is swapped for the host page's address, keeping
            // recipients and subject.
            if (url.Length > 2000) // From Microsoft: maximum length of URL passed from IE to email client
            {
                // The email client will not be able to open with the body of the message.  Fall back to just sending the URL.
                url = string.Format("mailto:{0}?subject={1}&body={2}",
                                       string.IsNullOrWhiteSpace(ToBox.Text) ? string.Empty : HttpUtility.UrlEncode(ToBox.Text).Replace("+", " "),
                                       string.IsNullOrWhiteSpace(SubjectBox.Text) ? string.Empty : HttpUtility.UrlEncode(SubjectBox.Text).Replace("+", " "),
                                       HttpUtility.UrlEncode(HtmlPage.Document.DocumentUri.AbsoluteUri));
            }

            // Navigating the browser window to the mailto link hands it to the mail client. The
            // event is then raised whether or not a client opened.
            HtmlPage.Window.Navigate(new Uri(url));

            // Allow the client to do analytics
            EventHandler handler = UsingEmailClient;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Validation errors go straight to the Error state and nothing is sent. Otherwise the
        /// fields are copied onto the fetched invitation, and the listen flag is set before Execute
        /// so the result handler reacts to this send.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            string errors = ValidateForm();
            if (!string.IsNullOrEmpty(errors))
            {
                GoToErrorState(errors);
                return;
            }

            if (this.invite == null)
            {
                this.invite = new EmailMessage();              
            }

            this.invite.FromAddress = FromBox.Text;
            this.invite.ToAddresses = this.SplitEmailAddresses(ToBox.Text).ToList();
            this.invite.MessageBody = MessageBox.Text;
            this.invite.Subject = SubjectBox.Text;

            this.listenForSendInvitationResultChange = true;
            this.SendInvitationCommand.Execute(this.invite);
        }

        private void UseEmailButton_Click(object sender, RoutedEventArgs e)
        {
            UseEmailClient();
        }

        private void CloseErrorButton_Click(object sender, RoutedEventArgs e)
        {
            GoToNormalState();
        }

        /// <summary>
        /// Closing after success only clears IsActive. ApplyIsActive ignores false, so the form is
        /// reset at the next activation instead.
        /// </summary>
        private void CloseSuccessButton_Click(object sender, RoutedEventArgs e)
        {
            IsActive = false;
        }

        /// <summary>
        /// Handles both Checked and Unchecked. Unchecking makes the time read as 0, so the body
        /// link loses its playFrom.
        /// </summary>
        private void EnableTimeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            TimeBox.IsEnabled = EnableTimeCheckBox.IsChecked.Value;

            UpdatePresentationUrl();
        }

        /// <summary>
        /// Runs on every keystroke. While the text is incomplete or invalid, the time reads as 0
        /// and playFrom is dropped until the text parses again.
        /// </summary>
        private void TimeBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdatePresentationUrl();
        }

        #endregion
    }
}
