/*
 * Loads a plugin assembly from a path, finds the first type that implements the ApiDevice
 * interface and returns the plugin's name, keeping the found type so that GetDevice can create
 * further instances later. Failures give an empty string or null instead of an exception.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SolneDor.VcaApiPluginTest
{
    public class VcaPluginSelector
    {
        SolneDor.VcaApi.ApiDevice _plugin;
        Type _typePlugin;

        public SolneDor.VcaApi.ApiDevice GetDevice()
        {
            try
            {
                // Creates a new instance on each call; before LoadAndTest has found a type,
                // _typePlugin is null, so the call throws and null is returned.
                return Activator.CreateInstance(_typePlugin) as SolneDor.VcaApi.ApiDevice;
            }
            catch // Timeouts... and other errors 
            {
                return null;
            }
        }

        public string LoadAndTest(string path)
        {
            Assembly asm;
            Type[] types;

            try
            {
                asm = Assembly.LoadFrom(path);
                types = asm.GetTypes();
            }
            catch (Exception)
            {
                return string.Empty;
            }

            Type typePlugin = null;

            foreach (var t in types)
            {
                if (t.GetInterfaces().Contains(typeof(SolneDor.VcaApi.ApiDevice)))
                {
                    typePlugin = t;
                    break;
                }
            }

            if (typePlugin == null)
                return string.Empty;

            // This is kept even if creating an instance below fails.
            _typePlugin = typePlugin;
            // A fixed type name is tried first, and a null result falls back to the found type.
            _plugin = (VcaApi.ApiDevice)asm.CreateInstance("SolneDor.VcaApiTestPlugin.VcaPlugin");

            if (_plugin == null)
            {
                object vmsPlugin;
                try
                {
                    vmsPlugin = Activator.CreateInstance(typePlugin);
                }
                catch // Timeouts ...
                {
                    return string.Empty;
                }

                if (vmsPlugin == null)
                    return string.Empty;

                _plugin = vmsPlugin as SolneDor.VcaApi.ApiDevice;
            }

            if (_plugin != null)
                return _plugin.PluginName;

            return string.Empty;
        }
    }
}
