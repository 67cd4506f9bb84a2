using System;
using System.Collections.Generic;
using System.Text;
using GSN.Mail.Messages;

namespace GSN.Mail
{
    /// <summary>
    /// POP3 Client: reads the Messages of a Mailbox and leaves them there.
    /// </summary>
    class POP3Client : MailClient
    {
        public void connect(string server, int port)
        {
            check(open(server, port));
            writeLine("CAPA");
            bool stls = false;
            if (readLine().StartsWith("+OK"))
            {
                string line;
                while ((line = readLine()) != ".")
                    stls |= line == "STLS";
            }
            if (stls)
            {
                command("STLS");
                startTls(server);
            }
        }

        public void login(string username, string password)
        {
            command("USER " + username);
            command("PASS " + password);
        }

        public Message[] peek()
        {
            int count = int.Parse(command("STAT").Split(' ')[1]);
            List<Message> msgs = new List<Message>();
            for (int i = 1; i <= count; i++)
            {
                command("RETR " + i);
                StringBuilder text = new StringBuilder();
                string line;
                while ((line = readLine()) != ".")
                {
                    // Lines starting with a dot are dot-stuffed.
                    text.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                }
                msgs.Add(new Message(new RawMessageBuilder(text.ToString())));
            }
            return msgs.ToArray();
        }

        public void disconnect()
        {
            command("QUIT");
            close();
        }

        private string command(string cmd)
        {
            writeLine(cmd);
            return check(readLine());
        }

        private static string check(string response)
        {
            if (!response.StartsWith("+OK"))
            {
                throw new Exception("POP3 Error: " + response);
            }
            return response;
        }
    }
}
