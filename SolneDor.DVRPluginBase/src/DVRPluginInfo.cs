using SolneDor.DVRPluginAPI;
using System;
using System.Runtime.InteropServices;

namespace SolneDor.DVRPluginBase
{
    /// <summary>
    /// Pairs a discovered add-in with the concrete type it was built from, so further instances of
    /// the same type can be created later.
    /// </summary>
    public class DVRPluginInfo
    {
        // important for 3rd party dependencies in separate folders
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int AddDllDirectory(string NewDirectory);

        public string PluginPath { get; set ;}
        public DVRPlugin DVRPlugin { get; set; }
        public Type TypeOfPlugin { get; private set; }

        public DVRPluginInfo(DVRPlugin plugin, Type typeOfPlugin)
        {
            this.DVRPlugin = plugin;
            this.TypeOfPlugin = typeOfPlugin;
        }

        public DVRPlugin CreateNewInstance()
        {
            // Adds the add-in's own folder to the native library search path first, so libraries
            // it depends on in that folder can be resolved. kernel32 exists on Windows only.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                AddDllDirectory(this.PluginPath);
            object instance = null;
            try
            {
                // Any constructor failure is swallowed and reported to the caller as a null
                // result.
                instance = Activator.CreateInstance(this.TypeOfPlugin);
            }
            catch (Exception)
            {
                return null;
            }
            DVRPlugin newPlugin = instance as DVRPlugin;
            return newPlugin;
        }
    }
}
