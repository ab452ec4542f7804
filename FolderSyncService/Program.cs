/*
 * Starts the sync service. With a '-debug' argument, matched case-insensitively after the program
 * path at index 0, it starts the service in-process and blocks the main thread forever. Otherwise
 * it hands the service to the Windows service controller.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace FolderSyncService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            for (var i = 1; i < Environment.GetCommandLineArgs().Length; i++)
            {
                if (string.Compare(Environment.GetCommandLineArgs()[i], "-debug", true) == 0)
                {
                    var debugService = new FolderSyncService();
                    debugService.DebugStart();
                    Thread.Sleep(Timeout.Infinite);
                    return;
                }
            }
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
			{
				new FolderSyncService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
