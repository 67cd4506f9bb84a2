/*
 * Chooses and builds the mail reader from the configured provider number, passing it the username
 * and decrypted password, plus server and port for POP3 or IMAP.
 */
namespace GSN.Mail
{
    class MailManagerFactory
    {
        public enum MailProviders
        {
            Gmail = 0,
            POP3 = 1,
            IMAP = 2
        };

        public static IMailManager getMailManager()
        {
            // With no Provider item, "0" selects Gmail. The cast is not range-checked, so any
            // value other than 0 or 1, such as 5, falls through to IMAP.
            MailProviders provider = (MailProviders)int.Parse(GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_MAIL_PROVIDER, "0"));
            string username = GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_MAIL_USERNAME);
            string password = GSNConfig.getConfigPasswordItem(GSNConfig.GSN_CONFIG_MAIL_PASSWORD);
            if (provider == MailProviders.Gmail)
            {
                return new GmailManager(username, password);
            }

            // Read only after the Gmail case returns, so a Gmail configuration needs no Server or
            // Port.
            string server = GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_MAIL_SERVER);
            int port = GSNConfig.getConfigItemInt(GSNConfig.GSN_CONFIG_MAIL_PORT);
            if (provider == MailProviders.POP3)
            {
                return new POP3Manager(username, password, server, port);
            }
            return new IMAPManager(username, password, server, port);
        }
    }
}
