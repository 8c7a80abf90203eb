/*
 * Resolves external access-point and zone IDs to lightweight entities in two ways behind one
 * interface. The cache variant is filled through AddAccessPoint and AddZone and answers from
 * dictionaries. The uncached variant asks the entity agent on every call. Both answer null when an
 * ID has no match.
 */
using System.Collections.Generic;
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase
{
   

    internal class AccessControlObjectsToEntityMappingCache : IAccessControlObjectsToEntityMapping
    {
        /// <summary>
        /// Keyed by external ID; access points and zones sit in separate maps, so the same ID may
        /// appear in both without clashing.
        /// </summary>
        private readonly Dictionary<long, LightweightEntity> AccessPoints = new Dictionary<long, LightweightEntity>();
        private readonly Dictionary<long, LightweightEntity> Zones = new Dictionary<long, LightweightEntity>();

        public LightweightEntity GetAccessPointEntity(long externalID)
        {
            // TryGetValue leaves result null on a miss, so an unknown ID returns null instead of
            // throwing.
            AccessPoints.TryGetValue(externalID, out LightweightEntity result);
            return result;
        }

        public LightweightEntity GetZoneEntity(long externalID)
        {
            Zones.TryGetValue(externalID, out LightweightEntity result);
            return result;
        }

        internal void AddAccessPoint(long externalID, LightweightEntity entity)
        {
            // Indexer assignment replaces an existing mapping for the same ID rather than throwing
            // as Dictionary.Add would.
            AccessPoints[externalID] = entity;
        }

        internal void AddZone(long externalID, LightweightEntity entity)
        {
            Zones[externalID] = entity;
        }
    }

    /// <summary>
    /// Each lookup loads every entity of the type and scans the list, so a call costs a full type
    /// load and nothing is kept between calls.
    /// </summary>
    internal class AccessControlObjectsToEntityMappingNoCache : IAccessControlObjectsToEntityMapping
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IEntityAgent EntityAgent;

        internal AccessControlObjectsToEntityMappingNoCache(IEntityAgent entityAgent)
        {
            EntityAgent = entityAgent;
        }

        public LightweightEntity GetAccessPointEntity(long externalID) 
        {
            // A failed load is logged and answers null, the same result as an ID that is not
            // found.
            MethodResult<List<GenericAccessPoint>> accessPointResult = EntityAgent.GetHeavyweightEntitiesByType<GenericAccessPoint>(EntityType.GenericAccessPoint);
            if (accessPointResult.Result != Error.OK)
            {
                Log.Warn("GetAccessPointEntity", $"Error loading zones: {accessPointResult}");
                return null;
            }

            // Find returns the first item whose ExternalID matches; its internal ID is then used
            // to fetch the lightweight entity.
            GenericAccessPoint accessPoint = accessPointResult.ReturnValue.Find(z => z.ExternalID == externalID);
            if (accessPoint == null)
            {
                Log.Warn("GetAccessPointEntity", $"AccessPoint {externalID} not found in {accessPointResult.ReturnValue.Count} zones");
                return null;
            }

            return EntityAgent.GetLightweightEntity(accessPoint.ID);
        }

        public LightweightEntity GetZoneEntity(long externalID)
        {
            MethodResult<List<GenericAccessControlZone>> zonesResult = EntityAgent.GetHeavyweightEntitiesByType<GenericAccessControlZone>(EntityType.GenericAccessControlZone);
            if (zonesResult.Result != Error.OK)
            {
                Log.Warn("GetZoneEntity", $"Error loading zones: {zonesResult}");
                return null;
            }

            GenericAccessControlZone zone = zonesResult.ReturnValue.Find(z => z.ExternalID == externalID);
            if (zone == null)
            {
                Log.Warn("GetZoneEntity", $"Zone {externalID} not found in {zonesResult.ReturnValue.Count} zones");
                return null;
            }

            return EntityAgent.GetLightweightEntity(zone.ID);
        }
    }
}
