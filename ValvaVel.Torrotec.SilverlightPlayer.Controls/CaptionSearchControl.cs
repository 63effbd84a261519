/*
 * Templated search box that sends a query out through GetSearchableTextCommand and shows the
 * answer as highlighted rows. Enter in the query box or a click on the search button calls
 * InitiateSearch, which writes a "searching" line and executes the command with a new
 * SearchPresentationTextParameters object. Results come back only through that object's
 * ResponseChanged event, whose handler wraps each returned ITextEvent in a CaptionSearchResult and
 * fills one of two alternating result lists. Each list is paired by index with a scroll viewer and
 * a visual state. OnApplyTemplate must run before any search, because the template parts and
 * handlers are set up there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ValvaVel.Silverlight.Core;
using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    [TemplatePart(Name = "ResultsList0", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "ResultsList1", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "ScrollViewer0", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "ScrollViewer1", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "QueryTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "ResultCountText", Type = typeof(TextBlock))]
    [TemplatePart(Name = "SearchButton", Type = typeof(Button))]
    [TemplatePart(Name = "NavigateCommandProxy", Type = typeof(BindingProxy))]

    [TemplateVisualState(Name = "PreSearchState", GroupName = "ResultsState")]
    [TemplateVisualState(Name = "ShowResultsState0", GroupName = "ResultsState")]
    [TemplateVisualState(Name = "ShowResultsState1", GroupName = "ResultsState")]  
    
    public class CaptionSearchControl : Control
    {
        /// <summary>
        /// Makes the control use the default style keyed to its own type, which supplies the
        /// template whose named parts OnApplyTemplate looks up.
        /// </summary>
        public CaptionSearchControl()
        {
            DefaultStyleKey = typeof(CaptionSearchControl);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are fetched with as-casts, so a missing or mistyped part becomes null.
            // QueryTextBox, SearchButton and the proxy are used right below, and the lists and
            // scroll viewers are used when results arrive, so the template must provide all of
            // them.
            resultLists[0] = GetTemplateChild("ResultsList0") as ItemsControl;
            resultLists[1] = GetTemplateChild("ResultsList1") as ItemsControl;
            scrollViewers[0] = GetTemplateChild("ScrollViewer0") as ScrollViewer;
            scrollViewers[1] = GetTemplateChild("ScrollViewer1") as ScrollViewer;
            QueryTextBox = GetTemplateChild("QueryTextBox") as TextBox;
            ResultCountText = GetTemplateChild("ResultCountText") as TextBlock;
            SearchButton = GetTemplateChild("SearchButton") as Button;
            navigateCommandProxy = GetTemplateChild("NavigateCommandProxy") as BindingProxy;

            // Enter on key up and the button click both lead to the same InitiateSearch.
            QueryTextBox.KeyUp += QueryTextBox_KeyUp;
            SearchButton.Click += SearchButton_Click;

            // The proxy holds a command taking a double. When something in the template executes
            // it, Position is set to that value.
            navigateCommandProxy.Value = new DelegateCommand<double>((double time) =>
            {
                Position = time;
            });

            // Clears any leftover text and returns to PreSearchState each time a template is
            // applied.
            Reset();
        }

        /// <summary>
        /// The control never reads a return value from this command; results arrive only through
        /// the parameter's ResponseChanged event. It must be set before a non-blank search, because
        /// InitiateSearch calls Execute on it directly.
        /// </summary>
        public static readonly DependencyProperty GetSearchableTextCommandProperty = DependencyProperty.Register("GetSearchableTextCommand", typeof(ICommand), typeof(CaptionSearchControl), null);
        
        public ICommand GetSearchableTextCommand 
        {
            get { return (ICommand)GetValue(GetSearchableTextCommandProperty); }
            set { SetValue(GetSearchableTextCommandProperty, value); }
        }


        /// <summary>
        /// Written by the navigate command set up in OnApplyTemplate; nothing else in the control
        /// reads or writes it.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(double), typeof(CaptionSearchControl), null);

        public double Position
        {
            get { return (double)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public static readonly DependencyProperty InstructionTextBrushProperty = DependencyProperty.Register("InstructionTextBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush InstructionTextBrush
        {
            get { return (Brush)GetValue(InstructionTextBrushProperty); }
            set { SetValue(InstructionTextBrushProperty, value); }
        }

        /// <summary>
        /// The result brushes are read when runs are built. Changing one after a search affects
        /// only later searching and count lines and later rows, not rows already shown.
        /// </summary>
        public static readonly DependencyProperty ResultTextBrushProperty = DependencyProperty.Register("ResultTextBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush ResultTextBrush
        {
            get { return (Brush)GetValue(ResultTextBrushProperty); }
            set { SetValue(ResultTextBrushProperty, value); }
        }

        public static readonly DependencyProperty ResultTextHighlightBrushProperty = DependencyProperty.Register("ResultTextHighlightBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush ResultTextHighlightBrush
        {
            get { return (Brush)GetValue(ResultTextHighlightBrushProperty); }
            set { SetValue(ResultTextHighlightBrushProperty, value); }
        }

        public static readonly DependencyProperty ResultTimeBrushProperty = DependencyProperty.Register("ResultTimeBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush ResultTimeBrush
        {
            get { return (Brush)GetValue(ResultTimeBrushProperty); }
            set { SetValue(ResultTimeBrushProperty, value); }
        }

        public static readonly DependencyProperty ResultBackgroundBrushProperty = DependencyProperty.Register("ResultBackgroundBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush ResultBackgroundBrush
        {
            get { return (Brush)GetValue(ResultBackgroundBrushProperty); }
            set { SetValue(ResultBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty ResultHoverBackgroundBrushProperty = DependencyProperty.Register("ResultHoverBackgroundBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush ResultHoverBackgroundBrush
        {
            get { return (Brush)GetValue(ResultHoverBackgroundBrushProperty); }
            set { SetValue(ResultHoverBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty ResultListBackgroundBrushProperty = DependencyProperty.Register("ResultListBackgroundBrush", typeof(Brush), typeof(CaptionSearchControl), null);

        public Brush ResultListBackgroundBrush
        {
            get { return (Brush)GetValue(ResultListBackgroundBrushProperty); }
            set { SetValue(ResultListBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty SearchButtonStyleProperty = DependencyProperty.Register("SearchButtonStyle", typeof(Style), typeof(CaptionSearchControl), null);

        public Style SearchButtonStyle
        {
            get { return (Style)GetValue(SearchButtonStyleProperty); }
            set { SetValue(SearchButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty ScrollViewerStyleProperty = DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(CaptionSearchControl), null);

        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        /// <summary>
        /// Needs the template applied first, since QueryTextBox is null until OnApplyTemplate runs.
        /// </summary>
        public void FocusSearch()
        {
            QueryTextBox.Focus();
        }

        /// <summary>
        /// The null checks let this run before the template exists. The state change is made
        /// without transitions, and the result lists keep their ItemsSource.
        /// </summary>
        public void Reset()
        {
            if (QueryTextBox != null)
            {
                QueryTextBox.Text = string.Empty;
            }

            if (ResultCountText != null)
            {
                ResultCountText.Text = string.Empty;
            }

            VisualStateManager.GoToState(this, "PreSearchState", false);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }


        void SearchButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            InitiateSearch();
        }

        /// <summary>
        /// The query is split on whitespace and rejoined with single spaces, so "  red   car " is
        /// sent as "red car". An empty or blank box sends nothing. Each search creates a new
        /// parameter object with its own handler attached.
        /// </summary>
        private void InitiateSearch()
        {
            List<string> searchTerms = GetSearchTerms();

            string s = string.Join(" ", searchTerms);
            if (!string.IsNullOrWhiteSpace(s))
            {
                ShowSearchingState();
                
                SearchPresentationTextParameters commandParam = new SearchPresentationTextParameters(s);
                commandParam.ResponseChanged += new EventHandler(commandParam_ResponseChanged);
               
                GetSearchableTextCommand.Execute(commandParam);
            }
        }

        /// <summary>
        /// Returns early for a sender of another type or one whose Response is still null. The
        /// response's SearchTerm becomes the only highlight term, so in result rows a multi-word
        /// term is matched as one whole phrase, not word by word.
        /// </summary>
        void commandParam_ResponseChanged(object sender, EventArgs e)
        {
            SearchPresentationTextParameters responseParam = sender as SearchPresentationTextParameters;
            if (responseParam == null || responseParam.Response == null)
            {
                return;
            }

            List<string> terms = new List<string>();

            terms.Add(responseParam.Response.SearchTerm);
            PerformSearch(terms, responseParam.Response.Results);
        }

        /// <summary>
        /// resultListIndex flips between 0 and 1, starting with 0 to 1 on the first search. Each
        /// new result set therefore goes into the list the previous search did not fill. terms[0]
        /// always exists, because the response handler passes exactly one term.
        /// </summary>
        private void PerformSearch(List<string> terms, List<ITextEvent> searchResults)
        {
            List<CaptionSearchResult> results = MakeResultData(searchResults, terms);

            resultListIndex ^= 1;

            ShowResults(results, resultListIndex, terms[0]);
        }

        /*
         * This gets called in UI thread (inside the click event)
         */
        void ShowSearchingState()
        {
            // Shows the raw, untrimmed box text in the searching line, while the command receives
            // the normalized query.
            ResultCountText.Inlines.Clear();

            List<Inline> inlines = GetSearchingText(QueryTextBox.Text);

            foreach (Inline inline in inlines)
            {
                ResultCountText.Inlines.Add(inline);
            }
        }

        void ShowResults(List<CaptionSearchResult> results, int listIndex, string searchTerm)
        {
            // The count line replaces the searching line written by ShowSearchingState.
            ResultCountText.Inlines.Clear();
            List<Inline> rcTexts = GetResultCountText(results.Count, searchTerm);
            foreach (Inline rt in rcTexts)
            {
                ResultCountText.Inlines.Add(rt);
            }


            resultLists[listIndex].ItemsSource = results;

            // Builds ShowResultsState0 or ShowResultsState1, matching the states declared on the
            // class. InvariantCulture keeps the digit culture-independent. Transitions are used
            // here, unlike in Reset.
            string viewStateName = "ShowResultsState" + listIndex.ToString(CultureInfo.InvariantCulture);
            
            VisualStateManager.GoToState(this, viewStateName, true);

            ScrollViewer scrollViewer = scrollViewers[listIndex];

            // Forces a layout pass with the new items before the offsets are set, so the newly
            // shown list starts at its top-left.
            scrollViewer.UpdateLayout();

            scrollViewer.ScrollToVerticalOffset(0);
            scrollViewer.ScrollToHorizontalOffset(0);
        }

        /// <summary>
        /// Splits the localized searching template around its first {0} placeholder, with or
        /// without a ":format" part. The pieces are a normal run, a highlighted run holding the
        /// query, and a normal run. For a template "A {0} B" and query "cat", the runs are "A ",
        /// bold "cat" and " B". A template without the placeholder becomes one normal run. Any
        /// later placeholders stay in the trailing text unchanged.
        /// </summary>
        private List<Inline> GetSearchingText(string queryText)
        {
            const string format = "{0(:[^}]*)*}";

            List<Inline> result = new List<Inline>();
            string template = strings.CaptionSearchControl.CurrentlySearching;

            MatchCollection matches = Regex.Matches(template, format);

            if (matches.Count == 0)
            {
                result.Add(CaptionSearchResult.MakeNormalRun(template, ResultTextBrush));
            }
            else
            {
                if (matches[0].Index > 0)
                {
                    string firstNormalText = template.Substring(0, matches[0].Index);
                    result.Add(CaptionSearchResult.MakeNormalRun(firstNormalText, ResultTextBrush));
                }

                // Only the matched placeholder is formatted, so a {0:format} form applies its
                // format to the query text.
                result.Add(CaptionSearchResult.MakeHighlightRun(
                    string.Format(matches[0].Value, queryText), ResultTextHighlightBrush));

                int lastStart = matches[0].Index + matches[0].Length;

                if (lastStart < template.Length)
                {
                    string lastNormalText = template.Substring(lastStart);
                    result.Add(CaptionSearchResult.MakeNormalRun(lastNormalText, ResultTextBrush));
                }
            }

            return result;
        }

        /// <summary>
        /// Same split as GetSearchingText, but around {1}, which becomes the highlighted query.
        /// Every other segment goes through string.Format with the count as {0}. With "{0} results
        /// for {1}", count 3 and query "cat", the runs are "3 results for " and bold "cat".
        /// Segments are formatted separately, so each must be a valid format string on its own.
        /// </summary>
        private List<Inline> GetResultCountText(int count, string queryText)
        {
            const string format = "{1(:[^}]*)*}";

            List<Inline> result = new List<Inline>();
            string template = GetResultCountFormat(count);

            MatchCollection matches = Regex.Matches(template, format);

            if (matches.Count == 0)
            {
                result.Add(CaptionSearchResult.MakeNormalRun(string.Format(template, count), ResultTextBrush));
            }
            else
            {
                if (matches[0].Index > 0)
                {
                    string firstNormalText = template.Substring(0, matches[0].Index);

                    result.Add(CaptionSearchResult.MakeNormalRun(
                        string.Format(firstNormalText, count), ResultTextBrush));
                }

                result.Add(CaptionSearchResult.MakeHighlightRun(queryText, ResultTextHighlightBrush));

                int laststart = matches[0].Index + matches[0].Length;

                if (laststart < template.Length)
                {
                    string lastNormalText = template.Substring(laststart);

                    result.Add(CaptionSearchResult.MakeNormalRun(
                        string.Format(lastNormalText, count), ResultTextBrush));
                }
            }

            return result;
        }

        /// <summary>
        /// Zero and negative counts use the none text, exactly one uses the singular text, and
        /// anything larger uses the plural text.
        /// </summary>
        private string GetResultCountFormat(int count)
        {
            if (count < 1)
            {
                return strings.CaptionSearchControl.ResultCountFormatNone;
            }

            if (count == 1)
            {
                return strings.CaptionSearchControl.ResultCountFormatSingular;
            }

            return strings.CaptionSearchControl.ResultCountFormatPlural;
        }

        /// <summary>
        /// Returns each run of non-whitespace characters in order, keeping duplicates. An empty or
        /// blank box yields an empty list.
        /// </summary>
        private List<string> GetSearchTerms()
        {
            List<string> terms = new List<string>();

            string query = QueryTextBox.Text.Trim();
            Regex regexNonWhiteSpace = new Regex(@"\S+");
            MatchCollection matches = regexNonWhiteSpace.Matches(query);
            foreach (Match m in matches)
            {
                if (m.Success)
                {
                    terms.Add(m.Value);
                }
            }

            return terms;
        }

        /// <summary>
        /// One result per text event, in the order given. Each result builds its runs with the
        /// brushes current at this moment.
        /// </summary>
        private List<CaptionSearchResult> MakeResultData(List<ITextEvent> textEvents, List<string> searchTerms)
        {
            List<CaptionSearchResult> results = new List<CaptionSearchResult>();

            foreach (ITextEvent textEvent in textEvents)
            {
                results.Add(new CaptionSearchResult(textEvent, searchTerms, ResultTextBrush, ResultTextHighlightBrush));
            }

            return results;
        }

        void QueryTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                InitiateSearch();
            }
        }

        private BindingProxy navigateCommandProxy;
        private TextBox QueryTextBox;
        private TextBlock ResultCountText;
        private Button SearchButton;

        /// <summary>
        /// Index of the list filled by the latest search. It starts at 0 and is flipped with XOR
        /// before each display, so it stays 0 or 1 and can index the two arrays below.
        /// </summary>
        private int resultListIndex;
        /// <summary>
        /// The lists and scroll viewers are paired by index, so resultLists[i] scrolls inside
        /// scrollViewers[i].
        /// </summary>
        private ItemsControl[] resultLists = new ItemsControl[2];
        private ScrollViewer[] scrollViewers = new ScrollViewer[2];
        /// <summary>
        /// Source of the localized templates and labels used for the searching and count lines.
        /// </summary>
        private Strings strings = new Strings();
    }
}
