using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    /// <summary>
    /// This class handles all MapObjects that represents entities in the map
    /// In order to observe changes it uses the MapElementRepository
    /// Usage:
    /// 1. Initialize and subscribe to MapObjectAdded and MapObjectRemoved
    /// 2. Set alarm with SetAlarm and EndAlarm
    /// </summary>
    public class MapObjectHandler : IMapObjectHandler, IDisposable
    {        
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(MapObjectHandler));
        private readonly IEntityRepository _entityRepository;
        private readonly IMapElementRepository _mapElementRepository;
        private readonly IMapObjectFactory _mapObjectFactory;
        private readonly List<IMapObject> _mapObjects;
        private readonly object _lock;
        private Guid _activeAlarmInstallationId;
        private List<long> _activeAlarmCameraIds;

        /// <summary>
        /// Raised when a MapObject was added to the MapElementRepository
        /// </summary>
        public Action<IMapObject> MapObjectAdded { get; set; }

        /// <summary>
        /// Raised when a MapObject was removed from the MapElementRepository
        /// </summary>
        public Action<IMapObject> MapObjectRemoved { get; set; }

        /// <summary>
        /// Raised when a MapObject was changed in the MapElementRepository
        /// </summary>
        public Action<IMapObject> MapObjectChanged { get; set; }

        public MapObjectHandler(IEntityRepository entityRepository, IMapElementRepository mapElementRepository, IMapObjectFactory mapObjectFactory)
        {
            _entityRepository = entityRepository;
            _mapElementRepository = mapElementRepository;
            _mapObjectFactory = mapObjectFactory;
            _lock = new object();
            _mapObjects = new List<IMapObject>();

            _mapElementRepository.Changed += OnMapElementRepositoryChanged;
        }

        /// <summary>
        /// Removes all subscriptions
        /// </summary>
        public void Dispose()
        {
            MapObjectAdded = null;
            MapObjectRemoved = null;
            _mapElementRepository.Changed -= OnMapElementRepositoryChanged;
            if (_mapElementRepository is IDisposable d)
            { 
                d.Dispose();
            }

            _mapObjects.ForEach(mapObject => mapObject.Dispose());
            _mapObjects.Clear();
        }

        /// <summary>
        /// Repository change notifications may arrive on other threads, so the whole reconciliation
        /// runs under _lock.
        /// </summary>
        private void OnMapElementRepositoryChanged()
        {
            lock (_lock)
            {
                OnMapElementRepositoryChangedUnsynchronized();
            }
        }

        /// <summary>
        /// The order is add, then remove, then change. Removed elements are gone before
        /// CheckForChanged runs, so its Find does not return null for them.
        /// </summary>
        private void OnMapElementRepositoryChangedUnsynchronized()
        {
            // only worry about elements that are displayed in the map
            var currentMapElements = _mapElementRepository.GetAll()
                                                          .Where(mapElement => mapElement.IsDisplayedOnMap)
                                                          .ToList();

            CheckForAdded(currentMapElements);
            CheckForRemoved(currentMapElements);
            CheckForChanged(currentMapElements);

            // sync the alarm state because nearly all new MapObjects should start with alarm display
            SetAlarmStateToMapObjects(_activeAlarmInstallationId != Guid.Empty);
        }

        private void CheckForAdded(List<MapElement> currentMapElements)
        {
            var newMapElements = currentMapElements.Where(IsAdded).ToList();
            // Entities are loaded in one batch. A partial failure only logs, and elements whose
            // entity is missing are skipped silently.
            var result = _entityRepository.GetHeavyweightEntitiesByID(newMapElements.Select(mapElement => mapElement.ID).ToList());
            if (result.Result != Error.OK)
            {
                // some entities may not be loaded -> no occurence of NullReferenceException if entity is not found!
                Log.Info(nameof(CheckForAdded), $"Some elements could not be loaded: {result.Result}");
            }
          
            foreach (MapElement mapElement in newMapElements)
            {
                var ent = result.ReturnValue.Find(e => e.ID == mapElement.ID);
                if (ent != null)
                {
                    var mapObject = _mapObjectFactory.GetInstance(ent, mapElement);
                    if (mapObject != null)
                    {
                        _mapObjects.Add(mapObject);
                        RaiseEvent(MapObjectAdded, mapObject, true);
                    }
                }
            }
        }

        private bool IsAdded(MapElement element)
        {
            return !_mapObjects.Exists(mapObject => mapObject.MapElement.ID == element.ID);
        }

        private void CheckForRemoved(List<MapElement> currentMapElements)
        {
            // Iterates over a copy, because the loop removes items from _mapObjects.
            foreach (var mapObject in new List<IMapObject>(_mapObjects))
            {
                if (!currentMapElements.Exists(mapElement => mapElement.ID == mapObject.MapElement.ID))
                {
                    // This lock is re-entrant, since the caller already holds _lock.
                    lock (_lock)
                    {
                        _mapObjects.Remove(mapObject);
                    }

                    // Listeners are told before Dispose, so they still get a usable object.
                    RaiseEvent(MapObjectRemoved, mapObject, true);
                    mapObject.Dispose();
                }
            }
        }

        private void CheckForChanged(List<MapElement> currentMapElements)
        {
            var equalityComparer = new MapElementEqualityComparer();

            // Iterates over a copy, because the change is applied as remove plus re-add, which
            // alters _mapObjects.
            foreach (var mapObject in new List<IMapObject>(_mapObjects))
            {
                var existingMapElement = mapObject.MapElement;
                var newMapElement = currentMapElements.Find(me => me.ID == existingMapElement.ID);

                //// map element is changed
                if (!equalityComparer.Equals(existingMapElement, newMapElement))
                {
                    ////  remove existing mapObject
                    RemoveMapObject(mapObject, false);

                    ////  add changed mapObject
                    if (AddMapElement(newMapElement, false) != Error.OK)
                    {
                        // keep the element in the repository so it is not lost; listeners drop the
                        // removed object, and the next change adds the element again
                        _mapElementRepository.Add(newMapElement);
                        RaiseEvent(MapObjectRemoved, mapObject, true);
                        continue;
                    }

                    // Looked up afresh because AddMapElement creates a new object.
                    var mapObjectChanged = _mapObjects.Find(mo => mo.MapElement.ID == newMapElement.ID);
                    RaiseEvent(MapObjectChanged, mapObjectChanged, true);
                }
            }
        }

        public bool ContainsMapElement(long entityId)
        {
            return _mapObjects.Select(mapObject => mapObject.MapElement).Any(mapElement => mapElement.ID == entityId);
        }

        /// <summary>
        /// Pushes the alarm state to all MapObjects in the internal list and sets already added MapObjects to alarm in future
        /// (This is intended and must be so. Because the alarm state should be transfered to all new MapObjects)
        /// </summary>
        /// <param name="installationID"></param>
        /// <param name="alarmCameraIds"></param>
        public void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIds)
        {
            // Stored so objects added later get the same alarm when reconciliation reapplies it.
            this._activeAlarmInstallationId = installationID;
            this._activeAlarmCameraIds = alarmCameraIds.ToList();
            SetAlarmStateToMapObjects(true);
        }

        /// <summary>
        /// Pushes the alarm state to all MapObjects in the internal list and sets already added MapObjects to no alarm in future
        /// (This is intended and must be so. Because the alarm state should be transfered to all new MapObjects)
        /// </summary>
        public void EndAlarm()
        {
            // Pushes false while the installation id and camera list are still set, and only then
            // clears them.
            SetAlarmStateToMapObjects(false);
            this._activeAlarmInstallationId = Guid.Empty;
            this._activeAlarmCameraIds = null;
        }

        private void SetAlarmStateToMapObjects(bool alarmActive)
        {
            foreach (var mapObject in new List<IMapObject>(_mapObjects))
            {
                mapObject.SetAlarm(_activeAlarmInstallationId, _activeAlarmCameraIds, alarmActive);
            }
        }

        public Error SaveMapElements()
        {
            lock (_lock)
            {
                return _mapElementRepository.Save();
            }
        }

        public void Update()
        {
            lock (_lock)
            {
                UpdateUnsynchronized();
            }
        }

        private void UpdateUnsynchronized()
        {
            // Not a copy, so the repository's Update must not trigger a synchronous reconciliation
            // that alters _mapObjects, or the enumeration throws.
            foreach (var mapObject in _mapObjects)
            {
                mapObject.UpdateEntity();
                _mapElementRepository.Update(mapObject.MapElement);
            }
        }

        /// <summary>
        /// This method removes a MapObject and raise an MapObjectRemoved event
        /// </summary>
        /// <param name="mapObject"></param>
        public void RemoveMapObject(IMapObject mapObject)
        {
            RemoveMapObject(mapObject, true);
        }

        private void RemoveMapObject(IMapObject mapObject, bool raiseEvent)
        {
            lock (_lock)
            {
                _mapElementRepository.Delete(mapObject.MapElement);
                _mapObjects.Remove(mapObject);
            }

            RaiseEvent(MapObjectRemoved, mapObject, raiseEvent);
            mapObject.Dispose();
        }

        /// <summary>
        /// This method adds a MapObject and raises a MapObjectAdded event
        /// </summary>
        public Error AddMapElement(MapElement mapElement)
        {
            return AddMapElement(mapElement, true);
        }

        private Error AddMapElement(MapElement mapElement, bool raiseEvent)
        {          
            HeavyweightEntity ent;
            // An ID of 0 means the element has no entity; the factory receives null for it.
            if (mapElement.ID != 0)
            {
                MethodResult<HeavyweightEntity> mr = _entityRepository.GetHeavyweightEntityByID<HeavyweightEntity>(mapElement.ID, VmsTimeout.Default);
                if (mr.Result != Error.OK)
                {
                    Log.Info(nameof(AddMapElement), "LayoutElement with ID: " + mapElement.ID.ToString() + " not found!");
                    return mr.Result;
                }

                ent = mr.ReturnValue;
            }
            else
            {
                ent = null;
            }

            return AddMapElement(mapElement, ent, raiseEvent);
        }

        private Error AddMapElement(MapElement mapElement, HeavyweightEntity ent, bool raiseEvent)
        {
            IMapObject mapObject = _mapObjectFactory.GetInstance(ent, mapElement);
            if (mapObject == null)
            {
                // A null from the factory means this element kind is unsupported; nothing is added
                // to the list or the repository.
                return new Error(ErrorCode.VMS_V6_NOT_SUPPORTED);
            }

            lock (_lock)
            {
                _mapObjects.Add(mapObject);
                _mapElementRepository.Add(mapElement);
            }

            RaiseEvent(MapObjectAdded, mapObject, raiseEvent);
            return Error.OK;
        }

        public MapElement GetMapElementById(long entityId)
        {
            return _mapElementRepository.GetMapElementById(entityId);
        }

        /// <summary>
        /// raiseEvent false lets internal remove/add pairs run without notifying listeners.
        /// </summary>
        private void RaiseEvent(Action<IMapObject> action, IMapObject mapObject, bool raiseEvent)
        { 
            if (raiseEvent && action != null)
            {
                action(mapObject);
            }
        }
    }
}
