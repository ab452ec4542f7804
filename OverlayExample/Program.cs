using System;
using System.IO;
using IconOverlayHandler;
using SharpShell.Interop;

namespace OverlayExample
{
    /// <summary>
    /// Does Explorer's part: asks the overlay handler about each entry of a folder and prints which get the overlay.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            var handler = new SyncFolderIconOverlayHandler();
            foreach (string entry in Directory.GetFileSystemEntries(args[0]))
            {
                int priority;
                var overlay = handler.GetOverlayFor(entry, (FILE_ATTRIBUTE)File.GetAttributes(entry), out priority);
                Console.WriteLine("{0}\t{1}", overlay != null ? "overlay" : "none", Path.GetFileName(entry));
            }
        }
    }
}
