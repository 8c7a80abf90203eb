using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Finds where entities are referenced in an installation's configuration (alarms, layers,
    /// maps, patrols, tours, buttons, devices, groups, access control ...): every configured
    /// entity of those kinds is read and asked for the searched IDs.
    /// </summary>
    public class EntityReferenceSearch
    {
        private readonly Dictionary<Type, ISearchIn> _searchers = new Dictionary<Type, ISearchIn>
        {
            { typeof(Alarm), new SearchInAlarm() },
            { typeof(Button), new SearchInButton() },
            { typeof(CameraManagement), new SearchInCameraManagement() },
            { typeof(EventInterfaceDeviceEntity), new SearchInEventInterfaceDevice() },
            { typeof(GenericAccessControl), new SearchInGenericAccessControl() },
            { typeof(GenericAccessPoint), new SearchInGenericAccessPoint() },
            { typeof(GridLayerEntity), new SearchInGridLayer() },
            { typeof(Group), new SearchInGroup() },
            { typeof(MapEntity), new SearchInMap() },
            { typeof(Patrol), new SearchInPatrol() },
            { typeof(RuntimeVersatileApplication), new SearchInRuntimeVersatileApplication() },
            { typeof(Tour), new SearchInTour() },
            { typeof(VideoServerEntity), new SearchInVideoServer() },
            { typeof(VideoSourceEntity), new SearchInVideoSource() },
        };

        /// <summary>
        /// The references to the entities in the installation's entities below rootEntityID (0:
        /// the whole installation).
        /// </summary>
        public MethodResult<List<EntityReferenceSearchResult>> GetReferences(Guid installationID, long rootEntityID, long[] entityIDs)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return new MethodResult<List<EntityReferenceSearchResult>>(new Error(ErrorCode.MISSING_PARAMETER));
            }
            var repository = installation.EntityAgent;
            var results = new List<EntityReferenceSearchResult>();
            foreach (var entity in repository.GetAllLightweightEntities())
            {
                if (rootEntityID != 0 && !IsBelow(entity, rootEntityID))
                {
                    continue;
                }
                Type systemType;
                if (!HeavyweightEntityTypeMapping.TryGetType(entity.Type, out systemType))
                {
                    continue;
                }
                var searcher = _searchers.FirstOrDefault(pair => pair.Key.IsAssignableFrom(systemType)).Value;
                if (searcher == null)
                {
                    continue;
                }
                var heavyweightEntity = repository.GetHeavyweightEntityByID<HeavyweightEntity>(entity.ID);
                if (heavyweightEntity.Result == Error.OK && searcher.IsType(heavyweightEntity.ReturnValue))
                {
                    searcher.Search(repository, entityIDs, heavyweightEntity.ReturnValue, results);
                }
            }
            return new MethodResult<List<EntityReferenceSearchResult>>(Error.OK, results);
        }

        /// <summary>
        /// The references to the entities in a tree of heavyweight entities already read, such as
        /// GetHeavyweightEntitiesAsTree gives.
        /// </summary>
        public MethodResult<List<EntityReferenceSearchResult>> GetReferences(HeavyweightEntity root, long[] entityIDs)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(root.InstallationID);
            if (installation == null)
            {
                return new MethodResult<List<EntityReferenceSearchResult>>(new Error(ErrorCode.MISSING_PARAMETER));
            }
            var results = new List<EntityReferenceSearchResult>();
            var entities = new Stack<HeavyweightEntity>();
            entities.Push(root);
            while (entities.Count > 0)
            {
                var entity = entities.Pop();
                var searcher = _searchers.FirstOrDefault(pair => pair.Key.IsInstanceOfType(entity)).Value;
                if (searcher != null && searcher.IsType(entity))
                {
                    searcher.Search(installation.EntityAgent, entityIDs, entity, results);
                }
                entity.Children.ForEach(entities.Push);
            }
            return new MethodResult<List<EntityReferenceSearchResult>>(Error.OK, results);
        }

        private static bool IsBelow(LightweightEntity entity, long rootEntityID)
        {
            for (var current = entity; current != null; current = current.GetLogicalParent())
            {
                if (current.ID == rootEntityID)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
