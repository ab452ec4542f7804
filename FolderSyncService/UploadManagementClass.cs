using System;
using System.IO;
using FolderSyncService;
using GoogleDriveStorage;
using JalbeNix.ClientService;
using JalbeNix.Common;
using sqlLite;

namespace UploadManagementHandler
{
    /// <summary>
    /// Uploads one pending file of a configuration: to the user's storage, then to each cloud
    /// linked to the configuration that has a client here.
    /// </summary>
    public class UploadManagementClass
    {
        private readonly int _IdConfig;

        public UploadManagementClass(int idConfig)
        {
            _IdConfig = idConfig;
        }

        /// <summary>
        /// A file that can't be uploaded is marked failed, so the queue does not pick it again, and
        /// the error goes on to the caller.
        /// </summary>
        public void uploadFile(FileClass item, string user)
        {
            var gestor = new gestorDB();
            try
            {
                Credentials credentials = RestClient.GetAWSCredentials(user);
                if (credentials == null)
                {
                    throw new InvalidOperationException(string.Format("No storage credentials for {0}", user));
                }
                string objectName = string.Format("{0}{1}", credentials.Uniquevalue, Path.GetFileName(item.FullPath));
                new AmazonClient(credentials.Bucketname, credentials.AwsAccessKey, credentials.AwsSecretKey).UploadFile(item.FullPath, credentials);
                RestClient.SaveData(item, user, objectName, "S3");

                string folderSync = gestor.getConfiguration(_IdConfig).Path;
                foreach (var cloud in gestor.getClouds(_IdConfig))
                {
                    ICloudManager manager = GetCloudManager(cloud.Key);
                    if (manager != null)
                    {
                        manager.uploadFile(item.FullPath, folderSync);
                    }
                }

                item.State = (int)FileStatus.Uploaded;
                gestor.UpdateFileState(item, objectName);
                Helper.RemovePendingFile(item.FullPath);
            }
            catch
            {
                item.State = (int)FileStatus.Failed;
                gestor.UpdateFileState(item, string.Empty);
                throw;
            }
        }

        private static ICloudManager GetCloudManager(string cloud)
        {
            return cloud == "GoogleDrive" ? new GoogleDriveClient() : null;
        }
    }
}
