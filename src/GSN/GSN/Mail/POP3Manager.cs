/*
 * Fetches messages over POP3 and gives the manager value equality on its connection settings.
 * getData connects, logs in, peeks and disconnects on each call, and the last result also stays in
 * a field. Equals and GetHashCode compare username, password, server and port, so a manager
 * rebuilt from configuration can be matched against the current one.
 */
using System;

using GSN.Mail.Messages;

namespace GSN.Mail
{
	class POP3Manager : IMailManager
	{
		#region IMailManager Members
        public POP3Manager(string username, string password, string server, int port)
        {
            _username = username;
            _password = password;
            _server = server;
            _port = port;
        }

        public Message[] getData()
		{
            POP3Client c = new POP3Client();
            c.connect(_server, _port);
            c.login(_username, _password);
            msgs = c.peek();
            c.disconnect();            
            return msgs;
        }

        /// <summary>
        /// A non-IMailManager argument throws ArgumentException; another IMailManager type, or a
        /// POP3Manager with any differing field, returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is IMailManager)
            {
                if (obj is POP3Manager)
                {
                    POP3Manager other = (POP3Manager)obj;
                    if (other._username == _username && other._password == _password && other._server == _server && other._port == _port)
                        return true;
                }
                else
                    return false;
            }
            else
                throw new ArgumentException("Argument is object not a IMailManager");
            return false;
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the same four fields that Equals compares, so equal managers get
            // equal hashes.
            return _username.GetHashCode() + _password.GetHashCode() + _server.GetHashCode() + _port.GetHashCode();
        }
		#endregion
		
		private string _username;
		private string _password;
		private string _server;
        private Message[] msgs;
		private int _port=-1;
	}
}
