namespace JalbeNix.Common
{
    /// <summary>
    /// A cloud that a synced file is copied to after its upload.
    /// </summary>
    public interface ICloudManager
    {
        void uploadFile(string path, string folderSync);
    }
}
