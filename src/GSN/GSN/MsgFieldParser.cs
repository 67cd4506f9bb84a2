using System;

namespace GSN.Mail.Messages
{
    static class MsgFieldParser
    {
        /// <summary>
        /// Helper Static Class.
        /// Parses the Body of the SMS Message and returns the Recepient or the Text.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string parseField(String str, String field)
        {
            string retString = null;
            int idx = str.IndexOf(field);
            if (idx >= 0)
            {
                idx += field.Length;
                int end = str.IndexOf("\r\n", idx);
                // Matches the first occurrence and skips one character after the field name; the
                // value runs to the next CRLF or the end. With field "To:", "To: 123\r\nHi" gives
                // "123". Returns null when the field is absent.
                retString = str.Substring(idx + 1, (end < 0 ? str.Length : end) - idx - 1);
            }
            return retString;
        }
    }
}
