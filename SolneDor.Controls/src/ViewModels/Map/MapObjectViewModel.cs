using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;
using SolneDor.Controls.ViewModels.Map.SpecificMapObject;
using SolneDor.Media.GridObjects;
using Button = SolneDor.BusinessLogic.HeavyweightEntities.Button;
using EntityType = SolneDor.Base.EntityType;

namespace SolneDor.Controls.ViewModels.Map
{
    /// <summary>
    /// Connects one object of a picture map to its icon, label, field-of-view and polygon views. Positions are map
    /// pixels; the map element keeps them as percent of the map's size. In setup mode, edits of those parts raise
    /// Modified so that UpdateEntity can write them back. Intrusion areas and rules, access-controlled doors and
    /// signal and relay buttons get their context menu and label from their specific map object.
    /// </summary>
    public class MapObjectViewModel : ObservableObject, IMapObjectViewModel
    {
        private readonly IInstallationRepository _installationRepository;
        private readonly ISpecificMapObject _specificMapObject;
        private readonly PositionHandler _positionHandler;
        private readonly Control _iconView;
        private readonly Control _labelView = new LabelView();
        private Control _polygonView;
        private bool _supportsPolygon;
        private bool _labelAlwaysVisible;
        private double _relativeSize;
        private Point _relativeMapObjectPoint;
        private bool _ignoreModified;
        private bool _isFieldOfViewVisibleDependingOnScale = true;
        private IButtonHelper _buttonHelper = ButtonHelper.GetInstance();

        public MapViewModel MapViewModel { get; }

        public IMapObject MapObject { get; }

        public IconViewModel IconViewModel { get; set; }

        public PolygonViewModel PolygonViewModel { get; set; }

        public LabelViewModel LabelViewModel { get; set; }

        private MapContextMenuViewModel ContextMenuViewModel { get; set; }

        /// <summary>
        /// A single-subscriber hook that Dispose clears.
        /// </summary>
        public Action Modified;

        public bool SupportsPolygon
        {
            get => _supportsPolygon;
            set => Set(ref _supportsPolygon, value);
        }

        public bool HasPolygon => PolygonViewModel?.Polygon.Points.Count > 0;

        public bool IsContextMenuVisible => _iconView?.ContextMenu != null && _iconView.ContextMenu.IsVisible;

        public MapObjectViewModel(MapViewModel mapViewModel, IMapObject mapObject, IViewFactory iconViewFactory,
            IInstallationRepository installationRepository)
        {
            MapViewModel = mapViewModel;
            MapObject = mapObject;
            _installationRepository = installationRepository;
            _positionHandler = new PositionHandler(this, ToMapPixels, () => MapViewModel.Height);
            MapObject.VisibilityChanged = OnMapObjectVisibilityChanged;

            IViewFactory viewFactory = iconViewFactory ?? new ViewFactoryCircleSegment();
            _iconView = MapViewModel.IsConfigMode ? viewFactory.CreateConfigModeView() : viewFactory.CreateUserModeView();

            ViewModelCreator creator = new ViewModelCreator(this);
            creator.IconViewModelCreation(MapViewModel, _installationRepository);
            creator.LabelViewModelCreation();
            creator.PolygonViewModelCreation();
            AfterIconViewModelCreation();
            AfterLabelViewModelCreation();
            AfterPolygonViewModelCreation();

            switch (mapObject.LightweightEntity.Type)
            {
                case EntityType.SPC_AREA:
                case EntityType.SPC_DIRECTIONAL_AREA:
                    _specificMapObject = new SpcAreaMapObject(mapObject, IconViewModel);
                    break;
                case EntityType.SPC_RULE:
                    _specificMapObject = new SpcEventMapObject(mapObject, IconViewModel);
                    break;
                case EntityType.ACCESS_CONTROLLED_DOOR:
                    _specificMapObject = new SiPassMapObject(_installationRepository, mapObject);
                    break;
                case EntityType.RelayButton:
                case EntityType.SignalButton:
                    _specificMapObject = new EventInterfaceMapObject(mapObject);
                    break;
            }

            SupportsPolygon = MapObject.SupportsPolygon;
            RelativeSize = MapObject.Size;

            MapObject.AlarmStateChanged += OnAlarmModeChanged;
            MapObject.EntityChanged += OnMapObjectChanged;
            // Once by hand, so icon, label and enabled state match the entity before any change event arrives.
            OnMapObjectChanged();

            if (MapViewModel.IsConfigMode)
            {
                IconViewModel.Modified = OnMapObjectModified;
                if (IconViewModel.HasFieldOfView)
                {
                    IconViewModel.FieldOfViewViewModel.Modified = OnMapObjectModified;
                }
                PolygonViewModel.Modified = OnMapObjectModified;
            }
        }

        /// <summary>
        /// The map element's percent of the map's size in map pixels: X 25 on an 800 wide map gives 200.
        /// </summary>
        private Point ToMapPixels(Point percent)
        {
            return new Point(percent.X * MapViewModel.Width / 100, percent.Y * MapViewModel.Height / 100);
        }

        private void AfterIconViewModelCreation()
        {
            _iconView.DataContext = IconViewModel;
            IconViewModel.UpdatePositionEvent += _positionHandler.UpdateLabelPosition;
            IconViewModel.MouseDownClickIcon += OnIconClicked;
            IconViewModel.MouseDownUpIcon += OnIconClickedFinished;
            IconViewModel.MouseDownOnIcon += OnIconMouseDown;
        }

        private void AfterLabelViewModelCreation()
        {
            LabelViewModel.UpdateGeometryEvent += _positionHandler.UpdateLabelPosition;
            _positionHandler.UpdateLabelPosition();
            CalculateLabelHeight();
            _labelView.DataContext = LabelViewModel;
        }

        private void AfterPolygonViewModelCreation()
        {
            // In setup mode, clicks on the polygon select it instead of running the object's action.
            if (!MapViewModel.IsConfigMode)
            {
                PolygonViewModel.MouseClick += OnIconClicked;
                PolygonViewModel.MouseDown += OnIconMouseDown;
                PolygonViewModel.MouseUp += OnIconClickedFinished;
            }
            else
            {
                PolygonViewModel.MouseClick += OnPolygonClicked;
            }

            if (MapObject.PolygonPoints.Count > 0)
            {
                _polygonView = new PolygonView { DataContext = PolygonViewModel };
            }
        }

        public void Dispose()
        {
            MapObject.AlarmStateChanged -= OnAlarmModeChanged;
            MapObject.EntityChanged -= OnMapObjectChanged;
            MapObject.VisibilityChanged = null;

            LabelViewModel.UpdateGeometryEvent -= _positionHandler.UpdateLabelPosition;
            if (IconViewModel.FieldOfViewViewModel != null)
            {
                IconViewModel.FieldOfViewViewModel.Modified = null;
            }
            IconViewModel.UpdatePositionEvent -= _positionHandler.UpdateLabelPosition;
            IconViewModel.MouseDownClickIcon -= OnIconClicked;
            IconViewModel.MouseDownUpIcon -= OnIconClickedFinished;
            IconViewModel.MouseDownOnIcon -= OnIconMouseDown;
            IconViewModel.Dispose();

            PolygonViewModel.MouseClick -= OnIconClicked;
            PolygonViewModel.MouseClick -= OnPolygonClicked;
            PolygonViewModel.MouseDown -= OnIconMouseDown;
            PolygonViewModel.MouseUp -= OnIconClickedFinished;
            PolygonViewModel.Modified = null;

            Modified = null;
        }

        /// <summary>
        /// The polygon view and the field of view may be null; callers skip null entries.
        /// </summary>
        public IEnumerable<Control> GetControls()
        {
            return new[] { _iconView, _labelView, IconViewModel.FieldOfView, _polygonView };
        }

        public Point RelativeMapObjectPoint
        {
            get => _relativeMapObjectPoint;
            set
            {
                if (Set(ref _relativeMapObjectPoint, value))
                {
                    IconViewModel.X = _relativeMapObjectPoint.X;
                    IconViewModel.Y = _relativeMapObjectPoint.Y;
                    if (IconViewModel.HasFieldOfView)
                    {
                        IconViewModel.FieldOfViewViewModel.X = _relativeMapObjectPoint.X;
                        IconViewModel.FieldOfViewViewModel.Y = _relativeMapObjectPoint.Y;
                    }
                    OnMapObjectModified();
                }
            }
        }

        public bool LabelAlwaysVisible
        {
            get => _labelAlwaysVisible;
            set
            {
                Set(ref _labelAlwaysVisible, value);
                if (LabelViewModel != null)
                {
                    LabelViewModel.Visible = value;
                    LabelViewModel.AlwaysVisible = value;
                }
                OnMapObjectModified();
            }
        }

        public double RelativeSize
        {
            get => _relativeSize;
            set
            {
                Set(ref _relativeSize, value);
                IconViewModel.RelativeSize = value;
                _positionHandler.UpdateLabelPosition();
                OnMapObjectModified();
            }
        }

        public double ZIndex
        {
            get => IconViewModel?.ZIndex ?? 0;
            set
            {
                if (IconViewModel is null || LabelViewModel is null)
                {
                    return;
                }

                LabelViewModel.ZIndex = value;
                IconViewModel.ZIndex = value;
                // The field of view and the outline sit one layer below the icon, so they never cover it.
                if (IconViewModel.HasFieldOfView)
                {
                    IconViewModel.FieldOfViewViewModel.ZIndex = value - 1;
                }
                if (HasPolygon)
                {
                    PolygonViewModel.ZIndex = value - 1;
                }
            }
        }

        /// <summary>
        /// The icon's point as a fraction of the map's former size, or null while the map had no size.
        /// </summary>
        public Point? GetRelativeCenterPointOfIcon(double oldImageWidth, double oldImageHeight)
        {
            if (oldImageWidth <= 0 || oldImageHeight <= 0)
            {
                return null;
            }
            return new Point(RelativeMapObjectPoint.X / oldImageWidth, RelativeMapObjectPoint.Y / oldImageHeight);
        }

        public void OnPolygonFinished()
        {
            OnMapObjectModified();
            _positionHandler.UpdateLabelPosition();
            RaisePropertyChanged(nameof(HasPolygon));
        }

        public void OnAlarmModeChanged(bool alarmState)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<bool>(OnAlarmModeChanged), alarmState);
                return;
            }

            if (HasPolygon)
            {
                PolygonViewModel.AlarmActive = alarmState;
            }
            IconViewModel.AlarmActive = alarmState;
        }

        private void OnMapObjectChanged()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(OnMapObjectChanged));
                return;
            }

            UpdateIconViewModel();
            ContextMenuViewModel = _specificMapObject?.ContextMenuViewModel;
            // A specific object's label goes before the entity's name.
            LabelViewModel.Name = _specificMapObject?.Label ?? MapObject.EntityName;
            CalculateLabelHeight();
            IconViewModel.IsAnimated = _specificMapObject?.IsAnimated ?? false;
            IconViewModel.IsSpcRule = _specificMapObject?.IsSpcRule ?? false;
        }

        private void OnMapObjectVisibilityChanged(SolneDor.Media.GridObjects.MapObject sender)
        {
            SetMapObjectVisibility();
        }

        private void OnMapObjectModified()
        {
            if (!_ignoreModified)
            {
                Modified?.Invoke();
            }
        }

        private void OnPolygonClicked()
        {
            MapViewModel.OnObjectGotFocus(this);
        }

        private void OnIconClicked()
        {
            if (MapViewModel.IsConfigMode)
            {
                MapViewModel.OnObjectGotFocus(this);
                return;
            }

            // A button runs its action here unless it uses a second action; it opens no layer or menu.
            if (MapObject.Entity is Button button)
            {
                if (!button.UseSecondAction)
                {
                    _buttonHelper.DoButtonAction(button);
                }
                return;
            }

            if (MapViewModel.Show1x1LayerAllowed && !SuppressOpenNewGridLayer())
            {
                ApplicationViewModel.ViewModel.ShowGridLayer(MapObject.Entity.InstallationID, MapObject.Entity.ID,
                    ApplicationViewModel.ViewModel.CurrentDisplayMode, -1);
            }

            if (ContextMenuViewModel?.Items.Count > 0 && (_specificMapObject?.HasRightForContextMenu ?? true))
            {
                var menu = _iconView.ContextMenu;
                if (menu != null)
                {
                    menu.ItemsSource = ContextMenuViewModel.Items;
                    menu.IsOpen = true;
                }
            }
        }

        private void OnIconClickedFinished()
        {
            if (MapObject.Entity is Button entity)
            {
                ApplicationViewModel.ViewModel.MouseUpOnButton(entity);
            }
        }

        private void OnIconMouseDown()
        {
            if (MapObject.Entity is Button entity)
            {
                ApplicationViewModel.ViewModel.MouseDownOnButton(entity);
            }
        }

        /// <summary>
        /// Signal buttons, relay buttons and actions, with their subtypes, open no layer.
        /// </summary>
        private bool SuppressOpenNewGridLayer()
        {
            var entityAgent = _installationRepository.GetInstallationFacade(MapObject.Entity.InstallationID).EntityAgent;
            return entityAgent.IsEqualOrSubtypeOf(EntityType.SignalButton, MapObject.Entity.Type) ||
                   entityAgent.IsEqualOrSubtypeOf(EntityType.RelayButton, MapObject.Entity.Type) ||
                   entityAgent.IsEqualOrSubtypeOf(EntityType.Action, MapObject.Entity.Type);
        }

        public void UpdateIconPosition()
        {
            IconViewModel.X = RelativeMapObjectPoint.X;
            IconViewModel.Y = RelativeMapObjectPoint.Y;
            _positionHandler.UpdateLabelPosition();
        }

        private void UpdateIconViewModel()
        {
            IconViewModel.IconVisibility = MapObject.Visibility;
            UpdateIsFieldOfViewVisible();
            // Areas are drawn as polygons, so their icon is never enabled.
            IconViewModel.IsEnabled = !MapObject.MapElement.IsArea && MapObject.IsEnabled;
            IconViewModel.IsUnavailable = MapObject.LightweightEntity.InheritedStatus.IsStatusError();
            IconViewModel.EntityImage.UpdateImage(MapObject.IsConfigMode);
        }

        public void SetMapObjectVisibility()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(SetMapObjectVisibility));
                return;
            }

            IconViewModel.IconVisibility = MapObject.Visibility;
            UpdateIsFieldOfViewVisible();
            if (HasPolygon)
            {
                PolygonViewModel.Visible = MapObject.Visibility;
            }
            // A hidden icon hides the label outside setup mode; a shown icon shows it again only when it is always shown.
            if (!IconViewModel.IconVisibility)
            {
                if (!MapObject.IsConfigMode)
                {
                    LabelViewModel.Visible = MapObject.Visibility;
                }
            }
            else if (LabelAlwaysVisible)
            {
                LabelViewModel.Visible = MapObject.Visibility;
            }
        }

        private void CalculateLabelHeight()
        {
            // A map 500 high gives a line 30 high in setup mode and 20 otherwise; each line of the name adds one.
            double singleLabelHeight = MapViewModel.Height * (MapViewModel.IsConfigMode ? 0.06 : 0.04);
            int numberOfLines = string.IsNullOrWhiteSpace(LabelViewModel.Name) ? 0 : LabelViewModel.Name.Split('\n').Length;
            LabelViewModel.Height = singleLabelHeight * numberOfLines;
        }

        public void OnMapSizeChanged()
        {
            // A resize is no edit of the user's.
            _ignoreModified = true;
            CalculateLabelHeight();
            // The icon's side is one percent of the map's width; its view scales it by RelativeSize (a percent).
            IconViewModel.Width = MapViewModel.Width / 100;
            IconViewModel.Height = IconViewModel.Width;
            IconViewModel.OnMapSizeChanged(MapViewModel.Width, MapViewModel.Height);
            PolygonViewModel.Width = MapViewModel.Width;
            PolygonViewModel.Height = MapViewModel.Height;
            if (HasPolygon)
            {
                PolygonViewModel.SetRelativePointsToPolygon(MapObject.PolygonPoints);
            }
            if (IconViewModel.HasFieldOfView)
            {
                IconViewModel.FieldOfViewViewModel.MapWidth = MapViewModel.Width;
                IconViewModel.FieldOfViewViewModel.MapHeight = MapViewModel.Height;
                IconViewModel.FieldOfViewViewModel.UpdateFieldOfViewPoints();
            }
            _ignoreModified = false;
        }

        public void UpdateIsFieldOfViewVisible()
        {
            if (IconViewModel.FieldOfViewViewModel != null)
            {
                IconViewModel.FieldOfViewViewModel.IsFieldOfViewVisible =
                    MapViewModel.ShowFieldOfView && MapObject.Visibility && _isFieldOfViewVisibleDependingOnScale;
            }
        }

        public void UpdateIsFieldOfViewVisibleDependingOnScale(bool displayFieldOfView)
        {
            _isFieldOfViewVisibleDependingOnScale = displayFieldOfView;
            UpdateIsFieldOfViewVisible();
        }

        public void UpdateIsPolygonLabelVisibleDependingOnScale(bool displayPolygonLabel)
        {
            if (IconViewModel.HasPolygon)
            {
                if (LabelViewModel.AlwaysVisible)
                {
                    LabelViewModel.Visible = displayPolygonLabel;
                }
                PolygonViewModel.IsLabelVisible = displayPolygonLabel;
            }
        }

        /// <summary>
        /// Writes the icon's place (as percent of the map's size), label, size, field of view and polygon back to
        /// the map object.
        /// </summary>
        public void UpdateEntity()
        {
            MapObject.MapElement.X = (float)(IconViewModel.X * 100 / MapViewModel.Width);
            MapObject.MapElement.Y = (float)(IconViewModel.Y * 100 / MapViewModel.Height);
            MapObject.ShowLabelAlways = LabelAlwaysVisible;
            if (IconViewModel.HasFieldOfView)
            {
                MapObject.RotationAngle = IconViewModel.FieldOfViewViewModel.RotationAngle;
                MapObject.FieldOfViewInnerRadius = IconViewModel.FieldOfViewViewModel.InnerRadius;
                MapObject.FieldOfViewOuterRadius = IconViewModel.FieldOfViewViewModel.OuterRadius;
                MapObject.FieldOfViewColor = IconViewModel.FieldOfViewViewModel.Color;
                MapObject.FieldOfViewTransparency = IconViewModel.FieldOfViewViewModel.Transparancy;
                MapObject.FieldOfViewAngle = IconViewModel.FieldOfViewViewModel.Angle;
                MapObject.LockRotationAngles = IconViewModel.LockRotationAngles;
            }
            MapObject.IconRotationAngle = IconViewModel.RotationAngle;
            MapObject.Size = RelativeSize;
            MapObject.ShowFieldOfView = MapViewModel.ShowFieldOfView;
            if (HasPolygon)
            {
                MapObject.PolygonTransparency = PolygonViewModel.TransparencyLevel;
                MapObject.PolygonColor = PolygonViewModel.Color;
                MapObject.PolygonPoints = PolygonViewModel.GetRelativePoints();
            }
        }

        public void HighlightIcon(bool flag)
        {
            IconViewModel.Highlight = flag;
        }

        public void AddPointToPolygon(Point polygonPoint, bool temporary)
        {
            PolygonViewModel.AddPointToPolygon(polygonPoint, temporary);
            // The first point of a new outline creates its view.
            if (_polygonView == null)
            {
                _polygonView = new PolygonView { DataContext = PolygonViewModel };
                RaisePropertyChanged(nameof(HasPolygon));
            }
        }

        public void SetButtonHelper(IButtonHelper buttonHelper)
        {
            _buttonHelper = buttonHelper;
        }
    }
}
