/*
 * Drives the whole player through the host's commands (keys, clicks, slider moves, script calls
 * and clock advances) and reads back the media element's printed line and the script API's
 * position in milliseconds. Each test gets its own ConnectedPlayer, disposed after it.
 * StartPlaying runs the host until the media element exists and reports Playing, so every later
 * command acts on a playing element. The ranges in the asserts leave room for the time that a seek
 * or a start takes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Torrotec.Tests.Service;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Jobs
{
    /// <summary>
    /// Playback as its users run it, in connected mode on the service stand-in's one-minute demo:
    /// keys, the view's buttons and the page's script; the cover and the clip of the page's init
    /// parameters; the bookmark and the volume kept from one run of the host to the next.
    /// </summary>
    public class PlaybackTests : IDisposable
    {
        private const string Demo = "id=demo,manifest=/demo/manifest.xml,playerservice=/PlayerService.svc,identityticket=viewer-1";

        private readonly ConnectedPlayer player = new ConnectedPlayer();

        public void Dispose()
        {
            player.Dispose();
        }

        /// <summary>The media element's line of the printed tree (state, position, volume, rate).</summary>
        private string Media()
        {
            return player.Host.Tree("mediaElement_xyz123");
        }

        private int Position()
        {
            return Convert.ToInt32(player.Host.Call("PlayerScriptApi.GetCurrentPosition"));
        }

        private void StartPlaying(string initParams = Demo)
        {
            player.Start(initParams);
            // The player's output becomes the failure message, so a start that never reaches
            // Playing shows why.
            Assert.True(player.RunUntil(() => player.Host.Find("mediaElement_xyz123") != null && Media().Contains("state=Playing")), player.Output.ToString());
        }

        [Fact]
        public void Playback_KeysWorkWithoutAClickFirst_TheButtonsAndThePageToo()
        {
            StartPlaying();

            player.Host.Execute("key Space");
            Assert.Contains("state=Paused", Media());
            int paused = Position();
            player.Host.Execute("key Right");
            player.Host.Execute("key Left");
            // No time passes while paused, so the two reads differ only by the keys: one Right and
            // one Left together move forward 7 s, which means the two keys step by different
            // amounts.
            Assert.Equal(paused + 7000, Position());
            player.Host.Execute("key Up ctrl");
            player.Host.Execute("key M");
            player.Host.Execute("key Up");
            // Ctrl+Up, M and Up together must leave the volume at 0.6 and muted, with the rate
            // raised to 1.5.
            Assert.Contains("volume=0.6 muted rate=1.5", Media());

            player.Host.Execute("click PlaybackRateControl");
            player.Host.Execute("click PlayButton");
            Assert.Contains("state=Playing", Media());
            Assert.Contains("rate=2", Media());
            player.Host.Execute("slide SeekSlider 40");
            player.Host.Execute("click SkipBackButton");
            // The slider value 40 puts the position at 40 s, and one skip back lands at 37 s with
            // no advance in between.
            Assert.Equal(37000, Position());
            player.Host.Execute("call PlayerScriptApi.Pause");
            Assert.Contains("state=Paused", Media());
            Assert.Equal(60000, Convert.ToInt32(player.Host.Call("PlayerScriptApi.GetDuration")));
            player.Host.Execute("call PlayerScriptApi.Play");
            player.Host.Execute("advance 0.2");
            player.Host.Execute("click StopButton");
            Assert.Contains("state=Stopped", Media());
        }

        [Fact]
        public void SeekWhilePlaying_ThePositionAndTheMediaViewFollowThePlaybackAfterwards()
        {
            StartPlaying();
            player.Host.Execute("advance 1");

            player.Host.Execute("call PlayerScriptApi.SetCurrentPosition 30000");
            player.Host.Execute("advance 2");
            // After the seek to 30 s, two advanced seconds reach at most 32 s; the range allows up
            // to 400 ms to be lost while the seek completes.
            Assert.InRange(Position(), 31600, 32000);
            var view = (IDictionary<string, object>)player.Host.Call("PlayerScriptApi.GetLastMediaView");
            // The last media view starts at the seek target, counted in seconds, and spans 1 s.
            Assert.Equal(30, view["StartTime"]);
            Assert.Equal(1, view["Duration"]);

            // Back to 10 s: the element's old position (32 s), until the seek reaches it, is not taken.
            player.Host.Execute("call PlayerScriptApi.SetCurrentPosition 10000");
            player.Host.Execute("advance 1");
            Assert.InRange(Position(), 10600, 11000);
        }

        [Fact]
        public void CoverAndClip_PlayStartsAtPlayFromAndPausesAtTheClipsEnd()
        {
            player.Start(Demo + ",showcover=true,autostart=false,playfrom=20000,duration=5000");
            // With autostart off, the player waits paused at playfrom: 20000 ms is printed as 20s.
            Assert.True(player.RunUntil(() => player.Host.Find("mediaElement_xyz123") != null && Media().Contains("position=20s")), player.Output.ToString());
            Assert.Contains("state=Paused", Media());

            player.Host.Execute("click ButtonPlay");
            player.Host.Execute("advance 2");
            // Starting from the cover removes the cover's play button, and two seconds later the
            // clip is at 22 s.
            Assert.Null(player.Host.Find("ButtonPlay"));
            Assert.Contains("state=Playing position=22s", Media());

            // The position timer (100 ms) finds the end and pauses.
            player.Host.Execute("advance 4");
            Assert.Contains("state=Paused", Media());
            // The clip ends at playfrom plus duration, 20000 + 5000 = 25000 ms; four more seconds
            // would reach 26 s, but the pause comes within one 100 ms tick of the end.
            Assert.InRange(Position(), 25000, 25100);
        }

        [Fact]
        public void NextRun_ResumesAtTheBookmarkWithTheVolumeKept_TheLastTenBookmarksKept()
        {
            // StoreRoot is static, so it points at this player's store only while the ten
            // bookmarks are saved, and is then put back.
            string previousRoot = IsolatedStorageFile.StoreRoot;
            IsolatedStorageFile.StoreRoot = Path.Combine(player.Data, "store");
            for (int i = 0; i < 10; i++)
                new BookmarkStore().Save("earlier-" + i, 12);
            IsolatedStorageFile.StoreRoot = previousRoot;

            StartPlaying();
            player.Host.Execute("call PlayerScriptApi.SetCurrentPosition 30000");
            player.Host.Execute("key Up ctrl");
            // Ctrl+Up raises the volume to 0.6, and two seconds of play take the position past 30
            // s before the host closes.
            player.Host.Execute("advance 2");
            player.Host.Execute("close");

            StartPlaying();
            // The second run resumes near 32 s; the upper bound allows for the play that happens
            // while StartPlaying waits.
            Assert.InRange(Position(), 31600, 33500);
            Assert.Contains("volume=0.6", Media());
            var bookmarks = new BookmarkStore();
            // The demo's bookmark made eleven, so the oldest one, earlier-0, was dropped and ten
            // remain.
            Assert.Equal(10, bookmarks.CountAll());
            Assert.False(bookmarks.Exists("earlier-0"));
            Assert.True(bookmarks.Exists("earlier-1"));
        }
    }
}
