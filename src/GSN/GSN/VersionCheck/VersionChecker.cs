using System;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace GSN.VersionCheck
{
    static class VersionChecker
    {
        /// <summary>
        /// Compares the Version on GSN's Version Page to this one, and offers the Homepage if it is Newer.
        /// </summary>
        /// <param name="display">tells the user there is no update, or of an error</param>
        public static void check(IVersionCheckDisplay display)
        {
            try
            {
                string url = GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_VERSION_URL, "http://gsn.example/version");
                Version latest = new Version(new WebClient().DownloadString(url).Trim());
                if (latest > Assembly.GetExecutingAssembly().GetName().Version)
                {
                    if (MessageBox.Show("GSN " + latest + " is available. Would you like to visit the homepage?", "New Version", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        Utils.launchHomepage();
                }
                else
                {
                    display.displayNoUpdate();
                }
            }
            catch (Exception ex)
            {
                display.displayException(ex);
            }
        }
    }
}
