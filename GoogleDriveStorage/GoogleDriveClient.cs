/*
 * Connects the program to a Google Drive account and mirrors local files into it. It also lists
 * folder contents, reports the storage quota and downloads single files or whole folder trees. The
 * constructor authorizes once through OAuth and builds the shared DriveService that every other
 * method uses. An upload walks a local path one segment at a time, finding or creating one Drive
 * folder per segment under a folder named for this machine, and then either creates the file or
 * replaces the content of a file with the same name. All listing goes through ExecuteAllPages, and
 * every downloaded name passes through CombineWithinFolder before anything is written locally.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util.Store;
using static Google.Apis.Requests.BatchRequest;
using File = Google.Apis.Drive.v3.Data.File;
using System.Web;
using Google.Apis.Download;
using JalbeNix.Common;

namespace GoogleDriveStorage
{
    public class GoogleDriveClient : ICloudManager
    {
        /// <summary>
        /// The full Drive scope is requested, which covers the reads, creates and content updates
        /// this class makes.
        /// </summary>
        static string[] Scopes = { DriveService.Scope.Drive };
        static string ApplicationName = "uCloud";
        /// <summary>
        /// Set once by InitializeClient. Its presence is the only thing InitializeClient checks
        /// before it skips authorization and service creation.
        /// </summary>
        private UserCredential credential;
        /// <summary>
        /// Shared by every request method. It is built right after the credential, so it exists
        /// once the constructor returns.
        /// </summary>
        private DriveService service;
        /// <summary>
        /// Set to true by Upload_ResponseReceived and never reset here, so it reports whether any
        /// create on this instance has received a response.
        /// </summary>
        private bool uploadedFile;
        /// <summary>
        /// Set to true by UpdateFile_ResponseReceived and never reset here, so it reports whether
        /// any content update on this instance has received a response.
        /// </summary>
        private bool updatedFile;

        public bool UploadedFile
        {
            get
            {
                return uploadedFile;
            }

            private set
            {
                uploadedFile = value;
            }
        }

        public bool UpdatedFile
        {
            get
            {
                return updatedFile;
            }

            private set
            {
                updatedFile = value;
            }
        }

        public void downloadFile(string path)
        {

        }

        /// <summary>
        /// The UpdateFile.
        /// </summary>
        /// <param name="fileInfo">The fileInfo<see cref="FileInfo"/>.</param>
        /// <param name="id">The id<see cref="string"/>.</param>
        public void UpdateFile(FileInfo fileInfo, string id)
        {
            // Parents are left unset, so the update replaces the name, type and content and leaves
            // the file in its current folder.
            var body = new Google.Apis.Drive.v3.Data.File();
            body.Name = fileInfo.Name;
            // The MIME type comes from the local file extension and is used both as metadata and
            // as the upload content type.
            body.MimeType = MimeMapping.GetMimeMapping(fileInfo.FullName);

            using (var stream = new System.IO.FileStream(fileInfo.FullName,
                FileMode.Open, FileAccess.Read))
            {
                var update = service.Files.Update(body, id, stream, body.MimeType);
                update.ResponseReceived += UpdateFile_ResponseReceived;
                // Upload runs synchronously. A non-completed status is turned into an IOException
                // that wraps the upload's own exception.
                var progress = update.Upload();
                if (progress.Status != UploadStatus.Completed)
                {
                    throw new IOException($"{fileInfo.Name} was not updated.", progress.Exception);
                }
            }
        }

        /// <summary>
        /// The UpdateFile_ResponseReceived.
        /// </summary>
        /// <param name="obj">The obj<see cref="File"/>.</param>
        private void UpdateFile_ResponseReceived(Google.Apis.Drive.v3.Data.File obj)
        {
            // Raised only when Drive returns the updated file metadata. The flag is set before the
            // log line.
            UpdatedFile = true;
            Console.WriteLine(obj.Name + " was uploaded successfully");
        }

        /// <summary>
        /// The getListFiles.
        /// </summary>
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <returns>The <see cref="List{object}"/>.</returns>
        public List<object> getListFiles(string path = "")
        {
            List<object> list = new List<object>();
            if (service == null)
            {
                InitializeClient();
            }

            // Define parameters of request.
            FilesResource.ListRequest listRequest = service.Files.List();

            // These fields cover everything download and callers read from the returned objects,
            // including the trashed flag tested below.
            listRequest.Fields = "nextPageToken, files(id, name, parents, mimeType, trashed, size, fileExtension, fullFileExtension)";
            // An empty path lists the drive root. Otherwise path must be a folder id, not a name.
            // Every page of results is read.
            listRequest.Q = $"'{(string.IsNullOrEmpty(path) ? "root" : path)}' in parents";
            // List files.
            IList<Google.Apis.Drive.v3.Data.File> lst = ExecuteAllPages(listRequest);

            if (lst != null && lst.Count > 0)
            {
                foreach (var file in lst)
                {
                    // The trashed field is part of the requested fields, so the cast has a value
                    // to read.
                    var trashed = (bool)file.Trashed;
                    if (!trashed)
                    {
                        // The items are the Drive File objects themselves, typed as object.
                        // download casts them back to File.
                        list.Add(file);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// The getListItems.
        /// </summary>
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <returns>The <see cref="List{string}"/>.</returns>
        public List<string> getListItems(string path = "")
        {
            List<string> files = new List<string>();
            if (service == null)
            {
                InitializeClient();
            }

            // Define parameters of request.
            FilesResource.ListRequest listRequest = service.Files.List();

            // Trashed items are not filtered here, unlike in getListFiles.
            listRequest.Fields = "nextPageToken, files(id, name, parents)";
            listRequest.Q = $"'{(string.IsNullOrEmpty(path) ? "root" : path)}' in parents";
            // List files.
            IList<Google.Apis.Drive.v3.Data.File> lst = ExecuteAllPages(listRequest);

            if (lst != null && lst.Count > 0)
            {
                foreach (var file in lst)
                {
                    var sb = new System.Text.StringBuilder();
                    // For a root listing the bare name is returned. Otherwise each parent id is
                    // prefixed with a backslash, so a file "a.txt" in folder id P becomes
                    // "P\a.txt".
                    if (file.Parents != null && !string.IsNullOrEmpty(path))
                    {
                        foreach (var p in file.Parents)
                        {
                            sb.Append(p + "\\");
                        }

                    }
                    sb.Append(file.Name);
                    files.Add(sb.ToString());
                }
            }

            return files;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleDriveClient"/> class.
        /// </summary>
        public GoogleDriveClient()
        {
            // Authorization happens at construction, so creating an instance may open a browser
            // consent flow or block until a stored token is read.
            InitializeClient();
        }

        /// <summary>
        /// The InitializeClient.
        /// </summary>
        private void InitializeClient()
        {
            if (credential == null)
            {
                using (var stream =
                       new FileStream(@"c:\Program Files\UCloud\client_secret.json", FileMode.Open, FileAccess.Read))
                {
                    string credPath = @"c:\Program Files\UCloud\.credentials/ucloud.json";

                    // Result blocks until the async authorization finishes. FileDataStore with
                    // true treats the path as a full folder path, where the granted token is
                    // stored and reused on later runs.
                    credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                        GoogleClientSecrets.Load(stream).Secrets,
                        Scopes,
                        "user",
                        CancellationToken.None,
                        new FileDataStore(credPath, true)).Result;
                }
                // Create Drive API service.
                service = new DriveService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = ApplicationName,
                    // Unset, Google's own address is used.
                    BaseUri = ConfigurationManager.AppSettings["GoogleDriveBaseUri"],
                });
            }
        }

        /// <summary>
        /// The getToken.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public string getToken()
        {
            return credential.Token.AccessToken;
        }

        /// <summary>
        /// The uploadFile.
        /// </summary>
        /// <param name="path">The path<see cref="string"/>.</param>
        public void uploadFile(string path)
        {
            uploadFile(path, string.Empty);
        }

        /// <summary>
        /// The uploadFile.
        /// </summary>
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <param name="folderSync">The folderSync<see cref="string"/>.</param>
        public void uploadFile(string path, string folderSync)
        {
            // Every upload is rooted in a top-level Drive folder named after this machine, which
            // is found first or created.
            string machineName = Environment.MachineName;
            // create container folder
            string creatorFolder = FindFolder(machineName, string.Empty);
            // The lookup and the creation both return a folder id, so creatorFolder always holds
            // an id from here on.
            creatorFolder = string.IsNullOrEmpty(creatorFolder) ? uploadFolder(machineName, string.Empty) : creatorFolder;

            if (!string.IsNullOrEmpty(folderSync))
            {
                // create syncfolder with windows path to avoid issue on name folder
                var di = new DirectoryInfo(folderSync);
                string containerFolderSync = FindFolder(di.Name, creatorFolder);
                // The sync folder's last path segment becomes a child of the machine folder. Later
                // segments are built under it.
                creatorFolder = string.IsNullOrEmpty(containerFolderSync) ? uploadFolder(di.Name, creatorFolder) : containerFolderSync;
            }

            // With no sync folder, the file's own folder stands for it, so the file lands in the
            // machine folder.
            if (string.IsNullOrEmpty(folderSync))
            {
                folderSync = path.Substring(0, path.Length - Path.GetFileName(path).Length);
            }

            // add slash at the end of folderSync
            if (folderSync[folderSync.Length - 1] != '\\')
            {
                folderSync += @"\";
            }

            // Example: path C:\a\b\c.txt with folderSync C:\a\ leaves "b\c.txt", split into ["b",
            // "c.txt"].
            var containerhierarchy = path
                .Replace(folderSync, string.Empty)
                .Split(new char[] { '\\' });

            // containerpath restarts from folderSync without its trailing slash and grows by one
            // segment each loop, giving C:\a\b and then C:\a\b\c.txt.
            string containerpath = folderSync.EndsWith("\\") ? folderSync.Substring(0, folderSync.Length - 1) : folderSync;
            var lastparentid = creatorFolder;

            foreach (var container in containerhierarchy)
            {
                containerpath = $"{containerpath}\\{container}";
                // Each rebuilt local path is checked on disk to decide whether it is a folder or
                // the file. GetAttributes throws if that path does not exist.
                FileAttributes attr = System.IO.File.GetAttributes(containerpath);
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    // it's a directory
                    string containerid = FindFolder(container, lastparentid);
                    // lastparentid moves one level deeper on each directory segment, so the file
                    // is placed in the innermost folder.
                    lastparentid = string.IsNullOrEmpty(containerid) ? uploadFolder(container, lastparentid) : containerid;
                }
                else
                {
                    //it's a file
                    FileInfo fileInfo = new FileInfo(path);
                    // Existence is decided by name alone within the parent folder. A match means
                    // the content is replaced in place instead of a second file being created.
                    string fileId = GetFile(fileInfo.Name, lastparentid);
                    if (string.IsNullOrEmpty(fileId))
                    {
                        uploadSingleFile(fileInfo, lastparentid);
                    }
                    else
                    {
                        UpdateFile(fileInfo, fileId);
                    }
                }
            }
        }

        private string GetFile(string name, string idfolderparent)
        {
            // Define parameters of request.
            FilesResource.ListRequest listRequest = service.Files.List();

            // Only id and name are requested, so this match ignores type and trashed state. The
            // first item with the name wins.
            listRequest.Fields = "nextPageToken, files(id, name)";
            listRequest.Q = $"'{(string.IsNullOrEmpty(idfolderparent) ? "root" : idfolderparent)}' in parents";
            var lst = ExecuteAllPages(listRequest);

            if (lst != null && lst.Count > 0)
            {
                foreach (var file in lst)
                {
                    if (file.Name == name)
                    {
                        return file.Id;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Executes the list request for every page of results and gives them all.
        /// </summary>
        private static IList<File> ExecuteAllPages(FilesResource.ListRequest listRequest)
        {
            // Never returns null. An empty listing gives an empty list.
            var all = new List<File>();
            do
            {
                var page = listRequest.Execute();
                if (page.Files != null)
                {
                    all.AddRange(page.Files);
                }
                // The request object is reused, so setting PageToken makes the next Execute fetch
                // the following page. An empty token ends the loop.
                listRequest.PageToken = page.NextPageToken;
            } while (!string.IsNullOrEmpty(listRequest.PageToken));
            return all;
        }

        /// <summary>
        /// The FindFolder.
        /// </summary>
        /// <param name="folderName">The folderName<see cref="string"/>.</param>
        /// <param name="folderparentid">The folderparentid<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string FindFolder(string folderName, string folderparentid)
        {
            // Define parameters of request.
            FilesResource.ListRequest listRequest = service.Files.List();

            // A folder is matched by the Drive folder MIME type, exact name and not-trashed state.
            // With duplicate names, the first one listed is returned.
            listRequest.Fields = "nextPageToken, files(id, name, mimeType, trashed)";
            listRequest.Q = $"'{(string.IsNullOrEmpty(folderparentid) ? "root" : folderparentid)}' in parents";
            // List files.
            var lst = ExecuteAllPages(listRequest);

            if (lst != null && lst.Count > 0)
            {
                foreach (var file in lst)
                {
                    if (file != null)
                    {
                        var trashed = (bool)file.Trashed;
                        if (file.MimeType == "application/vnd.google-apps.folder" && file.Name == folderName && !trashed)
                        {
                            return file.Id;
                        }
                    }
                }
            }

            // A null result tells uploadFile to create the folder.
            return null;
        }

        /// <summary>
        /// The uploadSingleFile.
        /// </summary>
        /// <param name="fileInfo">The fileInfo<see cref="FileInfo"/>.</param>
        /// <param name="id">The id<see cref="string"/>.</param>
        private void uploadSingleFile(FileInfo fileInfo, string id)
        {
            var body = new Google.Apis.Drive.v3.Data.File();
            body.Name = fileInfo.Name;
            if (!string.IsNullOrEmpty(id))
            {
                // With no id the file has no parent set and goes to the Drive root.
                body.Parents = new List<string>() { id };
            }
            body.MimeType = MimeMapping.GetMimeMapping(fileInfo.FullName);
            FilesResource.CreateMediaUpload insert;

            using (var stream = new System.IO.FileStream(fileInfo.FullName,
                FileMode.Open, FileAccess.Read))
            {
                // Initial the fields which will be part of the response.
                insert = service.Files.Create(body, stream, body.MimeType);
                insert.ResponseReceived += Upload_ResponseReceived;
                // The response is limited to the id field, so the returned File carries only the
                // id.
                insert.Fields = "id";
                // Upload runs synchronously, and a non-completed status becomes an IOException
                // carrying the upload's exception.
                var progress = insert.Upload();
                if (progress.Status != UploadStatus.Completed)
                {
                    throw new IOException($"{fileInfo.Name} was not uploaded.", progress.Exception);
                }
            }
        }

        /// <summary>
        /// The uploadFolder.
        /// </summary>
        /// <param name="folderName">The folderName<see cref="string"/>.</param>
        /// <param name="parent">The parent<see cref="string"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private string uploadFolder(string folderName, string parent)
        {
            var directory = new Google.Apis.Drive.v3.Data.File();

            directory.Name = folderName;
            // This MIME type makes Drive create a folder rather than a file. No content stream is
            // sent.
            directory.MimeType = "application/vnd.google-apps.folder";
            if (!string.IsNullOrEmpty(parent))
            {
                directory.Parents = new List<string> { parent };
            }

            // The new folder's id is returned so callers can nest further folders or files under
            // it.
            var folder = service.Files.Create(directory).Execute();

            return folder.Id;
        }

        /// <summary>
        /// The Upload_ProgressChanged.
        /// </summary>
        /// <param name="progress">The progress<see cref="IUploadProgress"/>.</param>
        private void Upload_ProgressChanged(IUploadProgress progress)
        {
            Console.WriteLine($"{progress.Status} {progress.BytesSent}");
        }

        /// <summary>
        /// The Upload_ResponseReceived.
        /// </summary>
        /// <param name="file">The file<see cref="File"/>.</param>
        private void Upload_ResponseReceived(File file)
        {
            // Raised when Drive answers the create, and sets the flag before logging.
            UploadedFile = true;
            Console.WriteLine(file.Name + " was uploaded successfully");
        }

        /// <summary>
        /// The downloadFile.
        /// </summary>
        /// <param name="file">The file<see cref="File"/>.</param>
        public void downloadFile(File file)
        {
        }

        /// <summary>
        /// The getFreeSpace.
        /// </summary>
        /// <returns>The <see cref="long"/>.</returns>
        public long? getFreeSpace()
        {
            try
            {
                var aboutRequest = service.About.Get();
                aboutRequest.Fields = "storageQuota";

                var about = aboutRequest.Execute();

                // Both quota values are nullable longs. If either is missing, the lifted
                // subtraction yields null. For example a limit of 15000 and usage of 4000 gives
                // 11000.
                return about.StorageQuota.Limit - about.StorageQuota.Usage;

            }
            catch (Exception)
            {
                // Any failure, including a request error, is reported as 0 rather than thrown.
                return 0;
            }

        }

        /// <summary>
        /// The getTotalSpace.
        /// </summary>
        /// <returns>The <see cref="long"/>.</returns>
        public long? getTotalSpace()
        {
            try
            {
                var aboutRequest = service.About.Get();
                aboutRequest.Fields = "storageQuota";

                var about = aboutRequest.Execute();

                // Returns the quota limit as Drive reports it, which may be null. Failures below
                // give 0.
                return about.StorageQuota.Limit;

            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The download.
        /// </summary>
        /// <param name="file">The file<see cref="File"/>.</param>
        /// <param name="path">The path<see cref="string"/>.</param>
        public void download(File file, string path)
        {
            // Any MIME type containing "folder", including the Drive folder type, is treated as a
            // folder to recurse into.
            if (file.MimeType.Contains("folder"))
            {
                // The local folder is created if it is missing, and each child is downloaded into
                // it. getListFiles skips trashed children.
                string localpath = CombineWithinFolder(path, file.Name);
                if (!System.IO.Directory.Exists(localpath))
                {
                    System.IO.Directory.CreateDirectory(localpath);
                }
                var lst = getListFiles(file.Id);
                foreach (var item in lst)
                {
                    download(item as Google.Apis.Drive.v3.Data.File, localpath);
                }
            }
            else
            {
                // The whole file is buffered in memory before it is written. A failed download
                // throws before the write, so nothing is saved.
                var stream = new MemoryStream();

                // Add a handler which will be notified on progress changes.
                // It will notify on each chunk download and when the
                // download is completed or failed.
                var request = service.Files.Get(file.Id);
                // The handler only logs. Success or failure is decided after DownloadWithStatus
                // returns.
                request.MediaDownloader.ProgressChanged += (IDownloadProgress progress) =>
                {
                    switch (progress.Status)
                    {
                        case DownloadStatus.Downloading:
                            {
                                Console.WriteLine("{0} of {1}", progress.BytesDownloaded, file.Size);
                                break;
                            }
                        case DownloadStatus.Completed:
                            {
                                Console.WriteLine($"Download completed: {file.Name}");
                                break;
                            }
                        case DownloadStatus.Failed:
                            {
                                Console.WriteLine($"Download failed: {file.Name}, Exception: {progress.Exception}");
                                break;
                            }
                    }
                };
                // Runs synchronously and fills the memory stream. A non-completed status throws
                // before any local file is created.
                var downloadProgress = request.DownloadWithStatus(stream);
                if (downloadProgress.Status != DownloadStatus.Completed)
                {
                    throw new IOException($"{file.Name} was not downloaded.", downloadProgress.Exception);
                }
                string localpath = CombineWithinFolder(path, file.Name);
                // CreateNew throws if the local file already exists, so a download never
                // overwrites a file.
                using (var fileStream = new System.IO.FileStream(localpath, System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite))
                {
                    // The memory stream is rewound after being filled, or CopyTo would copy
                    // nothing.
                    stream.Position = 0;
                    stream.CopyTo(fileStream);
                }
            }


        }

        private static string CombineWithinFolder(string basePath, string name)
        {
            // The joined path is returned only after its full form is checked to lie under the
            // base folder.
            string combined = Path.Combine(basePath, name);
            // An empty base means the current directory, resolved to an absolute path.
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            string separator = Path.DirectorySeparatorChar.ToString();
            // The trailing separator stops a sibling folder from passing the check. C:\out2\x does
            // not start with C:\out\.
            string prefix = baseFull.EndsWith(separator) ? baseFull : baseFull + separator;
            string combinedFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? Path.Combine(".", name) : combined);
            // Example: base C:\out with name ..\x resolves to C:\x, which fails and throws. Name
            // a.txt resolves to C:\out\a.txt and passes. A rooted name makes Path.Combine return
            // that name unchanged, so it also fails unless it lies under the base.
            if (!combinedFull.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"The name '{name}' does not resolve to a location inside '{baseFull}'.");
            }
            return combined;
        }
    }

    /// <summary>
    /// Defines the <see cref="InsertMediaUpload" />.
    /// </summary>
    class InsertMediaUpload
    {
    }
}
