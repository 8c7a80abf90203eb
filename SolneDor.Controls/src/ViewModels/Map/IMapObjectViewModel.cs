using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using SolneDor.Controls.ViewModels.Map.SpecificMapObject;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// A map object drawn as an icon, with an optional polygon and a label; positions are relative
    /// to the map size.
    /// </summary>
    public interface IMapObjectViewModel : IDisposable
    {
        /// <summary>
        /// HasPolygon can be false even when SupportsPolygon is true, until a polygon is drawn.
        /// </summary>
        bool SupportsPolygon { get; set; }
        bool HasPolygon { get; }
        bool IsContextMenuVisible { get; }
        IMapObject MapObject { get; }
        IEnumerable<Control> GetControls();
        IconViewModel IconViewModel { get; }
        PolygonViewModel PolygonViewModel { get; }
        LabelViewModel LabelViewModel { get; }

        /// <summary>
        /// Relative to the map size, so the icon stays in place when the map is resized.
        /// </summary>
        Point RelativeMapObjectPoint { get; set; }
        bool LabelAlwaysVisible { get; set; }
        double RelativeSize { get; set; }

        /// <summary>
        /// Called once the user closes the polygon, after the last point has been added.
        /// </summary>
        void OnPolygonFinished();
        double ZIndex { get; set; }

        void OnMapSizeChanged();
        void UpdateIsFieldOfViewVisible();

        /// <summary>
        /// Updates the icon position based on the current map information
        /// (map size, relative point of object)
        /// </summary>
        void UpdateIconPosition();

        /// <summary>
        /// Updates property IsFieldOfViewVisible depending on the current map scale.
        /// If zoom level is below the minimum allowed level for the field of view,
        /// it will be hidden.
        /// </summary>
        void UpdateIsFieldOfViewVisibleDependingOnScale(bool displayFieldOfView);

        void UpdateEntity();
        void HighlightIcon(bool b);

        /// <summary>
        ///     Adds a new point to the polygon
        /// </summary>
        /// <param name="polygonPoint">The new point</param>
        /// <param name="temporary">Indicates if the point is temporary</param>
        void AddPointToPolygon(Point polygonPoint, bool temporary);

        /// <summary>
        /// Returns the corresponding center point for this map object which should be used to locate the icon.
        /// (Will be <code>null</code> relievably seldom, only if the icon is currently not available, for example because of the selected
        /// scale of the map. I.e. the polygon might reveal this point.)
        /// </summary>
        /// <param name="oldImageWidth">Old icon width</param>
        /// <param name="oldImageHeight">Old icon height</param>
        Point? GetRelativeCenterPointOfIcon(double oldImageWidth, double oldImageHeight);

        /// <summary>
        /// Updates property IsPolygonLabelVisible depending on the current map scale.
        /// If zoom level is below the minimum allowed level for the polygon label,
        /// it will be hidden.
        /// </summary>
        void UpdateIsPolygonLabelVisibleDependingOnScale(bool displayPolygonLabel);
    }
}
