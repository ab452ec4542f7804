/*
 * Checks which paths the shell overlay handler marks, inside a fresh temporary folder for each
 * test. Each query passes a path and its file attributes to GetOverlayFor, and any non-null result
 * counts as an overlay. Helper.AddPendingFile is what gives the folder a pending list, and the
 * tests expect results to follow that list. They also lock or overwrite the list to see how
 * queries behave when it cannot be read or holds other data.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using IconOverlayHandler;
using JalbeNix.Common;
using SharpShell.Interop;
using Xunit;

namespace Backend.Tests
{
    public class OverlayTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own handler and empty
        /// folder.
        /// </summary>
        private readonly SyncFolderIconOverlayHandler _Handler = new SyncFolderIconOverlayHandler();
        private readonly string _Folder = SyncServiceTests.NewFolder();

        private bool HasOverlay(string name)
        {
            string path = Path.Combine(_Folder, name);
            int priority;
            // The returned priority is ignored; only whether an overlay comes back matters.
            return _Handler.GetOverlayFor(path, (FILE_ATTRIBUTE)File.GetAttributes(path), out priority) != null;
        }

        private void Write(string name)
        {
            File.WriteAllText(Path.Combine(_Folder, name), name);
        }

        [Fact]
        public void SyncedFilesGetTheOverlayAndPendingFilesNone()
        {
            Write("synced.txt");
            // With no pending list in the folder yet, even a written file is expected to have no
            // overlay.
            Assert.False(HasOverlay("synced.txt"));

            Write("pending.txt");
            Directory.CreateDirectory(Path.Combine(_Folder, "sub"));
            Helper.AddPendingFile(Path.Combine(_Folder, "pending.txt"));
            Assert.True(HasOverlay("synced.txt"));
            Assert.False(HasOverlay("pending.txt"));
            // The list file, like a directory, is expected never to get an overlay itself.
            Assert.False(HasOverlay(Constants.MetadataFile));
            Assert.False(HasOverlay("sub"));
        }

        [Fact]
        public void AListThatCannotBeOpenedHoldsNoLaterQueryUp()
        {
            Write("a.txt");
            // Only the path of pending.txt is listed; the file is never written.
            Helper.AddPendingFile(Path.Combine(_Folder, "pending.txt"));
            var asked = new ManualResetEvent(false);
            var done = new ManualResetEvent(false);
            // FileShare.None keeps the handler from opening the list during the first query;
            // FileMode.Open requires AddPendingFile to have created it.
            using (File.Open(Path.Combine(_Folder, Constants.MetadataFile), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // Explorer asks from many threads, which live on after their query.
                new Thread(() => { HasOverlay("a.txt"); asked.Set(); done.WaitOne(); }) { IsBackground = true }.Start();
                // That thread then waits on done and stays alive after its query, so the later
                // query runs while it still exists.
                Assert.True(asked.WaitOne(5000));
            }
            try
            {
                bool overlay = false;
                var later = new Thread(() => overlay = HasOverlay("a.txt")) { IsBackground = true };
                later.Start();
                // A hang caused by the first failed query shows up here as a five-second timeout
                // instead of a stuck test.
                Assert.True(later.Join(5000));
                Assert.True(overlay);
            }
            finally
            {
                // Releasing done in finally lets the waiting thread end even when an assertion
                // fails.
                done.Set();
            }
        }

        [Fact]
        public void AListOfAnotherTypeIsNotTakenForTheList()
        {
            Write("a.txt");
            using (var stream = File.Create(Path.Combine(_Folder, Constants.MetadataFile)))
                new BinaryFormatter().Serialize(stream, new[] { Path.Combine(_Folder, "b.txt") });
            // A list serialized as a string array is expected to leave a.txt without an overlay.
            Assert.False(HasOverlay("a.txt"));

            // A type the list may not hold is refused while read: no file counts as pending.
            using (var stream = File.Create(Path.Combine(_Folder, Constants.MetadataFile)))
                new BinaryFormatter().Serialize(stream, new List<int> { 1 });
            Assert.True(HasOverlay("a.txt"));
        }
    }
}
