/*
 * Entry point: creates the tray application, starts it, runs the Windows Forms message loop until
 * Application.Exit, then stops it; any exception from these steps goes to Utils.processError.
 */
using System;
using System.Windows.Forms;

namespace GSN
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try {
                GsnApp app = new GsnApp();
                app.start();
                Application.Run();
                app.stop();
            } catch (Exception e) {
                Utils.processError(e);
            }
        }
    }
}
