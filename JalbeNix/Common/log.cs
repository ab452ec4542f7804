using System;

namespace JalbeNix.Common
{
    /// <summary>
    /// The program's log: one line per warning on the console.
    /// </summary>
    public sealed class log
    {
        public static readonly log Instance = new log();

        private log()
        {
        }

        public void Warning(string title, string detail)
        {
            Console.WriteLine("{0:u} WARNING {1} {2}", DateTime.Now, title, detail);
        }

        public void Warning(string title, Exception ex)
        {
            Warning(title, ex.Message);
        }
    }
}
