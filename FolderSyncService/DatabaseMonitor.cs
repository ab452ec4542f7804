/*
 * Polls the stored configurations and keeps one ScheduleMonitor per user, each running its wait
 * loop on its own background thread. When a user first appears, or the user's folder changes, a
 * full scan of that folder is queued on the thread pool. The scan writes new and changed files to
 * the database as pending and adds them to the pending set, then hints that user's monitor so its
 * queue can start uploading. Hint and Stop are passed on to every monitor held in the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using JalbeNix.Common;
using sqlLite;

namespace FolderSyncService
{
    internal sealed class DatabaseMonitor : AbstractMonitor
    {
        public static readonly DatabaseMonitor Instance = new DatabaseMonitor();
        /// <summary>
        /// Keyed by user name, so two configurations with the same user share one monitor, and the
        /// later one in a pass reconfigures it.
        /// </summary>
        private readonly Dictionary<string, ScheduleMonitor> _ScheduleMonitorByUser;

        private DatabaseMonitor()
            : base(5000)
        {
            _ScheduleMonitorByUser = new Dictionary<string, ScheduleMonitor>();
        }

        /// <summary>
        /// Turns a 'flags;time' string such as '1010100;9:30 PM' into a map from weekday to a date
        /// in the current week carrying that time. Flags are read Monday first, and any character
        /// other than '0' marks an active day. The time must be in 'h:mm tt' form or ParseExact
        /// throws. Null, empty or all-'0' input gives an empty map, which the schedule monitors
        /// treat as upload at once.
        /// </summary>
        private Dictionary<DayOfWeek, DateTime> ParseSchedule(string scheduleString)
        {
            var scheduleByDay = new Dictionary<DayOfWeek, DateTime>();

            if (!string.IsNullOrEmpty(scheduleString) && scheduleString.Split(';')[0] != "0000000")
            {
                string[] arguments = scheduleString.Split(';');
                var jobOnDays = arguments[0];
                string hour = arguments[1];
                for (int i = 0; i < jobOnDays.Length; i++)
                {
                    int daysToAdd = 0;
                    // Days flagged '0' still get an entry, with no time (DateTime.MinValue), so the
                    // map always holds seven days once a schedule is set; 9:00 PM only places them in
                    // the week.
                    DateTime day = jobOnDays[i] == '0' ? DateTime.ParseExact("09:00 PM", "h:mm tt", null) : DateTime.ParseExact(hour, "h:mm tt", null);
                    // daysToAdd moves today's date onto the flag's weekday. On a Wednesday (3),
                    // index 0 gives 1 - 3 = -2, this week's Monday, and index 6 gives 0 - 3 = -3,
                    // the Sunday before.
                    switch (i)
                    {
                        case 0:
                            daysToAdd = (int)DayOfWeek.Monday - (int)day.DayOfWeek;
                            break;
                        case 1:
                            daysToAdd = (int)DayOfWeek.Tuesday - (int)day.DayOfWeek;
                            break;
                        case 2:
                            daysToAdd = (int)DayOfWeek.Wednesday - (int)day.DayOfWeek;
                            break;
                        case 3:
                            daysToAdd = (int)DayOfWeek.Thursday - (int)day.DayOfWeek;
                            break;
                        case 4:
                            daysToAdd = (int)DayOfWeek.Friday - (int)day.DayOfWeek;
                            break;
                        case 5:
                            daysToAdd = (int)DayOfWeek.Saturday - (int)day.DayOfWeek;
                            break;
                        case 6:
                            daysToAdd = (int)DayOfWeek.Sunday - (int)day.DayOfWeek;
                            break;
                    }
                    var scheduleTime = day.AddDays(daysToAdd);
                    // The key equals the flag's weekday because the date was moved onto it. An
                    // eighth flag would get daysToAdd 0, repeat today's key, and make Add throw,
                    // so the flag string must hold at most seven characters.
                    scheduleByDay.Add(scheduleTime.DayOfWeek, jobOnDays[i] == '0' ? DateTime.MinValue : scheduleTime);
                }
            }
            else
            {
                log.Instance.Warning("All files will be uploaded inmediatly!", string.Empty);
            }
            return scheduleByDay;
        }

        /// <summary>
        /// Runs the scan on a thread-pool thread with its own database context, so ExecuteJob is
        /// not held up by a large tree.
        /// </summary>
        private void PerformFullSyncTask(string path, int configId, ScheduleMonitor scheduleMonitor)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                var context = new gestorDB();
                CheckFiles(new DirectoryInfo(path), configId, context);
                // The hint comes only after the whole tree is recorded. With a schedule set,
                // ScheduleMonitor.Hint does nothing, so the scanned files wait for the scheduled
                // time.
                scheduleMonitor.Hint();

            });
        }

        /// <summary>
        /// Starts a monitor, with a full sync of its folder, for each user that has none yet, and
        /// hands each known user's monitor its configuration again.
        /// </summary>
        protected override void ExecuteJob()
        {
            foreach (var config in new gestorDB().ReadConfigurations())
            {
                var schedule = ParseSchedule(config.Schedule);
                ScheduleMonitor scheduleMonitor;
                if (!_ScheduleMonitorByUser.TryGetValue(config.User, out scheduleMonitor))
                {
                    scheduleMonitor = new ScheduleMonitor(config, schedule);
                    _ScheduleMonitorByUser.Add(config.User, scheduleMonitor);
                    // Start loops until stopped, so it gets a dedicated background thread that
                    // does not keep the process alive.
                    new Thread(scheduleMonitor.Start) { Name = "Schedule monitor " + config.User, IsBackground = true }.Start();
                    PerformFullSyncTask(config.Path, config.ID, scheduleMonitor);
                }
                else if (scheduleMonitor.UpdateConfiguration(config, schedule))
                {
                    // UpdateConfiguration rebuilds the monitor on a schedule or path change but
                    // returns true only for a path change. As a result, only a new folder is
                    // rescanned.
                    PerformFullSyncTask(config.Path, config.ID, scheduleMonitor);
                }
            }
        }

        public override void Hint()
        {
            foreach (var scheduleMonitor in _ScheduleMonitorByUser)
            {
                scheduleMonitor.Value.Hint();
            }
        }

        public override void Stop()
        {
            foreach (var scheduleMonitor in _ScheduleMonitorByUser)
            {
                scheduleMonitor.Value.Stop();
            }
            base.Stop();
        }

        /// <summary>
        /// Recursively records files under the directory: new files are inserted, files whose write
        /// time differs are updated, and both are added to the pending set. A missing directory is
        /// skipped without error, and one that can't be read is logged and left out.
        /// </summary>
        public static void CheckFiles(DirectoryInfo directory, int configId, gestorDB gestor)
        {
            // A folder removed before or during the scan is skipped without a log entry.
            if (!directory.Exists)
            {
                return;
            }

            try
            {
                foreach (var file in directory.GetFiles())
                {
                    try
                    {
                        //We exclude the metadata file
                        if (file.Name == Constants.MetadataFile)
                            continue;

                        FileClass fileclass = new FileClass();
                        fileclass.FileName = file.Name;
                        fileclass.Extension = file.Extension;
                        // LastSync holds the write time as a string in the current culture's
                        // format.
                        fileclass.LastSync = file.LastWriteTime.ToString();
                        // The owner is read from the file's access control list as an account
                        // name. A file whose ACL can't be read throws here and is skipped by the
                        // catch below.
                        fileclass.Owner = File.GetAccessControl(file.FullName).GetOwner(typeof(NTAccount)).ToString();
                        fileclass.Size = file.Length;
                        fileclass.State = (int)FileStatus.Uploading;
                        fileclass.FullPath = file.FullName;
                        fileclass.idConfig = configId;
                        fileclass.Path = directory.FullName;

                        // Unknown paths are inserted. Known ones are rewritten only when the
                        // stored time differs from LastWriteTime, so an unchanged file is not
                        // queued again.
                        if (!gestor.FileExits(file.FullName))
                        {
                            Helper.AddPendingFile(file.FullName);
                            gestor.createFile(fileclass);
                        }


                        else if (!gestor.IsUpToDate(file.FullName, file.LastWriteTime))
                        {
                            Helper.AddPendingFile(file.FullName);
                            gestor.UpdateFile(fileclass);
                        }

                    }
                    catch (Exception ex)
                    {
                        // One failing file is logged, and the loop moves on to the next.
                        log.Instance.Warning("File Charge: ", ex.StackTrace);
                    }
                }

                // Subfolders are scanned depth first after this folder's files, sharing the same
                // database context.
                foreach (var folder in directory.GetDirectories())
                {
                    CheckFiles(folder, configId, gestor);
                }
            }
            catch (Exception ex)
            {
                // If this folder can't be listed, none of its files or subfolders are recorded,
                // and the caller's loop goes on with the sibling folders.
                log.Instance.Warning("Folder Charge: ", ex.Message);
            }
        }
    }
}
