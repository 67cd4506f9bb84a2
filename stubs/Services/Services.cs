// Stand-in for the outside services GSN talks to: Gmail's Atom feed, the ICQ server, the Magtifun
// site and GSN's version page, in one HttpListener program for one account:
//   Services.exe <prefix> <user> <password> <data folder>
// It prints each SMS it takes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Services
{
    public static class Program
    {
        private static string user;
        private static string password;
        private static string data;
        private static List<string> sessions = new List<string>();

        public static void Main(string[] args)
        {
            start(args);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void start(string[] args)
        {
            user = args[1];
            password = args[2];
            data = args[3];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Services: listening on {0}", args[0]);
            new Thread(delegate()
            {
                while (true)
                    handle(listener.GetContext());
            }) { IsBackground = true }.Start();
        }

        private static void handle(HttpListenerContext c)
        {
            HttpListenerRequest req = c.Request;
            string path = req.Url.AbsolutePath;
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(req.InputStream).ReadToEnd());
            int status = 200;
            string answer = "";
            if (path.StartsWith("/mail/feed/atom"))
            {
                string file = Path.Combine(data, "feed", (path.Length > 16 ? path.Substring(16) : "inbox") + ".xml");
                if (req.Headers["Authorization"] != "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password)))
                    status = 401;
                else if (!File.Exists(file))
                    status = 404;
                else
                    answer = File.ReadAllText(file);
            }
            else if (path == "/version")
                answer = File.ReadAllText(Path.Combine(data, "version.txt"));
            else if (path.StartsWith("/icq/"))
            {
                if (form["uin"] != user || path == "/icq/login" && form["password"] != password)
                    status = 401;
                else if (path == "/icq/sms")
                    answer = sms("ICQ", form["recipient"], form["text"]);
            }
            else if (path == "/index.php")
            {
                if (form["user"] != user || form["password"] != password)
                    status = 403;
                else
                {
                    string session = Guid.NewGuid().ToString("N");
                    sessions.Add(session);
                    c.Response.AppendHeader("Set-Cookie", "session=" + session + "; path=/");
                }
            }
            else if (path == "/scripts/sms_send.php")
            {
                Cookie cookie = req.Cookies["session"];
                answer = cookie != null && sessions.Contains(cookie.Value) ? sms("Magtifun", form["recipients"], form["message_body"]) : "not logged in";
            }
            else
                status = 404;
            c.Response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        private static string sms(string service, string recipient, string text)
        {
            Console.WriteLine("{0} SMS to {1}: {2}", service, recipient, text);
            return service == "ICQ" ? Guid.NewGuid().ToString("N") : "success";
        }
    }
}
