/*
 * Checks the search panel in a running player. A query lists matching slide text and caption text
 * merged in time order, shows a result count and visual state, and clicking a result moves the
 * view model's position to that result's time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ValvaVel.Torrotec.SilverlightPlayer.Controls;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.PlayerControls
{
    /// <summary>
    /// The search panel as the player shows it: bound to the view model's GetSearchableText and
    /// Position; slide text comes from the player's service, captions from the presentation.
    /// </summary>
    public class CaptionSearchControlTests : IDisposable
    {
        private readonly ControlsPlayer player = new ControlsPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        [Fact]
        public void Search_ListsSlideTextAndCaptionHitsInTimeOrder_AndAResultSeeksToItsTime()
        {
            var search = player.Show(new CaptionSearchControl());
            ControlsPlayer.Bind(search, CaptionSearchControl.GetSearchableTextCommandProperty, "GetSearchableText");
            // Position is bound TwoWay so a clicked result can write its time back into the view
            // model.
            ControlsPlayer.Bind(search, CaptionSearchControl.PositionProperty, "Position", BindingMode.TwoWay);

            ControlsPlayer.Part<TextBox>(search, "QueryTextBox").Text = "revenue";
            ControlsPlayer.Part<Button>(search, "SearchButton").PerformClick();
            var list = ControlsPlayer.Part<ItemsControl>(search, "ResultsList1");
            // Results arrive after the service reply, so the test waits until the list has a
            // source.
            ControlsPlayer.RunUntil(() => list.ItemsSource != null);

            var results = list.ItemsSource.Cast<CaptionSearchResult>().ToList();
            // Slide text at 20 and 40 s and the caption at 22 s all match, and are merged into one
            // time-ordered list.
            Assert.Equal(new[] { 20.0, 22, 40 }, results.Select(r => r.TextEvent.Time));
            Assert.Equal(new[] { "Slide", "Caption", "Slide" }, results.Select(r => r.EventTypeText));
            // The count text is made of several runs, so their texts are joined before comparing.
            Assert.Equal("3 results for revenue", string.Concat(ControlsPlayer.Part<TextBlock>(search, "ResultCountText").Inlines.Cast<System.Windows.Documents.Run>().Select(r => r.Text)));
            Assert.Contains("ShowResultsState1", System.Windows.VisualStateManager.GetCurrentStateNames(search));

            // Index 1 is the caption hit at 22 s; the button is the first visual child of its
            // container.
            var captionHit = (ButtonBase)System.Windows.Media.VisualTreeHelper.GetChild(list.ItemContainerGenerator.ContainerFromIndex(1), 0);
            captionHit.PerformClick();

            // Compared to 3 decimal places, so playback moving on slightly after the seek still
            // matches.
            Assert.Equal(22, player.ViewModel.Position, 3);
        }
    }
}
