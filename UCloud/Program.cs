using System;
using System.Windows.Forms;
using jalbeNix;
using sqlLite;

namespace UCloud
{
    static class Program
    {
        /// <summary>
        /// Opens the dialog that links cloud accounts, for the configuration of this installation.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ChoiceCloud { idClient = new gestorDB().readConfiguration().ID });
        }
    }
}
