using SolneDor.ACSPluginAPI;
using System.Collections.Generic;
using SolneDor.VersatileApplicationBase.GenericAccessControl;
namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Defines the interface to access methods for external access control devices. 
    /// </summary>
    public interface IACSPluginLoader
    {
        /// <summary>
        /// Enumerates all ACS plug-ins located in a different directory and tries to load them all. 
        /// </summary>
        /// <param name="pat">The path formatted as single dot equals single directory.</param>
        /// <returns>Collection of all loaded plug-ins.</returns>
        List<ACSPluginInfo> LoadPlugins(string pat);

        /// <summary>
        /// Creates plug-in instance to a specified plug-in.
        /// </summary>
        /// <param name="pluginInfo">The plug-in that needs to be initialized.</param>
        /// <returns>Fresh initialized instance or null if the pluginInfo parameter is null.</returns>
        ACSPlugin CreateNewInstance(ACSPluginInfo pluginInfo);
    }
}
