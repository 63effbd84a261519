// Stand-in for the Silverlight browser plug-in: what it draws, as text. Walks the live element tree
// (the root visual, templates, content, open popups), finds elements by name, and prints each element
// with its type, name, the texts (tooltips too), sources and values it shows, where an area on a canvas is
// placed, its visibility and its current visual states; a collapsed element is marked and its branch left
// out, as nothing of it is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Web.Media.SmoothStreaming;

namespace SilverlightHost
{
    internal static class ElementTree
    {
        /// <summary>
        /// The element a reference names: "Name", the <c>[i]</c>-th match "Name[i]" (counting from 0,
        /// shown elements first), or a path "Outer/Inner" searched under the element before it. A
        /// step matches elements of that name; where none has it, elements of that type ("Filmstrip/CustomImageControl[1]").
        /// Null when there is none.
        /// </summary>
        internal static FrameworkElement Resolve(IEnumerable<UIElement> roots, string reference)
        {
            FrameworkElement found = null;
            foreach (string step in reference.Split('/'))
            {
                string key = step;
                int index = 0;
                int open = step.IndexOf('[');
                if (open > 0 && step.EndsWith("]", StringComparison.Ordinal))
                {
                    if (!int.TryParse(step.Substring(open + 1, step.Length - open - 2), NumberStyles.None, CultureInfo.InvariantCulture, out index))
                        return null;
                    key = step.Substring(0, open);
                }
                IEnumerable<UIElement> scope = found == null ? roots : found.TreeChildren().ToList();
                List<FrameworkElement> matches = FindAll(scope, e => e.Name == key);
                if (matches.Count == 0)
                    matches = FindAll(scope, e => e.GetType().Name == key);
                if (index >= matches.Count)
                    return null;
                found = matches[index];
            }
            return found;
        }

        /// <summary>The elements under the roots that <paramref name="match"/> picks, in tree order, shown ones first.</summary>
        static List<FrameworkElement> FindAll(IEnumerable<UIElement> roots, Func<FrameworkElement, bool> match)
        {
            var shown = new List<FrameworkElement>();
            var hidden = new List<FrameworkElement>();
            foreach (UIElement root in roots)
                Collect(root, match, IsShown(root), shown, hidden);
            return shown.Concat(hidden).ToList();
        }

        static void Collect(UIElement element, Func<FrameworkElement, bool> match, bool shownSoFar, List<FrameworkElement> shown, List<FrameworkElement> hidden)
        {
            bool isShown = shownSoFar && element.Visibility != Visibility.Collapsed;
            if (element is FrameworkElement fe && match(fe))
                (isShown ? shown : hidden).Add(fe);
            foreach (UIElement child in element.TreeChildren().ToList())
                Collect(child, match, isShown, shown, hidden);
        }

        /// <summary>True when the element and all its ancestors are visible (it could be hit by the pointer).</summary>
        internal static bool IsShown(UIElement element)
        {
            for (UIElement e = element; e != null; e = e.parent as UIElement)
                if (e.Visibility == Visibility.Collapsed)
                    return false;
            return true;
        }

        internal static void Print(UIElement element, StringBuilder output, int depth)
        {
            output.Append(' ', depth * 2).Append(Describe(element));
            if (element.Visibility == Visibility.Collapsed)
            {
                output.AppendLine(" [Collapsed]");
                return;
            }
            output.AppendLine();
            foreach (UIElement child in element.TreeChildren().ToList())
                Print(child, output, depth + 1);
        }

        static string Describe(UIElement element)
        {
            var line = new StringBuilder(element.GetType().Name);
            var fe = element as FrameworkElement;
            if (!string.IsNullOrEmpty(fe?.Name))
                line.Append(" \"").Append(fe.Name).Append('"');
            switch (element)
            {
                case TextBlock textBlock:
                    Add(line, "text", Quote(textBlock.Text));
                    break;
                case TextBox textBox:
                    Add(line, "text", Quote(textBox.Text));
                    break;
                case PasswordBox passwordBox:
                    Add(line, "password", new string('*', passwordBox.Password.Length));
                    break;
                case Image image:
                    Add(line, "source", Source(image.Source));
                    break;
                case MediaElement media:
                    Add(line, "source", media.Source?.ToString());
                    AddMedia(line, media.CurrentState, media.Position, media.NaturalDuration);
                    AddSound(line, media.Volume, media.IsMuted, media.PlaybackRate);
                    break;
                case SmoothStreamingMediaElement smooth:
                    Add(line, "source", smooth.SmoothStreamingSource?.ToString());
                    AddMedia(line, smooth.CurrentState, smooth.Position, smooth.NaturalDuration);
                    AddSound(line, smooth.Volume, smooth.IsMuted, smooth.PlaybackRate ?? 1);
                    break;
                case Popup popup:
                    Add(line, "open", popup.IsOpen ? "true" : "false");
                    break;
                case System.Windows.Shapes.Rectangle area when area.parent is Canvas:
                    // An area placed on a canvas (the stage's slide and video areas): where it is drawn.
                    Add(line, "at", Number(Canvas.GetLeft(area)) + "," + Number(Canvas.GetTop(area)));
                    Add(line, "size", Number(area.Width) + "x" + Number(area.Height));
                    break;
            }
            if (element is ContentControl contentControl && IsText(contentControl.Content))
                Add(line, "content", Quote(Convert.ToString(contentControl.Content, CultureInfo.InvariantCulture)));
            if (ToolTipService.GetToolTip(element) is string toolTip)
                Add(line, "tooltip", Quote(toolTip));
            if (element is ToggleButton toggle)
                Add(line, "checked", toggle.IsChecked?.ToString().ToLowerInvariant() ?? "null");
            if (element is RangeBase range)
                Add(line, "value", Number(range.Value) + " of " + Number(range.Minimum) + ".." + Number(range.Maximum));
            if (element is Selector selector)
                Add(line, "selected", selector.SelectedIndex.ToString(CultureInfo.InvariantCulture));
            if (element is Control control && !control.IsEnabled)
                line.Append(" [disabled]");
            if (element.Opacity == 0)
                line.Append(" [transparent]");
            if (FocusManager.GetFocusedElement() == element)
                line.Append(" [focused]");
            if (fe != null)
            {
                var states = VisualStateManager.GetCurrentStateNames(fe).ToList();
                if (states.Count > 0)
                    Add(line, "states", string.Join(",", states));
            }
            return line.ToString();
        }

        static void AddMedia(StringBuilder line, MediaElementState state, TimeSpan position, Duration duration)
        {
            Add(line, "state", state.ToString());
            Add(line, "position", Number(position.TotalSeconds) + "s");
            if (duration.HasTimeSpan)
                Add(line, "duration", Number(duration.TimeSpan.TotalSeconds) + "s");
        }

        static void AddSound(StringBuilder line, double volume, bool muted, double rate)
        {
            Add(line, "volume", Number(volume) + (muted ? " muted" : string.Empty));
            if (rate != 1)
                Add(line, "rate", Number(rate));
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case null: return null;
                case BitmapImage bitmap: return bitmap.UriSource?.ToString();
                default: return source.GetType().Name;
            }
        }

        static bool IsText(object content) => content is string || (content != null && content.GetType().IsPrimitive);

        static void Add(StringBuilder line, string key, string value)
        {
            if (value != null)
                line.Append(' ').Append(key).Append('=').Append(value);
        }

        internal static string Number(double value) => Math.Round(value, 3).ToString(CultureInfo.InvariantCulture);

        static string Quote(string text) => HostPage.Format(text ?? string.Empty);
    }
}
