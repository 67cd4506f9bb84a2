using System;
using GSN.Mail;
using GSN.Mail.Messages;
using GSN.Senders;
using Xunit;

namespace GSN.Tests
{
    public class MailTests : IClassFixture<Dovecot>
    {
        private Dovecot dovecot;

        public MailTests(Dovecot dovecot)
        {
            this.dovecot = dovecot;
        }

        Message[] read(int provider, int port)
        {
            TestEnv.writeConfig("<Mail><Provider>" + provider + "</Provider><Username>gsn</Username><Password>" + TestEnv.Password +
                "</Password><Server>localhost</Server><Port>" + port + "</Port></Mail>");
            Message[] msgs = MailManagerFactory.getMailManager().getData();
            Assert.Contains(", TLS,", dovecot.lastLogin());
            return msgs;
        }

        static void assertSeeded(Message[] msgs)
        {
            Message m = Assert.Single(msgs);
            Assert.Equal("Alice <alice@example.com>", m.from);
            Assert.Equal("SMS", m.subject);
            Assert.Equal("<1@example.com>", m.messageId);
            Assert.Equal("Recipient: +995555123456\r\nText: Hello\r\n", m.body);
        }

        [Fact]
        public void GmailReadsTheInboxAndLabelsOfTheFeed()
        {
            TestEnv.writeConfig(TestEnv.Gmail);
            Message[] msgs = MailManagerFactory.getMailManager().getData();
            Assert.Equal(new string[] { "Alice <alice@example.com>", "Carol <carol@example.com>", "Bob <bob@example.com>", "Dave <dave@example.com>" },
                Array.ConvertAll(msgs, m => m.from));
            Assert.Equal("Server down", msgs[2].subject);
            Assert.Equal("tag:gmail.google.com,2004:2001", msgs[2].messageId);
            Assert.Equal("Recipient: +995555654321\r\nText: Server down\r\n", msgs[2].body);

            Exception e = Assert.ThrowsAny<Exception>(() => new GmailManager("gsn", "wrong").getData());
            Assert.Contains("(401) Unauthorized", e.Message);
            Assert.EndsWith("(Username: gsn)", e.Message);
        }

        [Fact]
        public void Pop3ReadsTheMailbox()
        {
            assertSeeded(read(1, Dovecot.Pop3Port));
        }

        [Fact]
        public void ImapReadsTheInboxAndLeavesItUnread()
        {
            assertSeeded(read(2, Dovecot.ImapPort));
            assertSeeded(read(2, Dovecot.ImapPort));
        }

        [Fact]
        public void MessageSendsOnlyWithRecipientAndText()
        {
            ISMSSender skype = new SkypeSMSSender();
            skype.start();
            TestEnv.printed();
            new Message(new RawMessageBuilder(Dovecot.Mail)).send(skype);
            new Message(new RawMessageBuilder("Subject: Lunch\r\n\r\nSee you at noon.\r\n")).send(skype);
            new Message(new RawMessageBuilder("Subject: SMS\r\n\r\nRecipient: +995555123456\r\nText: Bye")).send(skype);
            Assert.Equal("Skype SMS to +995555123456: Hello\nSkype SMS to +995555123456: Bye\n", TestEnv.printed());
        }
    }
}
