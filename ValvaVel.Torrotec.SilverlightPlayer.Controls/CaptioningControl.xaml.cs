/*
 * Shows closed captions as a scrolling stack of four text lines. Setting CurrentClosedCaption
 * splits the text at line breaks and wraps each piece to the control's width by measuring text.
 * The resulting lines pass through a two-entry queue. For each line taken from the queue, the line
 * is written into the hidden bottom block and all four blocks slide up while the top one fades
 * out. When that animation ends, the array is rotated and the queue is checked again, so lines
 * scroll in one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ValvaVel.Silverlight.Core.Animation;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// Captioning control
    /// </summary>
    [TemplatePart(Name = "Caption0", Type = typeof(TextBlock))]
    [TemplatePart(Name = "Caption2", Type = typeof(TextBlock))]
    [TemplatePart(Name = "Caption1", Type = typeof(TextBlock))]
    [TemplatePart(Name = "Caption3", Type = typeof(TextBlock))]
    public class CaptioningControl : Control
    {
        /// <summary>
        /// Indexed by vertical slot, top first, not by template name: each scroll rotates the
        /// array, so slot 3 is the block that receives the next line.
        /// </summary>
        TextBlock[] captioningTextBlocks = new TextBlock[4];

        public static readonly DependencyProperty CurrentClosedCaptionProperty =
            DependencyProperty.Register("CurrentClosedCaption",
                                        typeof(string),
                                        typeof(CaptioningControl),
                                        new PropertyMetadata(OnCurrentClosedCaptionChanged));

        /// <summary>
        /// Set from the start of a scroll until CaptionAnimationDone; while it is set, new lines
        /// wait in captionQueue.
        /// </summary>
        bool captionAnimationIsRunning = false;

        /// <summary>
        /// With a limit of two, a third line queued during a scroll pushes out the oldest waiting
        /// line.
        /// </summary>
        LimitedQueue<string> captionQueue = new LimitedQueue<string>(2);

        public CaptioningControl()
        {
            DefaultStyleKey = typeof(CaptioningControl);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A missing or non-TextBlock part leaves a null slot, which makes
            // OnCurrentClosedCaptionChanged ignore every caption.
            captioningTextBlocks[0] = GetTemplateChild("Caption0") as TextBlock;
            captioningTextBlocks[1] = GetTemplateChild("Caption1") as TextBlock;
            captioningTextBlocks[2] = GetTemplateChild("Caption2") as TextBlock;
            captioningTextBlocks[3] = GetTemplateChild("Caption3") as TextBlock;
        }
        
        public string CurrentClosedCaption
        {
            get { return (string)GetValue(CurrentClosedCaptionProperty); }
            set { SetValue(CurrentClosedCaptionProperty, value); }
        }
        private static void OnCurrentClosedCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CaptioningControl)d).OnCurrentClosedCaptionChanged(e);
        }
        private void OnCurrentClosedCaptionChanged(DependencyPropertyChangedEventArgs e)
        {
            // Null or empty captions are ignored, as are captions arriving before all four
            // template parts are present.
            if (!string.IsNullOrEmpty(CurrentClosedCaption) && 
                captioningTextBlocks[0] != null &&
                captioningTextBlocks[1] != null &&
                captioningTextBlocks[2] != null &&
                captioningTextBlocks[3] != null)
            {
                ShowNewCaption(CurrentClosedCaption);
            }
        }

        private void ShowNewCaption(string text)
        {
            // The first block's left offset is used as a margin on both sides: at width 400 and
            // left 20, lines may be 360 wide.
            double left = Canvas.GetLeft(captioningTextBlocks[0]);
            double captionLogicalMaximumLength = Math.Max(0, ActualWidth - (2 * left));

            if (captionLogicalMaximumLength == 0)
            {
                // the user is probably resizing the player, creating this situation
                // Don't mess with the captioning, at least until the window is no longer
                // zero width
                return;
            }

            string[] logicalLines = SplitCaptionLines(text);
            foreach (string line in logicalLines)
            {
                string[] lines = WrapCaptionLine(line, captionLogicalMaximumLength);
                foreach (string wrappedLine in lines)
                {
                    ShowNewCaptionLine(wrappedLine);
                }
            }
        }

        private string[] SplitCaptionLines(string text)
        {
            List<string> splitLines = new List<string>();
            // Each newline character is its own separator, so a CR LF pair yields an empty piece
            // between them, dropped below along with blank lines.
            string[] lines = text.Split(Environment.NewLine.ToCharArray());
            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    splitLines.Add(line);
                }
            }
            return splitLines.ToArray();
        }

        private string[] WrapCaptionLine(string line, double maxLength)
        {
            // if it all fits
            if (MeasureCaption(line) < maxLength)
            {
                return new string[] { line };
            }

            // Divide it up, word by word
            List<string> outputLines = new List<string>();
            string[] words = line.Split(new char[] { ' ' });
            // Width still free on the line being built; each word is measured with its trailing
            // space, which stays in the output. With a limit of 100, "a " at 30 fits leaving 70,
            // and "bb " at 50 fits leaving 20. "ccc " at 40 does not fit, so "a bb " is emitted
            // and "ccc " starts a new line with 60 left.
            double lineMayLengthLeft = maxLength;
            string lineToBeBuilt = string.Empty;
            foreach (string word in words)
            {
                double wordLength = MeasureCaption(word + " ");
                if (wordLength > lineMayLengthLeft)
                {
                    // if the individual word is just too darn long
                    if (wordLength > maxLength)
                    {
                        // Divide it up, letter by letter
                        foreach (char character in word.ToCharArray())
                        {
                            // A character that does not fit emits whatever is built so far,
                            // including earlier words, and starts a new line with that character.
                            double characterLength = MeasureCaption(new string(character, 1));
                            if (characterLength > lineMayLengthLeft)
                            {
                                outputLines.Add(lineToBeBuilt);
                                lineToBeBuilt = new string(character, 1);
                                lineMayLengthLeft = maxLength - characterLength;
                            }
                            else
                            {
                                lineToBeBuilt += new string(character, 1);
                                lineMayLengthLeft -= characterLength;
                            }
                        }
                    }
                    else
                    {
                        // if the word is too long, add a line break
                        outputLines.Add(lineToBeBuilt);
                        lineToBeBuilt = word + " ";

                        // if the word is small enough to fit on a line itself
                        lineMayLengthLeft = maxLength - wordLength;
                    }
                }
                else
                {
                    // if the word fits, add it to the line
                    lineToBeBuilt += word + " ";
                    lineMayLengthLeft -= wordLength;
                }
            }
            // The line still under construction is emitted at the end, so the result has at least
            // one entry.
            outputLines.Add(lineToBeBuilt);

            return outputLines.ToArray();
        }

        private double MeasureCaption(string line)
        {
            // Only the font size of the displayed blocks is copied onto the measuring TextBlock.
            TextBlock textBlock = new TextBlock() { Text = line, FontSize = captioningTextBlocks[0].FontSize };
            return textBlock.ActualWidth;
        }

        private void ShowNewCaptionLine(string line)
        {
            captionQueue.Enqueue(line);
            CheckQueue();
        }

        private void CheckQueue()
        {
            string text = null;
            // Nothing is taken from the queue while a scroll runs; CaptionAnimationDone calls back
            // here to pick up the waiting line.
            if (!captionAnimationIsRunning && captionQueue.Count > 0)
            {
                text = captionQueue.Dequeue();
            }

            if (text != null)
            {
                // Slot 3 is the transparent block below the visible lines; it gets its text before
                // sliding up and fading in.
                captioningTextBlocks[3].Text = text;

                captionAnimationIsRunning = true;
                // Each block moves up 25 units, and after the first scroll slots at 10, 35, 60 and
                // 85 go to -15, 10, 35 and 60. Only slot 3's animation carries the completion
                // callback; all four use the same duration.
                DoubleAnimationHelper.Animate(captioningTextBlocks[0], Canvas.TopProperty, -15, 1, DoubleAnimationHelper.LinearInterpolation, null);
                DoubleAnimationHelper.Animate(captioningTextBlocks[1], Canvas.TopProperty, 10, 1, DoubleAnimationHelper.LinearInterpolation, null);
                DoubleAnimationHelper.Animate(captioningTextBlocks[2], Canvas.TopProperty, 35, 1, DoubleAnimationHelper.LinearInterpolation, null);
                DoubleAnimationHelper.Animate(captioningTextBlocks[3], Canvas.TopProperty, 60, 1, DoubleAnimationHelper.LinearInterpolation, CaptionAnimationDone);

                DoubleAnimationHelper.Animate(captioningTextBlocks[0], TextBox.OpacityProperty, 0, 1, DoubleAnimationHelper.LinearInterpolation, null);
                DoubleAnimationHelper.Animate(captioningTextBlocks[3], TextBox.OpacityProperty, 1, 1, DoubleAnimationHelper.LinearInterpolation, null);
            }
        }

        private void CaptionAnimationDone(object sender, EventArgs e)
        {
            // The block that left the top is parked at 85 below the others and becomes slot 3.
            Canvas.SetTop(captioningTextBlocks[0], 85);
            TextBlock temp = captioningTextBlocks[0];
            captioningTextBlocks[0] = captioningTextBlocks[1];
            captioningTextBlocks[1] = captioningTextBlocks[2];
            captioningTextBlocks[2] = captioningTextBlocks[3];
            captioningTextBlocks[3] = temp;
            // The new top block is made fully visible and the parked block hidden before any
            // queued line starts the next scroll.
            captioningTextBlocks[0].Opacity = 1;
            captioningTextBlocks[3].Opacity = 0;
            captionAnimationIsRunning = false;
            CheckQueue();
        }
    }
}
