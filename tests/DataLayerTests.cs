/*
 * Exercises gestorDB against its SQLite database, and Helper's per-folder metadata file. Parallel
 * test runs are off for the whole assembly: every test shares one database file, and some compare
 * counts before and after a change, which tests running alongside would shift. Users, paths and
 * names carry GUIDs so each test finds only its own rows. NewConfiguration and NewFile are also
 * used by the other test classes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using JalbeNix.Common;
using sqlLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public class DataLayerTests
    {
        private readonly gestorDB _Db = new gestorDB();

        /// <summary>
        /// Inserts the row, then looks up its ID with getIdConfig and sets it on the object; files,
        /// tokens and schedules need that ID.
        /// </summary>
        internal static ConfigurationClass NewConfiguration(string path = "", string schedule = "", string password = "secret")
        {
            var config = new ConfigurationClass { Path = path, User = Guid.NewGuid() + "@example.com", UploadDate = "", Schedule = schedule, Plan = "Free", IdElement = 7, password = password };
            var db = new gestorDB();
            db.createConfiguration(config);
            config.ID = db.getIdConfig(config);
            return config;
        }

        internal static FileClass NewFile(ConfigurationClass config, string name, string modified)
        {
            // FullPath always uses a backslash: path "C:\Sync" and name "a.txt" give
            // C:\Sync\a.txt, which the client-service test reads back as ownFolder.
            return new FileClass { FileName = name, Size = 3, Path = config.Path, Owner = "me", Extension = ".txt", State = 0, LastSync = new DateTime(2026, 1, 2).ToString(), initiateDate = "", idConfig = config.ID, FullPath = config.Path + "\\" + name, LastModified = modified };
        }

        [Fact]
        public void ConfigurationsAreCreatedReadAndUpdated()
        {
            // A path with a single quote must come back unchanged from the database.
            var config = NewConfiguration("/sync/o'brien");
            Assert.True(config.ID > 0);
            Assert.Equal("/sync/o'brien", _Db.getConfiguration(config.User).Path);
            Assert.Equal(config.User, _Db.getConfiguration(config.ID).User);
            Assert.Equal("secret", _Db.readConfiguration(config.User).password);
            Assert.Contains(_Db.ReadConfigurations(), c => c.ID == config.ID);
            Assert.True(_Db.existConfiguration(config));

            config.Path = "/sync/other" + config.ID;
            config.Schedule = "1111100;09:00 PM";
            _Db.updateConfiguration(config);
            Assert.Equal("1111100;09:00 PM", _Db.getConfiguration(config.ID).Schedule);
            Assert.Single(_Db.getIdConfigsForFiles(config.ID));

            // deleteConfig takes the ID as a string; afterwards both lookups give 0, which
            // gestorDB returns for a missing configuration.
            _Db.deleteConfig(config.ID.ToString());
            Assert.Equal(0, _Db.getConfiguration(config.ID).ID);
            Assert.Equal(0, _Db.getIdConfig(config));
        }

        [Fact]
        public void TheInstallationUserIsLeftOutOfTheSyncedConfigurations()
        {
            _Db.createConfiguration(Constants.DefaultUserName, "pw", 1);
            // ReadConfigurations leaves out the DefaultUserName configuration, yet
            // readConfiguration for a user with no row falls back to it.
            Assert.DoesNotContain(_Db.ReadConfigurations(), c => c.User == Constants.DefaultUserName);
            Assert.Equal(Constants.DefaultUserName, _Db.readConfiguration("nobody@example.com").User);
            Assert.NotEmpty(_Db.getDefaultConfiguration());
        }

        [Fact]
        public void PendingFilesComeNewestFirstUntilUploaded()
        {
            var config = NewConfiguration("/sync/" + Guid.NewGuid());
            var older = NewFile(config, "a.txt", "2026-01-01 10:00");
            var newer = NewFile(config, "b.txt", "2026-01-02 10:00");
            _Db.createFile(older);
            _Db.createFile(newer);

            Assert.True(_Db.FileExits(newer.FullPath));
            // True while LastSync equals the date passed in; once LastSync is moved a day past
            // that date, as below, it turns false.
            Assert.True(_Db.IsUpToDate(newer.FullPath, new DateTime(2026, 1, 2)));
            // Both files are pending with State 0, and NextPendingFile returns the one with the
            // later LastModified, b.txt; once b.txt is uploaded, a.txt comes next.
            Assert.Equal(newer.FullPath, _Db.NextPendingFile(config.ID).FullPath);

            newer.State = (int)FileStatus.Uploaded;
            _Db.UpdateFileState(newer, "unique-b.txt");
            Assert.True(_Db.IsFileStatusComplete(newer.FullPath));
            Assert.Equal(older.FullPath, _Db.NextPendingFile(config.ID).FullPath);

            older.LastSync = new DateTime(2026, 1, 3).ToString();
            _Db.UpdateFile(older);
            Assert.False(_Db.IsUpToDate(older.FullPath, new DateTime(2026, 1, 2)));
            _Db.DeleteFile(older.FullPath);
            Assert.False(_Db.FileExits(older.FullPath));
            // With one file uploaded and the other deleted, nothing is pending, so the result is
            // null.
            Assert.Null(_Db.NextPendingFile(config.ID));
        }

        [Fact]
        public void CountsAndSearchSeeTheFileRecords()
        {
            var config = NewConfiguration("/sync/" + Guid.NewGuid());
            string name = "Report-" + Guid.NewGuid() + ".txt";
            // Totals are taken first and compared as differences, since other tests' rows share
            // these tables.
            int files = _Db.getFilesCount(), pending = _Db.getPendingFiles(), uploaded = _Db.getUploadedFiles();
            var file = NewFile(config, name, "2026-01-01");
            // A file with State 0 adds one to the total and one to the pending count; State 1 then
            // adds one to the uploaded count.
            _Db.createFile(file);
            Assert.Equal(files + 1, _Db.getFilesCount());
            Assert.Equal(pending + 1, _Db.getPendingFiles());

            file.State = 1;
            _Db.UpdateFileState(file, "x");
            Assert.Equal(uploaded + 1, _Db.getUploadedFiles());
            // Searching with the upper-cased name still finds the file, so getFiles ignores case;
            // the GUID keeps the match single.
            Assert.Equal(file.FullPath, _Db.getFiles(name.ToUpper()).Single().FullPath);
        }

        [Fact]
        public void TokensAreKeptByConfigurationAndCloud()
        {
            var config = NewConfiguration("/sync/" + Guid.NewGuid());
            // Tokens are kept per configuration and cloud name; getClouds(id) maps each cloud name
            // to its token.
            _Db.saveToken("drive-token", config.ID, "GoogleDrive");
            _Db.saveToken("box-token", config.ID, "DropBox");

            var clouds = _Db.getClouds(config.ID);
            Assert.Equal("drive-token", clouds["GoogleDrive"]);
            Assert.Equal(2, clouds.Count);
            Assert.True(_Db.existTokenConfiguration(config.ID, "DropBox"));
            Assert.False(_Db.existTokenConfiguration(config.ID, "OneDrive"));
            Assert.True(_Db.getClouds().ContainsKey("GoogleDrive"));

            // getCloudsFolderSetting is looked up by user and gives each linked cloud's name and
            // cloudID; deleteConfigToken removes by that cloudID.
            var settings = _Db.getCloudsFolderSetting(config.User);
            Assert.Equal(new[] { "DropBox", "GoogleDrive" }, settings.Select(s => s.cloudName).OrderBy(s => s));
            _Db.deleteConfigToken(config.ID, settings.Single(s => s.cloudName == "DropBox").cloudID);
            Assert.Equal(new[] { "GoogleDrive" }, _Db.getClouds(config.ID).Keys);
        }

        [Fact]
        public void QueueStatusIsReadBack()
        {
            _Db.UpdateQueueStatus(new QueueStatus((int)StatusType.FAILED, "can't upload"));
            var status = _Db.GetQueueStatus();
            Assert.Equal((int)StatusType.FAILED, status.Status);
            Assert.Equal("can't upload", status.Message);
        }

        [Fact]
        public void SchedulesAreCreatedAndUpdated()
        {
            var config = NewConfiguration();
            _Db.creadeSchedule(new List<ScheduleClass> { new ScheduleClass { Day = "1111100", Hour = "09:00 PM", IdConfig = config.ID } });
            // updateSchedule overwrites the row with the same IdConfig, so only the second Day and
            // Hour are found.
            _Db.updateSchedule(new List<ScheduleClass> { new ScheduleClass { Day = "0000011", Hour = "07:30 AM", IdConfig = config.ID } });

            using (var connection = OpenDatabase())
            {
                var command = new SQLiteCommand("select Day, Hour from Schedule where idConfig = @id", connection);
                command.Parameters.AddWithValue("@id", config.ID);
                using (var reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("0000011 07:30 AM", reader.GetString(0) + " " + reader.GetString(1));
                }
            }
            Assert.True(_Db.exisSchedule(config.ID.ToString()));
            // A configuration with no schedule row gives false.
            Assert.False(_Db.exisSchedule(NewConfiguration().ID.ToString()));
        }

        [Fact]
        public void PendingFilesAreListedSortedOnceInTheFolderMetadata()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string b = Path.Combine(folder, "B.txt"), a = Path.Combine(folder, "a.txt");
            Helper.AddPendingFile(b);
            Helper.AddPendingFile(a);
            Helper.AddPendingFile(b);
            // Adding B.txt twice keeps one entry, and a.txt sorts before B.txt because the
            // comparison ignores case.
            Assert.Equal(new[] { a, b }, ReadPendingFiles(folder));

            Helper.RemovePendingFile(a);
            Assert.Equal(new[] { b }, ReadPendingFiles(folder));
        }

        /// <summary>
        /// The database gestorDB uses, opened as sqlLite opens it, for what gestorDB can't read back.
        /// </summary>
        internal static SQLiteConnection OpenDatabase()
        {
            // UCloud.sqlite is found next to the sqlLite assembly, so the path comes from that
            // assembly's location.
            string folder = Path.GetDirectoryName(typeof(gestorDB).Assembly.Location);
            var connection = new SQLiteConnection(string.Format("Data Source={0}\\UCloud.sqlite", folder));
            connection.Open();
            return connection;
        }

        internal static List<string> ReadPendingFiles(string folder)
        {
            using (var stream = File.OpenRead(Path.Combine(folder, Constants.MetadataFile)))
            {
                return (List<string>)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
