/*
 * Brings a device's stored entity in line with its plugin and reports whether anything changed.
 * The three capability flags are copied from the plugin whenever they differ, and each change is
 * logged by name. A newly created entity also receives the plugin's default user, password and
 * port, once.
 */
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
  
  internal class DeviceUpdater
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DeviceUpdater));
    internal bool UpdateDeviceEntity(GenericAccessControlDevice device)
    {
      bool updated = false;
      if (device.GenericAccessControlEntity.CanAuthenticate != device.Plugin.CanAuthenticate)
      {
        updated = true;
        device.GenericAccessControlEntity.CanAuthenticate = device.Plugin.CanAuthenticate;
        Log.Info("UpdateDeviceEntity", "CanAuthenticate");
      }
      if (device.GenericAccessControlEntity.CanSetHostOrIP != device.Plugin.CanSetHostOrIP)
      {
        updated = true;
        device.GenericAccessControlEntity.CanSetHostOrIP = device.Plugin.CanSetHostOrIP;
        Log.Info("UpdateDeviceEntity", "CanSetHostOrIP");
      }
      if (device.GenericAccessControlEntity.CanSetPort != device.Plugin.CanSetPort)
      {
        updated = true;
        device.GenericAccessControlEntity.CanSetPort = device.Plugin.CanSetPort;
        Log.Info("UpdateDeviceEntity", "CanSetPort");
      }
      // Clearing NewlyCreated makes the defaults apply only on the first update, so later values
      // for user, password or port are not overwritten.
      if (device.GenericAccessControlEntity.NewlyCreated)
      {
        updated = true;
        device.GenericAccessControlEntity.NewlyCreated = false;
        device.GenericAccessControlEntity.User = device.Plugin.DefaultUsername;
        device.GenericAccessControlEntity.Password = device.Plugin.DefaultPassword;
        device.GenericAccessControlEntity.Port = device.Plugin.DefaultPort;
        Log.Info("UpdateDeviceEntity", "NewlyCreated");
      }
      // Returns true if any flag or the defaults were written; for example, a differing CanSetPort
      // alone gives true.
      Log.Info("UpdateDeviceEntity", string.Format("Return {0}", updated));
      return updated;
    }
  }
}
