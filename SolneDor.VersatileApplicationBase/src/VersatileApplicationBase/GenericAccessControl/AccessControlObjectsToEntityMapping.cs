/*
 * Two interchangeable ways to map external access point and zone IDs to lightweight entities. The
 * cache version answers from two dictionaries that are filled only through its internal Add
 * methods. The no-cache version asks the entity agent on every call: it loads all heavyweight
 * entities of the wanted type, searches them by ExternalID and resolves the match by its internal
 * ID. Both return null when nothing matches, so callers must handle null.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase.GenericAccessControl
{
    internal class AccessControlObjectsToEntityMappingCache : IAccessControlObjectsToEntityMapping
    {
        private readonly Dictionary<long, LightweightEntity> _accessPoints = new Dictionary<long, LightweightEntity>();
        private readonly Dictionary<long, LightweightEntity> _zones = new Dictionary<long, LightweightEntity>();

        public LightweightEntity GetAccessPointEntity(long externalID)
        {
            LightweightEntity ret;
            // TryGetValue leaves ret at null on a miss, so an unknown external ID returns null
            // instead of throwing.
            _accessPoints.TryGetValue(externalID, out ret);
            return ret;
        }

        public LightweightEntity GetZoneEntity(long externalID)
        {
            LightweightEntity ret;
            _zones.TryGetValue(externalID, out ret);
            return ret;
        }

        internal void AddAccessPoint(long externalID, LightweightEntity entity)
        {
            // Indexer assignment means a repeated external ID replaces the earlier entity instead
            // of throwing on the duplicate key.
            _accessPoints[externalID] = entity;
        }

        internal void AddZone(long externalID, LightweightEntity entity)
        {
            _zones[externalID] = entity;
        }
    }

    internal class AccessControlObjectsToEntityMappingNoCache : IAccessControlObjectsToEntityMapping
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (AccessControlObjectsToEntityMappingNoCache));
        private readonly IEntityAgent _entityAgent;

        internal AccessControlObjectsToEntityMappingNoCache(IEntityAgent entityAgent)
        {
            _entityAgent = entityAgent;
        }

        public LightweightEntity GetAccessPointEntity(long externalID)
        {
            // Every lookup loads the full list of GenericAccessPoint entities and scans it
            // linearly, and nothing is kept between calls, so the cost grows with the number of
            // access points.
            var ap = _entityAgent.GetHeavyweightEntitiesByType<GenericAccessPoint>(EntityType.GenericAccessPoint);
            if (ap.Result != Error.OK)
            {
                Log.Warn(nameof(GetAccessPointEntity), $"Error loading zones: {ap}");
                return null;
            }
            // Find returns the first entity whose ExternalID matches; any later entity with the
            // same external ID is never reached.
            var apAp = ap.ReturnValue.Find(z => z.ExternalID == externalID);
            if (apAp == null)
            {
                Log.Warn(nameof(GetAccessPointEntity), $"AccessPoint {externalID} not found in {ap.ReturnValue.Count} zones");
                return null;
            }
            // The heavyweight match only supplies its internal ID; the lightweight form comes from
            // a second agent call and is returned unchanged.
            return _entityAgent.GetLightweightEntity(apAp.ID);
        }

        public LightweightEntity GetZoneEntity(long externalID)
        {
            MethodResult<List<GenericAccessControlZone>> zonesResult = _entityAgent.GetHeavyweightEntitiesByType<GenericAccessControlZone>(EntityType.GenericAccessControlZone);
            if (zonesResult.Result != Error.OK)
            {
                Log.Warn("GetZoneEntity", $"Error loading zones: {zonesResult}");
                return null;
            }

            // Same pattern as the access point lookup: a load failure or a missing match is logged
            // and gives null.
            GenericAccessControlZone zone = zonesResult.ReturnValue.Find(z => z.ExternalID == externalID);
            if (zone == null)
            {
                Log.Warn("GetZoneEntity", $"Zone {externalID} not found in {zonesResult.ReturnValue.Count} zones");
                return null;
            }

            return _entityAgent.GetLightweightEntity(zone.ID);
        }
    }
}
