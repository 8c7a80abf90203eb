/*
 * Zooms the map around a screen point by halving or doubling the map scale and moving the map
 * location relative to the settings coordinate. Other zoom modes leave the map unchanged.
 */
using SolneDor.AdvancedMapBase;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    internal class ZoomHandler
    {
        private readonly AdvancedMapViewModel _mapViewModel;
        private readonly IAdvancedMap _advancedMap;

        internal ZoomHandler(AdvancedMapViewModel mapViewModel, IAdvancedMap advancedMap)
        {
            _mapViewModel = mapViewModel;
            _advancedMap = advancedMap;
        }

        internal void ZoomOnIcon(double x, double y, ZoomMode zoomMode)
        {
            double scale = _advancedMap.Scale;
            SettingsViewModel settingsViewModel = _mapViewModel.GetMapSettings();
            System.Windows.Point location =
                _advancedMap.LocationToScreen(new System.Windows.Point(settingsViewModel.CoordinateX,
                    settingsViewModel.CoordinateY));

            switch (zoomMode)
            {
                case ZoomMode.ZOOM_IN:
                    scale /= 2.0;
                    // The point passed to SetLocation is the screen midpoint of the settings point
                    // and (x, y). For example, location (400, 300) and point (600, 500) give (500,
                    // 400).
                    double zoomInX = (location.X / 2.0) + (x / 2.0);
                    double zoomInY = (location.Y / 2.0) + (y / 2.0);
                    System.Windows.Point zoomInPoint = _advancedMap.ScreenToLocation(new System.Windows.Point(zoomInX, zoomInY));
                    _advancedMap.SetLocation(zoomInPoint.X, zoomInPoint.Y, scale);
                    break;
                case ZoomMode.ZOOM_OUT:
                    scale *= 2.0;
                    // Reflects (x, y) through the settings point, so the same numbers give (200,
                    // 100).
                    double zoomOutX = (location.X * 2.0) - x;
                    double zoomOutY = (location.Y * 2.0) - y;
                    System.Windows.Point zoomOutPoint = _advancedMap.ScreenToLocation(new System.Windows.Point(zoomOutX, zoomOutY));
                    _advancedMap.SetLocation(zoomOutPoint.X, zoomOutPoint.Y, scale);
                    break;
            }
        }
    }
}
