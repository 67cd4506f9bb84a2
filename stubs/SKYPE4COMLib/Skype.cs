// Stand-in for SKYPE4COMLib, the COM API of the Skype client (a host program that is not rebuilt):
// Attach reports success, and an SMS to + and digits is printed and reported delivered; to any
// other number it is reported failed.
using System;
using System.Text.RegularExpressions;

namespace SKYPE4COMLib
{
    public enum TAttachmentStatus { apiAttachUnknown, apiAttachSuccess, apiAttachPendingAuthorization, apiAttachRefused, apiAttachNotAvailable, apiAttachAvailable }
    public enum TSmsMessageStatus { smsMessageStatusUnknown, smsMessageStatusReceived, smsMessageStatusSendingToServer, smsMessageStatusDelivered, smsMessageStatusFailed }
    public enum TSmsMessageType { smsMessageTypeOutgoing }
    public enum TSmsFailureReason { smsFailureReasonNone, smsFailureReasonInvalidNumber }

    public delegate void AttachmentStatusEventHandler(TAttachmentStatus Status);
    public delegate void SmsMessageStatusChangedEventHandler(SmsMessage pMessage, TSmsMessageStatus Status);

    public class Skype
    {
        private int lastId = 0;
        public SkypeConvert Convert = new SkypeConvert();
        public event AttachmentStatusEventHandler AttachmentStatus;
        public event SmsMessageStatusChangedEventHandler SmsMessageStatusChanged;

        public void Attach(int protocol, bool wait)
        {
            // The real Skype client can report pending authorization or refusal once the user
            // responds; here success is raised at once, inside Attach.
            AttachmentStatus(TAttachmentStatus.apiAttachSuccess);
        }

        public SmsMessage CreateSms(TSmsMessageType type, string number)
        {
            return new SmsMessage(this, ++lastId, number);
        }

        internal void statusChanged(SmsMessage msg)
        {
            SmsMessageStatusChanged(msg, msg.Status);
        }
    }

    public class SmsMessage
    {
        private Skype skype;
        private string number;
        public int Id;
        public string Body;
        public TSmsMessageStatus Status = TSmsMessageStatus.smsMessageStatusUnknown;
        public TSmsFailureReason FailureReason = TSmsFailureReason.smsFailureReasonNone;

        internal SmsMessage(Skype skype, int id, string number)
        {
            this.skype = skype;
            Id = id;
            this.number = number;
        }

        public void Send()
        {
            // Real messages go to Skype's servers, and their status changes arrive later; here the
            // outcome is decided immediately from the number's form alone.
            if (Regex.IsMatch(number, @"^\+\d+$"))
            {
                Console.WriteLine("Skype SMS to {0}: {1}", number, Body);
                Status = TSmsMessageStatus.smsMessageStatusDelivered;
            }
            else
            {
                Status = TSmsMessageStatus.smsMessageStatusFailed;
                FailureReason = TSmsFailureReason.smsFailureReasonInvalidNumber;
            }
            skype.statusChanged(this);
        }
    }

    public class SkypeConvert
    {
        public string AttachmentStatusToText(TAttachmentStatus status)
        {
            return status.ToString();
        }

        public string SmsMessageStatusToText(TSmsMessageStatus status)
        {
            return status.ToString();
        }
    }
}
