/*
 * Keeps the runtime state of a generic access control module: the known plugins and the UUID of
 * the selected one. Both counter methods look up the selected plugin first. They return false and
 * log if no plugin matches, and otherwise change NumUsedDevices on that plugin info object in
 * place.
 */
using System;
using System.Collections.Generic;

using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class RuntimeGenericAccessControl : RuntimeVersatileApplication
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(RuntimeGenericAccessControl));

    public List<GenericAccessControlPluginInfo> AvailablePlugins = new List<GenericAccessControlPluginInfo>();

    public Guid SelectedPlugin = Guid.Empty;

    public long LocalDeviceManagerID = -1;

    public GenericAccessControlPluginInfo GetSelectedPlugin()
    { 
      try
      {
        // Find returns the first plugin whose UUID matches, or null when none does.
        return AvailablePlugins.Find((e)=>e.PluginUUID == SelectedPlugin); 
      }
      catch (Exception ex) 
      {
        Log.Info("GetSelectedPlugin", "Exception: " + ex);
      }

      return null;
    }

    public bool IncreaseUsedDevices()
    {
      GenericAccessControlPluginInfo info = GetSelectedPlugin();
      if (info == null)
      {
        Log.Info("IncreaseUsedDevices", "GetSelectedPluginInfo failed");
        return false;
      }
      // Changes the shared info object, so anything holding the same plugin info sees the new
      // count.
      info.NumUsedDevices++;
      return true;
    }

    public bool DecreaseUsedDevices()
    {
      GenericAccessControlPluginInfo info = GetSelectedPlugin();
      if (info == null)
      {
        Log.Info("DecreaseUsedDevices", "GetSelectedPluginInfo failed");
        return false;
      }
      info.NumUsedDevices--;
      return true;
    }
  }
}
