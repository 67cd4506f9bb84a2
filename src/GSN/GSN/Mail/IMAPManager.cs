/*
 * Fetches messages over IMAP: each getData call connects a new client, logs in with the stored
 * credentials, peeks at the messages and disconnects before returning them.
 */
using GSN.Mail.Messages;

namespace GSN.Mail
{
	class IMAPManager : IMailManager
	{
		#region IMailManager Members
		public IMAPManager(string username, string password, string server, int port)
		{
			_username = username;
			_password = password;
			_server = server;
			_port = port;
		}

		public Message[] getData()
		{
			IMAPClient c = new IMAPClient();
			c.connect(_server, _port);
			c.login(_username, _password);
			Message[] msgs = c.peek();
			c.disconnect();
			return msgs;
		}
		#endregion

		private string _username;
		private string _password;
		private string _server;
		/// <summary>
		/// Starts at -1, but the constructor always overwrites it.
		/// </summary>
		private int _port=-1;
	}
}
