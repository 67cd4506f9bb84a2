using System;
using System.Text;
using System.Xml;
using GSN.Rules;
using Xunit;

namespace GSN.Tests
{
    public class RulesTests
    {
        public static string timeRule(TimeSpan from, TimeSpan to)
        {
            // Adding 1440 and taking the remainder wraps minutes into one day, and the cast drops
            // seconds: -30 minutes gives 23:30:00 and 1500 minutes gives 01:00:00.
            return "<Rule><Type>AllowedTimeRule</Type><From>" + TimeSpan.FromMinutes((int)(from.TotalMinutes + 1440) % 1440).ToString() +
                "</From><To>" + TimeSpan.FromMinutes((int)(to.TotalMinutes + 1440) % 1440).ToString() + "</To></Rule>";
        }

        static IRule[] load(string rules)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Rules>" + rules + "</Rules>");
            return RulesConfigManager.loadRules(doc.SelectNodes("Rules/Rule"));
        }

        [Fact]
        public void SavedRulesLoadBack()
        {
            string rules = timeRule(new TimeSpan(8, 0, 0), new TimeSpan(22, 0, 0)) +
                "<Rule><Type>AllowedSendersRule</Type><Sender>alice@example.com</Sender><Sender>bob@example.com</Sender></Rule>";
            StringBuilder saved = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            // Without this the writer prepends an XML declaration, and the exact string match
            // below fails.
            settings.OmitXmlDeclaration = true;
            using (XmlWriter w = XmlWriter.Create(saved, settings))
            {
                RulesConfigManager.saveRules(load(rules), w);
            }
            // This is an exact text match, so saveRules must keep the element order, the time
            // format and the sender order.
            Assert.Equal("<Rules>" + rules + "</Rules>", saved.ToString());
        }

        [Fact]
        public void AllowedTimeRuleHoldsInsideItsWindow()
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            TimeSpan hour = TimeSpan.FromHours(1);
            Assert.True(((IGenRule)load(timeRule(now - hour, now + hour))[0]).apply());
            Assert.False(((IGenRule)load(timeRule(now + hour, now + hour + hour))[0]).apply());
            // From an hour on to half an hour on: across midnight, all day but that half hour.
            Assert.True(((IGenRule)load(timeRule(now + hour, now + TimeSpan.FromMinutes(30)))[0]).apply());
        }
    }
}
