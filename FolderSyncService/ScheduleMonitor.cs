/*
 * Drives uploads for one user's configuration by owning the folder watcher and a single-thread
 * upload queue. Its Start loop, run on its own thread, waits for the next scheduled time, a stop
 * or a reconfiguration. With a schedule, the queue stays paused and is released when a scheduled
 * time arrives; with none, it runs whenever a file is reported. UpdateConfiguration, called from
 * the database monitor's thread, swaps in a new watcher and queue and wakes the loop through the
 * configure handle so the wait is recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JalbeNix.Common;


namespace FolderSyncService
{
    internal sealed class ScheduleMonitor : AbstractMonitor
    {
        /// <summary>
        /// Nine days exceeds any wait DetermineWait computes from a schedule, which is at most
        /// seven days. It therefore serves as the no-schedule marker and as a timeout after which
        /// the wait is worked out again.
        /// </summary>
        private static readonly TimeSpan Infinite = TimeSpan.FromDays(9);
        private readonly ManualResetEvent _ConfigureHandle;
        private FolderMonitoring _FolderMonitoring;
        private SyncFilesQueue _SyncFilesQueue;
        private Dictionary<DayOfWeek, DateTime> _Schedule;
        private string _MonitoringPath;

        public ScheduleMonitor(sqlLite.ConfigurationClass config, Dictionary<DayOfWeek, DateTime> schedule)
            : base(-1)
        {
            // Manual reset: the handle stays signalled until Start resets it after recomputing the
            // wait.
            _ConfigureHandle = new ManualResetEvent(initialState: false);

            Init(config, schedule);
        }

        private void Init(sqlLite.ConfigurationClass config, Dictionary<DayOfWeek, DateTime> schedule)
        {
            _FolderMonitoring = new FolderMonitoring(config.Path,
                config.ID,
                this);
            // Pool size 1, so each user's files upload one at a time.
            _SyncFilesQueue = new SyncFilesQueue(1, config.ID, config.User);
            _MonitoringPath = config.Path;
            _Schedule = schedule;
        }

        public bool UpdateConfiguration(sqlLite.ConfigurationClass config, Dictionary<DayOfWeek, DateTime> schedule)
        {
            // The path comparison ignores case, so 'C:\Data' and 'c:\data' count as the same
            // folder.
            bool pathChanged = !string.Equals(_MonitoringPath, config.Path, StringComparison.CurrentCultureIgnoreCase);
            if (!AreTheSame(schedule, _Schedule) || pathChanged)
            {
                // The old watcher and queue are shut down before new ones replace them in the same
                // fields.
                _FolderMonitoring.Dispose();
                _SyncFilesQueue.Stop();

                Init(config, schedule);
                _ConfigureHandle.Set();
            }
            return pathChanged;
        }

        /// <summary>
        /// A null counts as an empty schedule; otherwise the two maps must hold the same day and
        /// time pairs.
        /// </summary>
        public bool AreTheSame(Dictionary<DayOfWeek, DateTime> scheduleA, Dictionary<DayOfWeek, DateTime> scheduleB)
        {
            if ((scheduleA == null) != (scheduleB == null))
            {
                return !(scheduleA ?? scheduleB).Any();
            }
            if (scheduleA != null && scheduleB != null)
            {
                if (scheduleA.Count != scheduleB.Count)
                {
                    return false;
                }

                foreach (var item in scheduleA)
                {
                    // Contains compares both key and value, and DateTime equality includes the
                    // date. Since ParseSchedule dates its entries in the current week, the same
                    // times parsed in different weeks do not match.
                    if (!scheduleB.Contains(item))
                    {
                        return false;
                    }

                }
            }
            return true;
        }
        public override void Hint()
        {
            // With a schedule, hints are ignored and files wait for ExecuteJob at the scheduled
            // time. Without one, the queue is unpaused and woken at once.
            if (_Schedule == null || !_Schedule.Any())
            {
                _SyncFilesQueue.IsPaused = false;
                _SyncFilesQueue.Hint();
            }
        }
        public override void Stop()
        {
            try
            {
                _SyncFilesQueue.Stop();
                _FolderMonitoring.Dispose();
            }
            catch (Exception ex)
            {
                log.Instance.Warning("Unable to stop sync files queue.", ex.Message);
            }
            base.Stop();
        }
        public override void Start()
        {
            var sleep = DetermineWait();
            while (true)
            {
                // Index 0 is the stop handle. On a timeout WaitAny returns WaitHandle.WaitTimeout,
                // which reaches the else branch unless the wait was the nine-day marker.
                var result = WaitHandle.WaitAny(new WaitHandle[]
                                                {
                                                    _StopHandle,
                                                    _ConfigureHandle
                                                }, sleep);
                if (result == 0)
                {
                    break;
                }
                if (result == 1 || sleep == Infinite)
                {
                    sleep = DetermineWait();
                    _ConfigureHandle.Reset();
                    // The queue stays paused while a schedule exists, and ExecuteJob releases it
                    // at the scheduled time.
                    _SyncFilesQueue.IsPaused = sleep != Infinite;
                    // With no schedule left, what waited is uploaded at once.
                    Hint();
                }
                else
                {
                    try
                    {
                        ExecuteJob();
                    }
                    catch (Exception ex)
                    {
                        log.Instance.Warning("ExecuteJob: ", ex.Message);
                    }

                    // The scheduled time is now just past, so DetermineWait moves on to the next
                    // active day.
                    sleep = DetermineWait();
                }
            }
        }
        /// <summary>
        /// Needs the map to hold all seven days, as ParseSchedule builds it; a missing day throws
        /// KeyNotFoundException.
        /// </summary>
        private TimeSpan DetermineWait()
        {
            if (_Schedule == null || !_Schedule.Any())
            {
                return Infinite;
            }

            var today = DateTime.Now;
            var day = today.DayOfWeek;

            // Already gone for today, or no time today: the next day that has a time
            if (_Schedule[day] == DateTime.MinValue ||
                today.TimeOfDay > _Schedule[day].TimeOfDay)
            {
                // Example: times on Monday and Wednesday at 9:00 PM, now Wednesday 10:00 PM. The
                // loop walks Thursday through Sunday, which have no time, and stops at Monday. The
                // difference 1 - 3 = -2 becomes 5, giving a wait until Monday 9:00 PM, 4 days 23
                // hours away. If only today has a time and it is gone, the loop comes back to
                // today.
                do
                {
                    day = (DayOfWeek)(((int)day + 1) % 7);
                } while (_Schedule[day] == DateTime.MinValue && day != today.DayOfWeek);
            }

            var timeOfDay = _Schedule[day];

            // Determines next monitoring day
            var difference = (int)day - (int)today.DayOfWeek;

            if (difference < 0 || (difference == 0 && today.TimeOfDay > timeOfDay.TimeOfDay))
            {
                // Example: today Saturday (6), target Sunday (0): -6 becomes 1 day ahead. Today's
                // day again, its time gone, is a week ahead.
                difference = 7 + difference;
            }

            // Rebuilds the target from today's date plus the stored time of day, dropping the
            // stored date, then moves it forward by the day difference.
            var nextOn = DateTime
                .ParseExact(timeOfDay.ToString("h:mm tt"), "h:mm tt", null)
                .AddDays(difference);

            return TimeSpan.FromTicks(nextOn.Subtract(today).Ticks);
        }

        /// <summary>
        /// IsPaused stays false until Start's reconfiguration branch or Stop sets it again. Files
        /// reported after the queue empties wait for the next scheduled wake-up.
        /// </summary>
        protected override void ExecuteJob()
        {

            _SyncFilesQueue.IsPaused = false;
            _SyncFilesQueue.Hint();

        }
    }
}
