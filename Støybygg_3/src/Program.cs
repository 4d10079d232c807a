using System;
using System.Windows.Forms;

namespace Støybygg_3
{
    static class Program
    {
        /// <summary>
        /// Starts the main window. A task XML file given as the first argument is run at start.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new mdiStøyBygg(args ?? new string[0]));
        }
    }
}
