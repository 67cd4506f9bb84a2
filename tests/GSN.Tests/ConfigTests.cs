using System;
using System.IO;
using System.Xml;
using GSN.Config;
using GSN.Senders;
using GSN.VersionCheck;
using Xunit;

namespace GSN.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void PasswordsAreWrittenEncryptedAndReadBack()
        {
            TestEnv.writeConfig("");
            using (XmlWriter w = XmlWriter.Create(GSNConfig.GSN_CONFIG_FILENAME))
            {
                XmlPasswordWriter pw = new XmlPasswordWriter(w, true);
                w.WriteStartElement("GSN");
                w.WriteStartElement("Settings");
                w.WriteStartElement("ICQ");
                pw.WritePasswordElementString("Password", "s3cret");
                w.WriteEndElement();
                w.WriteStartElement("SmsProvider");
                new ICQSMSSender("12345", "s3cret").save(pw);
            }
            Assert.DoesNotContain("s3cret", File.ReadAllText(GSNConfig.GSN_CONFIG_FILENAME));
            Assert.Equal("s3cret", GSNConfig.getConfigPasswordItem(GSNConfig.GSN_CONFIG_ICQ_PASSWORD));
            Assert.Equal("s3cret", GSNConfig.getSmsProviderNode().SelectSingleNode("Password").EncryptedInnerText);
        }

        [Fact]
        public void MissingFileOrItemThrows()
        {
            TestEnv.writeConfig("");
            Assert.Throws<ConfigException>(() => GSNConfig.getConfigItem(GSNConfig.GSN_CONFIG_INTERVAL));
            GSNConfig.GSN_CONFIG_FILENAME = "/nonexistent/GSN.xml";
            Assert.Throws<NoConfigException>(() => GSNConfig.verify());
        }

        class RecordingDisplay : IVersionCheckDisplay
        {
            public string shown;
            public void displayNoUpdate() { shown = "no update"; }
            public void displayException(Exception ex) { shown = ex.GetType().Name; }
        }

        [Fact]
        public void VersionCheckAnswersFromTheVersionPage()
        {
            RecordingDisplay display = new RecordingDisplay();
            TestEnv.writeConfig("<VersionUrl>" + TestEnv.Url + "version</VersionUrl>");
            VersionChecker.check(display);
            Assert.Equal("no update", display.shown);

            TestEnv.writeConfig("<VersionUrl>http://127.0.0.1:1/version</VersionUrl>");
            VersionChecker.check(display);
            Assert.Equal("WebException", display.shown);
        }
    }
}
