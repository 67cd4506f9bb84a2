/*
 * Wraps an XmlNode together with a flag that decides whether EncryptedInnerText goes through
 * CryptUtils. SelectSingleNode returns wrappers carrying the same flag, so children of an
 * encrypted section are handled as encrypted too. InnerText always reads and writes the raw text.
 */
using System.Xml;

namespace GSN.Config
{
    public class XmlPasswordNode
    {
        private bool _encrypted; // Should this Node be Encrypted.
        private XmlNode _node; // The Xml Node we are associated with.

        public XmlPasswordNode(XmlNode node, bool encrypted)
        {
            _node = node;
            _encrypted = encrypted;
        }

        public XmlPasswordNode SelectSingleNode(string xpath)
        {
            XmlNode selected = _node.SelectSingleNode(xpath);
            if (selected == null)
            {
                // Returns null when nothing matches, like XmlNode.SelectSingleNode.
                return null;
            }
            return new XmlPasswordNode(selected, _encrypted);
        }

        public string InnerText
        {
            get
            {
                return _node.InnerText;
            }

            set
            {
                _node.InnerText = value;
            }
        }

        /// <summary>
        /// With the flag off, this behaves exactly like InnerText; with it on, reads decrypt and
        /// writes encrypt.
        /// </summary>
        public string EncryptedInnerText
        {
            get
            {
                string ret = _node.InnerText;
                if(_encrypted)
                {
                    ret = CryptUtils.decrypt(ret);
                }
                return ret;
            }

            set
            {
                string srcData = value;
                if(_encrypted)
                {
                    srcData = CryptUtils.encrypt(srcData);
                }
                _node.InnerText = srcData;
            }
        }
    }
}
