/*
 * Turns one search hit into display text: each CaptionSearchResult holds a text event, the search
 * terms, and inline runs built from them in the constructor. For a transcript event, every
 * case-insensitive literal occurrence of each term becomes an inclusive character span.
 * Overlapping or touching spans are merged, and the text is cut into plain runs and bold
 * highlighted runs. Other event types get a single plain run. The static run builders are also
 * used by the search control for its status line.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using System.Windows.Media;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using System.Text.RegularExpressions;
using System;
using System.Windows;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// Wrapper around a TranscriptEvent that is shown in the caption search control.
    /// 
    /// It contains a list of inline elements that show the captin text with the search
    /// term highlighted.
   /// </summary>
   
   public class CaptionSearchResult
   {
       /// <summary>
       /// Null means not computed yet; EventTypeText fills it on first read.
       /// </summary>
       private string eventTypeText;

       /// <summary>
       /// This class isn't responsible for managing the lifetime (and disposal) of
       /// the brushes it uses. Presumably the caller holds on to the brushes for at
       /// least as long as the CaptionSearchResult is alive.
       /// </summary>
       public CaptionSearchResult(ITextEvent textEvent, IList<string> searchTerms, Brush normalBrush, Brush highlightBrush)
       {
           TextEvent = textEvent;
           // ReadOnlyCollection wraps the caller's list rather than copying it. Later changes to
           // that list show through SearchTerms, but the inlines built below do not follow them.
           SearchTerms = new ReadOnlyCollection<string>(searchTerms);
           NormalBrush = normalBrush;
           HighlightBrush = highlightBrush;

           // Runs last because MakeInlines reads the event, terms and brushes assigned above.
           Inlines = MakeInlines();
       }

       public Brush NormalBrush { get; private set; }

       public Brush HighlightBrush { get; private set; }

       public ITextEvent TextEvent { get; private set; }

       public IList<string> SearchTerms { get; private set; }

       public List<Inline> Inlines { get; private set; }
       
       /// <summary>
       /// Picks a label by runtime type: transcript events get the caption label, OcrText gets the
       /// OCR label, and anything else, including a null event, gets an empty string.
       /// </summary>
       public string EventTypeText
       {
           get
           {
               if (eventTypeText == null)
               {
                   if (TextEvent == null)
                   {
                       eventTypeText = "";
                   }

                   if (TextEvent is TranscriptEvent)
                   {
                       eventTypeText = (new Strings()).CaptionSearchControl.CaptionResult;

                   }

                   else if (TextEvent is OcrText)
                   {
                       eventTypeText = (new Strings()).CaptionSearchControl.OcrTextResult;
                   }

                   else
                   {
                       eventTypeText = "";
                   }
               }

               return eventTypeText;
           }
       }

       private string Text
        {
            get
            {
                return TextEvent.Text;
            }
        }


        /// <summary>
        /// Only transcript events get term highlighting. An OcrText shows a fixed slide label in
        /// place of its own text, and any other event shows its text without highlighting.
        /// </summary>
        private List<Inline> MakeInlines()
        {
            if (TextEvent is TranscriptEvent)
            {
                List<Match> searchTermMatches = GetSearchTermMatches();

                List<ProtoRun> protoRuns = MatchesToProtoRuns(searchTermMatches);

                return ProtoRunsToInlines(protoRuns);
            }
            else if (TextEvent is OcrText)
            {
                 return new List<Inline> { MakeNormalRun((new Strings()).CaptionSearchControl.SlideSearchResult, NormalBrush) };
            }
            else
            {
                return new List<Inline> {MakeNormalRun(TextEvent.Text, NormalBrush)};
            }

        }

        private List<Match> GetSearchTermMatches()
        {
            List<Match> result = new List<Match>();

            foreach (string s in SearchTerms)
            {
                // Escaping makes each term a literal, so characters such as "." or "(" match
                // themselves. Matching ignores case and finds non-overlapping occurrences of one
                // term. Occurrences of different terms may still overlap; the merge step resolves
                // that.
                Regex transcriptRegex = new Regex(Regex.Escape(s), RegexOptions.IgnoreCase);
                MatchCollection matches = transcriptRegex.Matches(TextEvent.Text);

                foreach (Match m in matches)
                {
                    result.Add(m);
                }
            }

            return result;
        }

        private List<ProtoRun> MatchesToProtoRuns(List<Match> matches)
        {
            var protoRuns = new List<ProtoRun>();

            foreach (var m in matches)
            {
                // Converts to an inclusive end: a match at index 4 with length 3 becomes [4,6]. A
                // zero-length match would give an end below the start and throw in the ProtoRun
                // constructor.
                ProtoRun matchProtoRun = new ProtoRun(m.Index, m.Index + m.Length - 1);
                protoRuns.Add(matchProtoRun);
            }

            return protoRuns;
        }

        private List<Inline> ProtoRunsToInlines(List<ProtoRun> protoRuns)
        {
            // lastSearchTermIndex is the first character not yet emitted. For "the cat sat" and
            // the term "at", the spans [5,6] and [9,10] give "the c", bold "at", " s" and bold
            // "at". The last span ends at the final character, so no tail run is added.
            var mergedRuns = ReduceProtoRuns(protoRuns);

            mergedRuns.Sort();

            var result = new List<Inline>();

            int lastSearchTermIndex = 0;

            foreach (var pr in mergedRuns)
            {
                if (lastSearchTermIndex < pr.StartIndex)
                {
                    string normalText = Text.Substring(lastSearchTermIndex, pr.StartIndex - lastSearchTermIndex);
                    result.Add(MakeNormalRun(normalText, NormalBrush));
                }

                string phraseText = Text.Substring(pr.StartIndex, pr.Length);
                result.Add(MakeHighlightRun(phraseText, HighlightBrush));
                lastSearchTermIndex = pr.EndIndex + 1;
            }

            if (lastSearchTermIndex < Text.Length)
            {
                string normalText = Text.Substring(lastSearchTermIndex);
                result.Add(MakeNormalRun(normalText, NormalBrush));
            }

            return result;
        }

        public static Run MakeNormalRun(string text, Brush normalBrush)
        {
            Run run = new Run();
            run.Text = text;
            run.Foreground = normalBrush;
            return run;
        }

        /// <summary>
        /// Same as a normal run, except the text is bold.
        /// </summary>
        public static Run MakeHighlightRun(string text, Brush highlightBrush)
        {
            Run run = new Run();
            run.Text = text;
            run.Foreground = highlightBrush;
            run.FontWeight = FontWeights.Bold;

            return run;
        }

        /// <summary>
        /// Each incoming run joins the first accumulated run it touches, otherwise it is appended.
        /// The runs are taken in start order, so a run can only touch the last accumulated one and
        /// a run bridging two earlier ones cannot leave them overlapping.
        /// </summary>
        private List<ProtoRun> ReduceProtoRuns(List<ProtoRun> protoRuns)
        {
            var result = new List<ProtoRun>();
            // Sorts in place, so the caller's list is reordered as well.
            protoRuns.Sort();

            foreach (var pr in protoRuns)
            {
                bool addRunToList = true;

                foreach (var resultRun in result)
                {
                    if (resultRun.CanJoin(pr))
                    {
                        // Join mutates the accumulated run, widening it to cover both spans.
                        resultRun.Join(pr);
                        addRunToList = false;
                        break;
                    }
                }

                if (addRunToList)
                {
                    result.Add(pr);
                }
            }

            return result;
        }

        /// <summary>
        /// Inclusive character span [StartIndex, EndIndex] of the event text that must hold at
        /// least one character. Join is the only way it changes after construction.
        /// </summary>
        private class ProtoRun : IComparable<ProtoRun>
        {
            public ProtoRun(int start, int end)
            {
                if (start > end)
                {
                    throw new ArgumentException("end must not be less than start.");
                }

                StartIndex = start;
                EndIndex = end;
            }


            public int StartIndex { get; private set; }
            public int EndIndex { get; private set; }
            /// <summary>
            /// Inclusive length: [4,6] gives 6 + 1 - 4 = 3.
            /// </summary>
            public int Length { get { return EndIndex + 1 - StartIndex; } }
            public bool CanJoin(ProtoRun other)
            {
                // True when the spans overlap or sit directly next to each other. [2,4] joins
                // [5,7] because 5 < 6, giving [2,7]. [2,4] does not join [6,7], which leaves a
                // one-character gap, so the two stay separate.
                return (other.EndIndex > StartIndex - 2) && (other.StartIndex < EndIndex + 2);
            }

            public void Join(ProtoRun other)
            {
                StartIndex = Math.Min(StartIndex, other.StartIndex);
                EndIndex = Math.Max(EndIndex, other.EndIndex);
            }

            /// <summary>
            /// Orders by start only, so runs with the same start compare as equal.
            /// </summary>
            public int CompareTo(ProtoRun other)
            {
                return StartIndex.CompareTo(other.StartIndex);
            }
        }
            

   }


}
