/*
 * A builder fills in a mail's fields when the message is constructed. send takes the recipient and
 * the SMS text from labelled fields in the body and hands them to an SMS sender. If either field
 * is missing, the mail is logged and skipped.
 */
using GSN.Senders;

namespace GSN.Mail.Messages
{
    /// <summary>
    /// A Mail Message; its Body holds the Recipient and the Text of the SMS.
    /// </summary>
    public class Message
    {
        public string from;
        public string subject;
        public string messageId;
        public string body;

        public Message(IMessageBuilder builder)
        {
            // The fields are set by the builder before the constructor returns, so they are filled
            // before send can run.
            builder.set(this);
        }

        public void send(ISMSSender sender)
        {
            string recipient = MsgFieldParser.parseField(body, "Recipient:");
            string text = MsgFieldParser.parseField(body, "Text:");
            if (recipient == null || text == null)
            {
                Logger.log("Message {0} has no Recipient or Text - Not Sent.", messageId);
                return;
            }
            Logger.log("Sending Message {0} to {1}.", messageId, recipient);
            sender.send(recipient, text);
        }
    }
}
