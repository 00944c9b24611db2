using System;
using System.Windows.Forms;

namespace ZMonitor
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; the first argument, when given, is the project file to open.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : null));
        }
    }
}
