/*
 * Sends SMS text through an ICQ session from OscarLib and turns its event callbacks into blocking
 * calls. start creates a session and waits on an auto-reset event, which the login-completed or
 * login-failed handler sets; send issues one SMS and waits the same way for the received or error
 * handler. The handlers store any failure in lastError, and the waiting method rethrows it. The
 * expected order is start, any number of send calls, then stop. Settings come from XML or from a
 * configurator dialog.
 */
using System;
using System.Threading;

using csammisrun.OscarLib;

using GSN.Config;

namespace GSN.Senders
{
    public class ICQSMSSender : ISMSSender, IConfigurable
    {
        #region Data_Members
        private string _uin;
        private string _password;
        /// <summary>
        /// Auto-reset event shared by the blocking methods and the session callbacks; each Set
        /// releases one wait.
        /// </summary>
        EventWaitHandle sema;
        /// <summary>
        /// Set by the failure handlers just before they signal sema, and cleared at the start of
        /// each start and send.
        /// </summary>
        Exception lastError;

        Session s;

        private string _icqServer = "login.icq.com";
        private int _icqPort = 5190;
        #endregion
        #region Constructors
        public ICQSMSSender()
        {
        }

        public ICQSMSSender(string uin, string password)
        {
            this._uin = uin;
            this._password = password;
        }

        ~ICQSMSSender()
        {
            // Closes the wait handle if it is still open, as happens when stop never ran.
            if (sema != null)
            {
                sema.Close();
                sema = null;
            }
            s = null;
        }

        #endregion
        #region IConfigurable_Members
        /// <summary>
        /// A missing Username or Password keeps the current value, while a missing Server or Port
        /// resets it to the default.
        /// </summary>
        public void load(XmlPasswordNode node)
        {
            XmlPasswordNode tmpNode = node.SelectSingleNode("Username");
            if (tmpNode != null)
                this._uin = tmpNode.InnerText;
            tmpNode = node.SelectSingleNode("Password");
            if (tmpNode != null)
            {
                this._password = tmpNode.EncryptedInnerText;
            }
            tmpNode = node.SelectSingleNode("Server");
            if (tmpNode != null)
            {
                this._icqServer = tmpNode.InnerText;
            }
            else
            {
                this._icqServer = "login.icq.com";
            }

            tmpNode = node.SelectSingleNode("Port");
            this._icqPort = 5190;
            if (tmpNode != null)
            {
                // TryParse writes 0 when the text is not a number, so an invalid Port ends up as 0
                // rather than the default.
                int.TryParse(tmpNode.InnerText, out this._icqPort);
            }

        }

        public void save(XmlPasswordWriter writer)
        {
            writer.WriteElementString("Username", _uin);
            writer.WritePasswordElementString("Password", _password);
            writer.WriteElementString("Server", 
                this._icqServer);
            writer.WriteElementString("Port", 
                this._icqPort.ToString());
        }
        #endregion
        #region ISMSSender_Members

        public void start()
        {
            // A new event for each start, created before Logon so the handle already exists when a
            // callback fires.
            sema = new EventWaitHandle(false, EventResetMode.AutoReset);
            lastError = null;
            bool icqLog = false;
            try
            {
                // Any error while reading the OscarLog setting leaves session logging off; only
                // the exact value "1" turns it on.
                icqLog = (GSNConfig.getConfigItem("GSN/Settings/ICQ/OscarLog") == "1");
            }
            catch (Exception)
            {
            }
            s = new Session(_uin, _password, icqLog);
            s.LoginCompleted += new LoginCompletedHandler(s_LoginCompleted);
            s.SmsMessageReceived += new SmsMessageReceivedHandler(s_SmsMessageReceived);
            s.LoginFailed += new LoginFailedHandler(s_LoginFailed);
            s.SmsMessageError += new SmsMessageErrorHandler(s_SmsMessageError);
            s.LoginStatusUpdate += new LoginStatusUpdateHandler(s_LoginStatusUpdate);
            Logger.log("ICQ: Starting Login...");
            s.Logon(_icqServer, _icqPort);
            // Waits up to 30 seconds for either login handler; on timeout it logs the session off
            // and throws, and a stored login failure is rethrown after the wait.
            Logger.log("ICQ: Waiting For Login Response ({0}:{1})...",_icqServer,_icqPort);
            //Wait For Login.
            if (!sema.WaitOne(30000, false))
            {
                if (s.LoggedIn)
                    s.Logoff();
                throw new Exception("Sender.Start(): Timeout Error");
            }
            if (lastError != null)
            {
                throw lastError;
            }
            Logger.log("ICQ: Logged in.");
        }

        void s_LoginStatusUpdate(Session sess, string message, double percentdone)
        {
            Logger.log(string.Format("ICQ Login Update: {0} ({1}).", message, percentdone));
        }

        public void stop()
        {
            // Assumes start has created a session. It logs off, pauses one second, then drops the
            // session and closes the event, so start must run again before the next send.
            if (s.LoggedIn)
                s.Logoff();
            System.Threading.Thread.Sleep(1000);
            s = null;
            if (sema != null)
            {
                sema.Close();
                sema = null;
            }
        }

        public void send(string recipient, string text)
        {
            // Cleared first so that an error left from an earlier call is not taken as this SMS's
            // result.
            lastError = null;
            //all is ok. logged in
            s.SendSMSMessage(recipient, text, "GSN");
            // Waits up to 30 seconds for the received or error handler; a timeout or a stored
            // error logs the session off before throwing.
            Logger.log("ICQ: Waiting for SMS Send...");
            if (!sema.WaitOne(30000, false))
            {
                if (s.LoggedIn)
                    s.Logoff();
                throw new Exception("Sender.Start(): Timeout Error");
            }
            if (lastError != null)
            {
                if (s.LoggedIn)
                    s.Logoff();
                throw lastError;
            }
            Logger.log("ICQ: SMS Sent.");
        }

        /// <summary>
        /// Each handler signals sema once; the failure handlers first store lastError for the
        /// waiting caller.
        /// </summary>
        void s_SmsMessageError(Session sess, string error, string param)
        {
            lastError = new Exception("ICQ SMS Error: " + error + " param: " + param);
            sema.Set();
        }

        void s_LoginFailed(Session sess, LoginErrorCode errorcode)
        {
            Logger.log("ICQ: Logging failed, setting exception.");
            lastError = new Exception("ICQ Login Failed: " + errorcode.ToString());
            sema.Set();
        }

        void s_SmsMessageReceived(Session sess, string messageId)
        {
            Logger.log("ICQ: SMS Sent Successfully.");
            sema.Set();
        }

        void s_LoginCompleted(Session sess)
        {
            Logger.log("ICQ: Login Completed.");
            sema.Set();
        }

        #endregion
        #region Equals_Methods

        public override bool Equals(object obj)
        {
            // Equal only to another ICQSMSSender with the same UIN and password; server and port
            // are not compared, so a change to them alone does not make two senders unequal.
            if (obj is ISMSSender)
            {
                if (obj is ICQSMSSender)
                {
                    ICQSMSSender icqSender = (ICQSMSSender)obj;
                    if (icqSender._uin == this._uin && icqSender._password == this._password)
                        return true;
                    return false;
                }
                return false;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares.
            return this._uin.GetHashCode() + this._password.GetHashCode();
        }

        #endregion

        #region ToString_Methods
        public override string ToString()
        {
            return "ICQ (Free)";
        }
        #endregion

        #region IConfigurable_Members
        public bool showConfigDialog(IConfigurator configurator)
        {
            // Loads the current values into the configurator and copies the edited values back
            // only if show returns true; a non-numeric Port makes int.Parse throw.
            configurator.setItemString(_uin, "Username");
            configurator.setItemString(_password, "Password");
            configurator.setItemString(_icqServer, "Server");
            configurator.setItemString(_icqPort.ToString(), "Port");
            

            if(configurator.show())
            {
                _uin = configurator.getItemString("Username");
                _password = configurator.getItemString("Password");
                _icqServer = configurator.getItemString("Server");
                _icqPort = int.Parse(configurator.getItemString("Port"));
                return true;
            }
            return false;
        }

        public string getConfiguratorTypeName()
        {
            return "GSNConf.Senders.ICQSMSSenderConfigurator";
        }
        #endregion
    }
}
