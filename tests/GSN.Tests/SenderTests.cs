/*
 * Checks that SMSSenderFactory builds the sender chosen by the provider type in the config, that
 * each sender delivers a message through the local services TestEnv starts, and that a bad
 * password or number makes a sender throw. Each test writes a fresh config with
 * TestEnv.writeConfig and then asks the factory, so the tests rely on the factory reading the file
 * when it is called.
 */
using System;
using System.Net;
using GSN.Config;
using GSN.Senders;
using Xunit;

namespace GSN.Tests
{
    public class SenderTests
    {
        const string Icq = "<Server>127.0.0.1</Server><Port>18080</Port>";
        const string Magtifun = "<Server>127.0.0.1:18080</Server>";

        static ISMSSender sender(int type, string password, string server)
        {
            // The password is encrypted before it is written, while the server fragment is
            // inserted as it is, so Skype's empty string adds no server elements.
            TestEnv.writeConfig("<SmsProvider><Type>" + type + "</Type><Username>gsn</Username><Password>" + CryptUtils.encrypt(password) +
                "</Password>" + server + "</SmsProvider>");
            return SMSSenderFactory.getSMSSender();
        }

        [Theory]
        [InlineData(0, Icq, "ICQ")]
        [InlineData(1, "", "Skype")]
        [InlineData(3, Magtifun, "Magtifun")]
        public void EachSenderSendsThroughItsStandIn(int type, string server, string name)
        {
            ISMSSender s = sender(type, "secret", server);
            Assert.StartsWith(name, s.ToString());
            // Drains earlier output so the final assertion sees only what this send printed.
            TestEnv.printed();
            s.start();
            s.send("+995555123456", "Hello there");
            s.stop();
            Assert.Equal(name + " SMS to +995555123456: Hello there\n", TestEnv.printed());
        }

        [Fact]
        public void SendersFailOnAWrongPasswordOrNumber()
        {
            Assert.StartsWith("ICQ Login Failed", Assert.ThrowsAny<Exception>(() => sender(0, "wrong", Icq).start()).Message);
            // Magtifun's failure shows up as a WebException from start, while ICQ's is checked
            // only by its message prefix.
            Assert.Throws<WebException>(() => sender(3, "wrong", Magtifun).start());
            ISMSSender skype = sender(1, "", "");
            // Skype starts without credentials, and the bad number fails only when send is called.
            skype.start();
            Assert.StartsWith("Skype Send Failed", Assert.ThrowsAny<Exception>(() => skype.send("555-123", "Hello")).Message);
        }

        [Fact]
        public void WithoutSmsProviderTheIcqItemsGiveAnIcqSender()
        {
            TestEnv.writeConfig("<ICQ><UIN>gsn</UIN><Password>" + TestEnv.Password + "</Password></ICQ>");
            // Assert.Equal goes through ICQSMSSender's equality, and TestEnv.Password decrypts to
            // the same "secret" passed here.
            Assert.Equal(new ICQSMSSender("gsn", "secret"), SMSSenderFactory.getSMSSender());
        }
    }
}
