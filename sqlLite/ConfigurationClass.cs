/*
 * Plain settings record with public get/set properties and no logic or validation.
 */
namespace sqlLite
{
    public class ConfigurationClass
    {
        public string Path { get; set; }

        public string User { get; set; }

        public string UploadDate { get; set; }

        public string Schedule { get; set; }

        /// <summary>
        /// Typed as object, so it can hold any value without conversion.
        /// </summary>
        public object Plan { get; set; }

        public  int TypeOfSync { get; set; }

        public int ID { get; set; }

        public int IdElement { get; set; }

        public string password { get; set; }
    }
}
