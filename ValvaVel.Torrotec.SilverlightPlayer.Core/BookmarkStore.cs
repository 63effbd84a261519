/*
 * Keeps one playback position for each presentation as an XML file under a "bookmarks" directory
 * in site-level isolated storage, and can prune the oldest ones. Every public method first checks
 * IsStorageEnabled; when storage is off, it does nothing or returns a neutral value (the default
 * position, false or 0). Save writes a Bookmark record stamped with the current time, or deletes
 * the file when the position is the default. Retrieve reads the record back and clamps it.
 * CountAll and TruncateTo share the same directory listing, and TruncateTo sorts bookmarks by
 * SavedAt so that it removes the oldest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    public class BookmarkStore : IBookmarkStore
    {
        /// <summary>
        /// A position of exactly this value means no bookmark: Save deletes the file instead of
        /// writing one, and Retrieve returns this value when nothing is read.
        /// </summary>
        public const double DefaultPositionValue = 0.0;
        public const double MinimumPositionValue = 0.0;
        /// <summary>
        /// Retrieve clamps every stored position into the range from MinimumPositionValue to this
        /// value.
        /// </summary>
        public const double MaximumPositionValue = 864000000.0;

        private IStorageProvider storageProvider;
        private string bookmarksDirectoryName = "bookmarks";
        /// <summary>
        /// The placeholders are the directory name and the presentation id, so id "abc" maps to
        /// "bookmarks/abc.xml".
        /// </summary>
        private string fileNameFormat = "{0}/{1}.xml";

        public BookmarkStore()
        {
            storageProvider = new SiteIsolatedStorageProvider();
        }

        public void Save(string presentationId, double position)
        {
            if (!storageProvider.IsStorageEnabled)
                return;

            IsolatedStorageFile store = storageProvider.GetStorage();
            // The file path lies inside the bookmarks directory, so the directory must exist
            // before writing; Save is the only method that creates it.
            EnsureDirectoryExists(store);
            // This is an exact comparison: only 0.0 deletes, and any nonzero value, however small,
            // is written.
            if (position == DefaultPositionValue)
            {
                // Checking Exists first makes saving 0 for a presentation with no bookmark a no-op
                // instead of a delete of a missing file.
                if(Exists(presentationId))
                    store.DeleteFile(MakeFilePath(presentationId));
            }
            else
            {
                Bookmark bookmark = new Bookmark()
                {
                    Id = presentationId,
                    Position = position,
                    SavedAt = GetNow()
                };
                // Uses the same path as Retrieve, Exists and TruncateTo for this id.
                store.XmlSerialize(MakeFilePath(presentationId), bookmark);
            }
        }

        public double Retrieve(string presentationId)
        {
            if (!storageProvider.IsStorageEnabled)
                return DefaultPositionValue;

            IsolatedStorageFile store = storageProvider.GetStorage();
            Bookmark bookmark = store.XmlDeserialize<Bookmark>(MakeFilePath(presentationId));
            // A null result from deserialization is treated as "no bookmark".
            if (bookmark == null)
                return DefaultPositionValue;
            // For example, a stored -5 comes back as 0, and a stored 900000000 comes back as
            // 864000000.
            return Math.Min(Math.Max(bookmark.Position, MinimumPositionValue), MaximumPositionValue);
        }

        public bool Exists(string presentationId)
        {
            if (!storageProvider.IsStorageEnabled)
                return false;

            IsolatedStorageFile store = storageProvider.GetStorage();
            return store.FileExists(MakeFilePath(presentationId));
        }

        public int CountAll()
        {
            if (!storageProvider.IsStorageEnabled)
                return 0;

            IsolatedStorageFile store = storageProvider.GetStorage();
            // Counts every file in the directory, including any whose contents would not
            // deserialize.
            return GetExistingBookmarkFilePaths(store).Count;
        }

        public void TruncateTo(int numToKeep)
        {
            if (!storageProvider.IsStorageEnabled)
                return;

            IsolatedStorageFile store = storageProvider.GetStorage();
            IList<Bookmark> bookmarks = GetAllBookmarks(store);
            // For example, 5 bookmarks with numToKeep 3 give 2 deletions, taken from the front of
            // the list, which holds the oldest. When numToKeep is at least the count, the result
            // is zero or negative and nothing is deleted.
            int numToDelete = bookmarks.Count - numToKeep;
            for (int n = 0; n < numToDelete; n++)
                store.DeleteFile(MakeFilePath(bookmarks[n].Id));
        }

        private void EnsureDirectoryExists(IsolatedStorageFile store)
        {
            if(!store.DirectoryExists(bookmarksDirectoryName))
                store.CreateDirectory(bookmarksDirectoryName);
        }

        private IList<string> GetExistingBookmarkFilePaths(IsolatedStorageFile store)
        {
            List<string> paths = new List<string>();
            string[] fileNames = store.GetFileNames(bookmarksDirectoryName + @"/*");
            foreach(string file in fileNames)
            {
                // GetFileNames returns bare file names, so the directory is joined back on to form
                // paths that XmlDeserialize can open.
                paths.Add(Path.Combine(bookmarksDirectoryName, file));
            }
            return paths;
        }

        /// <summary>
        /// This is the record that is serialized to each bookmark file, so it needs public settable
        /// properties.
        /// </summary>
        public class Bookmark : IComparable<Bookmark>
        {
            public string Id { get; set; }
            public double Position { get; set; }
            public DateTime SavedAt { get; set; }

            /// <summary>
            /// Orders bookmarks by save time, so that sorting puts the earliest saved first.
            /// </summary>
            public int CompareTo(Bookmark other)
            {
                return SavedAt.CompareTo(other.SavedAt);
            }
        }

        private string MakeFilePath(string presentationId)
        {
            return string.Format(fileNameFormat, bookmarksDirectoryName, presentationId);
        }

        private DateTime GetNow()
        {
            return DateTime.Now;
        }

        private IList<Bookmark> GetAllBookmarks(IsolatedStorageFile store)
        {
            List<Bookmark> bookmarks = new List<Bookmark>();
            foreach (string path in GetExistingBookmarkFilePaths(store))
            {
                Bookmark bookmark = store.XmlDeserialize<Bookmark>(path);
                // Files that deserialize to null are left out, so TruncateTo neither counts them
                // against numToKeep nor deletes them.
                if (bookmark != null)
                    bookmarks.Add(bookmark);
            }
            bookmarks.Sort();
            return bookmarks;
        }
    }
}
