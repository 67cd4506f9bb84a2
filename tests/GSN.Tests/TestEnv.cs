using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GSN.Config;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GSN.Tests
{
    /// <summary>
    /// The stand-in services, started once for all tests, what they print, and a GSN.xml for each test.
    /// </summary>
    static class TestEnv
    {
        public const string Url = "http://127.0.0.1:18080/";
        public static readonly string Password = CryptUtils.encrypt("secret");
        public static readonly string Gmail = "<Mail><Username>gsn</Username><Password>" + Password + "</Password><Feed>" + Url + "mail/feed/atom</Feed><Labels>SMS</Labels></Mail>";
        public const string Skype = "<SmsProvider><Type>1</Type></SmsProvider>";
        /// <summary>
        /// The one writer that all Console output goes to once the static constructor has run;
        /// printed() drains it.
        /// </summary>
        private static StringWriter output = new StringWriter();

        static TestEnv()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the base directory until a parent holds "stubs"; TrimEnd is needed
            // because GetDirectoryName of a path ending in '/' returns the same directory, which
            // would loop forever.
            while (!Directory.Exists(Path.Combine(root, "stubs")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // Redirected before the services start, so anything they print is captured.
            Console.SetOut(output);
            Services.Program.start(new string[] { Url, "gsn", "secret", Path.Combine(root, "stubs", "data") });
        }

        public static void writeConfig(string settings, string rules = "")
        {
            // Points GSNConfig at one fixed temp file, and each call rewrites the whole document,
            // so no settings or rules carry over from an earlier test.
            GSNConfig.GSN_CONFIG_FILENAME = Path.Combine(Path.GetTempPath(), "GSN.Tests.xml");
            File.WriteAllText(GSNConfig.GSN_CONFIG_FILENAME, "<GSN><Settings>" + settings + "</Settings><Rules>" + rules + "</Rules></GSN>");
        }

        /// <summary>
        /// What the stand-ins printed since the last call.
        /// </summary>
        public static string printed()
        {
            string s = output.ToString();
            // Clearing the builder makes the next call return only newer output.
            output.GetStringBuilder().Clear();
            return s;
        }
    }

    /// <summary>
    /// Dovecot, the real POP3 and IMAP server, on 127.0.0.1 with a Maildir seeded with one SMS mail, offering TLS with a
    /// certificate for localhost that this process trusts.
    /// </summary>
    public class Dovecot : IDisposable
    {
        public const int Pop3Port = 10110, ImapPort = 10143;
        public const string Mail = "From: Alice <alice@example.com>\r\nSubject: SMS\r\nMessage-ID: <1@example.com>\r\n\r\nRecipient: +995555123456\r\nText: Hello\r\n";
        private Process process;
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) gives each instance its own directory.
        /// </summary>
        private string dir = Path.Combine(Path.GetTempPath(), "gsn-dovecot-" + Guid.NewGuid().ToString("N"));

        public Dovecot()
        {
            foreach (string sub in new string[] { "new", "cur", "tmp" })
                Directory.CreateDirectory(Path.Combine(dir, "Maildir", sub));
            File.WriteAllText(Path.Combine(dir, "Maildir", "new", "1.mail"), Mail);
            File.WriteAllText(Path.Combine(dir, "passwd"), "gsn:{PLAIN}secret\n");
            // Self-signed certificate for CN=localhost, valid one day, with an unencrypted key
            // (-nodes) so dovecot can read it without a passphrase.
            run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=localhost -keyout " + dir + "/key.pem -out " + dir + "/cert.pem");
            // Set before cert-sync runs, so the user store that its --user option writes to
            // resolves under the temporary directory.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            run("cert-sync", "--quiet --user " + dir + "/cert.pem");
            // The doubled braces are literal braces in string.Format; {0} is the directory, {1}
            // the POP3 port and {2} the IMAP port.
            File.WriteAllText(Path.Combine(dir, "dovecot.conf"), string.Format(
                "protocols = pop3 imap\nlisten = 127.0.0.1\nbase_dir = {0}/run\nstate_dir = {0}/state\nlog_path = {0}/dovecot.log\n" +
                "ssl = yes\nssl_cert = <{0}/cert.pem\nssl_key = <{0}/key.pem\ndisable_plaintext_auth = no\nfirst_valid_uid = 0\npop3_no_flag_updates = yes\nmail_location = maildir:{0}/Maildir\n" +
                "passdb {{\n driver = passwd-file\n args = {0}/passwd\n}}\nuserdb {{\n driver = static\n args = uid=dovecot gid=dovecot home={0}\n}}\n" +
                "service pop3-login {{\n inet_listener pop3 {{\n port = {1}\n }}\n}}\nservice imap-login {{\n inet_listener imap {{\n port = {2}\n }}\n}}\n",
                dir, Pop3Port, ImapPort));
            // The userdb gives mail access the dovecot uid and gid, so that user needs to own the
            // Maildir.
            run("chown", "-R dovecot:dovecot " + dir + "/Maildir");
            // -F keeps dovecot in the foreground, so the Process handle is the server itself and
            // Dispose can kill it.
            process = Process.Start(new ProcessStartInfo("/usr/sbin/dovecot", "-F -c " + dir + "/dovecot.conf") { UseShellExecute = false });
            // Polls the IMAP port every 100 ms and rethrows on attempt 100, so it waits about ten
            // seconds before failing.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", ImapPort).Close();
                    return;
                }
                catch (SocketException)
                {
                    if (i == 100)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        static void run(string program, string arguments)
        {
            // Standard error is redirected so the tools' messages stay out of the captured console
            // output.
            Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
        }

        /// <summary>
        /// Dovecot's Line on the last Login.
        /// </summary>
        public string lastLogin()
        {
            // Returns the last log line with the gsn login marker, or null if there is none.
            return Array.FindLast(File.ReadAllLines(Path.Combine(dir, "dovecot.log")), line => line.Contains("Login: user=<gsn>"));
        }

        public void Dispose()
        {
            process.Kill();
        }
    }
}
