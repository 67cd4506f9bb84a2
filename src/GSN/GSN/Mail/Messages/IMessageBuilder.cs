/// <summary>
/// Namespace to encapsulate Message Objects.
/// </summary>
namespace GSN.Mail.Messages
{
    /// <summary>
    /// GmailManager passes a GmailMessageBuilder wrapping an Atom entry to the Message constructor.
    /// </summary>
    public interface IMessageBuilder
    {
        void set(Message msg);
    }
}
