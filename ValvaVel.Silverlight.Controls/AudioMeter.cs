/*
 * Draws a two-channel level meter control whose tick scale, peak readouts and floor menu all come
 * from the selected FloorMode. OnApplyTemplate looks up the named template parts and wires their
 * events to the channel meters and the menu. It then brings the visual states and ticks in line
 * with the current property values. Each channel's PeakChanged event is turned into dB text via
 * GetDbLabel, and the reset buttons and the menu command clear the channel peaks. UpdateTicks
 * rebuilds the dB tick labels in the label container whenever the floor or the container's size
 * changes, using a label style resolved once at template time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// Implements a stereo audio level meter with a peak hold display and "clip" reset button, plus an optional recording level display.
    /// </summary>
    [TemplatePart(Name = "DbLabelContainer", Type = typeof(Grid))]
    [TemplatePart(Name = "AudioMeterMenu", Type = typeof(AudioMeterMenu))]
    [TemplatePart(Name = "LeftChannelMeter", Type = typeof(AudioChannelMeter))]
    [TemplatePart(Name = "RightChannelMeter", Type = typeof(AudioChannelMeter))]
    [TemplatePart(Name = "LeftPeakResetButton", Type = typeof(Button))]
    [TemplatePart(Name = "RightPeakResetButton", Type = typeof(Button))]
    public class AudioMeter : Control
    {
        /// <summary>
        /// The eight floor choices offered in the menu, in enum order; built once in the
        /// constructor and added to the menu in OnApplyTemplate.
        /// </summary>
        private List<FloorModeItem> floorModeItems;
        /// <summary>
        /// Template part that hosts the generated tick labels; null until OnApplyTemplate finds it,
        /// and UpdateTicks does nothing while it is null.
        /// </summary>
        private Panel dbLabelContainer;
        /// <summary>
        /// Style used to create tick labels, resolved in OnApplyTemplate from DbLabelStyle or from
        /// the container's resources; later changes to DbLabelStyle are not copied here.
        /// </summary>
        private Style dbLabelStyle;

        #region Public Properties

        /// <summary>
        /// Identifies the LeftLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftLevelProperty =
            DependencyProperty.Register("LeftLevel", typeof(double), typeof(AudioMeter), new PropertyMetadata(0.0, null));

        /// <summary>
        /// Identifies the RightLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty RightLevelProperty =
            DependencyProperty.Register("RightLevel", typeof(double), typeof(AudioMeter), new PropertyMetadata(0.0, null));

        /// <summary>
        /// Identifies the IsRecordingLevelEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsRecordingLevelEnabledProperty =
            DependencyProperty.Register("IsRecordingLevelEnabled", typeof(bool), typeof(AudioMeter),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsRecordingLevelEnabledChanged)));

        /// <summary>
        /// Identifies the RecordingLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty RecordingLevelProperty =
            DependencyProperty.Register("RecordingLevel", typeof(double), typeof(AudioMeter), new PropertyMetadata(0.0, null));

        /// <summary>
        /// Identifies the Floor dependency property.
        /// </summary>
        public static readonly DependencyProperty FloorProperty =
            DependencyProperty.Register("Floor", typeof(AudioMeter.FloorMode), typeof(AudioMeter),
            new PropertyMetadata(FloorMode.Peak42, new PropertyChangedCallback(OnFloorChanged)));

        /// <summary>
        /// Identifies the LowAudio dependency property.
        /// </summary>
        public static readonly DependencyProperty LowAudioProperty =
            DependencyProperty.Register("LowAudio", typeof(bool), typeof(AudioMeter),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLowAudioChanged)));

        /// <summary>
        /// Identifies the LowAudioLeft dependency property.
        /// </summary>
        public static readonly DependencyProperty LowAudioLeftProperty =
            DependencyProperty.Register("LowAudioLeft", typeof(bool), typeof(AudioMeter),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLowAudioChanged)));
        
        /// <summary>
        /// Identifies the LowAudioRight dependency property.
        /// </summary>
        public static readonly DependencyProperty LowAudioRightProperty =
            DependencyProperty.Register("LowAudioRight", typeof(bool), typeof(AudioMeter),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLowAudioChanged)));

        /// <summary>
        /// Identifies the PeakHoldingDuration dependency property.
        /// </summary>
        public static readonly DependencyProperty PeakHoldingDurationProperty =
            DependencyProperty.Register("PeakHoldingDuration", typeof(double), typeof(AudioMeter), new PropertyMetadata(0.66, null));

        /// <summary>
        /// Identifies the LeftPeakLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftPeakLabelProperty =
            DependencyProperty.Register("LeftPeakLabel", typeof(string), typeof(AudioMeter), new PropertyMetadata("0.0", null));

        /// <summary>
        /// Identifies the RightPeakLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty RightPeakLabelProperty =
            DependencyProperty.Register("RightPeakLabel", typeof(string), typeof(AudioMeter), new PropertyMetadata("0.0", null));

        /// <summary>
        /// Identifies the DbLabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty DbLabelStyleProperty =
            DependencyProperty.Register("DbLabelStyle", typeof(Style), typeof(AudioMeter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Inputs dependency property.
        /// </summary>
        public static readonly DependencyProperty InputsProperty =
            DependencyProperty.Register("Inputs", typeof(ObservableCollection<string>), typeof(AudioMeter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the SelectedInput dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedInputProperty =
            DependencyProperty.Register("SelectedInput", typeof(string), typeof(AudioMeter), new PropertyMetadata(null));

        public AudioMeter()
        {
            floorModeItems = new List<FloorModeItem>
                {
                    new FloorModeItem(FloorMode.Peak12),
                    new FloorModeItem(FloorMode.Peak24),
                    new FloorModeItem(FloorMode.Peak42),
                    new FloorModeItem(FloorMode.Peak60),
                    new FloorModeItem(FloorMode.Peak78),
                    new FloorModeItem(FloorMode.Peak90),
                    new FloorModeItem(FloorMode.Peak120),
                    new FloorModeItem(FloorMode.Peak138)
                };

            // Selects the default template for this type from the theme; the parts it supplies are
            // looked up in OnApplyTemplate.
            this.DefaultStyleKey = typeof(AudioMeter);
        }

        public double LeftLevel
        {
            get { return (double)GetValue(LeftLevelProperty); }
            set { SetValue(LeftLevelProperty, value); }
        }

        public double RightLevel
        {
            get { return (double)GetValue(RightLevelProperty); }
            set { SetValue(RightLevelProperty, value); }
        }

        public bool IsRecordingLevelEnabled
        {
            get { return (bool)GetValue(IsRecordingLevelEnabledProperty); }
            set { SetValue(IsRecordingLevelEnabledProperty, value); }
        }

        public double RecordingLevel
        {
            get { return (double)GetValue(RecordingLevelProperty); }
            set { SetValue(RecordingLevelProperty, value); }
        }

        public FloorMode Floor
        {
            get { return (FloorMode)GetValue(FloorProperty); }
            set { SetValue(FloorProperty, value); }
        }

        public bool LowAudio
        {
            get { return (bool)GetValue(LowAudioProperty); }
            set { SetValue(LowAudioProperty, value); }
        }

        /// <summary>
        /// LowAudioLeft and LowAudioRight share the LowAudio callback, but OnLowAudioChanged picks
        /// the visual state from LowAudio alone, so changing them only re-applies that state.
        /// </summary>
        public bool LowAudioLeft
        {
            get { return (bool)GetValue(LowAudioLeftProperty); }
            set { SetValue(LowAudioLeftProperty, value); }
        }

        public bool LowAudioRight
        {
            get { return (bool)GetValue(LowAudioRightProperty); }
            set { SetValue(LowAudioRightProperty, value); }
        }

        public double PeakHoldingDuration
        {
            get { return (double)GetValue(PeakHoldingDurationProperty); }
            set
            {
                // Only this CLR wrapper skips equal values; SetValue calls from bindings or styles
                // bypass the check.
                if (PeakHoldingDuration != value)
                {
                    SetValue(PeakHoldingDurationProperty, value);
                }
            }
        }

        /// <summary>
        /// The metadata default "0.0" shows only until OnApplyTemplate sets "-Inf"; after that the
        /// value follows the left channel's PeakChanged events.
        /// </summary>
        public string LeftPeakLabel
        {
            get { return (string)GetValue(LeftPeakLabelProperty); }
            protected set { SetValue(LeftPeakLabelProperty, value); }
        }

        public string RightPeakLabel
        {
            get { return (string)GetValue(RightPeakLabelProperty); }
            protected set { SetValue(RightPeakLabelProperty, value); }
        }

        public Style DbLabelStyle
        {
            get { return (Style)GetValue(DbLabelStyleProperty); }
            set { SetValue(DbLabelStyleProperty, value); }
        }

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
        #endregion

        #region Public Methods
        /// <summary>
        /// Called when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both readouts start at "-Inf", the same text GetDbLabel gives for a zero level,
            // until the first PeakChanged arrives.
            LeftPeakLabel = "-Inf";
            RightPeakLabel = "-Inf";

            AudioChannelMeter leftChannel = GetTemplateChild("LeftChannelMeter") as AudioChannelMeter;
            if (leftChannel != null)
            {
                // The Floor in effect when the event fires is used, so a later floor change does
                // not rewrite this text until the next peak change.
                leftChannel.PeakChanged += (sender, e) =>
                    {
                        LeftPeakLabel = GetDbLabel(e.Peak, Floor);
                    };
            }

            AudioChannelMeter rightChannel = GetTemplateChild("RightChannelMeter") as AudioChannelMeter;
            if (rightChannel != null)
            {
                rightChannel.PeakChanged += (sender, e) =>
                    {
                        RightPeakLabel = GetDbLabel(e.Peak, Floor);
                    };
            }

            var leftResetClipButton = GetTemplateChild("LeftPeakResetButton") as Button;
            if (leftResetClipButton != null)
            {
                // The handler captures leftChannel, so it does nothing if the left meter part is
                // absent from the template.
                leftResetClipButton.Click += (sender, e) =>
                {
                    if (leftChannel != null)
                    {
                        leftChannel.Peak = 0;
                    }
                };
            }

            var rightResetClipButton = GetTemplateChild("RightPeakResetButton") as Button;
            if (rightResetClipButton != null)
            {
                rightResetClipButton.Click += (sender, e) =>
                {
                    if (rightChannel != null)
                    {
                        rightChannel.Peak = 0;
                    }
                };
            }

            dbLabelContainer = GetTemplateChild("DbLabelContainer") as Panel;
            if (dbLabelContainer != null)
            {
                // ActualHeight is 0 before layout and UpdateTicks skips work then, so this handler
                // builds the ticks once the container gets a real size and rebuilds them on each
                // resize.
                dbLabelContainer.SizeChanged += (sender, e) =>
                    {
                        UpdateTicks();
                    };
                // An explicit DbLabelStyle wins; only when it is null is a resource keyed
                // "DbLabelStyle" on the container tried, and without either no ticks are drawn.
                dbLabelStyle = DbLabelStyle;
                if (dbLabelContainer != null && dbLabelStyle == null)
                {
                    try
                    {
                        dbLabelStyle = dbLabelContainer.Resources["DbLabelStyle"] as Style;
                    }
                    catch
                    {
                        // In Silverlight 4, there is a bug in some circumstances that throws an uncatchable exception for new Styles.http://msdn.microsoft.com/en-us/library/system.windows.style(VS.95).aspx
                    }
                }
            }

            AudioMeterMenu audioMeterMenu = GetTemplateChild("AudioMeterMenu") as AudioMeterMenu;
            if (audioMeterMenu != null)
            {
                // Items are FloorModeItem objects, so the drop-down shows their Name text.
                audioMeterMenu.DisplayMemberPath = "Name";
                foreach (var item in floorModeItems)
                {
                    audioMeterMenu.Items.Add(item);
                    // Preselects the item matching the current Floor before any handler is
                    // attached.
                    if (item.Floor == Floor)
                    {
                        audioMeterMenu.SelectedItem = item;
                    }
                }
                // Attached after the items are added, so setting SelectedItem above does not write
                // Floor back; from here each menu choice sets Floor, whose callback redraws the
                // ticks.
                audioMeterMenu.SelectionChanged += (sender, e) =>
                    {
                        Floor = ((FloorModeItem)(audioMeterMenu.SelectedItem)).Floor;
                    };

                // The menu's reset command clears both channels, unlike the per-channel buttons,
                // and then closes the drop-down.
                audioMeterMenu.ResetClipButtonClicked += (sender, e) =>
                    {
                        if (rightChannel != null)
                        {
                            rightChannel.Peak = 0;
                        }
                        if (leftChannel != null)
                        {
                            leftChannel.Peak = 0;
                        }
                        audioMeterMenu.IsDropDownOpen = false;
                    };

                // Only closes the drop-down; the chosen input itself is held in the menu's
                // SelectedInput.
                audioMeterMenu.InputSelectionChanged += (sender, e) =>
                    {
                        audioMeterMenu.IsDropDownOpen = false;
                    };
            }

            // Property callbacks may have run before the template parts existed, so visual states
            // and ticks are applied again from the current values; the tick update may still do
            // nothing if the container has no height yet.
            OnIsRecordingLevelEnabledChanged();
            OnFloorChanged();
            OnLowAudioChanged();
        }

        private void OnIsRecordingLevelEnabledChanged()
        {
            VisualStateManager.GoToState(this, IsRecordingLevelEnabled ? "AudioRecordingLevelEnabled" : "AudioRecordingLevelDisabled", true);
        }

        private void OnFloorChanged()
        {
            UpdateTicks();
        }

        private void OnLowAudioChanged()
        {
            VisualStateManager.GoToState(this, LowAudio ? "LowAudio" : "AudioLevelNormal", true);
        }

        /// <summary>
        /// Builds one tick label from dbLabelStyle; the style's TargetType must be a
        /// FrameworkElement with a public parameterless constructor, because the instance is made
        /// by reflection and then cast.
        /// </summary>
        private FrameworkElement CreateDbLabel(string label)
        {
            var item = Activator.CreateInstance(dbLabelStyle.TargetType) as FrameworkElement;
            item.Style = dbLabelStyle;
            var contentControl = item as ContentControl;
            // ContentControls get the text as Content and are kept out of the tab order,
            // TextBlocks get it as Text, and any other element type shows no text.
            if (contentControl != null)
            {
                contentControl.Content = label;
                contentControl.IsTabStop = false;
            }
            else
            {
                var textBlock = item as TextBlock;
                if (textBlock != null)
                    textBlock.Text = label;
            }
            return item;
        }

        /// <summary>
        /// Replaces the tick labels with evenly spaced markers from 0 down to the floor, each
        /// placed by its share of the container height: a label for i dB sits at i/floor of the
        /// height.
        /// </summary>
        private void UpdateTicks()
        {
            // Needs the container, a style and a laid-out height; otherwise the existing labels
            // are left in place.
            if (dbLabelContainer != null && dbLabelStyle != null && dbLabelContainer.ActualHeight > 0)
            {
                var dbSpan = dbLabelContainer.ActualHeight;

                dbLabelContainer.Children.Clear();

                // Rounded floor in whole dB, e.g. 42 for Peak42 (42.14) or 138 for Peak138.
                int floor = (int)Math.Round(FloorFromMode(Floor));

                // Calculate item count based on the height available in the meter.
                var maxDBLabelCountForMeter = (int)(dbSpan / 24);

                // Allows one label per 24 pixels; a container under 24 pixels tall ends up with no
                // labels after the clear above.
                if (maxDBLabelCountForMeter > 0)
                {
                    // Spreads the floor over the available labels using integer division, with a
                    // minimum step of 3 dB. Example: floor 42 in a 240-pixel container allows 10
                    // labels, 3*14/10 = 4, which is rounded up below to 6.
                    int dbLabelIncrement = Math.Max(3 * (floor / 3) / maxDBLabelCountForMeter, 3);

                    // Round up to nearest 3
                    dbLabelIncrement = (int)(Math.Ceiling((double)dbLabelIncrement / 3) * 3);

                    // This label is never added to the container; measuring it gives the text
                    // height used to centre every tick label on its position.
                    var fixedLabel = CreateDbLabel("0");

                    // Calculate ActualHeight. Not really the ActualHeight until this measurement is called
                    fixedLabel.Measure(new Size(double.PositiveInfinity, dbSpan));

                    for (int i = 0; i <= floor; i += dbLabelIncrement)
                    {
                        // 0 and the floor itself get no label, so with floor 42 and step 6 the
                        // labels read -6- through -36-.
                        if (i != 0 && i != floor)
                        {
                            var item = CreateDbLabel(string.Format("-{0}-", i));
                            item.VerticalAlignment = VerticalAlignment.Top;
                            // The top margin puts the label's centre at i/floor of the height,
                            // e.g. i = 6, floor 42 and height 240 give 34.3 pixels minus half the
                            // label height.
                            item.Margin = new Thickness(0, (((double)i/floor) * (dbSpan)) - (fixedLabel.DesiredSize.Height/2.0), 0, 0);
                                item.Height = fixedLabel.DesiredSize.Height;
                            dbLabelContainer.Children.Add(item);
                        }
                    }
                }
            }
        }

        private static void OnIsRecordingLevelEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AudioMeter)d).OnIsRecordingLevelEnabledChanged();
        }

        /// <summary>
        /// Calls UpdateTicks directly, the same work as the instance OnFloorChanged.
        /// </summary>
        private static void OnFloorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AudioMeter)d).UpdateTicks();
        }

        private static void OnLowAudioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AudioMeter)d).OnLowAudioChanged();
        }

        /// <summary>
        /// Converts a linear level to the peak readout text; a zero level gets negative infinity
        /// from GetRelativeFloorLocation and so reads "-Inf".
        /// </summary>
        private string GetDbLabel(double level, FloorMode mode)
        {
            var relativeFloorLocation = GetRelativeFloorLocation(level, mode, false);
            if (double.IsInfinity(relativeFloorLocation))
            {
                return "-Inf";
            }
            else
            {
                var floor = FloorFromMode(mode);
                // Undoing the relative location cancels the floor: the text equals 138 *
                // log10(level) / log10(32768) in every mode, so level 0.5 reads -9.2 and level 1
                // reads zero.
                return string.Format("{0:0.0}", -floor * (1 - relativeFloorLocation));
            }
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Return the floor value from a <see cref="FloorMode"/>.
        /// </summary>
        /// <param name="mode">The floor mode to translate.</param>
        /// <returns>The translated value.</returns>
        public static double FloorFromMode(FloorMode mode)
        {
            // Converts the mode's amplitude ratio to decibels with 20 * log10, e.g. Peak42 maps to
            // 128 and gives 42.14, and Peak12 maps to 4 and gives 12.04.
            return Math.Log10(floorArray[(int)mode]) * 20;
        }

        /// <summary>
        /// Returns the relative meter location of a floor peak value where the full scale represents the maximum floor
        /// for the specified <see cref="FloorMode"/>.
        /// </summary>
        /// <param name="level">The audio level.</param>
        /// <param name="mode">The floor mode.</param>
        /// <param name="clip">If true, ensure that the location is only returned if it's within the bounds of the meter.</param>
        public static double GetRelativeFloorLocation(double level, FloorMode mode, bool clip)
        {
            // floor is positive for every entry in floorArray, so the 0.0 fallback at the end is
            // reached when the level is zero and clip is true.
            double floor = FloorFromMode(mode);

            if (floor > 0)
            {
                // Rescales log10 of the level onto a 0..32768 range: level 1 gives 32768, level
                // 1/32768 gives 0, and a zero level gives negative infinity.
                var floorDb = Math.Log10(level * 32768) / Math.Log10(32768) * 32768;

                if (!double.IsNegativeInfinity(floorDb))
                {
                    // The result simplifies to 1 - (138 / floor) * (1 - log10(level * 32768) /
                    // log10(32768)): level 1 gives 1.0 in any mode, while level 1/32768 gives
                    // about 0.003 for Peak138 but -2.27 for Peak42.
                    var floorTickPosition = 138 / floor;
                    var low = floorDb * floorTickPosition / 32768;
                    var d = floorTickPosition - low;

                    if (clip)
                    {
                        // Clipping bounds only the low end at 0; levels above 1 still return
                        // values above 1.
                        return Math.Max(1.0 - d, 0);
                    }
                    else
                    {
                        return 1.0 - d;
                    }
                }
                else if (!clip)
                {
                    // Unclipped zero levels report negative infinity, which GetDbLabel turns into
                    // "-Inf".
                    return double.NegativeInfinity;
                }
            }

            return 0.0;
        }
        #endregion

        /// <summary>
        /// Linear amplitude ratios indexed by the FloorMode ordinal; their order must match the
        /// enum, and FloorFromMode turns each into the dB value its mode name rounds to.
        /// </summary>
        private static long[] floorArray = new long[] { 4, 16, 128, 1024, 8192, 32768, 1048576, 8388608 };

        #region Helper Classes

        /// <summary>
        /// Member order is the index into floorArray, so inserting or reordering members changes
        /// every mode's floor.
        /// </summary>
        public enum FloorMode
        {
            Peak12,
            Peak24,
            Peak42,
            Peak60,
            Peak78,
            Peak90,
            Peak120,
            Peak138
        }

        /// <summary>
        /// Menu item that pairs a FloorMode with its display text; AudioMeter sets the menu's
        /// DisplayMemberPath to Name.
        /// </summary>
        public class FloorModeItem
        {
            public string Name
            {
                get
                {
                    // The negated rounded floor, e.g. -42 for Peak42, is inserted into the
                    // localized AudioMeterDbRange format string.
                    var floor = -(int)Math.Round(FloorFromMode(Floor));
                    return string.Format(StaticStrings.Instance.AudioMeterDbRange, floor);
                }
            }

            public FloorMode Floor { get; private set; }

            public FloorModeItem(FloorMode floor)
            {
                Floor = floor;
            }
        }


        #endregion
    }
}
