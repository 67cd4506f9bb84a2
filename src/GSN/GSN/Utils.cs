using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace GSN
{
    static class Utils
    {
        public static void processError(Exception ex)
        {
            processError(ex, false);
        }
        public static void processError(Exception ex, bool forceMsgBox)
        {
            // Save Error to Log
            Logger.logException(ex);

            // Show an Error Message, if this is Application Error, or logging is off and we need to notifiy anyways.
            if (ex.Message.Length > 0 && !Logger.isOn() || forceMsgBox)
                MessageBox.Show(ex.Message, "GSN Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void launchHomepage()
        {
            try
            {
                // A failure to launch the browser is reported like any other error.
                Process.Start("http://gsn.example/?link");
            }
            catch (Exception e)
            {
                processError(e);
            }
        }
    }
}
