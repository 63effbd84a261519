/*
 * Presents a form where a viewer enters a name, an optional email, a subject, a question and, for
 * on-demand playback, a time in the presentation, then hands the result to an ICommand as a
 * Question. OnApplyTemplate looks up every named template part, wires its handlers and then
 * replays IsActive and PlayStatus, because their change callbacks do nothing until the parts
 * exist. Send validates first and shows any errors in the Error visual state. Otherwise it builds
 * a SendQuestionParameters and waits for that object's ResponseChanged event to switch to Success
 * or Error. The close buttons return to Normal or clear IsActive.
 */
namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    using ValvaVel.Torrotec.SilverlightPlayer.Core;
    using ValvaVel.Silverlight.Core;
    using System.Windows.Browser;
    using ValvaVel.Silverlight.Controls;

    /// <summary>
    /// Control allowing a user to ask a question about an on-demand presentation
    /// </summary>
    [TemplatePart(Name = "CloseErrorButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "CloseSuccessButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "EmailBox", Type = typeof(TextBox))]
    [TemplatePart(Name="EnableTimeCheckBox", Type=typeof(CheckBox))]
    [TemplatePart(Name = "ErrorText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "NameBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "QuestionBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "SendButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "SubjectBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "TimeBox", Type = typeof(TextBox))]
    [TemplatePart(Name="TimeLabel", Type=typeof(TextBlock))]
    [TemplatePart(Name = "TimeStackPanel", Type = typeof(StackPanel))]
    [TemplateVisualState(Name = "Error", GroupName = "GeneralStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "GeneralStates")]
    [TemplateVisualState(Name = "Success", GroupName = "GeneralStates")]
    public class AskControl : Control
    {
        /// <summary>
        /// Gets or sets the IsActive property value, indicating whether the Ask Control is being shown
        /// </summary>
        public bool IsActive
        {
            // Only a change to true does any work, through ApplyIsActive; setting false leaves the
            // form and visual state as they are.
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Identifies the IsActive dependency property
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(AskControl), new PropertyMetadata(OnIsActivePropertyChanged));

        /// <summary>
        /// Gets or sets the PlayStatus value, indicating whether the presentation is playing
        /// </summary>
        public PresentationPlayStatus PlayStatus
        {
            // A change re-runs ApplyPlayStatus, which shows the time entry only for OnDemand.
            get { return (PresentationPlayStatus)GetValue(PlayStatusProperty); }
            set { SetValue(PlayStatusProperty, value); }
        }

        /// <summary>
        /// Identifies the PlayStatus dependency property
        /// </summary>
        public static readonly DependencyProperty PlayStatusProperty =
            DependencyProperty.Register("PlayStatus", typeof(PresentationPlayStatus), typeof(AskControl), new PropertyMetadata(OnPlayStatusPropertyChanged));

        /// <summary>
        /// Gets or sets the ICommand to execute when the user clicks the Send button
        /// </summary>
        public ICommand SendQuestionCommand
        {
            get { return (ICommand)GetValue(SendQuestionCommandProperty); }
            set { SetValue(SendQuestionCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the SendQuestionCommand dependency property
        /// </summary>
        public static readonly DependencyProperty SendQuestionCommandProperty =
            DependencyProperty.Register("SendQuestionCommand", typeof(ICommand), typeof(AskControl), null);

        /// <summary>
        /// Treated as a length in seconds: ValidateForm rejects any entered time whose seconds
        /// exceed this value.
        /// </summary>
        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(double), typeof(AskControl), null);

        /// <summary>
        /// Read in seconds when the time box is prefilled on activation or on a switch to OnDemand;
        /// it is not tracked afterwards, so the box keeps the value it had at that moment.
        /// </summary>
        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(double), typeof(AskControl), null);

        /// <summary>
        /// This and the following brush and style properties have no change callback and are not
        /// read anywhere in this class's code.
        /// </summary>
        public Style ButtonStyle
        {
            get { return (Style)GetValue(ButtonStyleProperty); }
            set { SetValue(ButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty ButtonStyleProperty =
            DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(AskControl), null);

        public Brush ModalMaskFillBrush
        {
            get { return (Brush)GetValue(ModalMaskFillBrushProperty); }
            set { SetValue(ModalMaskFillBrushProperty, value); }
        }

        public static readonly DependencyProperty ModalMaskFillBrushProperty =
            DependencyProperty.Register("ModalMaskFillBrush", typeof(Brush), typeof(AskControl), null);

        public Brush ErrorMessageBackground
        {
            get { return (Brush)GetValue(ErrorMessageBackgroundProperty); }
            set { SetValue(ErrorMessageBackgroundProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageBackgroundProperty =
            DependencyProperty.Register("ErrorMessageBackground", typeof(Brush), typeof(AskControl), null);

        public Brush ErrorMessageBorderBrush
        {
            get { return (Brush)GetValue(ErrorMessageBorderBrushProperty); }
            set { SetValue(ErrorMessageBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageBorderBrushProperty =
            DependencyProperty.Register("ErrorMessageBorderBrush", typeof(Brush), typeof(AskControl), null);

        public Brush ErrorMessageForeground
        {
            get { return (Brush)GetValue(ErrorMessageForegroundProperty); }
            set { SetValue(ErrorMessageForegroundProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageForegroundProperty =
            DependencyProperty.Register("ErrorMessageForeground", typeof(Brush), typeof(AskControl), null);

        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(AskControl), null);

        /// <summary>
        /// Initializes a new instance of the AskControl class
        /// </summary>
        public AskControl()
        {
            // Makes the framework look up the default style keyed by this type, which supplies the
            // template that OnApplyTemplate searches.
            DefaultStyleKey = typeof(AskControl);
            }

        /// <summary>
        /// Set only after every template part was found; Activate and ApplyPlayStatus return early
        /// while it is false, so property changes made before the template is applied are ignored
        /// until OnApplyTemplate replays them.
        /// </summary>
        bool wereTemplatePartsLoaded;

        TextBox SubjectBox, QuestionBox, TimeBox, NameBox, EmailBox;
        TextBlock TimeLabel;

        StackPanel TimeStackPanel;
        CheckBox EnableTimeCheckBox;

        TextBlock ErrorText;

        ButtonBase SendButton;
        ButtonBase CloseSuccessButton, CloseErrorButton;

        /// <summary>
        /// Source of every user-visible validation and error message.
        /// </summary>
        Strings strings = new Strings();

        /// <summary>
        /// Called when the template's tree has been generated in the <see cref="T:System.Windows.Controls.Control"/> control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each lookup throws InvalidOperationException if the part is absent or of the wrong
            // type, so a template must supply all twelve parts.
            SubjectBox = GetRequiredChild<TextBox>("SubjectBox");
            QuestionBox = GetRequiredChild<TextBox>("QuestionBox");
            TimeBox = GetRequiredChild<TextBox>("TimeBox");
            NameBox = GetRequiredChild<TextBox>("NameBox");
            EmailBox = GetRequiredChild<TextBox>("EmailBox");
            EnableTimeCheckBox = GetRequiredChild<CheckBox>("EnableTimeCheckBox");
            TimeStackPanel = GetRequiredChild<StackPanel>("TimeStackPanel");
            TimeLabel = GetRequiredChild<TextBlock>("TimeLabel");
            ErrorText = GetRequiredChild<TextBlock>("ErrorText");
            SendButton = GetRequiredChild<ButtonBase>("SendButton");
            CloseSuccessButton = GetRequiredChild<ButtonBase>("CloseSuccessButton");
            CloseErrorButton = GetRequiredChild<ButtonBase>("CloseErrorButton");

            wereTemplatePartsLoaded = true;

            // Checked and Unchecked share one handler because it simply copies the check box state
            // into TimeBox.IsEnabled.
            EnableTimeCheckBox.Checked += EnableTimeCheckBox_Checked;
            EnableTimeCheckBox.Unchecked += EnableTimeCheckBox_Checked;
            SendButton.Click += SendButton_Click;
            CloseSuccessButton.Click += CloseSuccessButton_Click;
            CloseErrorButton.Click += CloseErrorButton_Click;

            // Starts in Normal without transitions so the first display does not animate out of an
            // undefined state.
            GoToNormalState(false);

            // Replays values set before the template existed, which the guarded callbacks skipped.
            ApplyIsActive();
            ApplyPlayStatus();
        }

        /// <summary>
        /// NameBox is only assigned in OnApplyTemplate, so this must not be called before the
        /// template has been applied.
        /// </summary>
        public void FocusFirstInput()
        {
            NameBox.Focus();
        }

        /// <summary>
        /// Gets the required child.
        /// </summary>
        /// <param name="childName">Name of the child.</param>
        T GetRequiredChild<T>(string childName) where T : DependencyObject
        {
            // The as cast turns a part of the wrong type into null, so a type mismatch is reported
            // the same way as a missing part.
            T child = GetTemplateChild(childName) as T;

            if (child == null)
            {
                string msg = string.Format(
                    "The control template for this control must contain a child named '{0}' of type {1}",
                    childName, typeof(T).ToString());
                throw new InvalidOperationException(msg);
            }

            return child;
        }

        static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AskControl)d).ApplyIsActive();
        }

        static void OnPlayStatusPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AskControl)d).ApplyPlayStatus();
        }

        void ApplyIsActive()
        {
            if (IsActive)
        {
                Activate();
            }
        }

        /// <summary>
        /// Resets the form for a new question: subject and question are cleared but name and email
        /// are kept, so a returning user need not retype them.
        /// </summary>
        void Activate()
        {
            if (!wereTemplatePartsLoaded)
        {
                return;
            }

            // Leaves any Success or Error state from the previous question.
            GoToNormalState(false);

            SubjectBox.Text = string.Empty;
            QuestionBox.Text = string.Empty;

            // Re-checks the time box and refills it with the current Position, so each new
            // question defaults to the moment it was opened.
            if (PlayStatus == PresentationPlayStatus.OnDemand)
            {
                EnableTimeCheckBox.IsChecked = true;
                TimeBox.Text = FormatTime(Position);
            }
        }

        void ApplyPlayStatus()
        {
            if (!wereTemplatePartsLoaded)
            {
                return;
            }

            // Setting IsChecked raises Checked, which already enables TimeBox; the explicit
            // assignment keeps them in step even if the box was already checked and no event
            // fires.
            if (PlayStatus == PresentationPlayStatus.OnDemand)
            {
                EnableTimeCheckBox.IsEnabled = true;
                EnableTimeCheckBox.IsChecked = true;
                TimeBox.IsEnabled = EnableTimeCheckBox.IsChecked.Value;
                TimeBox.Text = FormatTime(Position);

                TimeStackPanel.Visibility = Visibility.Visible;
                TimeLabel.Visibility = Visibility.Visible;
            }
            else
            {
                // For any status other than OnDemand the time controls are only hidden; the check
                // box keeps its checked state.
                TimeStackPanel.Visibility = Visibility.Collapsed;
                TimeLabel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns null when every check passes, otherwise a preamble line followed by one
        /// formatted line per failed rule, so callers test with IsNullOrEmpty.
        /// </summary>
        string ValidateForm()
        {
            List<string> errorList = new List<string>();

            if (ValidationHelper.IsBlank(NameBox.Text))
            {
                errorList.Add(strings.AskControl.ValidationErrorName);
            }

            // Email is optional: a blank value passes, and only a non-blank value must be a valid
            // address.
            if (!ValidationHelper.IsBlank(EmailBox.Text) && !ValidationHelper.IsValidEmailAddress(EmailBox.Text))
            {
                errorList.Add(strings.AskControl.ValidationErrorEmail);
            }

            if (ValidationHelper.IsBlank(SubjectBox.Text))
            {
                errorList.Add(strings.AskControl.ValidationErrorSubject);
            }

            if (ValidationHelper.IsBlank(QuestionBox.Text))
            {
                errorList.Add(strings.AskControl.ValidationErrorQuestion);
            }

            // -1 marks unparseable time text. With Duration 3600, entering "1:01:00" gives 3660
            // seconds and fails; an unchecked time box gives 0 and passes whenever Duration is not
            // negative.
            if (GetTimeFromForm() > Duration || GetTimeFromForm() == -1)
            {
                errorList.Add(strings.AskControl.ValidationErrorTime);
            }

            if (errorList.Count == 0)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(strings.AskControl.ValidationErrorsPreamble);

            foreach (string error in errorList)
            {
                string line = string.Format(strings.AskControl.ValidationErrorsItemFormat, error);
                sb.AppendLine(line);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns seconds into the presentation, 0 when the time box is unchecked, or -1 when the
        /// text cannot be parsed. It reads IsChecked.Value, which throws if the check box is ever
        /// in the indeterminate (null) state.
        /// </summary>
        int GetTimeFromForm()
        {
            if (EnableTimeCheckBox.IsChecked.Value)
            {
                return ParseTime(TimeBox.Text);
            }

            return 0;
        }

        int ParseTime(string text)
        {
            var str = text.Trim();
            // Text without any colon is rejected, so a bare "90" returns -1 rather than being read
            // as seconds.
            if (!str.Contains(":"))
            {
                return -1;
            }

            // Splits the untrimmed text; int.TryParse with default styles tolerates surrounding
            // whitespace, so " 5:30" still passes the digit check.
            var parts = text.Split(':').ToList();
            foreach (var p in parts)
            {
                int number;
                if (!int.TryParse(p, out number))
                {
                    return -1;
                }
            }

            // Pads missing leading fields so the string reads as hours:minutes:seconds. For
            // example, "5:30" becomes "00:5:30", which is 330 seconds, while "1:02:03" already has
            // three parts and gives 3723.
            while(parts.Count < 3)
            {
                parts.Insert(0, "00");
            }

            var time = string.Join(":", parts.ToArray());

            TimeSpan span;
            bool parsed = TimeSpan.TryParse(time, out span);

            // Text that TimeSpan.TryParse rejects, such as seconds past 59, is reported as
            // unparseable with -1. A zero time is 0 however it is padded, so "0:00" is accepted.
            if (!parsed)
            {
                return -1;
            }

            // TotalSeconds is whole here because no fractional field can pass the integer check,
            // so the conversion does not round.
            return Convert.ToInt32(span.TotalSeconds);
        }

        /// <summary>
        /// Delegates to the converter so the prefilled time uses the same display format elsewhere
        /// in the player; ParseTime must accept that format for a prefilled value to validate.
        /// </summary>
        string FormatTime(double seconds)
        {
            return DoubleToTimeDisplayConverter.SecondsToTimeString(seconds);
        }

        void GoToErrorState(string message)
        {
            // An empty or null message, including one from a failed response, falls back to the
            // generic unknown-error text so the error panel never shows blank.
            ErrorText.Text = string.IsNullOrEmpty(message) ? strings.AskControl.UnknownErrorMessage : message;
            VisualStateManager.GoToState(this, "Error", true);
        }

        /// <summary>
        /// The parameterless form animates and is used by the close-error button, while the
        /// overload lets initial setup skip transitions.
        /// </summary>
        void GoToNormalState()
        {
            GoToNormalState(true);
        }

        void GoToNormalState(bool useTransitions)
        {
            VisualStateManager.GoToState(this, "Normal", useTransitions);
        }

        void GoToSuccessState()
        {
            VisualStateManager.GoToState(this, "Success", true);
        }

        /// <summary>
        /// Caps a string at length characters, keeping the leading part; shorter strings come back
        /// unchanged.
        /// </summary>
        string Truncate(string original, int length)
        {
            if (original.Length > length)
            {
                original = original.Substring(0, length);
            }

            return original;
        }

        void SendButton_Click(object sender, RoutedEventArgs e)
        {
            string result = ValidateForm();

            // Any non-empty validation result blocks sending and shows the listed errors.
            if (!string.IsNullOrEmpty(ValidateForm()))
            {
                GoToErrorState(result);
                return;
            }

            // Only the question text is capped, at 2048 characters; subject, name and email are
            // sent as typed.
            Question q = new Question()
            {
                QuestionText = Truncate(QuestionBox.Text, 2048),
                Subject = SubjectBox.Text,
                Submitter = NameBox.Text,
                SubmitterEmail = EmailBox.Text,
                TimeInPresentation = GetTimeFromForm() * 1000 // ms
            };

            SendQuestionParameters commandParam = new SendQuestionParameters(q);
            // The handler is attached before Execute so a response raised synchronously inside the
            // command is still seen.
            commandParam.ResponseChanged += commandParam_ResponseChanged;

            SendQuestionCommand.Execute(commandParam);
        }
        
        void CloseErrorButton_Click(object sender, RoutedEventArgs e)
        {
            GoToNormalState();
        }

        void CloseSuccessButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing IsActive does not reset the visual state; the Success state is left until
            // the next activation calls GoToNormalState.
            IsActive = false;
        }

        void EnableTimeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            TimeBox.IsEnabled = EnableTimeCheckBox.IsChecked.Value;
        }

        void commandParam_ResponseChanged(object sender, EventArgs e)
        {
            // Responds to every change on the parameters object but acts only once a Response is
            // present, so a null response leaves the form in its current state.
            SendQuestionParameters s = sender as SendQuestionParameters;

            if (s.Response == null)
            {
                return;
            }

            // A failed response shows its message, or the unknown-error text if the message is
            // empty, and the user can close the error and send again.
            if (s.Response.Success)
            {
                GoToSuccessState();
            }
            else
            {
                GoToErrorState(s.Response.Message);
            }
        }
    }
}
