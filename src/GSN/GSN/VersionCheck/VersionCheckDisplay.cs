using System;
using System.Windows.Forms;

namespace GSN.VersionCheck
{
    /// <summary>
    /// Silent Display, for the Automatic Check: only logs the exception.
    /// </summary>
    class VersionCheckDisplayNone : IVersionCheckDisplay
    {
        public void displayNoUpdate()
        {
        }

        public void displayException(Exception ex)
        {
            Logger.logException(ex);
        }
    }

    /// <summary>
    /// Display for a Check the user asked for.
    /// </summary>
    class VersionCheckDisplayMessageBox : IVersionCheckDisplay
    {
        public void displayNoUpdate()
        {
            MessageBox.Show("You have the latest version of GSN.", "GSN", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void displayException(Exception ex)
        {
            Utils.processError(ex, true);
        }
    }
}
