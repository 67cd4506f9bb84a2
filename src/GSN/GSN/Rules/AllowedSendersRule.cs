/*
 * A rule that accepts a message only if its sender matches a saved address list. load reads the
 * list from a Rule node's Sender children, and save writes it back in the same shape, with the
 * class name as Type. The list is edited through a configurator under the key "Senders".
 */
using System.Collections.Generic;
using GSN.Config;
using GSN.Mail.Messages;
using System.Xml;

namespace GSN.Rules
{
    class AllowedSendersRule : IMsgRule
    {
        // The Addresses of the Senders whose Messages we are allowed to send.
        private string[] senders = new string[0];

        public bool showConfigDialog(IConfigurator configurator)
        {
            // Display the Saved Senders.
            configurator.setItemStringArray(senders, "Senders");

            if (configurator.show())
            {
                // The list is replaced only if the dialog is confirmed; a cancel keeps the old
                // one.
                senders = configurator.getItemStringArray("Senders");
                return true;
            }
            return false;
        }

        public string getName()
        {
            return "Allowed Senders Rule";
        }

        public string getDescription()
        {
            return "Define whose Messages GSN may send as SMSes.";
        }

        public void load(XmlNode node)
        {
            List<string> list = new List<string>();
            // Matches only direct Sender children of the given node.
            foreach (XmlNode senderNode in node.SelectNodes("Sender"))
            {
                list.Add(senderNode.InnerText);
            }
            senders = list.ToArray();
        }

        public void save(XmlWriter w)
        {
            w.WriteStartElement("Rule");
            w.WriteElementString("Type", GetType().Name);
            foreach (string sender in senders)
            {
                w.WriteElementString("Sender", sender);
            }
            w.WriteEndElement();
        }

        public bool apply(Message msg)
        {
            Logger.log("AllowedSendersRule: Applying : From: {0}", msg.from);

            foreach (string sender in senders)
            {
                if (msg.from != null && msg.from.ToLower().Contains(sender.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        public string getConfiguratorTypeName()
        {
            return "GSNConf.Rules.AllowedSendersRuleConfigurator";
        }
    }
}
