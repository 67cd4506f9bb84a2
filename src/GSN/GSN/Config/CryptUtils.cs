using System;
using System.Security.Cryptography;
using System.Text;

namespace GSN.Config
{
    /// <summary>
    /// Encrypts the Passwords of the Configuration File (Base64 Text), with a Key held here,
    /// so that a File written on one Machine is read on another.
    /// </summary>
    public static class CryptUtils
    {
        private static readonly byte[] KEY = Encoding.ASCII.GetBytes("GSN.Config.Key.0");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("GSN.Config.IV.00");

        public static string encrypt(string text)
        {
            return Convert.ToBase64String(transform(Encoding.UTF8.GetBytes(text), true));
        }

        public static string decrypt(string text)
        {
            return Encoding.UTF8.GetString(transform(Convert.FromBase64String(text), false));
        }

        private static byte[] transform(byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                ICryptoTransform t = encrypt ? aes.CreateEncryptor(KEY, IV) : aes.CreateDecryptor(KEY, IV);
                return t.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
