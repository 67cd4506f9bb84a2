/*
 * Provides tray icons from manifest resources named "GSN.Properties.<name>.ico". Each property get
 * builds a new Icon from a fresh stream.
 */
using System.Drawing;

namespace GSN.Properties
{
    /// <summary>
    /// The Tray Icons, embedded from Properties\*.ico.
    /// </summary>
    internal static class Resources
    {
        internal static Icon IdleIcon { get { return load("IdleIcon"); } }
        internal static Icon CheckingIcon { get { return load("CheckingIcon"); } }
        internal static Icon PausedIcon { get { return load("PausedIcon"); } }
        internal static Icon ErrorIcon { get { return load("ErrorIcon"); } }

        private static Icon load(string name)
        {
            // A name with no matching resource gives a null stream, and the Icon cannot be built.
            return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("GSN.Properties." + name + ".ico"));
        }
    }
}
