/*
 * Launches the processes the backend tests talk to and stops them when the test collection is
 * done. The constructor starts each server and waits until its port accepts TCP connections.
 * Between servers it runs a bash script to completion. It then sets the S3 endpoint variable for
 * this process. Dispose kills every process started through Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Starts the stand-ins of stubs/ and the S3 stand-in on this machine, at the addresses App.config names.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        /// <summary>
        /// These are the accounts and the one password the user-service script is launched with.
        /// </summary>
        public const string User = "sync@example.com", SecondUser = "second@example.com", ThirdUser = "third@example.com", Password = "secret";
        /// <summary>
        /// This quota is passed to the drive script.
        /// </summary>
        public const long DriveQuota = 1000000;
        public const string S3 = "http://127.0.0.1:58766";
        private readonly List<Process> _Processes = new List<Process>();

        public StandIns()
        {
            // The scripts folder is resolved two levels above the folder holding the test
            // assembly.
            string stubs = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(StandIns).Assembly.Location), "..", "..", "stubs"));
            Start("python3", $"{stubs}/userservice_stub.py --port 58765 --user {User} --user {SecondUser} --user {ThirdUser} --password {Password}", 58765);
            Start("python3", $"{stubs}/drive_stub.py --port 58767 --quota {DriveQuota}", 58767);
            // This script runs after the drive server is listening and is waited on until it
            // exits, so it is never added to the list Dispose kills.
            Process.Start(new ProcessStartInfo("bash", $"{stubs}/returning_drive_user.sh") { UseShellExecute = false }).WaitForExit();
            Start("moto_server", "-H 127.0.0.1 -p 58766", 58766);
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", S3);
        }

        /// <summary>
        /// The port is polled up to 100 times, 100 ms apart (about 10 seconds), before a
        /// TimeoutException names the command.
        /// </summary>
        private void Start(string program, string arguments, int port)
        {
            // The process joins the list before polling starts.
            _Processes.Add(Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }));
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A successful connection, closed at once, is taken to mean the server is
                    // listening.
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException(program + " " + arguments);
        }

        public void Dispose()
        {
            foreach (var process in _Processes)
                process.Kill();
        }
    }

    [CollectionDefinition("stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns>
    {
    }
}
