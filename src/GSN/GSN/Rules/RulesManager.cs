/*
 * Loads rule objects from configuration XML and applies them in two stages. loadRules creates each
 * rule from its type name and lets the rule read its own node. RulesManager reloads the rules on
 * every applyGenRules call, checks the general rules, and keeps the set for applyMsgRules, which
 * checks each message. Both stages stop at the first rule that fails.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GSN.Config;
using GSN.Mail.Messages;

namespace GSN.Rules
{
    public class RulesConfigManager
    {
        public static IRule[] getAllRules()
        {
            IRule[] rules = {
                                new AllowedTimeRule(),
                                new AllowedSendersRule(),
                            };
            return rules;
        }

        public static IRule[] loadRules(XmlNodeList rulesNodes)
        {
            // Returns null, not an empty array, for a missing or empty node list; callers treat
            // null as no rules, so everything passes.
            if (rulesNodes == null || rulesNodes.Count == 0)
                return null;
            List<IRule> rules = new List<IRule>(rulesNodes.Count);
            foreach (XmlNode n in rulesNodes)
            {
                XmlNode typeNode = n.SelectSingleNode("Type");
                if (typeNode != null)
                {
                    // The Type element's text gets the prefix GSN.Rules., so for example
                    // AllowedTimeRule resolves to GSN.Rules.AllowedTimeRule; nodes without a Type
                    // element are skipped.
                    IRule r = (IRule)System.Activator.CreateInstance(Type.GetType("GSN.Rules." + typeNode.InnerText));
                    r.load(n);
                    rules.Add(r);
                }
            }
            return rules.ToArray();
        }

        public static void saveRules(IRule[] rules, XmlWriter writer)
        {
            if (rules == null) return;
            writer.WriteStartElement("Rules");
            foreach(IRule r in rules)
            {
                r.save(writer);
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Applies the Rules of the Configuration: loaded afresh at each applyGenRules().
    /// </summary>
    class RulesManager
    {
        private IRule[] rules;

        public bool applyGenRules()
        {
            rules = RulesConfigManager.loadRules(GSNConfig.getRulesNodes());
            if (rules == null)
                return true;
            foreach (IRule r in rules)
            {
                if (r is IGenRule && !((IGenRule)r).apply())
                    return false;
            }
            return true;
        }

        public bool applyMsgRules(Message msg)
        {
            // Uses the rules loaded by the last applyGenRules; before any such call, rules is null
            // and every message passes.
            if (rules == null)
                return true;
            foreach (IRule r in rules)
            {
                if (r is IMsgRule && !((IMsgRule)r).apply(msg))
                    return false;
            }
            return true;
        }
    }
}
