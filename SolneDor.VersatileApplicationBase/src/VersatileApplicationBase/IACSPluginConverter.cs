using SolneDor.ACSPluginAPI;
using System;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// A class that converts the different ACSPluginAPI objects from/to the strange-to-use squid objects.
    /// </summary>
    public interface IACSPluginConverter
    {
        /// <summary>
        /// Convert the API object to squid object.
        /// </summary>
        /// <param name="plugin">Plugin instance.</param>
        ACSPluginVersion02 Convert(ACSPlugin plugin);
    }
}
