/*
 * Watches one folder tree for file creations, changes and deletions and mirrors them into the
 * database and the pending set. A created or changed file is read for metadata and stored under
 * every configuration ID that getIdConfigsForFiles returns for this folder's configuration. The
 * owning monitor is then hinted so its upload queue can run. A deleted file is dropped from the
 * pending set and from the database. Handlers run on the watcher's threads, and each logs its own
 * exceptions instead of letting them escape.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using JalbeNix.Common;
using sqlLite;

namespace FolderSyncService
{
    public class FolderMonitoring : IDisposable
    {
        private readonly FileSystemWatcher _Watcher;
        private readonly gestorDB _Gestordb;
        /// <summary>
        /// The monitor that owns this watcher; it is hinted after each created or changed file.
        /// </summary>
        private readonly AbstractMonitor _Monitor;
        private readonly int _configId;

        public int ConfigID { get { return _configId; } }

        /// <summary>
        /// Events start flowing as soon as the constructor returns and stop with Dispose.
        /// </summary>
        public FolderMonitoring(string folder, int configId, AbstractMonitor monitor)
        {
            _Monitor = monitor;
            _configId = configId;
            _Gestordb = new gestorDB();
            _Watcher = new FileSystemWatcher();
            _Watcher.Filter = "*.*";
            _Watcher.Path = folder;
            _Watcher.IncludeSubdirectories = true;
            // LastWrite changes are raised as Changed; FileName raises creations and deletions.
            _Watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
            _Watcher.Created += OnCreated;
            _Watcher.Deleted += OnDelete;
            _Watcher.Changed += OnUpdate;
            _Watcher.EnableRaisingEvents = true;

        }
        /// <summary>
        /// Changed also fires for folders, whose FileInfo.Exists is false, so only files reach the
        /// database. An existing row is updated and a missing one is inserted, so a change seen
        /// without a prior record still gets one.
        /// </summary>
        private void OnUpdate(object sender, FileSystemEventArgs e)
        {
            //We exclude the metadata file
            if (e.Name.Contains(Constants.MetadataFile))
                return;

            // e.Name is the path relative to the watched folder, so a file in a subfolder gets a
            // FileName such as 'docs\a.txt', unlike the bare name that CheckFiles stores.
            FileClass file = new FileClass();
            file.FileName = e.Name;

            try
            {
                string path = e.FullPath;
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Exists)
                {
                    file.Extension = fileInfo.Extension;
                    file.LastSync = fileInfo.LastWriteTime.ToString();
                    // The owner SID is translated to an account name, while OnCreated asks for the
                    // account name directly.
                    file.Owner =
                        File.GetAccessControl(path).GetOwner(typeof(SecurityIdentifier)).Translate(
                            typeof(NTAccount)).ToString();
                    file.Size = fileInfo.Length;
                    file.State = (int)FileStatus.Uploading;
                    file.FullPath = path;
                    file.idConfig = _configId;
                    file.initiateDate = fileInfo.CreationTime.ToString();
                    file.LastModified = fileInfo.LastWriteTime.ToString();
                    file.Path = fileInfo.Directory.FullName;
                    // The path is marked pending before any database write, so it stays pending
                    // even if a write below throws.
                    Helper.AddPendingFile(path);
                    if (!_Gestordb.FileExits(e.FullPath))
                    {

                        // One row is written per returned configuration ID, all from the same
                        // FileClass with idConfig overwritten on each pass. An empty result writes
                        // nothing, but the monitor is still hinted.
                        foreach (ConfigurationClass config in _Gestordb.getIdConfigsForFiles(_configId))
                        {
                            file.idConfig = config.ID;
                            _Gestordb.createFile(file);
                        }
                    }
                    else
                    {
                        foreach (ConfigurationClass config in _Gestordb.getIdConfigsForFiles(_configId))
                        {
                            file.idConfig = config.ID;
                            _Gestordb.UpdateFile(file);
                        }
                    }

                    _Monitor.Hint();
                }
            }
            catch (Exception ex)
            {
                log.Instance.Warning("FolderMonitoring: ", ex);
            }
        }

        /// <summary>
        /// No existence check is made because the file is gone. The pending entry is removed first,
        /// then the row stored under the full path.
        /// </summary>
        private void OnDelete(object sender, FileSystemEventArgs e)
        {
            //We exclude the metadata file
            if (e.Name.Contains(Constants.MetadataFile))
                return;

            try
            {
                Helper.RemovePendingFile(e.FullPath);
                _Gestordb.DeleteFile(e.FullPath);

            }
            catch (Exception ex)
            {
                log.Instance.Warning("FlderMonitoring", ex.StackTrace);
            }
        }

        /// <summary>
        /// Same metadata as OnUpdate, except rows are always inserted, with no lookup of an
        /// existing one.
        /// </summary>
        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            //We exclude the metadata file
            if (e.Name.Contains(Constants.MetadataFile))
                return;

            try
            {
                FileClass file = new FileClass();
                file.FileName = e.Name;
                string path = e.FullPath;
                FileInfo fileInfo = new FileInfo(path);

                if (fileInfo.Exists)
                {
                    file.Extension = fileInfo.Extension;
                    file.LastSync = fileInfo.LastWriteTime.ToString();
                    file.Owner = File.GetAccessControl(path).GetOwner(typeof(NTAccount)).ToString();
                    file.Size = fileInfo.Length;
                    file.State = (int)FileStatus.Uploading;
                    file.FullPath = path;
                    file.initiateDate = fileInfo.CreationTime.ToString();
                    file.LastModified = fileInfo.LastWriteTime.ToString();
                    file.Path = fileInfo.Directory.FullName;
                    Helper.AddPendingFile(e.FullPath);
                    file.idConfig = _configId;

                    foreach (var config in _Gestordb.getIdConfigsForFiles(_configId))
                    {
                        file.idConfig = config.ID;

                        _Gestordb.createFile(file);
                    }
                    _Monitor.Hint();


                }
            }

            catch (Exception ex)
            {
                log.Instance.Warning("Folder Monitoring, File Creation", ex);
            }
        }

        /// <summary>
        /// The watcher is disposed first, so no new event starts against the database handle being
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            _Watcher.Dispose();
            _Gestordb.Dispose();
        }
    }
}
