namespace JalbeNix.Common
{
    public static class Constants
    {
        /// <summary>
        /// The hidden file in each synced folder that lists the files waiting for upload.
        /// </summary>
        public const string MetadataFile = ".efrmetadata";

        /// <summary>
        /// The user of the configuration made at installation, before anyone signs in.
        /// </summary>
        public const string DefaultUserName = "installation";
    }
}
