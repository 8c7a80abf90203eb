using SolneDor.ACSPluginAPI;
using System;

namespace SolneDor.ACSPluginBase
{
    public class ACSPluginInfo
    {
        /// <summary>
        /// Adds PluginPath to the native DLL search list so native libraries next to the plugin can
        /// be found when its type is instantiated.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "AddDllDirectory", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int AddDllDirectory(string NewDirectory);
        /// <summary>
        /// Path to the plugin dll
        /// </summary>
        public string PluginPath { get; set; }

        /// <summary>
        /// Reference to the loaded plugin
        /// </summary>
        public ACSPlugin ACSPlugin { get; set; }

        /// <summary>
        /// Type of this plugin (for creating new instances)
        /// </summary>
        public Type TypeOfPlugin { get; private set; }

        /// <summary>
        /// This constructor takes the loaded plugin and its defining type
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="typeOfPlugin"></param>
        public ACSPluginInfo(ACSPlugin plugin, Type typeOfPlugin)
        {
            this.ACSPlugin = plugin;
            this.TypeOfPlugin = typeOfPlugin;
        }

        /// <summary>
        /// Create a new instance for this plugin (for multithreading use)
        /// </summary>
        /// <returns></returns>
        public ACSPlugin CreateNewInstance()
        {
            // Called on every instance creation, before Activator runs; PluginPath is only set by
            // the loader, so an info built elsewhere passes null here.
            AddDllDirectory(PluginPath);
            object o = null;
            try
            {
                // Requires a public parameterless constructor; any failure yields null instead of
                // an exception.
                o = Activator.CreateInstance(TypeOfPlugin);
            }
            catch (Exception)
            {
                return null;
            }
            ACSPlugin plugin = o as ACSPlugin;
            return plugin;
        }
    }
}
