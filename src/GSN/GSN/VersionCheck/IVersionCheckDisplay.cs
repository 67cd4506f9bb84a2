using System;
using System.Windows.Forms;
using System.Resources;
using GSN.Config;
using SKYPE4COMLib;


namespace GSN.VersionCheck
{
    /// <summary>
    /// Callbacks a version check uses to report its outcome: no update is available, or an
    /// exception occurred.
    /// </summary>
    interface IVersionCheckDisplay
    {
        /// <summary>
        /// used to notify the user there is no update
        /// </summary>
        void displayNoUpdate();

        /// <summary>
        /// used to notify any exception that might occure
        /// </summary>
        /// <param name="ex">the exception to notify</param>
        void displayException(Exception ex);
    }
}
