using GSN.Config;
using GSN.Mail.Messages;
using System.Xml;

namespace GSN.Rules
{
    /// <summary>
    /// Rule Interface for Generic Rules.
    /// Rules that act on All Messages.
    /// </summary>
    public interface IGenRule : IRule
    {
        /// <summary>
        /// Apply this rule
        /// </summary>
        /// <returns></returns>
        bool apply();
    }

    /// <summary>
    /// Rule Interface.
    /// </summary>
    public interface IRule : IConfigurable
    {
        /// <summary>
        /// Get the Name of this Rule.
        /// </summary>
        /// <returns></returns>
        string getName();
        /// <summary>
        /// Get the Description of thsi Rule.
        /// </summary>
        /// <returns></returns>
        string getDescription();

        /// <summary>
        /// Restores the rule's settings from its Rule node.
        /// </summary>
        void load(XmlNode node);
        /// <summary>
        /// AllowedTimeRule writes one Rule element: a Type child holding the class name, then its
        /// settings.
        /// </summary>
        void save(XmlWriter w);
    }

    /// <summary>
    /// Rule Interface for Message Specific Rules.
    /// </summary>
    public interface IMsgRule : IRule
    {
        /// <summary>
        /// Apply Rule to Mail Message.
        /// </summary>
        /// <param name="msg">Mail Message to Apply Rule to.</param>
        /// <returns>Result of Rule.</returns>
        bool apply(Message msg);
    }
}
