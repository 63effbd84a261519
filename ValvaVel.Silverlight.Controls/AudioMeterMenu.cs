/*
 * Extends a ComboBox drop-down with a clip-reset command and up to four radio buttons for choosing
 * an input by name. OnApplyTemplate collects the radio button parts Input0 to Input3 in order, and
 * OnInputsChanged maps the Inputs strings onto them by index, hiding unused buttons. Checking a
 * button writes its text to SelectedInput and raises InputSelectionChanged. Setting SelectedInput
 * from outside checks the button whose text matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace ValvaVel.Silverlight.Controls
{
    [TemplatePart(Name = "Input0", Type = typeof(RadioButton))]
    [TemplatePart(Name = "Input3", Type = typeof(RadioButton))]
    [TemplatePart(Name = "Input2", Type = typeof(RadioButton))]
    [TemplatePart(Name = "ResetClipButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "Input1", Type = typeof(RadioButton))]
    public class AudioMeterMenu : ComboBox
    {
        /// <summary>
        /// Upper bound on the radio button parts looked up; strings in Inputs beyond the number of
        /// buttons found are not shown.
        /// </summary>
        private const int MaxInputs = 4;

        /// <summary>
        /// Radio button parts found so far, in Input0 order onward; the button at index i shows
        /// Inputs[i].
        /// </summary>
        private List<RadioButton> inputs = new List<RadioButton>();

        public event EventHandler ResetClipButtonClicked;

        public event EventHandler InputSelectionChanged;

        /// <summary>
        /// Identifies the Inputs dependency property.
        /// </summary>
        public static readonly DependencyProperty InputsProperty =
            DependencyProperty.Register("Inputs", typeof(ObservableCollection<string>), typeof(AudioMeterMenu), new PropertyMetadata(null, OnInputsChanged));

        /// <summary>
        /// Identifies the SelectedInput dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedInputProperty =
            DependencyProperty.Register("SelectedInput", typeof(string), typeof(AudioMeterMenu), new PropertyMetadata(OnSelectedInputChanged));

        public ObservableCollection<string> Inputs
        {
            get { return (ObservableCollection<string>)GetValue(InputsProperty); }
            set { SetValue(InputsProperty, value); }
        }

        public string SelectedInput
        {
            get { return (string)GetValue(SelectedInputProperty); }
            set { SetValue(SelectedInputProperty, value); }
        }

        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var resetClipButton = GetTemplateChild("ResetClipButton") as ButtonBase;
            if (resetClipButton != null)
            {
                // Re-raises the template button's click as ResetClipButtonClicked; the menu resets
                // nothing itself.
                resetClipButton.Click += (sender, e) =>
                {
                    if (ResetClipButtonClicked != null)
                        ResetClipButtonClicked(this, EventArgs.Empty);
                };
            }

            // Stops at the first missing part, so Input2 is ignored if Input1 is absent.
            for (int i = 0; i < MaxInputs; i++)
            {
                var input = GetTemplateChild("Input" + i.ToString(CultureInfo.InvariantCulture)) as RadioButton;
                if (input == null)
                {
                    break;
                }
                input.Checked += input_Checked;
                inputs.Add(input);
            }

            // Inputs set before the template (for example in markup) reach the buttons only now.
            OnInputsChanged();
        }

        /// <summary>
        /// Runs when the collection is replaced and when the template is applied. Adding or removing
        /// items in the existing ObservableCollection does not refresh the buttons.
        /// </summary>
        private void OnInputsChanged()
        {
            // Null or empty Inputs hides the inputs area through a visual state without touching
            // the buttons.
            if (Inputs == null || Inputs.Count == 0)
            {
                VisualStateManager.GoToState(this, "InputsHidden", true);
            }
            else
            {
                for (int i = 0; i < inputs.Count; i++)
                {
                    if (i < Inputs.Count)
                    {
                        inputs[i].Visibility = Visibility.Visible;
                        inputs[i].Content = Inputs[i];
                        // Setting IsChecked to true raises Checked, so input_Checked runs and
                        // InputSelectionChanged fires even for this programmatic sync. If
                        // SelectedInput matches no string, every shown button is unchecked.
                        inputs[i].IsChecked = (Inputs[i] == SelectedInput);
                    }
                    else
                    {
                        inputs[i].Visibility = Visibility.Collapsed;
                    }
                }

                VisualStateManager.GoToState(this, "InputsShown", true);
            }
        }

        private void input_Checked(object sender, RoutedEventArgs e)
        {
            var input = sender as RadioButton;
            if (input != null)
            {
                // Content holds the string copied from Inputs, so the cast returns the input name;
                // writing SelectedInput runs OnSelectedInputChanged, which finds this already
                // checked button.
                SelectedInput = (string)input.Content;
                if (InputSelectionChanged != null)
                    InputSelectionChanged(this, EventArgs.Empty);
            }
        }

        private void OnSelectedInputChanged()
        {
            // Matches on button text; with duplicate names the first button wins, and an unknown
            // name leaves the checked button unchanged.
            var input = inputs.FirstOrDefault((inputItem) => { return (string)inputItem.Content == SelectedInput; });
            if (input != null)
            {
                input.IsChecked = true;
            }
        }

        private static void OnInputsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var audioMeterMenu = (AudioMeterMenu)d;
            audioMeterMenu.OnInputsChanged();
        }

        private static void OnSelectedInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var audioMeterMenu = (AudioMeterMenu)d;
            audioMeterMenu.OnSelectedInputChanged();
        }

    }
}
