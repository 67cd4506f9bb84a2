/*
 * Runs one notification pass. The general rules decide whether the pass goes ahead, the mail
 * manager supplies the messages, and each unseen message is checked against the message rules and
 * sent through the SMS sender. prevMsgs remembers the ids already handled so later passes skip
 * them, and the copy constructor carries that memory into a notifier built from fresh
 * configuration. The sender is started only when there are messages and is stopped in a finally
 * block. Equality compares the mail manager and the sender, so a caller can tell whether the
 * configuration changed.
 */
using System;
using System.Collections.Generic;
using GSN.Senders;
using GSN.Mail;
using GSN.Mail.Messages;
using GSN.Rules;

namespace GSN
{
    class Notifier
    {
        private IMailManager _mailManager;
        private ISMSSender _sender;

        private RulesManager rulesManager;

        private List<string> prevMsgs = new List<string>();

        public Notifier() : this(MailManagerFactory.getMailManager(), SMSSenderFactory.getSMSSender())
        {
        }

        /// <summary>
        /// Builds a new manager and sender from the factories but keeps n's seen ids, so a reload
        /// does not resend old messages.
        /// </summary>
        public Notifier(Notifier n) : this(MailManagerFactory.getMailManager(), SMSSenderFactory.getSMSSender())
        {
            prevMsgs.AddRange(n.prevMsgs);
        }

        public Notifier(IMailManager mailManager, ISMSSender sender)
        {
            _mailManager = mailManager;
            _sender = sender;

            rulesManager = new RulesManager();
        }

        public void notifyNewMessages()
        {
            Logger.log("Notifier: Applying General Rules");
            // applyGenRules also reloads the rule set that applyMsgRules uses below, so it must
            // run first in each pass.
            if (!this.rulesManager.applyGenRules())
            {
                Logger.log("Notifier: General Rules failed.");
                return;
            }

            Logger.log("Notifier: Reading Data.");
            Message[] msgs = _mailManager.getData();
            Logger.log("Notifier: Read " + (msgs == null ? 0 : msgs.Length) + " Messages.");

            if (msgs == null || msgs.Length == 0)
            {
                return;
            }

            Logger.log("Notifier: Starting Sender.");
            _sender.start();
            Logger.log("Notifier: Iterating Messages.");
            try
            {
                foreach (Message m in msgs)
                {
                    if (!prevMsgs.Contains(m.messageId))
                    {
                        //apply rules
                        if (!this.rulesManager.applyMsgRules(m))
                        {
                            Logger.log("Message Rules Failed on Msg: {0}", m.messageId);
                        }
                        else
                        {
                            m.send(_sender);
                        }
                        // Recorded even when message rules reject the message, so it is not
                        // retried later; if send throws, the id is not recorded.
                        prevMsgs.Add(m.messageId);
                    }
                }
            }
            catch (Exception e) { throw e; }
            finally
            {
                _sender.stop();
            }
            Logger.log("Notifier: Sender Stopped.");
        }

        public override bool Equals(object obj)
        {
            if (obj is Notifier)
            {
                Notifier n = (Notifier)obj;
                return n._mailManager.Equals(this._mailManager) && n._sender.Equals(this._sender);
            }
            // A non-Notifier argument throws ArgumentException instead of returning false.
            throw new ArgumentException("Argument is object not a Notifier");
        }

        public override int GetHashCode()
        {
            return _mailManager.GetHashCode() + _sender.GetHashCode();
        }
    }
}
