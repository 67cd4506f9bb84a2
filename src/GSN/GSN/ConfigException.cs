using System;

namespace GSN
{
    /// <summary>
    /// A Configuration Item is missing or wrong.
    /// </summary>
    class ConfigException : Exception
    {
        public ConfigException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The Configuration File is missing or unreadable.
    /// </summary>
    class NoConfigException : ConfigException
    {
        public NoConfigException(string message) : base(message)
        {
        }
    }
}
