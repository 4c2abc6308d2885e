using System;
using System.Windows.Forms;

namespace RCFgui_Test
{
    static class Program
    {
        /// <summary>
        /// The application's entry point: MainApp builds the main form from the command line
        /// (e.g. an rcforb:// link) and stops its services when the form has closed.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (var app = new MainApp())
                Application.Run(app.Run(args));
        }
    }
}
