using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GSN.Mail.Messages;

namespace GSN.Mail
{
    /// <summary>
    /// IMAP Client: reads the Unseen Messages of the Inbox and leaves them Unseen.
    /// </summary>
    class IMAPClient : MailClient
    {
        private int tag = 0;

        public void connect(string server, int port)
        {
            string greeting = open(server, port);
            if (!greeting.StartsWith("* OK"))
            {
                throw new Exception("IMAP Error: " + greeting);
            }
            if (command("CAPABILITY", null).Exists(line => line.Contains(" STARTTLS")))
            {
                command("STARTTLS", null);
                startTls(server);
            }
        }

        public void login(string username, string password)
        {
            command("LOGIN " + quote(username) + " " + quote(password), null);
        }

        public Message[] peek()
        {
            command("SELECT INBOX", null);
            List<Message> msgs = new List<Message>();
            foreach (string line in command("SEARCH UNSEEN", null))
            {
                if (!line.StartsWith("* SEARCH"))
                    continue;
                foreach (string id in line.Substring(8).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    List<string> literals = new List<string>();
                    command("FETCH " + id + " BODY.PEEK[]", literals);
                    msgs.Add(new Message(new RawMessageBuilder(literals[0])));
                }
            }
            return msgs.ToArray();
        }

        public void disconnect()
        {
            command("LOGOUT", null);
            close();
        }

        /// <summary>
        /// Sends a Tagged Command; returns the Untagged Response Lines, and adds the Literals to literals.
        /// </summary>
        private List<string> command(string cmd, List<string> literals)
        {
            string t = "A" + (++tag) + " ";
            writeLine(t + cmd);
            List<string> lines = new List<string>();
            string line;
            while (!(line = readLine()).StartsWith(t))
            {
                lines.Add(line);
                Match literal = Regex.Match(line, @"\{(\d+)\}$");
                if (literal.Success)
                {
                    string data = readBytes(int.Parse(literal.Groups[1].Value));
                    if (literals != null)
                        literals.Add(data);
                }
            }
            if (!line.StartsWith(t + "OK"))
            {
                throw new Exception("IMAP Error: " + line);
            }
            return lines;
        }

        private static string quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
