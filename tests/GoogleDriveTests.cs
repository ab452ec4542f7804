/*
 * Checks GoogleDriveClient against the Drive API served at a local address: uploads, listings,
 * trash, quota and downloads. Each test builds a sync folder under the temp directory with a GUID
 * name, holding a.txt and sub\b.txt, so its Drive folder is its own. Uploaded items are found by
 * walking from the root through the machine-named folder and the sync folder's name. CreateOnDrive
 * and the trash request call the API directly, bypassing the client.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using GoogleDriveStorage;
using Xunit;
using DriveFile = Google.Apis.Drive.v3.Data.File;

namespace Backend.Tests
{
    [Collection("stand-ins")]
    public class GoogleDriveTests
    {
        private readonly GoogleDriveClient _Client = new GoogleDriveClient();
        private readonly string _SyncName = "Sync-" + Guid.NewGuid().ToString("N");
        private readonly string _SyncFolder;

        public GoogleDriveTests()
        {
            // Paths as the service takes them from the database, with backslashes (MONO_IOMAP=all).
            _SyncFolder = Path.GetTempPath() + _SyncName;
            Directory.CreateDirectory(_SyncFolder + "\\sub");
            File.WriteAllText(_SyncFolder + "\\a.txt", "first");
            File.WriteAllText(_SyncFolder + "\\sub\\b.txt", "second");
        }

        private DriveFile Child(string parentId, string name)
        {
            // Single fails on a missing or repeated name, so a duplicate folder or file made by
            // the client shows up as a failure.
            return _Client.getListFiles(parentId).Cast<DriveFile>().Single(f => f.Name == name);
        }

        private DriveFile UploadSyncFolder()
        {
            _Client.uploadFile(_SyncFolder + "\\a.txt", _SyncFolder);
            _Client.uploadFile(_SyncFolder + "\\sub\\b.txt", _SyncFolder);
            // An empty parent ID lists the root, where uploads sit under a folder named after the
            // machine.
            return Child(Child("", Environment.MachineName).Id, _SyncName);
        }

        [Fact]
        public void FilesLandInTheirFoldersAndAreUpdatedInPlace()
        {
            var sync = UploadSyncFolder();
            var sub = Child(sync.Id, "sub");
            Assert.Equal(new[] { "a.txt", "sub" }, _Client.getListFiles(sync.Id).Cast<DriveFile>().Select(f => f.Name).OrderBy(n => n));
            Assert.Equal("6", Child(sub.Id, "b.txt").Size.ToString());

            File.WriteAllText(_SyncFolder + "\\a.txt", "changed again");
            // Re-uploading replaces content in place: the size becomes 13, the length of "changed
            // again", and Single shows no second a.txt.
            _Client.uploadFile(_SyncFolder + "\\a.txt", _SyncFolder);
            Assert.Equal(13, Child(sync.Id, "a.txt").Size);
        }

        private void CreateOnDrive(string parentId, string name, string mimeType)
        {
            using (var web = new WebClient())
            {
                web.UploadString("http://127.0.0.1:58767/drive/v3/files", $"{{\"name\": \"{name}\", \"mimeType\": \"{mimeType}\", \"parents\": [\"{parentId}\"]}}");
            }
        }

        [Fact]
        public void AFolderWithMoreThanOnePageOfChildrenIsReadWhole()
        {
            _Client.uploadFile(_SyncFolder + "\\a.txt", _SyncFolder);
            var sync = Child(Child("", Environment.MachineName).Id, _SyncName);
            // a.txt, sub and 100 fillers give 102 children; uploading b.txt twice after the
            // fillers must still reuse the one sub folder.
            for (int i = 0; i < 100; i++)
                CreateOnDrive(sync.Id, "filler" + i, "text/plain");
            _Client.uploadFile(_SyncFolder + "\\sub\\b.txt", _SyncFolder);
            _Client.uploadFile(_SyncFolder + "\\sub\\b.txt", _SyncFolder);
            Assert.Equal(102, _Client.getListFiles(sync.Id).Count);
            Assert.Single(_Client.getListFiles(sync.Id).Cast<DriveFile>(), f => f.Name == "sub");
        }

        [Fact]
        public void UploadsPastTheQuotaFail()
        {
            UploadSyncFolder();
            // With a.txt and b.txt already stored, a file of the whole quota can't fit, whether it
            // replaces a.txt or adds big.txt.
            File.WriteAllBytes(_SyncFolder + "\\a.txt", new byte[StandIns.DriveQuota]);
            Assert.Throws<IOException>(() => _Client.uploadFile(_SyncFolder + "\\a.txt", _SyncFolder));
            File.WriteAllBytes(_SyncFolder + "\\big.txt", new byte[StandIns.DriveQuota]);
            Assert.Throws<IOException>(() => _Client.uploadFile(_SyncFolder + "\\big.txt", _SyncFolder));
        }

        [Fact]
        public void AFileWithNoContentToDownloadIsNotWritten()
        {
            var sync = UploadSyncFolder();
            // A Google Docs item has no binary content, so download throws and no file is left at
            // the target.
            CreateOnDrive(sync.Id, "notes", "application/vnd.google-apps.document");
            string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Assert.Throws<IOException>(() => _Client.download(Child(sync.Id, "notes"), target));
            Assert.False(File.Exists(Path.Combine(target, "notes")));
        }

        [Fact]
        public void AFileWithNoSyncFolderLandsInTheMachineFolder()
        {
            string name = _SyncName + ".txt";
            File.WriteAllText(_SyncFolder + "\\" + name, "alone");
            // Without the sync-folder argument, the file goes straight into the machine folder.
            _Client.uploadFile(_SyncFolder + "\\" + name);
            Assert.Equal(5, Child(Child("", Environment.MachineName).Id, name).Size);
        }

        [Fact]
        public void TrashedFilesAreNotListed()
        {
            var sync = UploadSyncFolder();
            using (var web = new WebClient())
            {
                web.UploadString($"http://127.0.0.1:58767/drive/v3/files/{Child(sync.Id, "a.txt").Id}", "PATCH", "{\"trashed\": true}");
            }
            // getListFiles leaves out the trashed a.txt, but getListItems still gives two strings,
            // the first starting with the parent ID and a backslash.
            Assert.Equal(new[] { "sub" }, _Client.getListFiles(sync.Id).Cast<DriveFile>().Select(f => f.Name));
            Assert.Equal(2, _Client.getListItems(sync.Id).Count);
            Assert.StartsWith(sync.Id + "\\", _Client.getListItems(sync.Id)[0]);
        }

        [Fact]
        public void SpaceComesFromTheQuota()
        {
            // Free space is read before the upload, so it must drop by exactly the 11 bytes of
            // "first" and "second".
            long? free = _Client.getFreeSpace();
            UploadSyncFolder();
            Assert.Equal(StandIns.DriveQuota, _Client.getTotalSpace());
            Assert.Equal(free - "first".Length - "second".Length, _Client.getFreeSpace());
        }

        [Fact]
        public void AFolderIsDownloadedWithItsTreeAndNamesLeadingOutAreRefused()
        {
            var sync = UploadSyncFolder();
            string target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // The sync folder is recreated under the target with sub and b.txt beneath it.
            _Client.download(sync, target);
            Assert.Equal("first", File.ReadAllText(Path.Combine(target, _SyncName, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, _SyncName, "sub", "b.txt")));

            // A folder name starting with "..\" would lead out of the target, so download refuses
            // it with IOException.
            var outside = new DriveFile { Name = "..\\x", MimeType = "application/vnd.google-apps.folder" };
            Assert.Throws<IOException>(() => _Client.download(outside, target));
        }
    }
}
