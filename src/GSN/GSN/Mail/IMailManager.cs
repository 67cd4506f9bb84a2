/*
 * Contract for a mail source that returns its current messages.
 */
using GSN.Mail.Messages;

namespace GSN.Mail
{
    interface IMailManager
    {
        Message[] getData();
    }
}
