using GSN.Config;

namespace GSN.Senders
{
    /// <summary>
    /// Interface for all Instant Messaging (IM) Senders.
    /// </summary>
    public interface ISMSSender : IConfigurable
    {
        /// <summary>
        /// start must run before send; the Skype sender's send uses the client attached in start.
        /// </summary>
        void start();
        void stop();
        void send(string recipient, string text);

        void load(XmlPasswordNode node);
        void save(XmlPasswordWriter w);
    }
}
