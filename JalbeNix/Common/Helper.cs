using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace JalbeNix.Common
{
    /// <summary>
    /// Keeps the list of files waiting for upload in the metadata file of each file's folder: a
    /// List&lt;string&gt; written with BinaryFormatter, sorted case-insensitively, as the overlay
    /// handler reads it.
    /// </summary>
    public static class Helper
    {
        private static readonly object _Access = new object();

        public static void AddPendingFile(string fullPath)
        {
            UpdatePendingFiles(fullPath, add: true);
        }

        public static void RemovePendingFile(string fullPath)
        {
            UpdatePendingFiles(fullPath, add: false);
        }

        private static void UpdatePendingFiles(string fullPath, bool add)
        {
            string metadataPath = Path.Combine(Path.GetDirectoryName(fullPath), Constants.MetadataFile);
            lock (_Access)
            {
                var files = new List<string>();
                if (File.Exists(metadataPath))
                {
                    // A hidden file can't be rewritten on Windows, so it is unhidden while in use.
                    File.SetAttributes(metadataPath, File.GetAttributes(metadataPath) & ~FileAttributes.Hidden);
                    using (var stream = File.OpenRead(metadataPath))
                    {
                        files = (List<string>)new BinaryFormatter().Deserialize(stream);
                    }
                }
                else if (!add)
                {
                    return;
                }

                int index = files.BinarySearch(fullPath, StringComparer.CurrentCultureIgnoreCase);
                if (add && index < 0)
                {
                    files.Insert(~index, fullPath);
                }
                else if (!add && index >= 0)
                {
                    files.RemoveAt(index);
                }

                using (var stream = File.Create(metadataPath))
                {
                    new BinaryFormatter().Serialize(stream, files);
                }
                File.SetAttributes(metadataPath, File.GetAttributes(metadataPath) | FileAttributes.Hidden);
            }
        }
    }
}
