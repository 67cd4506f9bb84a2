/*
 * Polls an Atom mail feed over HTTP with Basic authentication and turns each entry into a Message.
 * getData reads an optional semicolon-separated label list from configuration, then has
 * checkFolder fetch the base feed and one sub-feed per label. checkFolder parses each response and
 * appends its entries to the shared mailEntries collection. Once every folder has been read, each
 * collected entry is wrapped in a Message built by GmailMessageBuilder. The collection is cleared
 * at the start and end of getData, so entries only live for the duration of one call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using GSN.Mail.Messages;

using Atom.Core;
using Atom.Core.Collections;

namespace GSN.Mail
{
    class GmailManager : IMailManager
    {
        /// <summary>
        /// Collects entries from every folder checked during a single getData call; checkFolder
        /// only appends to it.
        /// </summary>
        private AtomEntryCollection mailEntries = new AtomEntryCollection();
        private string _userName;
        private string _password;

        public GmailManager(string userName, string password)
        {
            _userName = userName;
            _password = password;
            // This assigns the process-wide ServicePointManager callback, so it governs every
            // HTTPS request in the process, and the most recently constructed manager's callback
            // is the one in effect.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(certificateValidation);
        }

        private bool certificateValidation(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // A certificate is accepted only when the platform reported no SSL policy errors at
            // all.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        public Message[] getData()
        {
            mailEntries.Clear();
            
            Logger.log("Gmail: Reading Labels.");
            // Empty by default, so with no label setting only the base feed is checked.
            string[] labels = new string[0];
            try
            {
                string strLabels = GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_MAIL_LABELS);
                if (strLabels != null && strLabels.Trim().Length > 0)
                {
                    // For example, "Work;Family" gives two labels, and checkFolder is then called
                    // for the feed plus "/Work" and the feed plus "/Family"; "Work;" also yields
                    // an empty label, which checks the feed plus a bare "/".
                    labels = strLabels.Split(';');
                }
            }
            catch (ConfigException)
            {

            }
            string feed = GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_MAIL_FEED, "https://mail.google.com/mail/feed/atom");
            try
            {
                // The base feed is read first, then each label; the first failure aborts the loop
                // and getData returns nothing for that call.
                checkFolder(feed);
                foreach (string label in labels)
                {
                    checkFolder(feed + "/" + label);
                }
            }
            catch (Exception ex)
            {
                // This is an exact type comparison, so the status is logged only for WebException
                // itself, not for subclasses.
                if (ex.GetType() == typeof(WebException))
                {
                    Logger.log("WebException Status: {0}", ((WebException)ex).Status.ToString());
                }
                // The original exception is kept as InnerException, and the account name is
                // appended to the message.
                throw new Exception(ex.Message + string.Format(" (Username: {0})", _userName), ex);
            }

            List<Message> messages = new List<Message>();

            foreach (AtomEntry entry in mailEntries)
            {
                Logger.log("Gmail: Parsing Message " + entry.Id + ".");
                messages.Add(new Message(new GmailMessageBuilder(entry)));
            }

            // Cleared again so that parsed entries are not held between calls.
            mailEntries.Clear();
            return messages.ToArray();
        }

        private void checkFolder(string folderUrl)
        {
            Logger.log(String.Format("Gmail: Checking {0}.", folderUrl));

            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(folderUrl);

            myReq.KeepAlive = false;
            // HTTP/1.0 without keep-alive, with a 180000 ms (three minute) timeout, opens a fresh
            // connection for each folder.
            myReq.ProtocolVersion = HttpVersion.Version10;
            myReq.Timeout = 180000;
            myReq.PreAuthenticate = true;

            // The header is built by hand, so the credentials go with the first request instead of
            // waiting for a 401 challenge; Encoding.ASCII turns any non-ASCII character into '?'.
            byte[] credentials = System.Text.Encoding.ASCII.GetBytes(string.Format("{0}:{1}", _userName, _password));
            myReq.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(credentials));

            Logger.log("Gmail: Getting Response...");
            WebResponse wResp = myReq.GetResponse();

            Logger.log("Gmail: Getting Stream...");

            Stream respStream = wResp.GetResponseStream();

            StreamReader reader = new StreamReader(respStream);

            // The whole body is read and the connection released before parsing, so malformed XML
            // fails only after the response is closed.
            string respData = reader.ReadToEnd();
            reader.Close();
            respStream.Close();
            wResp.Close();
            wResp = null;
            myReq = null;

            AtomFeed feed = AtomFeed.LoadXml(respData);

            foreach (AtomEntry entry in feed.Entries)
            {
                mailEntries.Add(entry);
            }

            Logger.log(String.Format("Gmail: Finished Checking {0}.", folderUrl));
        }

        /// <summary>
        /// Two managers are equal when user name and password match, and a manager of any other
        /// IMailManager type is unequal; anything that is not an IMailManager, null included,
        /// raises ArgumentException.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IMailManager)
            {
                if (obj is GmailManager)
                {
                    GmailManager mailObj = (GmailManager)obj;
                    if (mailObj._userName == _userName && mailObj._password == _password)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                throw new ArgumentException("Argument is object not a IMailManager");
            }
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal managers hash alike.
            return _userName.GetHashCode()+_password.GetHashCode();
        }
    }
}
