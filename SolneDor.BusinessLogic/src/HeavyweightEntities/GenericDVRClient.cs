/*
 * Describes generic DVR plugins, each listing the DVR models it supports along with default
 * connection values. It also defines a runtime application that picks one plugin by UUID from its
 * available list. The selected plugin's used-device count is raised and lowered through that
 * lookup, so the change shows in the AvailablePlugins entry itself.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using System.Reflection;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class GenericDVRModel
    {
        public int ModelID { get; set; }
        public string ModelName { get; set; }
        public string DefaultIP { get; set; }
        public string DefaultUsername { get; set; }
        public string DefaultPassword { get; set; }
        public int DefaultPort { get; set; }
    }

    public class GenericDVRPluginInfo
    {
        public int NumMaximumDevices { get; set; }
        public int NumUsedDevices { get; set; }
        public override string ToString()
        {
            // For example, name "P" with version "2" prints as "P (2)".
            return string.Format("{0} ({1})", PluginName, PluginVersion);
        }

        public string PluginManufacture;
        public string PluginName;
        public string PluginVersion;
        public string PluginPath;
        public Guid PluginUUID;
        public List<GenericDVRModel> SupportedDVRModels = new List<GenericDVRModel>();
    }

    public class RuntimeGenericDVR : RuntimeVersatileApplication
    {

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All plugins of this type, supported by this service
        /// </summary>
        public List<GenericDVRPluginInfo> AvailablePlugins = new List<GenericDVRPluginInfo>();

        /// <summary>
        /// The selected/current plugin GUID of the GenericDVR
        /// </summary>
        public Guid SelectedPlugin = Guid.Empty;

        /// <summary>
        /// local device manager used by this GenericDVR instance (-1 = not assigned)
        /// </summary>
        public long LocalDeviceManagerID = -1;

        /// <summary>
        /// Returns the selected/current plugin
        /// </summary>
        public GenericDVRPluginInfo GetSelectedPlugin()
        {
            try
            {
                // Find returns the first plugin whose UUID equals SelectedPlugin, or null when
                // none matches.
                return AvailablePlugins.Find(e => e.PluginUUID == SelectedPlugin);
            }
            catch (Exception ex)
            {
                // An exception is logged at info level and handled the same as having no
                // selection.
                Log.Info("GetSelectedPlugin", "Exception: " + ex);
            }
            return null;
        }

        /// <summary>
        /// Increments the selected dvr used device attribute
        /// </summary>
        public bool IncreaseUsedDevices()
        {
            // Returns false, with a log entry, when no plugin matches the selected UUID. Otherwise
            // it changes the count on that list entry and returns true.
            GenericDVRPluginInfo pluginInfo = GetSelectedPlugin();
            if (pluginInfo==null)
            {
                Log.Info("IncreaseUsedDevices", "GetSelectedPluginInfo failed");
                return false;
            }

            // GenericDVRPluginInfo is a class, so the increment lands in the object held by
            // AvailablePlugins.
            pluginInfo.NumUsedDevices++;
            return true;
        }

        /// <summary>
        /// Decrements the selected dvr used device attribute
        /// </summary>
        public bool DecreaseUsedDevices()
        {
            GenericDVRPluginInfo pluginInfo = GetSelectedPlugin();
            if (pluginInfo == null)
            {
                Log.Info("DecreaseUsedDevices", "GetSelectedPluginInfo failed");
                return false;
            }

            // Mirrors IncreaseUsedDevices and changes the same list entry.
            pluginInfo.NumUsedDevices--;
            return true;
        }
        
    }
}
