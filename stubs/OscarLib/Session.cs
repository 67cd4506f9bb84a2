// Stand-in for csammisrun.OscarLib and the ICQ network, with only the members that GSN calls:
// Logon and SendSMSMessage talk HTTP to the stand-in services (stubs/Services) at server:port,
// each on a thread of its own, and raise the events of the answer.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Threading;

namespace csammisrun.OscarLib
{
    public enum LoginErrorCode { IncorrectPassword, ServerUnreachable }

    public delegate void LoginCompletedHandler(Session sess);
    public delegate void LoginFailedHandler(Session sess, LoginErrorCode errorcode);
    public delegate void LoginStatusUpdateHandler(Session sess, string message, double percentdone);
    public delegate void SmsMessageReceivedHandler(Session sess, string messageId);
    public delegate void SmsMessageErrorHandler(Session sess, string error, string param);

    public class Session
    {
        private string uin;
        private string password;
        private bool log;
        private string url;

        public bool LoggedIn;
        public event LoginCompletedHandler LoginCompleted;
        public event LoginFailedHandler LoginFailed;
        public event LoginStatusUpdateHandler LoginStatusUpdate;
        public event SmsMessageReceivedHandler SmsMessageReceived;
        public event SmsMessageErrorHandler SmsMessageError;

        public Session(string uin, string password, bool log)
        {
            this.uin = uin;
            this.password = password;
            this.log = log;
        }

        public void Logon(string server, int port)
        {
            url = "http://" + server + ":" + port + "/icq/";
            new Thread(delegate()
            {
                LoginStatusUpdate(this, "Connecting to " + url, 0);
                try
                {
                    post("login", "password", password);
                    LoggedIn = true;
                    LoginCompleted(this);
                }
                catch (WebException e)
                {
                    LoginFailed(this, e.Response == null ? LoginErrorCode.ServerUnreachable : LoginErrorCode.IncorrectPassword);
                }
            }).Start();
        }

        public void Logoff()
        {
            LoggedIn = false;
        }

        public void SendSMSMessage(string recipient, string text, string from)
        {
            new Thread(delegate()
            {
                try
                {
                    SmsMessageReceived(this, post("sms", "recipient", recipient, "text", text));
                }
                catch (WebException e)
                {
                    SmsMessageError(this, e.Message, recipient);
                }
            }).Start();
        }

        private string post(string request, params string[] fields)
        {
            NameValueCollection values = new NameValueCollection();
            values.Add("uin", uin);
            for (int i = 0; i < fields.Length; i += 2)
                values.Add(fields[i], fields[i + 1]);
            if (log)
                Console.WriteLine("OscarLib: POST {0}{1}", url, request);
            return System.Text.Encoding.UTF8.GetString(new WebClient().UploadValues(url + request, values));
        }
    }
}
