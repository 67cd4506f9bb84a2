/*
 * Turns the configured SMS provider number into a ready ISMSSender. If the provider setting is
 * missing, it falls back to an ICQ sender built from the ICQ UIN and password items. Otherwise it
 * constructs the sender for the provider and loads it from the provider configuration node.
 * getSenderType maps a sender back to its enum value by class name.
 */
using GSN.Config;

namespace GSN.Senders
{
    public class SMSSenderFactory
    {
        /// <summary>
        /// These numeric values are the integers stored in configuration.
        /// </summary>
        public enum SmsProviders
        {
            None = -1,
            ICQ = 0,
            Skype = 1,
            ForeverSMS = 2,
            Magtifun = 3
        };

        public static ISMSSender getSMSSender()
        {
            SmsProviders sender = SmsProviders.None;
            try
            {
                sender = (SmsProviders)GSNConfig.getConfigItemInt(GSNConfig.GSN_CONFIG_SMS_PROVIDER);
            }
            catch (ConfigException)
            {
                // This fallback passes its settings through the constructor instead of load.
                return new ICQSMSSender(GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_ICQ_UIN), GSNConfig.getConfigPasswordItem(GSNConfig.GSN_CONFIG_ICQ_PASSWORD));
            }

            ISMSSender ret = null;

            // ForeverSMS, None and any unlisted integer leave ret null, and the caller receives
            // null.
            switch (sender)
            {
                case SmsProviders.ICQ:
                    ret = new ICQSMSSender();
                    break;
                case SmsProviders.Skype:
                    ret = new SkypeSMSSender();
                    break;
                case SmsProviders.Magtifun:
                    ret = new MagtifunSender();
                    break;
            }

            // Load Sender from Configuration Node.
            if (ret != null)
            {
                ret.load(GSNConfig.getSmsProviderNode());
            }

            return ret;
        }

        public static SmsProviders getSenderType(ISMSSender sender)
        {
            // Matching is by simple class name, so a renamed class would map to None.
            switch (sender.GetType().Name)
            {
                case "ICQSMSSender":
                    return SmsProviders.ICQ;
                case "SkypeSMSSender":
                    return SmsProviders.Skype;
                case "MagtifunSender":
                    return SmsProviders.Magtifun;
                default:
                    return SmsProviders.None;
            }
        }
    }
}
