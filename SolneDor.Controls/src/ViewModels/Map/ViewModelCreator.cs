/*
 * Builds the icon, polygon and label child view models of one map object view model from its
 * stored map object. LabelViewModelCreation has to run before PolygonViewModelCreation, because
 * the polygon is built around the label view model. IconViewModelCreation sets up the icon and,
 * when it has one, its field of view. It then places the icon on the map from percentage
 * coordinates.
 */
using System.Reflection;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.Map
{
    public class ViewModelCreator
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly MapObjectViewModel _mapObjectViewModel;

        public ViewModelCreator(MapObjectViewModel mapObjectViewModel)
        {
            _mapObjectViewModel = mapObjectViewModel;
        }

        public void IconViewModelCreation(IMapViewModel mapViewModel, IInstallationRepository installationRepository)
        {
            var mapObject = _mapObjectViewModel.MapObject;

            // A null repository falls back to the shared InstallationManager instance.
            _mapObjectViewModel.IconViewModel = new IconViewModel(_mapObjectViewModel,
                installationRepository ?? InstallationManager.GetInstance(), mapObject.IsCamera);
            _mapObjectViewModel.IconViewModel.LoadIconImage();
            // An area never gets an enabled icon, whatever the object's own flag says.
            _mapObjectViewModel.IconViewModel.IsEnabled = !mapObject.MapElement.IsArea  && mapObject.IsEnabled;
            // The cast drops the fraction, so 45.7 degrees becomes 45.
            _mapObjectViewModel.IconViewModel.RotationAngle = (int) mapObject.IconRotationAngle;
            _mapObjectViewModel.IconViewModel.AlarmActive = mapObject.AlarmState;
            _mapObjectViewModel.IconViewModel.IsCamera = mapObject.IsCamera;

            if (_mapObjectViewModel.IconViewModel.HasFieldOfView)
            {
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Color = mapObject.FieldOfViewColor;
                // Each of these two assignments resizes the field of view from the larger map
                // side, taken from the mapViewModel parameter rather than from MapViewModel.
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.MapWidth = mapViewModel.Width;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.MapHeight = mapViewModel.Height;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.InnerRadius = mapObject.FieldOfViewInnerRadius;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.OuterRadius = mapObject.FieldOfViewOuterRadius;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Transparancy = mapObject.FieldOfViewTransparency;
                _mapObjectViewModel.UpdateIsFieldOfViewVisible();
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Angle = mapObject.FieldOfViewAngle;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.RotationAngle = (int) mapObject.RotationAngle;
                // These copy RelativeMapObjectPoint as it stands here, because it is recomputed
                // only further down.
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.X = _mapObjectViewModel.RelativeMapObjectPoint.X;
                _mapObjectViewModel.IconViewModel.FieldOfViewViewModel.Y = _mapObjectViewModel.RelativeMapObjectPoint.Y;
                _mapObjectViewModel.IconViewModel.LockRotationAngles = mapObject.LockRotationAngles;
            }

            // Stored X and Y are percentages of the map size, so X = 25 on a map 800 wide gives
            // 200.
            var pointX = mapObject.MapElement.X * _mapObjectViewModel.MapViewModel.Width / 100;
            var pointY = mapObject.MapElement.Y * _mapObjectViewModel.MapViewModel.Height / 100;
            _mapObjectViewModel.RelativeMapObjectPoint = new System.Windows.Point(pointX, pointY);
            _mapObjectViewModel.IconViewModel.X = _mapObjectViewModel.RelativeMapObjectPoint.X;
            _mapObjectViewModel.IconViewModel.Y = _mapObjectViewModel.RelativeMapObjectPoint.Y;
            // Only positions beyond the right or bottom edge trigger the reset, and only the icon
            // moves to the center; RelativeMapObjectPoint keeps the computed value. For example, X
            // = 150 on a map 800 wide gives 1200, so the icon goes to 400.
            if (_mapObjectViewModel.IconViewModel.X > _mapObjectViewModel.MapViewModel.Width ||
                _mapObjectViewModel.IconViewModel.Y > _mapObjectViewModel.MapViewModel.Height)
            {
                Log.Warn(nameof(MapObjectViewModel),
                    "The position of the map object on the map that was received from ent was invalid. Reset position of the object in center of the map");
                _mapObjectViewModel.IconViewModel.X = _mapObjectViewModel.MapViewModel.Width / 2;
                _mapObjectViewModel.IconViewModel.Y = _mapObjectViewModel.MapViewModel.Height / 2;
            }
        }

        public void PolygonViewModelCreation()
        {
            var mapObject = _mapObjectViewModel.MapObject;

            // Reads LabelViewModel, so LabelViewModelCreation must already have run.
            _mapObjectViewModel.PolygonViewModel = new PolygonViewModel(_mapObjectViewModel.LabelViewModel);
            _mapObjectViewModel.PolygonViewModel.IsEnabled = mapObject.IsEnabled;
            // Width and Height are assigned before the relative points are passed in.
            _mapObjectViewModel.PolygonViewModel.Width = _mapObjectViewModel.MapViewModel.Width;
            _mapObjectViewModel.PolygonViewModel.Height = _mapObjectViewModel.MapViewModel.Height;
            _mapObjectViewModel.PolygonViewModel.SetRelativePointsToPolygon(mapObject.PolygonPoints);
            _mapObjectViewModel.PolygonViewModel.TransparencyLevel = mapObject.PolygonTransparency;
            _mapObjectViewModel.PolygonViewModel.Color = mapObject.PolygonColor;
            _mapObjectViewModel.PolygonViewModel.OnColorChanged();
            _mapObjectViewModel.PolygonViewModel.AlarmActive = mapObject.AlarmState;
            // Fixed at -1, the same default that FieldOfViewViewModel uses.
            _mapObjectViewModel.PolygonViewModel.ZIndex = -1;
        }

        public void LabelViewModelCreation()
        {
            var mapObject = _mapObjectViewModel.MapObject;

            _mapObjectViewModel.LabelViewModel = new LabelViewModel();
            _mapObjectViewModel.LabelAlwaysVisible = mapObject.ShowLabelAlways;
            // Visible is forced on only for labels that are always visible; otherwise it keeps the
            // LabelViewModel default.
            if (_mapObjectViewModel.LabelAlwaysVisible)
            {
                _mapObjectViewModel.LabelViewModel.Visible = true;
            }

            _mapObjectViewModel.LabelViewModel.Name = mapObject.EntityName;
        }
    }
}
