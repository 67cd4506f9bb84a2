using System.Text.RegularExpressions;

namespace GSN.Mail.Messages
{
	/// <summary>
	/// Builds a Message from a Mail's raw Text (Headers, a blank Line, the Body).
	/// </summary>
	class RawMessageBuilder : IMessageBuilder
	{
		public RawMessageBuilder(string text)
		{
			this.text = text;
		}
		#region IMessageBuilder Members

		public void set(Message msg)
		{
			int idx = text.IndexOf("\r\n\r\n");
			string headers = idx < 0 ? text : text.Substring(0, idx);
			msg.from = header(headers, "From");
			msg.subject = header(headers, "Subject");
			msg.messageId = header(headers, "Message-ID");
			msg.body = idx < 0 ? "" : text.Substring(idx + 4);
		}

		#endregion

		private static string header(string headers, string name)
		{
			Match m = Regex.Match(headers, "^" + name + @":[ \t]*([^\r\n]*)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value : null;
		}

		private string text;
	}
}
