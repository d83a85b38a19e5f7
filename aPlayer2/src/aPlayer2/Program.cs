using System;
using System.Windows.Forms;

namespace aPlayer2
{
    static class Program
    {
        /// <summary>
        /// Files given on the command line go into the current playlist and start playing.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            frmMain MainWindow = new frmMain();

            if (args.Length > 0)
            {
                MainWindow.OpenFiles(args);
            }

            Application.Run(MainWindow);
        }
    }
}
