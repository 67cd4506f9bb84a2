/*
 * Settings live in an XML file beside the executable and are reached by XPath. Since each call
 * parses the file anew, an edit to the file shows up on the next read, and nothing is cached
 * between calls. A required item that is absent raises ConfigException, and the two-argument
 * getConfigItem gives a default instead. Passwords are stored as Base64 ciphertext and decoded
 * through CryptUtils.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using GSN.Config;

namespace GSN
{
    /// <summary>
    /// Reads GSN's Configuration File (written by GSNConf), afresh on every call.
    /// </summary>
    static class GSNConfig
    {
        /// <summary>
        /// Computed once, when the type is first used; a program run from C:\GSN reads
        /// C:\GSN\GSN.xml. It is a static field, not a const, so code can point later reads at
        /// another file.
        /// </summary>
        public static string GSN_CONFIG_FILENAME = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "GSN.xml");

        /// <summary>
        /// These XPaths are taken from the document root; an element that is present but empty
        /// reads as "".
        /// </summary>
        public const string GSN_CONFIG_INTERVAL = "GSN/Settings/Interval";
        public const string GSN_CONFIG_LOG = "GSN/Settings/Log";
        public const string GSN_CONFIG_AUTO_VERSION_CHECK = "GSN/Settings/AutoVersionCheck";
        public const string GSN_CONFIG_VERSION_URL = "GSN/Settings/VersionUrl";
        public const string GSN_CONFIG_MAIL_PROVIDER = "GSN/Settings/Mail/Provider";
        public const string GSN_CONFIG_MAIL_USERNAME = "GSN/Settings/Mail/Username";
        public const string GSN_CONFIG_MAIL_PASSWORD = "GSN/Settings/Mail/Password";
        public const string GSN_CONFIG_MAIL_SERVER = "GSN/Settings/Mail/Server";
        public const string GSN_CONFIG_MAIL_PORT = "GSN/Settings/Mail/Port";
        public const string GSN_CONFIG_MAIL_FEED = "GSN/Settings/Mail/Feed";
        public const string GSN_CONFIG_MAIL_LABELS = "GSN/Settings/Mail/Labels";
        public const string GSN_CONFIG_SMS_PROVIDER = "GSN/Settings/SmsProvider/Type";
        public const string GSN_CONFIG_ICQ_UIN = "GSN/Settings/ICQ/UIN";
        public const string GSN_CONFIG_ICQ_PASSWORD = "GSN/Settings/ICQ/Password";
        /// <summary>
        /// Kept private because only getSmsProviderNode and getRulesNodes read these paths.
        /// </summary>
        private const string GSN_CONFIG_SMS_PROVIDER_NODE = "GSN/Settings/SmsProvider";
        private const string GSN_CONFIG_RULES = "GSN/Rules/Rule";

        private static XmlDocument load()
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(GSN_CONFIG_FILENAME);
            }
            catch (Exception e)
            {
                // A missing file, a denied access and malformed XML all end up here as the same
                // NoConfigException, carrying the original message.
                throw new NoConfigException("Cannot read the configuration " + GSN_CONFIG_FILENAME + ": " + e.Message);
            }
            return doc;
        }

        private static XmlNode getNode(string xpath)
        {
            XmlNode node = load().SelectSingleNode(xpath);
            if (node == null)
            {
                throw new ConfigException("Configuration item " + xpath + " is missing.");
            }
            return node;
        }

        /// <summary>
        /// Only checks that the file can be parsed, throwing NoConfigException if not; no item is
        /// looked up.
        /// </summary>
        public static void verify()
        {
            load();
        }

        public static string getConfigItem(string xpath)
        {
            return getNode(xpath).InnerText;
        }

        public static string getConfigItem(string xpath, string defaultValue)
        {
            // The default is used only when the element is absent; an unreadable file still throws
            // NoConfigException.
            XmlNode node = load().SelectSingleNode(xpath);
            return node == null ? defaultValue : node.InnerText;
        }

        public static int getConfigItemInt(string xpath)
        {
            // The text "993" gives 993; non-numeric text throws FormatException, and text beyond
            // the Int32 range throws OverflowException.
            return int.Parse(getConfigItem(xpath));
        }

        public static string getConfigPasswordItem(string xpath)
        {
            // The stored text must be Base64 as written by CryptUtils.encrypt, or FormatException
            // is thrown.
            return CryptUtils.decrypt(getConfigItem(xpath));
        }

        public static XmlPasswordNode getSmsProviderNode()
        {
            return new XmlPasswordNode(getNode(GSN_CONFIG_SMS_PROVIDER_NODE), true);
        }

        public static XmlNodeList getRulesNodes()
        {
            // With no Rule elements this is an empty list, not an exception.
            return load().SelectNodes(GSN_CONFIG_RULES);
        }
    }
}
