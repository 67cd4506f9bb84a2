/*
 * Fills a Message from an Atom feed entry: set copies the author as "Name <Email>", the title as
 * subject, the entry id as messageId and the summary as body.
 */
using System;

using Atom.Core;

namespace GSN.Mail.Messages
{
	class GmailMessageBuilder : IMessageBuilder
	{
		public GmailMessageBuilder(AtomEntry entry)
		{
			this.entry = entry;
		}
		#region IMessageBuilder Members

		public void set(Message msg)
		{
			msg.from = String.Format("{0} <{1}>", entry.Author.Name, entry.Author.Email);
			msg.subject = entry.Title.Content;
			msg.messageId = entry.Id.ToString();
			msg.body = entry.Summary.Content;
		}

		#endregion

		private AtomEntry entry;
	}
}
