/*
 * Pairs a loaded access-control plugin instance with its Type. The plugin and type are fixed at
 * construction, while PluginPath can be set afterwards.
 */
using SolneDor.ACSPluginAPI;
using System;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
    public class ACSPluginInfo
    {
        public string PluginPath { get; set; }
        public ACSPlugin Plugin { get; }
        public Type TypeOfPlugin { get; }

        public ACSPluginInfo(ACSPlugin plugin, Type typeOfPlugin)
        {
            Plugin = plugin;
            TypeOfPlugin = typeOfPlugin;
        }
    }
}
