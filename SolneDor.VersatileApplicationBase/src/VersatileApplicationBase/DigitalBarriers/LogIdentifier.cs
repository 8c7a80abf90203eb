/*
 * Picks a label for log messages: the device name, else the logger's device name, else
 * "[Default]".
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
   class LogIdentifier
   {
      internal string Get(AnalyticsDevice device, DeviceLogger logger)
      {
         return device != null ? device.Name : (logger != null ? logger.DeviceName : "[Default]");
      }
   }
}
