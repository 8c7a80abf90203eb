/*
 * Loads a plugin assembly from a file path and builds one analytics device object from it.
 * LoadAndTest loads the assembly and its types, then asks TryCreateLanratraAnalyticsDevice for a
 * type derived from the Lanratra Device class. Only if that yields nothing does it ask
 * TryCreateVcaDevice for a public concrete ApiDevice implementation, which it wraps in a
 * PluginAdapter. A created device is kept in _plugin and in a new PluginContainer that carries the
 * signed flag given at construction, and the plugin's name is returned. Every failure returns an
 * empty string, and PluginContainer then keeps whatever it held before.
 */
using Lanratra.Analytics.Adapter;
using SolneDor.VcaApi;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.VaCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SolneDor.VersatileApplicationBase.GenericAnalytics
{
    public class VcaPluginSelector
    {
        /// <summary>
        /// Receives the out value of TryCreateLanratraAnalyticsDevice, so each call that loads an
        /// assembly first resets it to null; a failed assembly load returns before that point and
        /// leaves it untouched.
        /// </summary>
        private Lanratra.Analytics.Contract.Interfaces.Device _plugin;
        public PluginContainer<Lanratra.Analytics.Contract.Interfaces.Device> PluginContainer;
        private bool _signed;
        public VcaPluginSelector() : this(false)
        {
            _plugin = null;
        }

        DeviceLogger _log = new DeviceLogger(LoggerFactory.GetLogger(typeof(VcaPluginSelector)));
        public VcaPluginSelector(bool signed)
        {
            _plugin = null;
            _signed = signed;
        }

        /// <summary>
        /// Returns the plugin name on success and an empty string on failure; errors from LoadFrom
        /// and GetTypes are only logged at Debug level.
        /// </summary>
        public string LoadAndTest(string path)
        {
            Assembly newPluginAssembly;
            Type[] assemblyTypes;
            try
            {
                newPluginAssembly = Assembly.LoadFrom(path);
                assemblyTypes = newPluginAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException reflectionTypeLoadException)
            {
                var message = "";

                // A type-load failure carries one exception per type that could not be loaded, and
                // their texts are joined one per line into a single log message.
                foreach (var exception in reflectionTypeLoadException.LoaderExceptions)
                {
                    message += exception.ToString();
                    message += Environment.NewLine;
                }
                _log.Debug("LoadAndTest", "Failed to load plugin with the following error: " + message);
                return string.Empty;
            }
            catch (Exception exception)
            {
                _log.Debug("LoadAndTest", exception.ToString());
                return string.Empty;
            }


            if (!TryCreateLanratraAnalyticsDevice(newPluginAssembly, assemblyTypes, out _plugin))
            {
                if (TryCreateVcaDevice(newPluginAssembly, assemblyTypes, out ApiDevice apiDevice))
                {
                    _plugin = new PluginAdapter(apiDevice);
                }
            }
            if (_plugin != null) 
            {
                // The container expires twelve hours after this moment, measured by the local
                // clock inside PluginContainer.
                PluginContainer = new PluginContainer<Lanratra.Analytics.Contract.Interfaces.Device>(_plugin, _signed, TimeSpan.FromHours(12));
                return _plugin.PluginName;
            }

            return string.Empty;
        }

        private bool TryCreateLanratraAnalyticsDevice(Assembly assembly, IEnumerable<Type> types, out Lanratra.Analytics.Contract.Interfaces.Device d)
        {
            d = null;
            Type deviceType = null;
            // If several types match, the last one in GetTypes order is used.
            foreach (var t in types)
            {
                if (t.IsSubclassOf(typeof(Lanratra.Analytics.Contract.Interfaces.Device)))
                {
                    deviceType = t;
                }
            }
            if (deviceType == null)
            {
                return false;
            }

            // Assembly.CreateInstance looks up a type by this full name inside the plugin assembly
            // and returns null when there is none. That leads to the Activator fallback on the
            // found type, which needs a parameterless constructor and returns false if it throws.
            d = (Lanratra.Analytics.Contract.Interfaces.Device) assembly.CreateInstance("Lanratra.Analytics.Contract.Interfaces.Device");

            if (d == null)
            {
                object activateResult;
                try
                {
                    activateResult = Activator.CreateInstance(deviceType);
                }
                catch
                {
                    return false;
                }

                d = activateResult as Lanratra.Analytics.Contract.Interfaces.Device;
            }

            return d != null;
        }

        private bool TryCreateVcaDevice(Assembly assembly, IEnumerable<Type> types, out ApiDevice d)
        {
            d = null;
            Type deviceType = null;
            foreach (var t in types)
            {
                if (t.GetInterfaces().Contains(typeof(ApiDevice)) && t.IsPublic && !t.IsAbstract && !t.IsInterface)
                {
                    deviceType = t;
                }
            }
            if (deviceType == null)
            {
                return false;
            }
            try
            {
                // An exception here is only logged as a warning, so the Activator fallback below
                // still runs.
                d = (ApiDevice)assembly.CreateInstance("SolneDor.VcaApi.ApiDevice");
            }
            catch (Exception ex)
            {
                _log.Warn("TryCreateVcaDevice", $"{ex.GetType().Name} trying to create instance of ApiDevice from {assembly.FullName}: {ex.Message}");
            }

            if (d == null)
            {
                object activateResult;
                try
                {
                    activateResult = Activator.CreateInstance(deviceType);
                }
                catch
                {
                    return false;
                }

                d = activateResult as ApiDevice;
            }

            return d != null;
        }
    }
}
