/*
 * Builds the icon, polygon and label view models of one AdvancedMapObjectViewModel from its map
 * object and stores them on that view model. Each creation method reads the current map object and
 * overwrites the matching property. PolygonViewModelCreation passes the view model's
 * LabelViewModel into the new polygon, so the polygon gets whatever label is present at that
 * moment. IconViewModelCreation ends by positioning the icon.
 */
using SolneDor.BusinessLogic;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public class ViewModelCreator
    {
        private readonly AdvancedMapObjectViewModel _mapObjectViewModel;

        public ViewModelCreator(AdvancedMapObjectViewModel mapObjectViewModel)
        {
            _mapObjectViewModel = mapObjectViewModel;
        }

        public void IconViewModelCreation(IMapViewModel mapViewModel, IInstallationRepository installationRepository)
        {
            IMapObject mapObject = _mapObjectViewModel.MapObject;
            // A null repository falls back to the InstallationManager instance.
            _mapObjectViewModel.IconViewModel = new IconViewModel(_mapObjectViewModel, installationRepository ?? InstallationManager.GetInstance(), mapObject.IsCamera);

            _mapObjectViewModel.IconViewModel.LoadIconImage();
            // Icons of area elements are disabled whatever the object's own IsEnabled says.
            _mapObjectViewModel.IconViewModel.IsEnabled = !mapObject.MapElement.IsArea && mapObject.IsEnabled;
            // The cast to int drops any fractional part of the angle.
            _mapObjectViewModel.IconViewModel.RotationAngle = (int)mapObject.IconRotationAngle;
            _mapObjectViewModel.IconViewModel.AlarmActive = mapObject.AlarmState;
            _mapObjectViewModel.IconViewModel.IsCamera = mapObject.IsCamera;

            // Field-of-view settings are copied only when the icon has a field of view.
            // UpdateIsFieldOfViewVisible runs after color, map size, radii and transparency are
            // set, but before angle, rotation and position.
            if (_mapObjectViewModel.IconViewModel.HasFieldOfView)
            {
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Color = mapObject.FieldOfViewColor;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.MapWidth = mapViewModel.Width;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.MapHeight = mapViewModel.Height;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.InnerRadius = mapObject.FieldOfViewInnerRadius;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.OuterRadius = mapObject.FieldOfViewOuterRadius;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Transparancy = mapObject.FieldOfViewTransparency;
                _mapObjectViewModel.UpdateIsFieldOfViewVisible();

                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Angle = mapObject.FieldOfViewAngle;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.RotationAngle = (int)mapObject.RotationAngle;
                // The field of view starts at the current RelativeMapObjectPoint, before
                // UpdateIconPosition runs.
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.X = _mapObjectViewModel.RelativeMapObjectPoint.X;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Y = _mapObjectViewModel.RelativeMapObjectPoint.Y;
                _mapObjectViewModel.IconViewModel.LockRotationAngles = mapObject.LockRotationAngles;
            }
            _mapObjectViewModel.UpdateIconPosition();
        }

        public void PolygonViewModelCreation()
        {
            IMapObject mapObject = _mapObjectViewModel.MapObject;
            _mapObjectViewModel.PolygonViewModel =
                new PolygonViewModel(_mapObjectViewModel.LabelViewModel)
                {
                    IsEnabled = mapObject.IsEnabled,
                    AlarmActive = mapObject.AlarmState,
                    Width = _mapObjectViewModel.AdvancedMapViewModel.Width,
                    Height = _mapObjectViewModel.AdvancedMapViewModel.Height
                };
            // Points are set from the map object's PolygonPoints, and the same list is later
            // assigned as GeoPoints.
            _mapObjectViewModel.PolygonViewModel.SetRelativePointsToPolygon(mapObject.PolygonPoints);
            _mapObjectViewModel.PolygonViewModel.TransparencyLevel = mapObject.PolygonTransparency;
            _mapObjectViewModel.PolygonViewModel.Color = mapObject.PolygonColor;
            _mapObjectViewModel.PolygonViewModel.OnColorChanged();
            _mapObjectViewModel.PolygonViewModel.ZIndex = -1;
            _mapObjectViewModel.PolygonViewModel.LocationToScreen = _mapObjectViewModel.AdvancedMapViewModel.LocationToScreen;
            _mapObjectViewModel.PolygonViewModel.ScreenToLocation = _mapObjectViewModel.AdvancedMapViewModel.ScreenToLocation;
            _mapObjectViewModel.PolygonViewModel.GeoPoints = _mapObjectViewModel.MapObject.PolygonPoints;
            // OnColorChanged is called again once LocationToScreen, ScreenToLocation and GeoPoints
            // are set.
            _mapObjectViewModel.PolygonViewModel.OnColorChanged();
        }

        public void LabelViewModelCreation()
        {
            IMapObject mapObject = _mapObjectViewModel.MapObject;
            _mapObjectViewModel.LabelViewModel = new LabelViewModel();
            _mapObjectViewModel.LabelAlwaysVisible = mapObject.ShowLabelAlways;
            // Only the always-visible case sets Visible; otherwise the label keeps the
            // LabelViewModel default.
            if (_mapObjectViewModel.LabelAlwaysVisible)
            {
                _mapObjectViewModel.LabelViewModel.Visible = true;
            }
            _mapObjectViewModel.LabelViewModel.Name = mapObject.EntityName;
        }
    }
}
