/*
 * Finds the AnalyticsServer3DDevice entities that run on this machine and returns them keyed by
 * shared-memory URI. GetLocalDevices loads every device of that type from the repository and drops
 * those with no SharedMemoryUri. For each remaining device it checks the IP of the module named by
 * the device's REID and, if that IP is not local, the IP of that module's failover module. Modules
 * are fetched by ID through GetModule and kept in a per-instance cache, so devices that share a
 * module cost one repository lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.DigitalBarriers
{
   public class LocalDeviceProvider
   {
      private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LocalDeviceProvider));

      private readonly IEntityRepository _entityRepository;
      private readonly Func<string, bool> _isIpAddressLocal;

      /// <summary>
      /// Holds only successful, non-null lookups, and entries are never removed, so each module's
      /// LastIP is read once for the life of this instance.
      /// </summary>
      private readonly Dictionary<long, RuntimeAnalyticsServer> _moduleCache;

      public LocalDeviceProvider(IEntityRepository entityRepository, Func<string, bool> isIpAddressLocal)
      {
         _entityRepository = entityRepository;
         _isIpAddressLocal = isIpAddressLocal;
         _moduleCache = new Dictionary<long, RuntimeAnalyticsServer>();
      }

      /// <summary>
      /// Throws ArgumentException when two local devices share the same SharedMemoryUri, because
      /// ToDictionary does not allow duplicate keys.
      /// </summary>
      public Dictionary<string, AnalyticsServer3DDevice> GetLocalDevices()
      {
         return GetAllAnalyticsServer3DDevices()
            .Where(device => !string.IsNullOrEmpty(device.SharedMemoryUri))
            .Where(IsDeviceLocal)
            .ToDictionary(device => device.SharedMemoryUri, device => device);
      }

      private IEnumerable<AnalyticsServer3DDevice> GetAllAnalyticsServer3DDevices()
      {
         var methodResult = _entityRepository.GetHeavyweightEntitiesByType<AnalyticsServer3DDevice>(EntityType.AnalyticsServer3DDevice);

         if (methodResult.Result != Error.OK)
         {
            Log.Debug("GetAllAnalyticsServer3DDevices", $"GetHeavyweightEntitiesByType returned {methodResult.Result}");
            // A failed repository call yields an empty sequence, so GetLocalDevices returns an
            // empty dictionary instead of failing.
            return Array.Empty<AnalyticsServer3DDevice>();
         }
         return methodResult.ReturnValue;
      }

      private bool IsDeviceLocal(AnalyticsServer3DDevice device)
      {
         var deviceModule = GetModule(device.REID);

         if (deviceModule == null)
         {
            Log.Warn("GetModule", $"Could not get main module for {device.Name} / {device.ID.FormatAsIDWithOriginalValue()}");
            return false;
         }

         // A device whose main module is local is accepted without loading the failover module.
         if (IsModuleIpLocal(deviceModule.LastIP))
            return true;

         var failoverModule = GetModule(deviceModule.FailoverID);
         if (failoverModule == null)
         {
            Log.Warn("GetModule", $"Could not get failover module for {device.Name} / {device.ID.FormatAsIDWithOriginalValue()}");
            return false;
         }

         return IsModuleIpLocal(failoverModule.LastIP);
      }

      private RuntimeAnalyticsServer GetModule(long moduleId)
      {
         // Misses are not cached, so an ID that failed or returned null is queried again on every
         // call and keeps returning null.
         if (!_moduleCache.TryGetValue(moduleId, out var cachedModule))
         {
            var getModuleResult = _entityRepository.GetHeavyweightEntityByID<RuntimeAnalyticsServer>(moduleId);
            if (getModuleResult.Result == Error.OK)
            {
               if (getModuleResult.ReturnValue != null)
               {
                  cachedModule = getModuleResult.ReturnValue;
                  _moduleCache.Add(moduleId, cachedModule);
               }
               else
               {
                  Log.Info("GetModule", $"Tried Getting RuntimeAnalyticsServer {moduleId.FormatAsIDWithOriginalValue()}, " +
                                        $"but retrieved entity is NULL");
               }
            }
            else
            {
               Log.Info("GetModule", $"Tried Getting RuntimeAnalyticsServer {moduleId.FormatAsIDWithOriginalValue()}: " +
                                     $"{getModuleResult.Result}");
            }
         }
         return cachedModule;
      }

      private bool IsModuleIpLocal(string moduleIp)
      {
         return !string.IsNullOrEmpty(moduleIp) && (_isIpAddressLocal.Invoke(moduleIp) || moduleIp.Equals("::1") || moduleIp.Equals("127.0.0.1"));
      }
   }
}
