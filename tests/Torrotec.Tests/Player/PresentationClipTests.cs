/*
 * Checks how PresentationClip corrects clip bounds: a negative start is clamped to zero, and an
 * end not after the start means play to the end.
 */
using System;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Player
{
    public class PresentationClipTests
    {
        [Fact]
        public void NegativeStart_StartsAtTheBeginning()
        {
            // A start 5 s before zero becomes zero, while the end of 30 s is kept.
            var clip = new PresentationClip(TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(30));

            Assert.Equal(TimeSpan.Zero, clip.StartPosition);
            Assert.Equal(TimeSpan.FromSeconds(30), clip.EndPosition);
        }

        [Fact]
        public void EndAtOrBeforeStart_PlaysToTheEnd()
        {
            // An end equal to the start gives an empty span, which turns into TimeSpan.MaxValue
            // rather than a zero-length clip.
            var clip = new PresentationClip(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(10));

            Assert.Equal(TimeSpan.MaxValue, clip.EndPosition);
        }
    }
}
