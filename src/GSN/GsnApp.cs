/*
 * Runs the tray-icon front end. start checks the configuration, turns logging on, builds the
 * Notifier and the context menu, may check for a new version, and starts a timer whose interval
 * comes from configuration. Each tick, or a manual check, runs one notification pass and sets the
 * icon and tooltip to checking, idle, paused or error. The Pause item's text doubles as the paused
 * state that the tick and the manual check read. The configuration tool runs as a separate
 * process; when a non-blocking run exits, a new Notifier is built and swapped in only if it
 * differs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using GSN.Config;
using GSN.Mail;
using GSN.VersionCheck;
using GSN.Properties;

namespace GSN
{
    class GsnApp
    {
        private NotifyIcon notifyIcon;
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Replaced in process_Exited when the configuration changes; its seen-message ids carry
        /// over through the copy constructor.
        /// </summary>
        private Notifier notifier;

        public void start()
        {
            try
            {
                GSNConfig.verify();
            }
            catch (NoConfigException e)
            {
                Logger.logException(e);
                // Declining lets start continue without configuring; accepting runs the
                // configuration tool and blocks until it exits.
                if (MessageBox.Show("GSN has not been configured. Would you like to do it now?", "Configuration Error", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {                        
                        runConfiguration("", true);
                    }
                    catch (Exception e2)
                    {
                        throw new NoConfigException("Failed to run configuration:" + e2.Message);
                    }
                }
            }

            //start logging
            try
            {
                // Logging turns on only for the value "on" in any letter case; a ConfigException
                // while reading leaves it off.
                if (GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_LOG).ToLower() == "on")
                    Logger.switchOn();
            }
            catch (ConfigException)
            {
            }

            Logger.log("GSN Started.");

            notifier = new Notifier();

            //Setup notify Icon
            this.notifyIcon = new NotifyIcon();
            notifyIcon.Icon = GSN.Properties.Resources.IdleIcon;
            notifyIcon.Visible = true;
            notifyIcon.Text = "GSN";
            notifyIcon.ContextMenu = new ContextMenu();
            
            notifyIcon.ContextMenu.MenuItems.Add("Chec&k Now", new EventHandler(this.menu_onCheck));
            // Named so that later code can find this item by the key Pause; its text, Pause or
            // Resume, is the paused flag.
            notifyIcon.ContextMenu.MenuItems.Add("Pause", new EventHandler(this.menu_onPause)).Name="Pause";
            MenuItem settingsItem = notifyIcon.ContextMenu.MenuItems.Add("Settings");
            settingsItem.MenuItems.Add("Launch Configuration...", new EventHandler(this.menu_onConfig));
            settingsItem.MenuItems.Add("Check for New Version", new EventHandler(this.menu_onCheckVersion));
            // Show Log is added only if logging was on at startup.
            if(Logger.isOn())
                settingsItem.MenuItems.Add("Show Log", new EventHandler(this.menu_onShowLog));
            notifyIcon.ContextMenu.MenuItems.Add("&About...", new EventHandler(this.menu_onAbout));
            notifyIcon.ContextMenu.MenuItems.Add("-");
            notifyIcon.ContextMenu.MenuItems.Add("E&xit", new EventHandler(this.menu_onExit));
            notifyIcon.DoubleClick += new EventHandler(this.menu_onCheck);

            // A ConfigException means the check runs by default; otherwise the value must parse as
            // a bool, so a non-boolean value makes bool.Parse throw.
            string check = null;
            try
            {
                check = GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_AUTO_VERSION_CHECK);
            }
            catch (ConfigException)
            {
                check = "true";
            }
            if (check != null && bool.Parse(check))
                VersionChecker.check(new VersionCheckDisplayNone());

            //register timer ticker, etc...
            timer.Tick += new EventHandler(timer_Tick);
            // The configured value is in minutes; for example, 5 gives 5 * 60 * 1000 = 300000
            // milliseconds.
            timer.Interval = (GSNConfig.getConfigItemInt(GSNConfig.GSN_CONFIG_INTERVAL) * 60 * 1000);
            timer.Start();
        }

        /// <summary>
        /// Exceptions from the pass are reported through Utils.processError rather than rethrown,
        /// so the timer keeps running and the icon shows the error state until the next pass.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            Logger.log("Checking...");
            bool error = false;
            this.notifyIcon.Text = "Checking...";
            this.notifyIcon.Icon = GSN.Properties.Resources.CheckingIcon;

            try
            {
                this.notifier.notifyNewMessages();
            }
            catch (Exception ex)
            {
                Utils.processError(ex);
                error = true;
            }
            if (!error)
            {
                // After a successful pass, the icon follows the pause state, because a manual
                // check can run a pass while paused.
                if (notifyIcon.ContextMenu.MenuItems["Pause"].Text == "Pause")
                {
                    this.notifyIcon.Text = "GSN";
                    this.notifyIcon.Icon = GSN.Properties.Resources.IdleIcon;
                }
                else
                {
                    this.notifyIcon.Text = "GSN - Paused";
                    this.notifyIcon.Icon = GSN.Properties.Resources.PausedIcon;
                }
            }
            else
            {
                this.notifyIcon.Text = "GSN - Error Occured (Check Log)";
                this.notifyIcon.Icon = GSN.Properties.Resources.ErrorIcon;
            }
            Logger.log("Checking Done.");
        }

        public void stop()
        {
            timer.Stop();
            this.notifyIcon.Visible = false;
            Logger.switchOff();
        }

        private void menu_onPause(object sender, EventArgs e)
        {
            // The clicked item's own text decides the toggle, so the item also records the state
            // that other handlers read.
            MenuItem item = (MenuItem)sender;
            if (item.Text == "Pause")
            {
                timer.Stop();
                item.Text = "Resume";
                notifyIcon.Text = "GSN - Paused";
                notifyIcon.Icon = GSN.Properties.Resources.PausedIcon;
            }
            else
            {
                timer.Start();
                item.Text = "Pause";
                notifyIcon.Text = "GSN";
                notifyIcon.Icon = GSN.Properties.Resources.IdleIcon;
            }
        }

        private void menu_onExit(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void menu_onShowLog(object sender, EventArgs e)
        {
            if (Logger.isOn())
            {
                try
                {
                    System.Diagnostics.Process.Start(Logger.GSN_LOG_FILENAME);
                }
                catch (Exception ex)
                {
                    Utils.processError(ex, true);
                }
            }
        }

        private void menu_onCheck(object sender, EventArgs e)
        {
            // Stops the timer for the manual pass and restarts it only when not paused, which
            // starts a fresh interval.
            timer.Stop();
            this.timer_Tick(sender, e);
            if (notifyIcon.ContextMenu.MenuItems["Pause"].Text == "Pause")
                timer.Start();
        }

        private void menu_onAbout(object sender, EventArgs e)
        {
            AboutBox about = new AboutBox();
            about.ShowDialog();
            about = null;
        }

        private void menu_onConfig(object sender, EventArgs e)
        {
            runConfiguration("", false);
        }

        /// <summary>
        /// Runs GSNConf.exe from the application's own folder. With waitForExit it blocks until the
        /// tool exits; otherwise process_Exited handles the exit. Launch errors are reported, not
        /// thrown.
        /// </summary>
        private void runConfiguration(string parameters, bool waitForExit)
        {
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "GSNConf.exe");
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.Arguments = parameters;
                // Needed for the Exited event to be raised.
                p.EnableRaisingEvents = true;
                if (!waitForExit)
                    p.Exited += new EventHandler(process_Exited);
                p.Start();
                if (waitForExit)
                {
                    p.WaitForExit();
                    p.Close();
                }
            }
            catch (Exception e2)
            {
                Utils.processError(e2, true);
            }
        }

        private void menu_onCheckVersion(object sender, EventArgs e)
        {
            VersionChecker.check(new VersionCheckDisplayMessageBox());
        }

        private void process_Exited(object sender, EventArgs e)
        {
            // Builds a Notifier from the newly saved configuration, keeping the seen message ids,
            // and swaps it in only when Equals finds that the mail manager or sender differs.
            System.Diagnostics.Process p = (System.Diagnostics.Process)sender;
            p.Close();
            if (this.notifier == null)
                return;
            Notifier newNotifier = new Notifier(this.notifier);
            if (!notifier.Equals(newNotifier))
            {
                Logger.log("GSN Configuration changed (SMS/Mail) - Reloading Configuration.");
                this.notifier = newNotifier;
            }

        }


    }
}
