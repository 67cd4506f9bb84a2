/*
 * Sends SMS through a running Skype client using the SKYPE4COM COM library. start creates the
 * Skype object, subscribes to the attachment and SMS status events, attaches, and then pumps
 * Windows messages until the success event sets isAttached or one minute passes. send creates an
 * outgoing SMS and records its id so that the status handler reacts only to that message. It then
 * polls once a second until the message is delivered, the handler records a failure, or five
 * minutes pass. Events run through Application.DoEvents inside these loops, so both calls block
 * their thread. load, save and stop do nothing.
 */
using System;

using System.Windows.Forms;
using SKYPE4COMLib;
using GSN.Config;

namespace GSN.Senders
{

    public partial class SkypeSMSSender : ISMSSender
    {
        /// <summary>
        /// Protocol version requested when attaching.
        /// </summary>
        private const int SKYPE_PROTOCOL_VERSION = 9;
        Skype skypeClass;
        /// <summary>
        /// Set by the status handler or by the send timeout, and thrown by send.
        /// </summary>
        Exception lastError = null;
        /// <summary>
        /// Only the attachment handler sets this to true.
        /// </summary>
        bool isAttached = false;
        /// <summary>
        /// Id of the SMS currently being sent; 0 when none is in flight.
        /// </summary>
        int curMsgId = 0;

        public SkypeSMSSender()
        {
        }

        ~SkypeSMSSender()
        {
            skypeClass = null;
        }

        public void load(XmlPasswordNode node)
        {

        }
        public void save(XmlPasswordWriter writer)
        {

        }

        #region SkypeClass Event Handlers

        /// <summary>
        /// Only apiAttachSuccess changes state; any other status is just logged, so after a refusal
        /// start keeps waiting until its one-minute timeout.
        /// </summary>
        private void SkypeSMSSender_AttachmentStatus(TAttachmentStatus Status)
        {
            Logger.log("Skype Sender: OnAttachmentStatus: {0}",
                skypeClass.Convert.AttachmentStatusToText(Status));

            switch (Status)
            {
                case TAttachmentStatus.apiAttachAvailable:
                    break;
                case TAttachmentStatus.apiAttachSuccess:
                    isAttached = true;
                    break;
                case TAttachmentStatus.apiAttachPendingAuthorization:
                case TAttachmentStatus.apiAttachNotAvailable:
                case TAttachmentStatus.apiAttachRefused:
                case TAttachmentStatus.apiAttachUnknown:
                    break;
            }
        }

        /// <summary>
        /// Failure sets lastError, which the send loop sees on its next pass.
        /// </summary>
        private void skypeClass_SmsMessageStatusChanged(SmsMessage pMessage, TSmsMessageStatus Status)
        {
            Logger.log("Skype Sender: SMS Message (ID: {0}) Status Changed to {1}", pMessage.Id, skypeClass.Convert.SmsMessageStatusToText(Status));

            // Only deal with the right message
            if (pMessage.Id == curMsgId)
            {
                switch (Status)
                {
                    case TSmsMessageStatus.smsMessageStatusReceived:
                        break;
                    case TSmsMessageStatus.smsMessageStatusFailed:
                        // Failed
                        Logger.log("Skype Sender: SMS Message (ID: {0}) Failed. Reason: {1}",
                            pMessage.Id, pMessage.FailureReason.ToString());

                        lastError = new Exception("Skype Send Failed (ID:" + pMessage.Id + "): " + pMessage.FailureReason);
                        break;
                }
            }
        }

        #endregion

        #region ISMSSender Members

        void ISMSSender.start()
        {
            // Reset so that a flag left from an earlier session does not skip the wait.
            isAttached = false;
            skypeClass = new Skype();
            skypeClass.AttachmentStatus += new AttachmentStatusEventHandler(SkypeSMSSender_AttachmentStatus);
            skypeClass.SmsMessageStatusChanged += new SmsMessageStatusChangedEventHandler(skypeClass_SmsMessageStatusChanged);
            Logger.log("Skype Sender: Attaching...");
            // Completion is reported through the AttachmentStatus event, which the loop below lets
            // run.
            skypeClass.Attach(SKYPE_PROTOCOL_VERSION, false);

            // Wait for Skype to Attach.
            DateTime timeout = DateTime.Now.AddMinutes(1);
            while (!isAttached)
            {
                if (DateTime.Now > timeout)
                {
                    throw new Exception("Skype Sender: Attach Timeout");
                }
                // DoEvents pumps messages so the COM events can fire on this thread while it
                // waits.
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
        }

        void ISMSSender.stop()
        {
        }

        void ISMSSender.send(string recipient, string text)
        {
            // The recipient is normalised to international form, so "15551234" becomes
            // "+15551234".
            if (!recipient.StartsWith("+"))
            {
                recipient = "+" + recipient;
            }

            Logger.log("Skype Sender: Attached. Creating SMS Message...");
            // Cleared before each send so that an earlier failure does not abort this one.
            lastError = null;
            SmsMessage msg = skypeClass.CreateSms(TSmsMessageType.smsMessageTypeOutgoing, recipient);
            // Recorded before Send, so status events raised for this message are recognised.
            curMsgId = msg.Id;
            msg.Body = text;
            // Try to Send.
            msg.Send();

            // Wait for Message to be Sent.
            Logger.log("Skype Sender: Waiting for Message to be Sent (ID: {0})...", msg.Id);
            long elapsedTime = 0;
            while (msg.Status != TSmsMessageStatus.smsMessageStatusDelivered)
            {
                System.Threading.Thread.Sleep(1000);
                elapsedTime += 1000;
                // elapsedTime grows by 1000 per pass, so on the 301st pass it reaches 301000 and
                // the timeout error is built with the current status. This happens only if the
                // handler has not already recorded a failure.
                if (elapsedTime > 300000 && lastError == null) // After 5 Minutes of No Response
                {
                    lastError = new Exception(String.Format("Skype Sender: Message (ID: {0}) Send Timeout. Status: {1}; Failure Reason: {2}",
                        msg.Id, skypeClass.Convert.SmsMessageStatusToText(msg.Status), msg.FailureReason.ToString()));
                }
                if (lastError != null)
                {
                    break; // Error - Exit Loop
                }
                Application.DoEvents(); // Let the Status Changed Event run.
            }

            // Clean Up.
            msg = null;
            // Resetting the id makes late status events for this message ignored.
            curMsgId = 0;

            // Throw error if encountered.
            if (lastError != null) // The Last Error Is Set By the Status Changed Event.
            {
                throw lastError;
            }

            Logger.log("Skype Sender: SMS Sent.");
            return;
        }

        #endregion

        #region object (Implementation)

        public override bool Equals(object obj)
        {
            // Any two Skype senders compare equal, because they hold no configuration.
            if ((obj is ISMSSender) && (obj is SkypeSMSSender))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "Skype";
        }
        #endregion

        #region IConfigurable Members

        public string getConfiguratorTypeName()
        {
            return "GSNConf.Senders.SkypeSMSSenderConfigurator";
        }

        /// <summary>
        /// There are no settings to store, so the dialog result is ignored and true is returned.
        /// </summary>
        public bool showConfigDialog(IConfigurator configurator)
        {
            configurator.show();
            return true;
        }

        #endregion
    }
}
