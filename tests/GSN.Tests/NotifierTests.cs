using System;
using System.IO;
using Xunit;

namespace GSN.Tests
{
    public class NotifierTests
    {
        [Fact]
        public void SendsTheSmsOfEachNewMailOnce()
        {
            TestEnv.writeConfig(TestEnv.Gmail + TestEnv.Skype);
            Notifier notifier = new Notifier();
            TestEnv.printed();
            notifier.notifyNewMessages();
            Assert.Equal("Skype SMS to +995555123456: Meeting at five\nSkype SMS to +995555654321: Server down\n", TestEnv.printed());
            notifier.notifyNewMessages();
            Assert.Equal("", TestEnv.printed());
        }

        [Fact]
        public void FollowsTheRulesOfTheConfiguration()
        {
            TimeSpan now = DateTime.Now.TimeOfDay;
            TestEnv.writeConfig(TestEnv.Gmail + TestEnv.Skype, RulesTests.timeRule(now.Add(TimeSpan.FromHours(1)), now.Add(TimeSpan.FromHours(2))));
            Notifier notifier = new Notifier();
            TestEnv.printed();
            notifier.notifyNewMessages();
            Assert.Equal("", TestEnv.printed());

            TestEnv.writeConfig(TestEnv.Gmail + TestEnv.Skype, "<Rule><Type>AllowedSendersRule</Type><Sender>ALICE@example.com</Sender></Rule>");
            notifier.notifyNewMessages();
            Assert.Equal("Skype SMS to +995555123456: Meeting at five\n", TestEnv.printed());
        }

        [Fact]
        public void ErrorsAreLoggedAsTheyAre()
        {
            Logger.GSN_LOG_FILENAME = Path.Combine(Path.GetTempPath(), "GSN.Tests.log");
            Logger.switchOn();
            Utils.processError(new Exception("Magtifun Send Failed: {error}"));
            Logger.switchOff();
            Assert.Contains("Message: Magtifun Send Failed: {error}\r\n", File.ReadAllText(Logger.GSN_LOG_FILENAME));
        }
    }
}
