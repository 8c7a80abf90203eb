/*
 * Loads a plugin assembly from a file, finds a type implementing ApiDevice, creates an instance,
 * and wraps it in a VcaPluginContainer together with the signed flag. LoadAndTest returns the
 * plugin's name on success and an empty string on any failure. On success the container is left in
 * the public field for the caller.
 */
using System;
using System.Reflection;
using System.Linq;
using SolneDor.Base;
using SolneDor.VcaApi;

namespace SolneDor.VersatileApplicationBase
{
    public class VcaPluginSelector
    {
        #region Fields
        private DeviceLogger Log = new DeviceLogger(LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        private ApiDevice Plugin;
        public VcaPluginContainer PluginContainer;
        /// <summary>
        /// Passed on to VcaPluginContainer; the parameterless constructor sets it to false.
        /// </summary>
        private bool Signed;
        #endregion
        #region Constructor/Destructor
        public VcaPluginSelector() : this(false)
        {
            Plugin = null;
        }

        public VcaPluginSelector(bool signed)
        {
            Plugin = null;
            Signed = signed;
        }
        #endregion

        #region Other
        public string LoadAndTest(string path)
        {
            System.Reflection.Assembly ass = null;
            Type[] types = null;
            try
            {
                ass = System.Reflection.Assembly.LoadFrom(path);
                types = ass.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                string message = "";
                // GetTypes reports each type that failed to load; all loader exceptions are joined
                // into one debug message, one per line.
                foreach (Exception ex in e.LoaderExceptions)
                {
                    message += ex.ToString();
                    message += System.Environment.NewLine;
                }
                Log.Debug("LoadAndTest", "Failed to load plugin with the following error: " + message);
                return string.Empty;
            }
            catch (Exception e)
            {

                Log.Debug("LoadAndTest", e.ToString());
                return string.Empty;
            }
            Type ApiPlugin = null;
            if (types != null)
            {
                for (int i = 0; i < types.Length; i++)
                {
                    // The loop does not stop at a match, so if several types implement ApiDevice
                    // the last one is chosen.
                    if (types[i].GetInterfaces().Contains(typeof(ApiDevice)))
                    {
                        ApiPlugin = types[i];
                    }
                }
            }
            else
            {
                return string.Empty;
            }
            if (ApiPlugin == null)
            {
                return string.Empty;
            }
            if (ass != null)
            {
                // A type with this fixed name is tried first; CreateInstance returns null when the
                // assembly has no such type, and the type found above is used instead.
                Plugin = (ApiDevice)ass.CreateInstance("SolneDor.VcaApiTestPlugin.VcaPlugin");
            }
            if (Plugin == null)
            {
                object tmp = null;
                try
                {
                    // Throws when the type is abstract or has no public parameterless constructor,
                    // and the method then returns an empty string.
                    tmp = Activator.CreateInstance(ApiPlugin);
                }
                catch
                {
                    return string.Empty;
                }
                if (tmp == null)
                {
                    return string.Empty;
                }

                Plugin = tmp as ApiDevice;
            }

            if (Plugin != null)
            {
                PluginContainer = new VcaPluginContainer(Plugin, Signed);
                return Plugin.PluginName;
            }

            return string.Empty;
        }

        #endregion
    }
}
