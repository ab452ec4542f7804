namespace JalbeNix.Common
{
    /// <summary>
    /// A user's storage account, as the user web service hands it out.
    /// </summary>
    public class Credentials
    {
        public string AwsAccessKey { get; set; }

        public string AwsSecretKey { get; set; }

        public string Bucketname { get; set; }

        public string Uniquevalue { get; set; }
    }
}
