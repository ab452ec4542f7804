using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using SharpShell.Interop;
using SharpShell.SharpIconOverlayHandler;
using StringComparer = System.StringComparer;

namespace IconOverlayHandler
{
    /// <summary>
    /// The SyncFolderIconOverlayHandler is a Shell Icon Overlay handler that decides on its overlay
    /// from the file list stored in the folder's .efrmetadata file.
    /// </summary> 
    [ComVisible(true)]
    public class SyncFolderIconOverlayHandler: SharpIconOverlayHandler
    {
        #region Overriden Methods
        /// <summary>
        /// Gets the priority of this Icon Overlay Handler.
        /// </summary> 
        protected override int GetPriority()
        {
            // Explorer uses this priority to choose between overlay handlers that all claim the
            // same file.
            return 90;
        }

        /// <summary>
        /// Determines whether an overlay can be shown for the file at the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="attributes">The attributes of the item at the specified path.</param> 
        protected override bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes)
        {
            var metadataPath = Path.Combine(Path.GetDirectoryName(path), ".efrmetadata");
            try {

                try {
                    // Skip directories, folders with no list file, the list file itself, and items whose
                    // attributes can't be read.
                    if (!(!File.GetAttributes(path).HasFlag(FileAttributes.Directory) &&
                        File.Exists(metadataPath) && !metadataPath.Equals(path, StringComparison.CurrentCultureIgnoreCase)))
                        return false;
                    // The list is unhidden while it is read. The finally block hides it again on
                    // every exit path, including the early return.
                    File.SetAttributes(metadataPath, File.GetAttributes(metadataPath) & ~FileAttributes.Hidden);
                } catch {
                    return false;
                }

                List<string> result = new List<string>();
                // FileShare.None together with the mutex keeps other readers and writers out while
                // the list is read.
                using (var access = new SynchronizedFileAccess(metadataPath, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    BinaryFormatter bf = new BinaryFormatter();
                    // Only List<string>, string and string[] may be bound. Any other type in the
                    // stream throws here.
                    bf.Binder = new StringListBinder();
                    try {
                        // If Deserialize throws, result stays the empty list and the mark is
                        // shown. If the data is some other allowed type, the cast yields null, and
                        // the outer catch turns the resulting exception into "no overlay".
                        result = bf.Deserialize(access.Fs) as List<string>;

                    } catch {

                    }
                }


                // BinarySearch is only valid if the stored list is sorted with this same
                // case-insensitive comparer. A negative result means the path is not tracked, so
                // the mark is shown.
                if (result.BinarySearch(path, StringComparer.CurrentCultureIgnoreCase) < 0)
                    return true;
                return false;
            } catch (Exception)
            {
                return false;
            }
            finally
            {
                try {
                    File.SetAttributes(metadataPath, File.GetAttributes(metadataPath) | FileAttributes.Hidden);
                } catch { }
                
            }

        }

        /// <summary>
        /// Gets the overlay icon.
        /// </summary> 
        protected override System.Drawing.Icon GetOverlayIcon()
        {
            return IconOverlayResources.SyncFile;
        }
        #endregion

        /// <summary>
        /// Restricts deserialization of the metadata file to a list of strings
        /// </summary>
        private sealed class StringListBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == typeof(List<string>) || type == typeof(string) || type == typeof(string[]))
                    return type;
                throw new SerializationException("Unexpected type in metadata file.");
            }
        }

        /// <summary>
        /// Wraps access to critical methods in a reusable way
        /// </summary>
        private class SynchronizedFileAccess:IDisposable
        {
            /// <summary>
            /// This mutex is unnamed and static, so it orders access only among threads of this
            /// process.
            /// </summary>
            private static readonly Mutex _access = new Mutex();
            private FileStream _fs;

            public FileStream Fs
            {
                get { return _fs; }
                private set { _fs = value; }
            }

            public SynchronizedFileAccess(string path, FileMode mode = FileMode.OpenOrCreate,
                FileAccess access = FileAccess.ReadWrite, FileShare sharing = FileShare.None)
            {
                // The mutex is taken before the file is opened, and Dispose releases it after the
                // stream is closed; a file that can't be opened releases it at once.
                _access.WaitOne();
                try
                {
                    Fs = File.Open(path, mode, access, sharing);
                }
                catch
                {
                    _access.ReleaseMutex();
                    throw;
                }
            }

            /// <summary>
            /// Closes the stream and restores access
            /// </summary>
            /// <filterpriority>2</filterpriority>
            public void Dispose()
            {
                Fs.Close();
                _access.ReleaseMutex();
            }
        }
    }

}
