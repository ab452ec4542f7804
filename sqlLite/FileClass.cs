/*
 * Plain record describing one file, with get/set properties and no logic; nothing keeps FullPath
 * in step with Path or FileName.
 */
namespace sqlLite
{
   public class FileClass
    {

        public int idFile { get; set; }
        public string FileName { get; set; }
        
  
        public long Size { get; set; }

        public string Path { get; set; }

        public string Owner { get; set; }

        public string Extension { get; set; }

        public int State { get; set; }

        /// <summary>
        /// Held as text, so any date format is accepted.
        /// </summary>
        public string LastSync { get; set; }

        public string initiateDate { get; set; }

        public int idConfig { get; set; }

        public string LastModified { get; set; }

        public  string FullPath { get; set; }


    }
}
