/*
 * Wraps Amazon S3 calls against one bucket in US East 1. The constructor first tries to create the
 * bucket. After that, single-file uploads, whole directory trees, existence checks and deletions
 * each open their own client with the keys passed to that call. No client is kept between calls,
 * so the only state shared across them is the bucket name fixed at construction. Upload, listing
 * and delete errors are logged or printed and then rethrown to the caller, while S3 errors from
 * bucket creation are caught and go no further.
 */
using System;
using System.IO;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using JalbeNix.Common;

namespace FolderSyncService
{
    internal sealed class AmazonClient
    {
        private readonly string _BucketName;
        private static string ProfileName = "AWSJalbeNix";

        /// <summary>
        /// CheckBucket runs before the name is stored. Because it drops S3 errors, a bucket that
        /// already exists or fails to be created does not stop construction.
        /// </summary>
        public AmazonClient(string bucketName, string accessKey, string secretKey)
        {
            CheckBucket(bucketName, accessKey, secretKey);
            _BucketName = bucketName;
        }

        /// <summary>
        /// Uploads with the keys carried in the credentials, not those given to the constructor,
        /// which were used only for the bucket check.
        /// </summary>
        public void UploadFile(string filePath, Credentials credentials)

        {
            try
            {
                // A new S3 client and TransferUtility are built on every upload and disposed after
                // it, so nothing is held open between files.
                using var fileTransferUtility = new TransferUtility(credentials.AwsAccessKey, credentials.AwsSecretKey, Amazon.RegionEndpoint.USEast1);
                string fileName = Path.GetFileName(filePath);
                // The object key is the credentials' unique value placed directly before the file
                // name with no separator: for 'abc/' and 'report.pdf' the key is 'abc/report.pdf',
                // and for 'abc' it is 'abcreport.pdf'.
                var uploadRequest =
                    new TransferUtilityUploadRequest
                    {
                        BucketName = _BucketName,
                        Key = string.Format("{0}{1}", credentials.Uniquevalue, fileName),
                        FilePath = filePath
                    };
                uploadRequest.UploadProgressEvent += uploadRequest_UploadProgressEvent;
                fileTransferUtility.Upload(uploadRequest);

            }
            catch (AmazonS3Exception ex)
            {
                // S3 errors are logged as a warning and go on to the caller, which marks the file
                // failed.
                log.Instance.Warning("", ex.Message);
                throw;
            }
        }

        public void UploadDirectory(string directoryPath, string accessKey, string secretKey)
        {
            try
            {
                using var fileTransferUtility = new TransferUtility(accessKey, secretKey, Amazon.RegionEndpoint.USEast1);
                // Every file under the directory, subfolders included, is uploaded, with keys
                // taken from each file's path relative to directoryPath.
                var request = new TransferUtilityUploadDirectoryRequest
                {
                    BucketName = _BucketName,
                    Directory = directoryPath,
                    SearchOption = SearchOption.AllDirectories,
                };

                fileTransferUtility.UploadDirectory(request);

            }
            catch (Exception ex)
            {
                // Unlike the single-file upload, any exception is logged here, not only S3 errors,
                // before it is rethrown.
                log.Instance.Warning("", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Lists keys starting with fileName, at most ten per page, following continuation tokens,
        /// and returns true only on an exact key match. A prefix-only match such as 'a.txt.bak' for
        /// 'a.txt' keeps it looking. False means no page held the key.
        /// </summary>
        public bool FileExists(string fileName, string accessKey, string secretKey)
        {
            try
            {
                // Create list objects request
                using (var client = new AmazonS3Client(accessKey, secretKey, Amazon.RegionEndpoint.USEast1))
                {
                    ListObjectsV2Request request = new ListObjectsV2Request
                    {
                        BucketName = _BucketName,
                        Prefix = fileName, // only objects with this prefix
                        MaxKeys = 10 // return 10 objects, at most
                    };

                    ListObjectsV2Response response;
                    do
                    {
                        response = client.ListObjectsV2(request);

                        foreach (S3Object entry in response.S3Objects)
                        {
                            if (entry.Key == fileName)
                            {
                                return true; // The file already exists
                            }
                        }
                        // If the response is truncated, set the request ContinuationToken
                        // from the NextContinuationToken property of the response.
                        request.ContinuationToken = response.NextContinuationToken;
                    } while (response.IsTruncated);
                }

            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                // Credential error codes print a hint about the credentials to the console, and
                // other S3 errors print their message. Both cases rethrow, so a failed listing
                // never comes back as false.
                if (amazonS3Exception.ErrorCode != null &&
                    (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                     amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                {
                    Console.WriteLine("Check the provided AWS Credentials.");
                    Console.WriteLine("To sign up for service, go to http://aws.amazon.com/s3");
                }
                else
                {
                    Console.WriteLine(
                        "Error occurred. Message:'{0}' when listing objects",
                        amazonS3Exception.Message);
                }
                throw;
            }
            return false;
        }
        /// <summary>
        /// Removes the object whose key is exactly fileName. S3 errors are logged as a warning and
        /// rethrown.
        /// </summary>
        public void DeleteFile(string fileName, string accessKey, string secretKey)
        {
            try
            {
                using (var client = new AmazonS3Client(accessKey, secretKey, Amazon.RegionEndpoint.USEast1))
                {
                    var request = new DeleteObjectRequest
                    {
                        BucketName = _BucketName,
                        Key = fileName
                    };
                    client.DeleteObject(request);
                }
            }
            catch (AmazonS3Exception ex)
            {
                log.Instance.Warning("", ex.Message);
                throw;
            }
        }
        private static void uploadRequest_UploadProgressEvent(object sender, UploadProgressArgs e)
        {
        }

        /// <summary>
        /// Asks S3 to create the bucket. Every AmazonS3Exception, credential errors included, is
        /// caught and dropped, so an existing bucket passes quietly. Exceptions of other types
        /// still reach the constructor's caller.
        /// </summary>
        public void CheckBucket(string bucketName, string accessKey, string secretKey)
        {

            using (var client = new AmazonS3Client(accessKey, secretKey, Amazon.RegionEndpoint.USEast1))
            {

                try
                {
                    PutBucketRequest putRequest = new PutBucketRequest();
                    putRequest.BucketName = bucketName;
                    client.PutBucket(putRequest);

                    //The bucket is successfully created 
                }
                catch (AmazonS3Exception amazonS3Exception)
                {
                    if (amazonS3Exception.ErrorCode != null &&
                        (amazonS3Exception.ErrorCode.Equals("InvalidAccessKeyId") ||
                         amazonS3Exception.ErrorCode.Equals("InvalidSecurity")))
                    {
                        //Aws credential Error 
                    }
                    else
                    {
                        //Something wrong happens 
                    }
                }
            }
        }


    }
}
