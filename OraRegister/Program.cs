using System;
using System.Windows.Forms;

namespace OraRegister
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form's constructor logs, creates folders and loads saved values before the
            // window shows.
            Application.Run(new FrmRegister());
        }
    }
}
