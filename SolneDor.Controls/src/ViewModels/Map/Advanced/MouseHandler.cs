/*
 * Turns mouse input on the map into polygon drawing and label visibility changes on the map view
 * model. Clicks add points to the first selected object's polygon only in config mode with drawing
 * mode on. Moves feed the pointer position to that polygon while drawing mode is on, and entering
 * or leaving an icon shows or hides its label.
 */
using System.Windows;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    /// <summary>
    /// Handles the mouse
    /// </summary>
    internal class MouseHandler
    {
        private readonly AdvancedMapViewModel _mapViewModel;

        internal MouseHandler(AdvancedMapViewModel mapViewModel)
        {
            _mapViewModel = mapViewModel;
        }

        internal void OnMouseDown(System.Windows.Point currentMousePosition)
        {
            if (!_mapViewModel.IsConfigMode || !_mapViewModel.IsDrawingModeEnabled)
            {
                return;
            }

            if (_mapViewModel.FirstSelectedObject == null)
            {
                return;
            }

            // The polygon view is added to MapObjects only when the polygon holds exactly two
            // points at the time of the click, before that click's point is added.
            if (_mapViewModel.FirstSelectedObject.PolygonViewModel.Polygon.Points.Count == 2)
            {
                var polyLine = new SolneDor.Controls.Map.PolygonView { DataContext = _mapViewModel.FirstSelectedObject.PolygonViewModel };
                _mapViewModel.MapObjects.Add(polyLine);
            }

            _mapViewModel.FirstSelectedObject.AddPointToPolygon(currentMousePosition, false);
        }

        internal void OnMouseMove(System.Windows.Point position)
        {
            if (_mapViewModel.IsDrawingModeEnabled)
            {
                // The screen position is converted to a geo location first; this path checks
                // drawing mode but not config mode.
                _mapViewModel.FirstSelectedObject?.PolygonViewModel.AddGeoPointToPolygon(_mapViewModel.ScreenToLocation(position), true);
            }
        }

        /// <summary>
        /// Shows the label of an object when the mouse enters its icon.
        /// </summary>
        public void OnMouseEnterIcon(IMapObjectViewModel mapObjectViewModel)
        {
            // Labels that are always visible are left alone.
            if (mapObjectViewModel.LabelAlwaysVisible)
            {
                return;
            }
            mapObjectViewModel.LabelViewModel.Visible = true;
        }

        /// <summary>
        /// Deactivates the flyover tooltips of an mapObject.
        /// </summary>
        public void OnMouseLeaveIcon(IMapObjectViewModel mapObjectViewModel)
        {
            // Leaving a camera icon also hides the preview window.
            if (mapObjectViewModel.IconViewModel.IsCamera)
            {
                ApplicationViewModel.ViewModel.PreviewWindowHandling.HidePreviewWindow();
            }

            if (!mapObjectViewModel.LabelAlwaysVisible)
            {
                mapObjectViewModel.LabelViewModel.Visible = false;
            }
        }
    }
}
