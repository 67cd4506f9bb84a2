using System;
using System.IO;

namespace GSN
{
    /// <summary>
    /// File logger; every log call does nothing until switchOn opens the file.
    /// </summary>
    static class Logger
    {
        static StreamWriter sw = null;
        public static string GSN_LOG_FILENAME = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "GSN.log");

        public static bool isOn()
        {
            return sw != null;
        }
        /// <summary>
        /// Open the File Writer StreamWriter
        /// </summary>
        public static void switchOn()
        {
            // StreamWriter(path) truncates any existing GSN.log beside the executable, so each
            // switchOn starts a fresh log.
            sw = new StreamWriter(GSN_LOG_FILENAME);
        }

        /// <summary>
        /// Close the File Writer and Logging Messages.
        /// </summary>
        public static void switchOff()
        {
            if (sw != null)
            {
                sw.Close();
                sw = null;
            }

        }

        public static void logException(Exception e)
        {
            log("Message: {0}\r\nStack Trace: {1}", e.Message, e.StackTrace);
        }
        /// <summary>
        /// Logs Message to File.
        /// Use Like Printf.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="args"></param>
        public static void log(String s, params object[] args)
        {
            if (sw == null)
                return;

            string msg;

            // Locking on the writer keeps lines from concurrent callers from interleaving.
            lock (sw)
            {
                // s is a String.Format pattern, so a literal brace in it throws FormatException
                // even with no args.
                msg = String.Format("{0} {1} - {2}", DateTime.Now.ToShortDateString(), DateTime.Now.ToString("HH:mm:ss"),
                    String.Format(s, args));
                sw.WriteLine(msg);
                // Don't Forget to Flush !!!
                sw.Flush();
            }

        }
    }
}
