/*
 * Displays one audio channel as bar heights inside a templated control. Changes to Level or Peak
 * run OnLevelChanged, which lifts Peak to Level when Level is higher and then calls UpdateDisplay,
 * while a Floor change calls UpdateDisplay directly. UpdateDisplay scales Level to the height of
 * the Meter part, sizes the level bar, pushes the peak bar up and animates it back to zero. It
 * also rescales the gradient stops whenever Floor differs from the floor seen at the last update.
 * LowAudio only switches between two visual states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// UpdateDisplay looks these parts up on every call and also reads a Rectangle named
    /// GradientFill; a missing part is skipped, and without a Meter of nonzero ActualHeight nothing
    /// is drawn.
    /// </summary>
    [TemplatePart(Name = "LevelValue", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PeakValue", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "Meter", Type = typeof(FrameworkElement))]
    public class AudioChannelMeter : Control
    {
        #region Level
        public static readonly DependencyProperty LevelProperty = DependencyProperty.Register("Level",
            typeof(double), typeof(AudioChannelMeter),
            new PropertyMetadata(0.0, OnLevelChanged));

        public double Level
        {
            get { return (double)GetValue(LevelProperty); }
            set { SetValue(LevelProperty, value); }
        }
        #endregion

        #region Floor

        public static readonly DependencyProperty FloorProperty = DependencyProperty.Register("Floor",
            typeof(AudioMeter.FloorMode), typeof(AudioChannelMeter),
            new PropertyMetadata(AudioMeter.FloorMode.Peak42, OnFloorChanged));

        /// <summary>
        /// Floor value seen at the last UpdateDisplay; it starts different from the Floor default,
        /// so the first update with a measured Meter rescales the gradient stops even if Floor was
        /// never set.
        /// </summary>
        private AudioMeter.FloorMode previousFloor = AudioMeter.FloorMode.Peak24;        

        public AudioMeter.FloorMode Floor
        {
            get { return (AudioMeter.FloorMode)GetValue(FloorProperty); }
            set { SetValue(FloorProperty, value); }
        }
        #endregion

        #region Peak
        /// <summary>
        /// Shares the Level callback, so setting Peak also redraws the meter; this control itself
        /// only ever raises Peak.
        /// </summary>
        public static readonly DependencyProperty PeakProperty = DependencyProperty.Register("Peak",
            typeof(double), typeof(AudioChannelMeter),
            new PropertyMetadata(0.0, OnLevelChanged));

        public double Peak
        {
            get { return (double)GetValue(PeakProperty); }
            // PeakChanged fires only through this setter and only on a real change; a binding or a
            // direct SetValue updates the value without raising it.
            set
            {
                if (Peak != value)
                {
                    SetValue(PeakProperty, value);
                    if (PeakChanged != null) PeakChanged(this, new PeakChangedEventArgs(value));
                }
            }
        }
        #endregion

        #region PeakHoldingDuration
        /// <summary>
        /// No change callback, so a new duration applies only to the next peak animation that
        /// UpdateDisplay starts.
        /// </summary>
        public static readonly DependencyProperty PeakHoldingDurationProperty = DependencyProperty.Register(
            "PeakHoldingDuration",
            typeof(double),
            typeof(AudioChannelMeter),
            new PropertyMetadata(0.66));

        public double PeakHoldingDuration
        {
            get { return (double)GetValue(PeakHoldingDurationProperty); }
            set
            {
                if (PeakHoldingDuration != value)
                {
                    SetValue(PeakHoldingDurationProperty, value);
                }
            }
        }
        #endregion

        #region LowAudio

        /// <summary>
        /// Identifies the <see cref="LowAudio"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LowAudioProperty = DependencyProperty.Register("LowAudio", typeof(bool),
            typeof(AudioChannelMeter),
            new PropertyMetadata(false, OnLowAudioChanged));

        /// <summary>
        /// Gets or sets whether or not the audio channel sound is too low.
        /// </summary>
        public bool LowAudio
        {
            get { return (bool)GetValue(LowAudioProperty); }
            set { SetValue(LowAudioProperty, value); }
        }
        #endregion

        #region PeakChanged

        /// <summary>
        /// Occurs when the <see cref="Peak"/> property changes.
        /// </summary>
        public event EventHandler<PeakChangedEventArgs> PeakChanged;

        /// <summary>
        /// Provides event data for the <see cref="AudioChannelMeter.PeakChanged"/> event.
        /// </summary>
        public class PeakChangedEventArgs : EventArgs
        {
            /// <summary>
            /// The new value of the <see cref="Peak"/> property.
            /// </summary>
            public readonly double Peak;

            /// <summary>
            /// Initializes a new instance of the <see cref="AudioChannelMeter.PeakChangedEventArgs"/> class.
            /// </summary>
            /// <param name="peak">The new <see cref="Peak"/> value.</param>
            public PeakChangedEventArgs(double peak)
            {
                this.Peak = peak;
            }
        }
        #endregion

        public AudioChannelMeter()
        {
            DefaultStyleKey = typeof(AudioChannelMeter);
        }

        private void UpdateDisplay()
        {
            FrameworkElement meter = GetTemplateChild("Meter") as FrameworkElement;
            if (meter != null && meter.ActualHeight > 0)
            {
                // Relative position times pixel height; for example a relative location of 0.5 on
                // a 200 px meter gives a 100 px bar.
                double level = AudioMeter.GetRelativeFloorLocation(Level, Floor, true) * meter.ActualHeight;

                var levelValue = GetTemplateChild("LevelValue") as FrameworkElement;
                var peakValue = GetTemplateChild("PeakValue") as FrameworkElement;
                if ((levelValue != null)) levelValue.Height = level;
                // Compares against the peak bar's current, possibly still animating, height: a 100
                // px level over a bar that has fallen to 60 px snaps it back to 100 and restarts
                // the fall to 0, while a level below the falling bar leaves it alone.
                if ((peakValue != null) && (level > peakValue.Height))
                {
                    peakValue.Height = level;
                    // animate the peak from its level to the floor
                    DoubleAnimationHelper.Animate(
                        peakValue,
                        FrameworkElement.HeightProperty,
                        0, // we use height so we animate height to 0
                        PeakHoldingDuration,
                        0.66,
                        DoubleAnimationHelper.LinearInterpolation);
                }

                if (previousFloor != this.Floor)
                {

                    // we will adjust the gradient offsets because the range have changed
                    var gradientFill = this.GetTemplateChild("GradientFill") as Rectangle;
                    if (gradientFill != null)
                    {
                        var lgb = gradientFill.Fill as LinearGradientBrush;
                        if (lgb != null)
                        {
                            // Ratio of old to new floor scale; with a ratio of 0.5 a stop at
                            // offset 0.8 moves to 0.4.
                            var offsetMod = (AudioMeter.FloorFromMode(this.previousFloor) / AudioMeter.FloorFromMode(this.Floor));
                            // Walks from the second-to-last stop down to the second, leaving the
                            // first and last stops in place; with fewer than three stops nothing
                            // changes.
                            for (int i = lgb.GradientStops.Count - 2; i > 0; i--)
                            {
                                var curr = new GradientStop();
                                curr.Color = lgb.GradientStops[i].Color;
                                curr.Offset = lgb.GradientStops[i].Offset * offsetMod;

                                lgb.GradientStops[i] = curr;
                            }
                        }
                    }
                    
                    // Recorded even when GradientFill or its LinearGradientBrush is absent, so
                    // that rescale is not retried on later updates.
                    this.previousFloor = this.Floor;
                }

            }
        }

        private void OnLowAudioChanged()
        {
            // Uses transitions; GoToState returns false and changes nothing if the template lacks
            // the named state.
            VisualStateManager.GoToState(this, this.LowAudio ? "LowAudio" : "AudioLevelNormal", true);
        }

        private static void OnLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioChannelMeter me = (AudioChannelMeter)d;
            if (me.Level > me.Peak)
            {
                // Goes through the Peak setter, which raises PeakChanged and re-enters this
                // callback via the Peak property; the nested call finds Level not above Peak and
                // redraws, then this call redraws again.
                me.Peak = me.Level;
            }
            me.UpdateDisplay();
        }

        private static void OnFloorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioChannelMeter me = (AudioChannelMeter)d;
            me.UpdateDisplay();
        }

        private static void OnLowAudioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AudioChannelMeter)d).OnLowAudioChanged();
        }
    }
}
