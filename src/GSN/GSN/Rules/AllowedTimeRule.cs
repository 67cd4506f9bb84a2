/*
 * A generic rule that permits sending only inside a daily time window. The window is held as two
 * nullable TimeSpans, set either by load from the From and To XML elements or through the
 * configuration dialog, and written back by save. apply returns false while either bound is unset.
 * Otherwise it compares the current time with the window anchored to today, and handles windows
 * that cross midnight when To is earlier than From.
 */
using System;
using GSN.Config;
using GSN.Mail.Messages;
using System.Xml;

namespace GSN.Rules
{
    class AllowedTimeRule : IGenRule
    {
        // Variables to Store the From and To Times we are allowed.
        private TimeSpan? fromTime = null;
        /// <summary>
        /// Both times stay null until load or a confirmed dialog sets them, and apply refuses while
        /// either is null.
        /// </summary>
        private TimeSpan? toTime = null;

        public bool showConfigDialog(IConfigurator configurator)
        {
            // Display the Saved Times.
            if (fromTime != null)
            {
                configurator.setItemString(fromTime.Value.ToString(), "From");
            }
            if (toTime != null)
            {
                configurator.setItemString(toTime.Value.ToString(), "To");
            }

            // The configurator is prefilled with the current values; only a confirmed dialog
            // replaces them, and TimeSpan.Parse throws FormatException on invalid text.
            if (configurator.show())
            {
                fromTime = TimeSpan.Parse(configurator.getItemString("From"));
                toTime = TimeSpan.Parse(configurator.getItemString("To"));
                return true;
            }
            return false;
        }

        public string getName()
        {
            return "Allowed Time Rule";
        }

        public string getDescription()
        {
            return "Define when to allow GSN to send SMSes.";
        }

        public void load(XmlNode node)
        {
            XmlNode fromTimeNode = node.SelectSingleNode("From");
            XmlNode toTimeNode = node.SelectSingleNode("To");
            if (fromTimeNode == null || toTimeNode == null)
            {
                // Both elements are required, and their text must be TimeSpan-parsable.
                throw new Exception("Error Loading Rule Xml");
            }

            fromTime = TimeSpan.Parse(fromTimeNode.InnerText);
            toTime = TimeSpan.Parse(toTimeNode.InnerText);
        }

        public void save(XmlWriter w)
        {
            w.WriteStartElement("Rule");
            w.WriteElementString("Type", GetType().Name);
            // Requires both times to be set, since .Value throws InvalidOperationException on a
            // null TimeSpan.
            w.WriteElementString("From", fromTime.Value.ToString());
            w.WriteElementString("To", toTime.Value.ToString());
            w.WriteEndElement();
        }

        public bool apply()
        {
            if (fromTime == null || toTime == null)
            {
                return false;
            }

            Logger.log("AllowedTimeRule: Applying : From: {0} To: {1}", fromTime, toTime);

            // Build DateTime vars from Date and Time.
            DateTime now = DateTime.Now;
            // Subtracting the time of day gives midnight of the current date.
            DateTime today = now - now.TimeOfDay;
            DateTime fromTimeDt = today + fromTime.Value;
            DateTime toTimeDt = today + toTime.Value;

            Logger.log("AllowedTimeRule: FromTime: {0} ToTime: {1} Now: {2}", fromTimeDt.ToString(), toTimeDt.ToString(), now.ToString());

            // Check Regular Time. e.g. From 8:00 To 16:00
            if (fromTimeDt <= now)
            {
                // From 08:00 to 16:00 at 12:00: the start has passed, no day shift applies, and
                // 12:00 <= 16:00 gives true. From 20:00 to 09:30 at 22:00: the end moves to 09:30
                // tomorrow, so the result is true.
                if (toTime < fromTime)
                {
                    //	e.g. From 20:00 to 09:30
                    toTimeDt = toTimeDt.AddDays(1);
                }

                if (now <= toTimeDt)
                {
                    return true;
                }
            }
            // Check Time that goes across midnight.
            else
            {
                //	e.g. From 20:00 to 09:30
                if (toTime < fromTime)
                {
                    // From 20:00 to 09:30 at 07:00: the start becomes 20:00 yesterday, and 07:00
                    // <= 09:30 today gives true. At 12:00 the end check fails and the result is
                    // false.
                    fromTimeDt = fromTimeDt.AddDays(-1);

                    if (fromTimeDt <= now && now <= toTimeDt)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public string getConfiguratorTypeName()
        {
            // Names the type that shows this rule's configuration dialog.
            return "GSNConf.Rules.AllowedTimeRuleConfigurator";
        }
    }
}
