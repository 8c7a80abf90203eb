/*
 * Declares the map tile contract: a grid object that holds an AdvancedMapEntity, is initialised
 * for config or normal mode, manages its map elements and objects, and raises events when these
 * change. A separate screen-map contract converts map locations to screen points and reports what
 * is visible.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
    public interface IAdvancedMapGridObject : IGridObject
    {
        event Action MapEntityChanged;
        event Action<IMapObject> MapObjectChanged;
        event Action<IMapObject> MapObjectAdded;
        event Action<IMapObject> MapObjectRemoved;
        /// <summary>
        /// Returns an Error rather than a bool, and isConfigMode decides the mode in which the map
        /// is set up.
        /// </summary>
        Error Init(bool isConfigMode);
        AdvancedMapEntity MapEntity { get; }
        Error AddMapElement(MapElement mapElement);
        MapElement GetMapElementById(long entityId);
        void UpdateEntity();
        void RemoveMapObject(IMapObject mapObject);
        Error SaveMapElements();
    }

    public interface IAdvancedScreenMap
    {
        Point LocationToScreen(Point position);
        System.Drawing.Rectangle VisibleScreenRectangle { get; }
        bool IsFieldOfViewVisibleDependingOnScale { get; }
    }
}
