/*
 * Checks BookmarkStore and VolumeStore against an isolated-storage root made for each test in a
 * temporary folder. Most checks use a new store object, so what is seen comes from storage and not
 * from one instance's memory.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using Xunit;

namespace Torrotec.Tests.Player
{
    /// <summary>
    /// The bookmark and volume stores, on a site store of their own in a temporary folder.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps each test's stored data apart.
        /// </summary>
        private readonly string storeRoot = Path.Combine(Path.GetTempPath(), "Torrotec.Tests.Store." + Guid.NewGuid().ToString("N"));
        private readonly string previousStoreRoot = IsolatedStorageFile.StoreRoot;

        public StoreTests()
        {
            IsolatedStorageFile.StoreRoot = storeRoot;
        }

        /// <summary>
        /// The folder may never have been created if nothing was saved, hence the existence check.
        /// </summary>
        public void Dispose()
        {
            IsolatedStorageFile.StoreRoot = previousStoreRoot;
            if (Directory.Exists(storeRoot))
                Directory.Delete(storeRoot, true);
        }

        [Fact]
        public void Bookmark_IsRetrievedUntilSavedAtTheStart()
        {
            new BookmarkStore().Save("demo-1", 95.5);

            Assert.Equal(95.5, new BookmarkStore().Retrieve("demo-1"));

            // Saving a position of 0 removes the bookmark instead of storing 0.
            new BookmarkStore().Save("demo-1", 0);

            Assert.False(new BookmarkStore().Exists("demo-1"));
            // A missing bookmark reads back as 0, the same as a bookmark at the start.
            Assert.Equal(0, new BookmarkStore().Retrieve("demo-1"));
        }

        [Fact]
        public void TruncateTo_KeepsTheMostRecentBookmarks()
        {
            var store = new BookmarkStore();
            // Twelve bookmarks are saved in order, each with its number as the position.
            for (int n = 1; n <= 12; n++)
                store.Save("presentation-" + n, n);

            // Truncating to 10 drops the two saved earliest, 1 and 2; the newest, 12, keeps its
            // value.
            store.TruncateTo(10);

            Assert.Equal(10, store.CountAll());
            Assert.False(store.Exists("presentation-1"));
            Assert.False(store.Exists("presentation-2"));
            Assert.Equal(12, store.Retrieve("presentation-12"));
        }

        [Fact]
        public void Volume_IsHalfUntilOneIsSaved()
        {
            // With nothing saved, the volume is 0.5.
            Assert.Equal(0.5, new VolumeStore().Retrieve());

            new VolumeStore().Save(0.8);

            Assert.Equal(0.8, new VolumeStore().Retrieve());
        }
    }
}
