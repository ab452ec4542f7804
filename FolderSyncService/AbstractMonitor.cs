using System;
using System.Threading;
using JalbeNix.Common;

namespace FolderSyncService
{
    /// <summary>
    /// A job that runs every interval (in ms) until stopped; -1 means no timer, for monitors that
    /// override Start.
    /// </summary>
    public abstract class AbstractMonitor
    {
        private readonly int _Interval;
        protected readonly ManualResetEvent _StopHandle;

        protected AbstractMonitor(int interval)
        {
            _Interval = interval;
            _StopHandle = new ManualResetEvent(initialState: false);
        }

        /// <summary>
        /// Blocks the calling thread: a job that throws is logged and the loop goes on.
        /// </summary>
        public virtual void Start()
        {
            while (!_StopHandle.WaitOne(_Interval))
            {
                try
                {
                    ExecuteJob();
                }
                catch (Exception ex)
                {
                    log.Instance.Warning("ExecuteJob: ", ex.Message);
                }
            }
        }

        public virtual void Stop()
        {
            _StopHandle.Set();
        }

        public abstract void Hint();

        protected abstract void ExecuteJob();
    }
}
