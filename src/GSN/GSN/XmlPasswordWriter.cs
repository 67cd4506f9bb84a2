/*
 * Wraps an XmlWriter for IConfigurable.save. Plain elements pass through unchanged, while password
 * elements are encrypted with CryptUtils only when the writer was built with encrypted true.
 */
using System.Xml;

namespace GSN.Config
{
    public class XmlPasswordWriter
    {
        private bool _encrypted; // Should Passwords be Encrypted.
        private XmlWriter _writer; // The Xml Writer we are associated with.

        public XmlPasswordWriter(XmlWriter writer, bool encrypted)
        {
            _writer = writer;
            _encrypted = encrypted;
        }

        public void WriteElementString(string localName, string value)
        {
            _writer.WriteElementString(localName, value);
        }

        public void WritePasswordElementString(string localName, string value)
        {
            if (_encrypted)
            {
                // This gives Base64 text that GSNConfig.getConfigPasswordItem can decrypt.
                value = CryptUtils.encrypt(value);
            }
            _writer.WriteElementString(localName, value);
        }
    }
}
