using System;

namespace GSN.Config
{
    /// <summary>
    /// Interface for Configurator.
    /// </summary>
    public interface IConfigurator
    {
        /// <summary>
        /// Used to Add Data to the Configurator.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        void setItemString(String value, String key);

        /// <summary>
        /// Get a String from the Configurator.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string getItemString(String key);

        /// <summary>
        /// Set a String List to the Configurator.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        void setItemStringArray(string[] value, string key);

        /// <summary>
        /// Get a String List from the Configurator.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string[] getItemStringArray(string key);

        /// <summary>
        /// Show the configurator, and save the results if user wishes.
        /// </summary>
        /// <returns></returns>
        bool show();
    }

    /// <summary>
    /// Interface for Encryption Configurator.
    /// </summary>
    public interface IEncryptionConfigurator : IConfigurator
    {
        /// <summary>
        /// Get an Encrypted String from the Configurator and Decrypt it.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string getEncryptedString(string key);
        /// <summary>
        /// Encrypt a String and set it to the Configurator.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        void setEncryptedString(string value, string key);
    }
}
