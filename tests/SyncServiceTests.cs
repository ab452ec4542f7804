/*
 * Runs the folder sync service once for all tests in the class and checks its effects through the
 * database, S3 and the drive API. RunningService clears the stored configurations and creates five
 * new ones through gestorDB. Each has its own temporary folder, and most get a pending file that
 * is written to disk, recorded as a row and added to the folder's pending list. Only after all
 * rows exist does it call DebugStart. The tests then poll with WaitFor until file states, queue
 * status or remote content show the expected outcome. The stated order of configurations matters,
 * because several tests use the Refused file leaving Uploading as the sign that the service has
 * reached the scheduled configurations.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.S3;
using System.Threading;
using GoogleDriveStorage;
using JalbeNix.Common;
using sqlLite;
using Xunit;
using DriveFile = Google.Apis.Drive.v3.Data.File;

namespace Backend.Tests
{
    [Collection("stand-ins")]
    public class SyncServiceTests : IClassFixture<SyncServiceTests.RunningService>
    {
        /// <summary>
        /// The service, started once as -debug starts it, over configurations made through gestorDB
        /// with their pending files: rows with backslashes in their paths, as on Windows.
        /// </summary>
        public sealed class RunningService
        {
            public readonly ConfigurationClass Synced, Scheduled, Refused, Moving, Unscheduled;
            public readonly FileClass SyncedFile, SyncedSubFile, ScheduledFile, RefusedFile, UnscheduledFile;
            private readonly gestorDB _Db = new gestorDB();

            public RunningService()
            {
                // The service starts a monitor for every configuration: only these are left, in a
                // database that gestorDB has made.
                _Db.ReadConfigurations();
                using (var connection = DataLayerTests.OpenDatabase())
                {
                    // Removing every existing configuration leaves the service with only the five
                    // made below.
                    new SQLiteCommand("delete from Configuration", connection).ExecuteNonQuery();
                }
                Synced = Configure(StandIns.User, StandIns.Password, "");
                // Only Synced gets a drive token, and the first test expects its files to appear
                // in the drive as well as in S3.
                _Db.saveToken("drive-token", Synced.ID, "GoogleDrive");
                SyncedFile = PendingFile(Synced, "a.txt");
                SyncedSubFile = PendingFile(Synced, "sub\\b.txt");
                // This user is not among the accounts the user service was started with.
                Scheduled = Configure(Guid.NewGuid() + "@example.com", StandIns.Password, "1111100;09:00 PM");
                ScheduledFile = PendingFile(Scheduled, "c.txt");
                // Neither user nor password matches an account, and the tests expect its file to
                // end as Failed.
                Refused = Configure(Guid.NewGuid() + "@example.com", "wrong", "");
                RefusedFile = PendingFile(Refused, "d.txt");
                // Moving starts without a pending file; its test adds one after changing the
                // folder.
                Moving = Configure(StandIns.SecondUser, StandIns.Password, "");
                Unscheduled = Configure(StandIns.ThirdUser, StandIns.Password, "1111100;09:00 PM");
                UnscheduledFile = PendingFile(Unscheduled, "f.txt");
                new FolderSyncService.FolderSyncService().DebugStart();
            }

            private ConfigurationClass Configure(string user, string password, string schedule)
            {
                var config = DataLayerTests.NewConfiguration(NewFolder(), schedule, password);
                config.User = user;
                // updateConfiguration is used for new rows as well; the tests later use it to
                // change Schedule and Path.
                _Db.updateConfiguration(config);
                return config;
            }

            internal FileClass PendingFile(ConfigurationClass config, string name)
            {
                var file = DataLayerTests.NewFile(config, name, DateTime.Now.Ticks.ToString());
                Directory.CreateDirectory(Path.GetDirectoryName(file.FullPath));
                File.WriteAllText(file.FullPath, "content of " + name);
                _Db.createFile(file);
                // A file is set up in three places: on disk, as a database row and in its folder's
                // pending list.
                Helper.AddPendingFile(file.FullPath);
                return file;
            }
        }

        private readonly RunningService _Service;
        private readonly gestorDB _Db = new gestorDB();

        public SyncServiceTests(RunningService service)
        {
            _Service = service;
        }

        internal static string NewFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each call makes a distinct
            // folder under the temp path.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // There are at most 300 checks 100 ms apart (about 30 seconds), and one last check is
            // asserted, so success on that check still passes.
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        private int State(FileClass file)
        {
            // Rows are looked up by file name and narrowed by full path; Single throws if no row
            // or more than one row matches.
            return _Db.getFiles(Path.GetFileName(file.FullPath)).Single(f => f.FullPath == file.FullPath).State;
        }

        [Fact]
        public void PendingFilesAreUploadedAtOnceToStorageAndLinkedDrive()
        {
            WaitFor(() => _Db.IsFileStatusComplete(_Service.SyncedFile.FullPath) && _Db.IsFileStatusComplete(_Service.SyncedSubFile.FullPath));
            var credentials = JalbeNix.ClientService.RestClient.GetAWSCredentials(StandIns.User);
            // The object key is the credentials' Uniquevalue followed by the file name.
            using (var s3 = new AmazonS3Client(credentials.AwsAccessKey, credentials.AwsSecretKey, RegionEndpoint.USEast1))
            using (var content = new StreamReader(s3.GetObject(credentials.Bucketname, credentials.Uniquevalue + "a.txt").ResponseStream))
            {
                Assert.Equal("content of a.txt", content.ReadToEnd());
            }
            // After upload the file's path is expected to be gone from the folder's pending list.
            Assert.DoesNotContain(_Service.SyncedFile.FullPath, DataLayerTests.ReadPendingFiles(_Service.Synced.Path));

            var drive = new GoogleDriveClient();
            // Single throws if a folder lacks the named child or holds it twice; the walk goes
            // from the root through the machine name and the sync folder to sub/b.txt.
            Func<string, string, DriveFile> child = (parent, name) => drive.getListFiles(parent).Cast<DriveFile>().Single(f => f.Name == name);
            var syncFolder = child(child("", Environment.MachineName).Id, Path.GetFileName(_Service.Synced.Path));
            Assert.Equal("b.txt", child(child(syncFolder.Id, "sub").Id, "b.txt").Name);
            // Once both uploads are done, the queue is expected to report itself paused.
            WaitFor(() => _Db.GetQueueStatus().Message.StartsWith("Sync queue is paused."));
        }

        [Fact]
        public void AScheduledQueueStaysPausedUntilItsTime()
        {
            // The monitors are made in one pass, in the order of the configurations.
            WaitFor(() => State(_Service.RefusedFile) != (int)FileStatus.Uploading);
            // The extra second shows that the scheduled file is not just slow but is being held.
            Thread.Sleep(1000);
            Assert.Equal((int)FileStatus.Uploading, State(_Service.ScheduledFile));
        }

        [Fact]
        public void ARemovedScheduleUploadsWhatWaited()
        {
            WaitFor(() => State(_Service.RefusedFile) != (int)FileStatus.Uploading);
            Assert.Equal((int)FileStatus.Uploading, State(_Service.UnscheduledFile));
            // The cleared schedule reaches the running service only through the saved
            // configuration row.
            _Service.Unscheduled.Schedule = "";
            _Db.updateConfiguration(_Service.Unscheduled);
            WaitFor(() => _Db.IsFileStatusComplete(_Service.UnscheduledFile.FullPath));
        }

        [Fact]
        public void AFileThatCannotBeUploadedIsMarkedFailedAndNotTakenAgain()
        {
            WaitFor(() => State(_Service.RefusedFile) == (int)FileStatus.Failed);
            // After a second the file must still be Failed, meaning it was not queued again.
            Thread.Sleep(1000);
            Assert.Equal((int)FileStatus.Failed, State(_Service.RefusedFile));
        }

        /// <summary>
        /// Deletes a recorded file from the folder until the watcher has taken its row away.
        /// </summary>
        private bool DeletedFileLeavesTheDatabase(ConfigurationClass config)
        {
            var file = DataLayerTests.NewFile(config, Guid.NewGuid() + ".txt", "");
            // The file sits directly in the configuration's folder, where the watcher looks.
            file.FullPath = Path.Combine(config.Path, file.FileName);
            File.WriteAllText(file.FullPath, "x");
            _Db.createFile(file);
            File.Delete(file.FullPath);
            Thread.Sleep(500);
            return !_Db.FileExits(file.FullPath);
        }

        [Fact]
        public void ADeletedFileLeavesTheDatabase()
        {
            WaitFor(() => DeletedFileLeavesTheDatabase(_Service.Synced));
        }

        [Fact]
        public void AChangedPathRebuildsTheMonitorAndSyncsTheNewFolder()
        {
            var moving = _Service.Moving;
            // This first confirms the watcher is active on the old folder before the path changes.
            WaitFor(() => DeletedFileLeavesTheDatabase(moving));
            string oldPath = moving.Path;
            moving.Path = NewFolder();
            var movedFile = _Service.PendingFile(moving, "e.txt");
            // The pending file already exists in the new folder when the update is saved, so the
            // rebuilt monitor can find it.
            _Db.updateConfiguration(moving);
            WaitFor(() => DeletedFileLeavesTheDatabase(moving));
            WaitFor(() => _Db.IsFileStatusComplete(movedFile.FullPath));

            // Path is changed back only in memory, not saved, so the helper writes into the old
            // folder, and the row is expected to stay there with no watcher left to remove it.
            moving.Path = oldPath;
            Assert.False(DeletedFileLeavesTheDatabase(moving));
        }
    }
}
