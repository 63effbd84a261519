/*
 * Decides whether and where to bookmark a presentation when the player exits. Position, duration
 * and play status are read through delegates, so Create can bind them to a PlayerViewModel while
 * other callers pass their own functions. A bookmark is written only after media has played, while
 * the play status is OnDemand, and while no pop-out has taken over. Launching a pop-out saves
 * once, then defers to the pop-out until the position moves at least half a second from where it
 * was.
 */
using System;
using System.Windows.Media;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class BookmarkSaver
    {
        /// <summary>
        /// Seconds of tolerance for AreWiggleEquivalent; the comparison is strict, so a difference
        /// of exactly 0.5 counts as a real move.
        /// </summary>
        public const double PositionChangeWiggleRoom = .5;

        private string presentationId;
        private Func<double> getPosition;
        private Func<double> getDuration;
        private Func<PresentationPlayStatus> getPlayStatus;
        private IBookmarkStore bookmarkStore;

        /// <summary>
        /// Set by PopOutLaunched and cleared by PositionChanged; while it is true, Exit writes
        /// nothing.
        /// </summary>
        private bool deferToPopout = false;
        private bool wasMediaPlayed = false;
        /// <summary>
        /// Position read right after the pop-out save, used as the reference for the wiggle test.
        /// </summary>
        private double positionAtPopOut;

        /// <summary>
        /// Event subscriptions are attached only here; code that uses the constructor directly must
        /// call PositionChanged, MediaPlayed and PopOutLaunched itself.
        /// </summary>
        public static BookmarkSaver Create(string presentationId, PlayerViewModel viewModel, IBookmarkStore store, int maxBookmarks)
        {
            var saver = new BookmarkSaver(
                presentationId,
                () => viewModel.Position,
                () => viewModel.Duration,
                () => viewModel.PlayStatus,
                store,
                maxBookmarks);

            viewModel.PopOutLaunched += (sender, e) => saver.PopOutLaunched();
            viewModel.PropertyChanged += (sender, e) =>
                                             {
                                                 if (e.PropertyName == "Position")
                                                 {
                                                     saver.PositionChanged();
                                                 }

                                                 // MediaPlayed is called only when MediaState changes
                                                 // to Playing, not on other state changes.
                                                 if (e.PropertyName == "MediaState" && viewModel.MediaState == MediaElementState.Playing)
                                                 {
                                                     saver.MediaPlayed();
                                                 }
                                             };
            return saver;
        }

        public BookmarkSaver(string presentationId, Func<double> getPosition, Func<double> getDuration, Func<PresentationPlayStatus> getPlayStatus, IBookmarkStore bookmarkStore, int maxBookmarks)
        {
            this.presentationId = presentationId;
            this.getPosition = getPosition;
            this.getDuration = getDuration;
            this.getPlayStatus = getPlayStatus;
            this.bookmarkStore = bookmarkStore;
            MaxBookmarks = maxBookmarks;
        }

        public int MaxBookmarks { get; set; }

        public bool WillSaveOnExit
        {
            get
            {
                return wasMediaPlayed && !deferToPopout && IsInBookmarkableState();
            }
        }

        public void Exit()
        {
            if (WillSaveOnExit && bookmarkStore != null)
            {
                bookmarkStore.Save(presentationId, GetPositionToSave());
                bookmarkStore.TruncateTo(MaxBookmarks);
            }
        }

        public void PopOutLaunched()
        {
            // Exit runs before deferToPopout is set, so the current position is still saved.
            Exit();
            positionAtPopOut = getPosition();
            deferToPopout = true;
        }

        //Need to be careful, we don't want to accidentally undo our deferToPopout just because the position update that our popout launch triggered got through.
        public void PositionChanged()
        {
            if (deferToPopout && !AreWiggleEquivalent(getPosition(), positionAtPopOut))
            {
                deferToPopout = false;
            }
        }

        public void MediaPlayed()
        {
            wasMediaPlayed = true;
        }

        private bool IsInBookmarkableState()
        {
            return getPlayStatus() == PresentationPlayStatus.OnDemand;
        }

        private bool AreWiggleEquivalent(double positionOne, double positionTwo)
        {
            // Example: 10.0 and 10.4 differ by 0.4, below 0.5, so they are equivalent; 10.0 and
            // 10.6 are not.
            return PositionChangeWiggleRoom > Math.Abs(positionTwo - positionOne);
        }

        /// <summary>
        /// A position at or past the end saves 0: with duration 120, position 120 saves 0 while
        /// 45.2 saves 45.2.
        /// </summary>
        private double GetPositionToSave()
        {
            if (getPosition() < getDuration())
            {
                return getPosition();
            }
            else
            {
                return 0;
            }
        }
    }
}
