/*
 * Places an object's icon, polygon and label in screen coordinates derived from its geo position.
 * The handler works only through the object view model and two delegates supplied at construction:
 * one converts a location to a screen point, and the other returns the map height.
 * UpdateIconPosition moves the icon, refreshes the polygon when there is one, and ends by placing
 * the label. The label is centered on the polygon, or set above or below the icon.
 */
using System;
using System.Linq;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    internal class PositionHandler
    {
        private readonly IMapObjectViewModel _mapObjectViewModel;

        private readonly Func<System.Windows.Point, System.Windows.Point> _locationToScreen;
        private readonly Func<double> _getMapHeight;

        internal PositionHandler(IMapObjectViewModel mapObjectViewModel, Func<System.Windows.Point, System.Windows.Point> locationToScreen, Func<double> getMapHeight)
        {
            _mapObjectViewModel = mapObjectViewModel;
            _locationToScreen = locationToScreen;
            _getMapHeight = getMapHeight;
        }

        internal void UpdatePolygonPosition()
        {
            _mapObjectViewModel.PolygonViewModel.UpdatePolygonFromGeoPoints();
        }

        internal void UpdateIconPosition()
        {
            System.Windows.Point currentPosition =
                _locationToScreen(new System.Windows.Point(_mapObjectViewModel.MapObject.MapElement.X,
                    _mapObjectViewModel.MapObject.MapElement.Y));
            // Icon coordinates are rewritten only when the converted point differs from the stored
            // one, so an unchanged position leaves them as they are.
            if (!_mapObjectViewModel.RelativeMapObjectPoint.Equals(currentPosition))
            {
                _mapObjectViewModel.RelativeMapObjectPoint =
                    _locationToScreen(new System.Windows.Point(_mapObjectViewModel.MapObject.MapElement.X, _mapObjectViewModel.MapObject.MapElement.Y));
                _mapObjectViewModel.IconViewModel.X = _mapObjectViewModel.RelativeMapObjectPoint.X;
                _mapObjectViewModel.IconViewModel.Y = _mapObjectViewModel.RelativeMapObjectPoint.Y;
            }

            if (_mapObjectViewModel.HasPolygon)
            {
                UpdatePolygonPosition();
            }

            UpdateLabelPosition();
        }

        internal void UpdateLabelPosition()
        {
            if (_mapObjectViewModel.HasPolygon)
            {
                OnCalculateLabelPositionForPolygons();
            }
            else
            {
                OnCalculateLabelPositionForIcons();
            }
        }

        private void OnCalculateLabelPositionForIcons()
        {
            if (_mapObjectViewModel.LabelViewModel == null)
            {
                return;
            }

            // A label without a positive width and height is not placed.
            if (_mapObjectViewModel.LabelViewModel.WindowWidth <= 0 ||
                _mapObjectViewModel.LabelViewModel.WindowHeight <= 0)
            {
                return;
            }

            // The label is centered over the icon and set above it by half the icon height times
            // RelativeSize. For example, icon Y 300, height 40, RelativeSize 1 and label height 20
            // give Y = 300 - 20 - 20 = 260.
            _mapObjectViewModel.LabelViewModel.X = _mapObjectViewModel.IconViewModel.X -
                                                   (_mapObjectViewModel.LabelViewModel.WindowWidth / 2);
            _mapObjectViewModel.LabelViewModel.Y = _mapObjectViewModel.IconViewModel.Y -
                                                   (_mapObjectViewModel.IconViewModel.Height / 2) *
                                                   _mapObjectViewModel.RelativeSize -
                                                   _mapObjectViewModel.LabelViewModel.WindowHeight;
            // NaN coordinates are replaced by 1 so the label keeps a numeric position.
            if (double.IsNaN(_mapObjectViewModel.LabelViewModel.X))
            {
                _mapObjectViewModel.LabelViewModel.X = 1;
            }

            if (double.IsNaN(_mapObjectViewModel.LabelViewModel.Y))
            {
                _mapObjectViewModel.LabelViewModel.Y = 1;
            }

            // A label whose top lies in the upper half of the map is moved below the icon instead.
            // With a map height of 400, icon Y 100 first gives 60, which is under 200, so Y
            // becomes 100 + 20 + 4 = 124.
            if (_mapObjectViewModel.LabelViewModel.Y < _getMapHeight() / 2)
            {
                _mapObjectViewModel.LabelViewModel.Y =
                    _mapObjectViewModel.IconViewModel.Y +
                    (_mapObjectViewModel.IconViewModel.Height / 2) *
                    _mapObjectViewModel.RelativeSize +
                    _mapObjectViewModel.IconViewModel.Height * 0.1;
            }
        }

        private void OnCalculateLabelPositionForPolygons()
        {
            PolygonCalculator polygonCalculator = new PolygonCalculator();
            // Polygon labels are centered on the center point that PolygonCalculator finds for the
            // polygon's screen points.
            System.Windows.Point centerPoint =
                polygonCalculator.GetPolygonCenterPoint(_mapObjectViewModel.PolygonViewModel.Polygon.Points.ToList());
            _mapObjectViewModel.LabelViewModel.X = centerPoint.X - _mapObjectViewModel.LabelViewModel.WindowWidth / 2.0;
            _mapObjectViewModel.LabelViewModel.Y = centerPoint.Y -
                                                   _mapObjectViewModel.LabelViewModel.WindowHeight /
                                                   2.0;
        }
    }
}
