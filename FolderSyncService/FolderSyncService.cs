using System.ServiceProcess;
using System.Threading;

namespace FolderSyncService
{
    /// <summary>
    /// The Windows service: it runs the database monitor, which starts a monitor per user's folder.
    /// </summary>
    public partial class FolderSyncService : ServiceBase
    {
        public FolderSyncService()
        {
            ServiceName = "FolderSyncService";
        }

        protected override void OnStart(string[] args)
        {
            new Thread(DatabaseMonitor.Instance.Start) { Name = "Database monitor", IsBackground = true }.Start();
        }

        protected override void OnStop()
        {
            DatabaseMonitor.Instance.Stop();
        }

        /// <summary>
        /// Starts the service in this process, as OnStart does under the service control manager.
        /// </summary>
        public void DebugStart()
        {
            OnStart(null);
        }
    }
}
