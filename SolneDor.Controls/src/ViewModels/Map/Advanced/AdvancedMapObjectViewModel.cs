/*
 * Binds one map object to the views drawn on a geographic map: an icon, a label, an optional field
 * of view and an optional polygon. The constructor picks a config-mode or user-mode icon view and
 * has a ViewModelCreator build the icon, label and polygon view models. It then wires their events
 * and the map object's alarm, entity and visibility callbacks, and Dispose detaches these
 * handlers. Edits made on screen are reported through Modified, and UpdateEntity writes position,
 * size, field-of-view and polygon data back to the map object, converting screen points to
 * locations. Handlers that can be raised off the UI thread re-invoke themselves through
 * DelegateUtils before touching view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Map;
using SolneDor.Controls.ViewModels.Map.SpecificMapObject;
using SolneDor.Media.GridObjects;
using Button = SolneDor.BusinessLogic.HeavyweightEntities.Button;
using EntityType = SolneDor.Base.EntityType;

namespace SolneDor.Controls.ViewModels.Map.Advanced
{
    public class AdvancedMapObjectViewModel : ObservableObject, IMapObjectViewModel, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Built by CreatePolygonView, either during construction when the map object already has
        /// polygon points or later by AddPointToPolygon; until then it stays null.
        /// </summary>
        private System.Windows.Controls.Control _polygonView;
        /// <summary>
        /// Forwards mouse moves over the polygon view to the map's MoveMap, so the map can be
        /// dragged across a polygon; disposed in Dispose.
        /// </summary>
        private ControlMouseMoveHandler _polygonMouseMoveHandler;
        private readonly IInstallationRepository _installationRepository;
        /// <summary>
        /// Set only for relay and signal buttons. For other entity types it is null, so the label
        /// falls back to the entity name and the context-menu right check counts as granted.
        /// </summary>
        private readonly ISpecificMapObject _specificMapObject;
        /// <summary>
        /// Keeps the label placed relative to the icon; it gets the map's LocationToScreen
        /// conversion and a callback that reads _maxY, so it always sees the latest map height
        /// recorded by OnMapSizeChanged.
        /// </summary>
        private readonly PositionHandler _positionHandler;
        private bool _supportsPolygon;
        private Point _relativeMapObjectPoint;

        #endregion Private Fields

        #region Properties

        /// <summary>
        /// Taken from the specific map object on each entity change; OnIconClicked opens the icon's
        /// context menu only when this holds items.
        /// </summary>
        private MapContextMenuViewModel ContextMenuViewModel { get; set; }

        public bool SupportsPolygon
        {
            get => _supportsPolygon;
            set => Set(ref _supportsPolygon, value);
        }

        /// <summary>
        /// True only once a polygon view model exists with at least one point; a null
        /// PolygonViewModel yields false through the lifted comparison.
        /// </summary>
        public bool HasPolygon => PolygonViewModel?.Polygon.Points.Count > 0;

        public bool IsContextMenuVisible => _iconView?.ContextMenu != null && _iconView.ContextMenu.IsVisible;

        public SolneDor.Media.GridObjects.IMapObject MapObject { get; set; }

        public IConfigAdvancedMapViewModel AdvancedMapViewModel { get; set; }

        public IconViewModel IconViewModel { get; set; }

        public PolygonViewModel PolygonViewModel { get; set; }

        public LabelViewModel LabelViewModel { get; set; }

        /// <summary>
        /// Only a real change, where Set returns true, moves the icon and its field of view and
        /// raises Modified; assigning the same point does nothing.
        /// </summary>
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

                    Modified?.Invoke();
                }
            }
        }

        /// <summary>
        /// A public delegate field rather than an event, so assigning it replaces any earlier
        /// subscriber; Dispose sets it to null.
        /// </summary>
        public System.Action Modified;
        private bool _labelAlwaysVisible;
        private double _relativeSize;

        #endregion Properties

        #region .ctor

        /// <summary>
        /// Config-mode or user-mode view chosen in the constructor; its ContextMenu is the menu
        /// OnIconClicked opens.
        /// </summary>
        private readonly Control _iconView;
        private readonly Control _labelView = new LabelView();
        /// <summary>
        /// Mutes Modified while OnMapSizeChanged rescales the icon and field of view, so a map
        /// resize is not reported as an edit.
        /// </summary>
        private bool _ignoreModified;
        private double _maxX;
        private double _maxY;
        /// <summary>
        /// Scale-dependent part of field-of-view visibility; it starts false, so the field of view
        /// stays hidden until UpdateIsFieldOfViewVisibleDependingOnScale passes true.
        /// </summary>
        private bool _isFieldOfViewVisibleDependingOnScale;

        /// <summary>
        /// Replaceable through SetButtonHelper; runs the button action when a button icon is
        /// clicked.
        /// </summary>
        private IButtonHelper _buttonHelper = ButtonHelper.GetInstance();

        public AdvancedMapObjectViewModel(IConfigAdvancedMapViewModel mapViewModel, SolneDor.Media.GridObjects.IMapObject mapObject,
            IViewFactory iconViewFactory, IInstallationRepository installationRepository)
        {
            _installationRepository = installationRepository;

            AdvancedMapViewModel = mapViewModel;
            MapObject = mapObject;

            if (AdvancedMapViewModel != null)
            {
                // The position handler must exist before CreateViewModels, because the After...
                // steps subscribe to it and call it.
                _positionHandler = new PositionHandler(this, AdvancedMapViewModel.LocationToScreen,
                       () => _maxY);

                AdvancedMapViewModel.ShowFieldOfView = MapObject.ShowFieldOfView;
                MapObject.VisibilityChanged = OnMapObjectVisibilityChanged;

                if (AdvancedMapViewModel.IsConfigMode)
                {
                    _iconView = iconViewFactory.CreateConfigModeView();
                }
                else
                {
                    _iconView = iconViewFactory.CreateUserModeView();
                }

                CreateViewModels();

                // Only relay and signal buttons get a specific map object; every other type leaves
                // it null.
                switch (mapObject.LightweightEntity.Type)
                {
                    case EntityType.RelayButton:
                    case EntityType.SignalButton:
                        _specificMapObject = new EventInterfaceMapObject(mapObject);
                        break;
                }

                SupportsPolygon = MapObject.SupportsPolygon;
                // The RelativeSize setter pushes the size to the icon, moves the label and raises
                // Modified.
                RelativeSize = MapObject.Size;

                MapObject.AlarmStateChanged += OnAlarmModeChanged;
                MapObject.EntityChanged += OnMapObjectChanged;
                // Runs the entity-change handler once so icon state, label name, label height and
                // the field-of-view flag match the current entity.
                OnMapObjectChanged();

                // Edits from the icon, field of view and polygon feed Modified only in config
                // mode; in user mode those Modified delegates are left unassigned here.
                if (AdvancedMapViewModel.IsConfigMode)
                {
                    IconViewModel.Modified = OnMapObjectModified;

                    if (IconViewModel.HasFieldOfView)
                    {
                        IconViewModel.FieldOfViewViewModel.Modified = OnMapObjectModified;
                    }

                    if (HasPolygon)
                    {
                        PolygonViewModel.Modified = OnMapObjectModified;
                    }
                }
            }

            IconViewModel.IsAnimated = false;
            IconViewModel.IsSpcRule = false;

            MapObject.EntityChanged += OnMapObjectChanged;
        }

        private void CreateViewModels()
        {
            ViewModelCreator splitter = new ViewModelCreator(this);
            splitter.IconViewModelCreation(AdvancedMapViewModel, _installationRepository);
            splitter.LabelViewModelCreation();
            splitter.PolygonViewModelCreation();

            // The After... steps use the icon, label and polygon view models, so they run only
            // after all three creation calls.
            AfterIconViewModelCreation();
            AfterLabelViewModelCreation();
            AfterPolygonViewModelCreation();

            UpdateIconViewModel();
        }

        private void AfterIconViewModelCreation()
        {
            _iconView.DataContext = IconViewModel;

            // Both icon position updates and label geometry updates move the label through the
            // same position handler.
            IconViewModel.UpdatePositionEvent += _positionHandler.UpdateLabelPosition;
            IconViewModel.MouseDownClickIcon += OnIconClicked;
            IconViewModel.MouseDownUpIcon += OnIconClickedFinished;
            IconViewModel.MouseDownOnIcon += OnIconMouseDown;
            IconViewModel.MouseWheelUpOnIcon += OnMouseWheelUp;
            IconViewModel.MouseWheelDownOnIcon += OnMouseWheelDown;

            if (IconViewModel.HasFieldOfView && AdvancedMapViewModel.IsConfigMode)
            {
                IconViewModel.FieldOfViewViewModel.Modified = OnMapObjectModified;
            }
        }

        private void AfterLabelViewModelCreation()
        {
            LabelViewModel.UpdateGeometryEvent += _positionHandler.UpdateLabelPosition;
            // Places and sizes the label before binding it to its view.
            _positionHandler.UpdateLabelPosition();
            CalculateLabelHeight();

            _labelView.DataContext = LabelViewModel;
        }

        private void AfterPolygonViewModelCreation()
        {
            PolygonViewModel.MouseWheelUpOnPolygon += OnMouseWheelUp;
            PolygonViewModel.MouseWheelDownOnPolygon += OnMouseWheelDown;

            // In user mode a polygon behaves like its icon: click, press and release run the same
            // handlers.
            if (!AdvancedMapViewModel.IsConfigMode)
            {
                PolygonViewModel.MouseClick += OnIconClicked;
                PolygonViewModel.MouseDown += OnIconMouseDown;
                PolygonViewModel.MouseUp += OnIconClickedFinished;
            }

            // A polygon view is built here only when the map object already has points; otherwise
            // AddPointToPolygon builds it later.
            if (MapObject.PolygonPoints.Count > 0)
            {
                CreatePolygonView();
            }
        }

        private void CreatePolygonView()
        {
            _polygonView = new PolygonView { DataContext = PolygonViewModel };
            _polygonMouseMoveHandler = new ControlMouseMoveHandler(_polygonView, AdvancedMapViewModel.MoveMap);
        }

        #endregion .ctor

        #region IDisposable Members

        public void Dispose()
        {
            // Detaches from the map object first, then from the label, icon and polygon view
            // models, mirroring the subscriptions made in the constructor and the After... steps.
            MapObject.AlarmStateChanged -= OnAlarmModeChanged;
            MapObject.EntityChanged -= OnMapObjectChanged;
            MapObject.VisibilityChanged = null;
            MapObject.Dispose();

            LabelViewModel.UpdateGeometryEvent -= _positionHandler.UpdateLabelPosition;
            
            if (IconViewModel.FieldOfViewViewModel != null)
            {
                IconViewModel.FieldOfViewViewModel.Modified = null;
            }
            IconViewModel.UpdatePositionEvent -= _positionHandler.UpdateLabelPosition;
            IconViewModel.MouseDownClickIcon -= OnIconClicked;
            IconViewModel.MouseDownUpIcon -= OnIconClickedFinished;
            IconViewModel.MouseDownOnIcon -= OnIconMouseDown;
            IconViewModel.MouseWheelUpOnIcon -= OnMouseWheelUp;
            IconViewModel.MouseWheelDownOnIcon -= OnMouseWheelDown;
            IconViewModel.Dispose();
            
            _polygonMouseMoveHandler?.Dispose();
            PolygonViewModel.MouseClick -= OnIconClicked;
            PolygonViewModel.MouseDown -= OnIconMouseDown;
            PolygonViewModel.MouseUp -= OnIconClickedFinished;
            PolygonViewModel.MouseWheelUpOnPolygon -= OnMouseWheelUp;
            PolygonViewModel.MouseWheelDownOnPolygon -= OnMouseWheelDown;
            PolygonViewModel.Modified = null;

            Modified = null;
        }

        #endregion IDisposable Members

        #region Public Methods

        /// <summary>
        /// The polygon slot is null until a polygon view exists, and the field-of-view slot comes
        /// from the icon view model, so callers may see null entries.
        /// </summary>
        public IEnumerable<Control> GetControls()
        {
            return new[] { _iconView, _labelView, IconViewModel.FieldOfView, _polygonView };
        }

        #endregion Public Methods

        #region Private Methods

        private void OnLabelAlwaysVisibleChanged()
        {
            // Turning the flag on both shows the label and marks it always visible; turning it off
            // hides it.
            LabelViewModel.Visible = LabelAlwaysVisible;
            LabelViewModel.AlwaysVisible = LabelAlwaysVisible;
            Modified?.Invoke();
        }

        private void OnRelativeSizeChange()
        {
            _positionHandler.UpdateLabelPosition();
            Modified?.Invoke();
        }

        /// <summary>
        /// Called when polygon drawing ends: reports the edit unless muted, moves the label and
        /// tells bindings that HasPolygon may have changed.
        /// </summary>
        public void OnPolygonFinished()
        {
            OnMapObjectModified();
            _positionHandler.UpdateLabelPosition();
            RaisePropertyChanged(nameof(HasPolygon));
        }

        #endregion Private Methods

        #region Event Handler

        private void OnIconClickedFinished()
        {
            // Only button entities forward the mouse release to the application view model.
            if (MapObject.Entity is Button entity)
            {
                ApplicationViewModel.ViewModel.MouseUpOnButton(entity);
            }
        }

        public void OnAlarmModeChanged(bool alarmState)
        {
            // Raised by the map object, possibly off the UI thread; the call is re-dispatched with
            // the same alarm state and the current call returns.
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

            // The label prefers the specific object's label text and falls back to the entity
            // name.
            LabelViewModel.Name = _specificMapObject?.Label ?? MapObject.EntityName;
            CalculateLabelHeight();
            AdvancedMapViewModel.ShowFieldOfView = MapObject.ShowFieldOfView;
            // Overrides the IsEnabled set by UpdateIconViewModel: an area element never gets an
            // enabled icon, whatever MapObject.IsEnabled says.
            IconViewModel.IsEnabled = !MapObject.MapElement.IsArea && MapObject.IsEnabled;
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

        private void OnIconClicked()
        {
            // For buttons a click only triggers the button action, and only when UseSecondAction
            // is false; the method returns before any grid layer or context menu handling.
            if (MapObject.Entity is Button button)
            {
                if (!button.UseSecondAction)
                {
                    _buttonHelper.DoButtonAction(button);
                }

                return;
            }

            // Signal buttons, relay buttons and actions never open a grid layer here, because
            // SuppressOpenNewGridLayer returns true for them.
            if (AdvancedMapViewModel.Show1x1LayerAllowed && !SuppressOpenNewGridLayer())
            {
                ApplicationViewModel.ViewModel.ShowGridLayer(MapObject.Entity.InstallationID, MapObject.Entity.ID,
                    ApplicationViewModel.ViewModel.CurrentDisplayMode, -1);
            }

            // The menu opens only outside config mode, with items present, with the right granted
            // (no specific object counts as granted) and with a status-state inherited status.
            if (!AdvancedMapViewModel.SurroundingGridLayer.IsConfigMode)
            {
                if (ContextMenuViewModel?.Items.Count > 0)
                {
                    if (_specificMapObject?.HasRightForContextMenu ?? true)
                    {
                        if (MapObject.LightweightEntity.InheritedStatus.IsStatusState())
                        {
                            var menu = _iconView.ContextMenu;
                            if (menu != null)
                            {
                                // Items are bound at open time, so the menu shows the list taken
                                // at the last entity change.
                                menu.ItemsSource = ContextMenuViewModel.Items;
                                menu.IsOpen = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the entity type equals or derives from SignalButton, RelayButton or Action, as
        /// judged by the installation's entity agent; for example, a type derived from Action
        /// returns true, so clicking it opens no grid layer.
        /// </summary>
        internal bool SuppressOpenNewGridLayer()
        {
            var installation = _installationRepository.GetInstallationFacade(MapObject.Entity.InstallationID);
            var entityAgent = installation.EntityAgent;

            if (entityAgent.IsEqualOrSubtypeOf(EntityType.SignalButton, MapObject.Entity.Type) ||
                entityAgent.IsEqualOrSubtypeOf(EntityType.RelayButton, MapObject.Entity.Type))
            {
                return true;
            }

            return entityAgent.IsEqualOrSubtypeOf(EntityType.Action, MapObject.Entity.Type);
        }

        private void OnIconMouseDown()
        {
            if (MapObject.Entity is Button entity)
            {
                ApplicationViewModel.ViewModel.MouseDownOnButton(entity);
            }
        }

        private void OnMouseWheelUp()
        {
            // Zooms around the mouse position in GIS map control coordinates, not around the
            // icon's own point.
            Point mousePosition = System.Windows.Input.Mouse.GetPosition(AdvancedMapViewModel.GisMapControl);
            AdvancedMapViewModel.ZoomOnIcon(mousePosition.X, mousePosition.Y, ZoomMode.ZOOM_IN);
        }

        private void OnMouseWheelDown()
        {
            Point mousePosition = System.Windows.Input.Mouse.GetPosition(AdvancedMapViewModel.GisMapControl);
            AdvancedMapViewModel.ZoomOnIcon(mousePosition.X, mousePosition.Y, ZoomMode.ZOOM_OUT);
        }

        #endregion Event Handler

        #region Update Visual Icons

        public void UpdateIconPosition()
        {
            _positionHandler.UpdateIconPosition();
        }

        /// <summary>
        /// Copies visibility, enabled and error state from the map object and refreshes the image
        /// for the current mode.
        /// </summary>
        private void UpdateIconViewModel()
        {
            IconViewModel.IconVisibility = MapObject.Visibility;
            UpdateIsFieldOfViewVisible();

            IconViewModel.IsEnabled = MapObject.IsEnabled;
            IconViewModel.IsUnavailable = MapObject.LightweightEntity.InheritedStatus.IsStatusError();

            IconViewModel.EntityImage.UpdateImage(MapObject.IsConfigMode);
        }

        public void SetMapObjectVisibility()
        {
            // May be called from other threads; the call is re-dispatched to the UI thread and the
            // current call returns.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(SetMapObjectVisibility));
                return;
            }

            if (IconViewModel != null && MapObject != null)
            {
                IconViewModel.IconVisibility = MapObject.Visibility;
                UpdateIsFieldOfViewVisible();

                if (HasPolygon)
                {
                    PolygonViewModel.Visible = MapObject.Visibility;
                }

                // A hidden icon hides the label too, except in config mode; a shown icon shows the
                // label only when it is always visible, and otherwise leaves the label as it was.
                if (!IconViewModel.IconVisibility)
                {
                    if (!MapObject.IsConfigMode)
                    {
                        LabelViewModel.Visible = MapObject.Visibility;
                    }
                }
                else
                {
                    if (LabelAlwaysVisible)
                    {
                        LabelViewModel.Visible = MapObject.Visibility;
                    }
                }

                IconViewModel.IsEnabled = !MapObject.MapElement.IsArea && MapObject.IsEnabled;
            }
        }

        private void CalculateLabelHeight()
        {
            // Each label line is 6% of the map height in config mode and 4% otherwise; for
            // example, a map 500 high in user mode with the name "A\nB" gives 500 × 0.04 × 2 = 40,
            // and an empty or whitespace name gives 0.
            double factor = (AdvancedMapViewModel.IsConfigMode ? 0.06 : 0.04);
            double singleLabelHeight = AdvancedMapViewModel.Height * factor;

            int numberOfLines = (string.IsNullOrWhiteSpace(LabelViewModel.Name) ? 0 : LabelViewModel.Name.Split('\n').Length);
            LabelViewModel.Height = (singleLabelHeight) * numberOfLines;
        }

        public void OnMapSizeChanged()
        {
            // Resets the icon to 16×16 and the field of view to 25×25 and records the map size
            // while Modified is muted, so these resizes are not reported as edits.
            _ignoreModified = true;
            CalculateLabelHeight();

            IconViewModel.Width = 16;
            IconViewModel.Height = 16;
            _maxX = AdvancedMapViewModel.Width;
            _maxY = AdvancedMapViewModel.Height;
            IconViewModel.OnMapSizeChanged(_maxX, _maxY);

            if (IconViewModel.HasFieldOfView)
            {
                IconViewModel.FieldOfViewViewModel.Width = 25;
                IconViewModel.FieldOfViewViewModel.Height = 25;
                IconViewModel.FieldOfViewViewModel.UpdateFieldOfViewPoints();
            }

            _ignoreModified = false;
        }

        public void UpdateIsFieldOfViewVisible()
        {
            if (IconViewModel.FieldOfViewViewModel != null)
            {
                // The field of view shows only when the map enables it, the map object is visible
                // and the scale allows it; with no field-of-view view model nothing happens.
                var isVisible = AdvancedMapViewModel.ShowFieldOfView && MapObject.Visibility &&
                    _isFieldOfViewVisibleDependingOnScale;
                IconViewModel.FieldOfViewViewModel.IsFieldOfViewVisible = isVisible;
            }
        }

        public void UpdateIsFieldOfViewVisibleDependingOnScale(bool displayFieldOfView)
        {
            _isFieldOfViewVisibleDependingOnScale = displayFieldOfView;
            UpdateIsFieldOfViewVisible();
        }

        public void UpdateIsPolygonLabelVisibleDependingOnScale(bool displayPolygonLabel)
        {
            // An always-visible label follows the scale; the polygon's own label follows it in any
            // case.
            if (IconViewModel.HasPolygon)
            {
                if (LabelViewModel.AlwaysVisible)
                {
                    LabelViewModel.Visible = displayPolygonLabel;
                }

                PolygonViewModel.IsLabelVisible = displayPolygonLabel;
            }
        }

        #endregion Update Visual Icons

        #region Update Entity

        public void UpdateEntity()
        {
            // The icon's screen point is turned back into a geographic location and stored as
            // float in the map element; field-of-view and polygon data are written only when those
            // parts exist.
            var iconLocation = new Point(IconViewModel.X, IconViewModel.Y);
            Point dotposition = AdvancedMapViewModel.ScreenToLocation(iconLocation);
            MapObject.MapElement.X = (float)dotposition.X;
            MapObject.MapElement.Y = (float)dotposition.Y;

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

            MapObject.ShowFieldOfView = AdvancedMapViewModel.ShowFieldOfView;

            if (HasPolygon)
            {
                MapObject.PolygonTransparency = PolygonViewModel.TransparencyLevel;
                MapObject.PolygonColor = PolygonViewModel.Color;
                // ToList copies the points, so later polygon edits do not change the list stored
                // on the map object.
                MapObject.PolygonPoints = PolygonViewModel.GeoPoints.ToList();
            }
        }

        #endregion Update Entity

        #region Other Methods

        public void HighlightIcon(bool flag)
        {
            IconViewModel.Highlight = flag;
        }

        public void AddPointToPolygon(Point polygonPoint, bool temporary)
        {
            if (PolygonViewModel != null)
            {
                // Points arrive in screen coordinates and are stored as locations; a point added
                // while no polygon view exists also creates it and notifies HasPolygon.
                PolygonViewModel.AddGeoPointToPolygon(AdvancedMapViewModel.ScreenToLocation(polygonPoint), temporary);

                if (_polygonView == null)
                {
                    CreatePolygonView();
                    RaisePropertyChanged(nameof(HasPolygon));
                }
            }
        }

        /// <summary>
        /// The map places its icons by their geographic position, not by the size of a picture, so a resize keeps
        /// the icon's point.
        /// </summary>
        public Point? GetRelativeCenterPointOfIcon(double oldImageWidth, double oldImageHeight)
        {
            return null;
        }

        public void SetButtonHelper(IButtonHelper buttonHelper)
        {
            _buttonHelper = buttonHelper;
        }

        #endregion Other Methods

        public bool LabelAlwaysVisible
        {
            get => _labelAlwaysVisible;
            // The side effects run even when the value is unchanged, so each assignment re-applies
            // label visibility and raises Modified.
            set
            {
                Set(ref _labelAlwaysVisible, value);
                OnLabelAlwaysVisibleChanged();
            }
        }

        public double RelativeSize
        {
            get => _relativeSize;
            // Each assignment pushes the size to the icon, moves the label and raises Modified;
            // IconViewModel must already exist, which is why the constructor sets this only after
            // CreateViewModels.
            set
            {
                Set(ref _relativeSize, value);
                IconViewModel.RelativeSize = value;
                OnRelativeSizeChange();
            }
        }

        /// <summary>
        /// The field of view and polygon sit one level below the icon and label: a value of 10 puts
        /// the icon and label at 10 and the field of view and polygon at 9. The getter gives 0
        /// without an icon view model, and the setter does nothing unless both the icon and label
        /// view models exist.
        /// </summary>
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
    }
}
