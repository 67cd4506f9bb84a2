using System;

namespace GSN.Config
{
    /// <summary>
    /// Implemented by rules and SMS senders; getConfiguratorTypeName returns the full type name of
    /// the matching configurator class.
    /// </summary>
    public interface IConfigurable
    {
        /// <summary>
        /// apply configuration witin a Configurator. Used for GUI Configuration.
        /// </summary>
        /// <param name="configurator"></param>
        /// <returns></returns>
        bool showConfigDialog(IConfigurator configurator);

        /// <summary>
        /// Get the Type Name of the Configurator for this class.
        /// </summary>
        /// <returns></returns>
        string getConfiguratorTypeName();
    }
}
