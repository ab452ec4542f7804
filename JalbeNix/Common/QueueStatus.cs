namespace JalbeNix.Common
{
    /// <summary>
    /// The upload queue's state as the service writes it for the desktop app.
    /// </summary>
    public class QueueStatus
    {
        public QueueStatus(int status, string message)
        {
            Status = status;
            Message = message;
        }

        public int Status { get; set; }

        public string Message { get; set; }
    }

    public enum StatusType
    {
        VALID,
        INVALID,
        FAILED
    }

    /// <summary>
    /// The StateF of a FilesIni row.
    /// </summary>
    public enum FileStatus
    {
        Uploading = 0,
        Uploaded = 1,
        Failed = 2
    }
}
