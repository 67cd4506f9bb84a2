/*
 * Sends SMS through the Magtifun web site by posting form data over HTTP. start must run before
 * send: it creates the cookie container and posts the login form, and send then reuses that
 * container so the site's session cookies go back with it. stop drops the session. The username,
 * password and server come from load or the dialog and are written back by save.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using GSN.Config;

namespace GSN.Senders
{
    public class MagtifunSender : ISMSSender, IConfigurable
    {
        #region Data_Members
        private string _username;
        private string _password;
        private string _server = "www.magtifun.ge";
        private CookieContainer _session;
        #endregion

        #region IConfigurable_Members
        public void load(XmlPasswordNode node)
        {
            // When Username or Password is absent, the current value is kept.
            XmlPasswordNode tmpNode = node.SelectSingleNode("Username");
            if (tmpNode != null)
                this._username = tmpNode.InnerText;
            tmpNode = node.SelectSingleNode("Password");
            if (tmpNode != null)
            {
                this._password = tmpNode.EncryptedInnerText;
            }
            tmpNode = node.SelectSingleNode("Server");
            // Unlike the two items above, a missing Server resets to the default site.
            this._server = tmpNode != null ? tmpNode.InnerText : "www.magtifun.ge";
        }

        public void save(XmlPasswordWriter writer)
        {
            writer.WriteElementString("Username", _username);
            // Whether this is encrypted depends on the flag the writer was built with.
            writer.WritePasswordElementString("Password", _password);
            writer.WriteElementString("Server", _server);
        }
        #endregion

        #region ISMSSender_Members
        public void start()
        {
            Logger.log("Magtifun: Logging in to {0}...", _server);
            _session = new CookieContainer();
            // EscapeDataString percent-encodes each value, so a password "a&b" is sent as "a%26b"
            // and cannot split the form. A null username throws here. The reply body is not
            // examined; only a WebException from an HTTP error status stops the log line after it.
            post("/index.php?page=11&lang=ge", "user=" + Uri.EscapeDataString(_username) + "&password=" + Uri.EscapeDataString(_password) + "&act=1");
            Logger.log("Magtifun: Logged in.");
        }

        public void stop()
        {
            _session = null;
        }

        public void send(string recipient, string text)
        {
            string answer = post("/scripts/sms_send.php", "recipients=" + Uri.EscapeDataString(recipient) + "&message_body=" + Uri.EscapeDataString(text));
            // Only a reply that is exactly "success", apart from surrounding whitespace, counts as
            // sent; anything else throws with the reply text.
            if (answer.Trim() != "success")
            {
                throw new Exception("Magtifun Send Failed: " + answer);
            }
            Logger.log("Magtifun: SMS Sent.");
        }

        private string post(string page, string data)
        {
            // page must begin with "/"; it is appended straight after the host.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + _server + page);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // The same container for each post keeps the cookies set at login.
            req.CookieContainer = _session;
            // UTF-8 matches the percent-encoding EscapeDataString uses for non-ASCII text.
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            using (Stream s = req.GetRequestStream())
            {
                s.Write(bytes, 0, bytes.Length);
            }
            // GetResponse throws WebException on an HTTP error status; the response and the reader
            // are disposed either way.
            using (WebResponse resp = req.GetResponse())
            using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
        #endregion

        #region Equals_Methods
        public override bool Equals(object obj)
        {
            MagtifunSender other = obj as MagtifunSender;
            // Equal only when all three settings match by ordinal string comparison.
            return other != null && other._username == _username && other._password == _password && other._server == _server;
        }

        public override int GetHashCode()
        {
            // Needs both fields to be non-null, or it throws. Leaving the server out still gives
            // equal objects equal hashes.
            return this._username.GetHashCode() + this._password.GetHashCode();
        }
        #endregion

        #region ToString_Methods
        public override string ToString()
        {
            return "Magtifun";
        }
        #endregion

        #region IConfigurable_Members
        public bool showConfigDialog(IConfigurator configurator)
        {
            configurator.setItemString(_username, "Username");
            // The dialog is given the password in the same form as it is held in _password.
            configurator.setItemString(_password, "Password");
            configurator.setItemString(_server, "Server");

            if (configurator.show())
            {
                _username = configurator.getItemString("Username");
                _password = configurator.getItemString("Password");
                _server = configurator.getItemString("Server");
                return true;
            }
            return false;
        }

        public string getConfiguratorTypeName()
        {
            return "GSNConf.Senders.MagtifunSenderConfigurator";
        }
        #endregion
    }
}
