/*
 * Declares a handler that keeps map elements, looked up by entity ID. It has callbacks for objects
 * that are added, removed or changed, it saves elements, and it starts alarms for given camera IDs
 * in an installation or ends them.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public interface IMapObjectHandler
    {
        Action<IMapObject> MapObjectAdded { get; set; }
        Action<IMapObject> MapObjectRemoved { get; set; }
        Action<IMapObject> MapObjectChanged { get; set; }
        void Update();
        Error SaveMapElements();
        void RemoveMapObject(IMapObject mapObject);
        Error AddMapElement(MapElement mapElement);
        MapElement GetMapElementById(long entityId);
        bool ContainsMapElement(long entityId);
        void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs);
        void EndAlarm();
    }
}
