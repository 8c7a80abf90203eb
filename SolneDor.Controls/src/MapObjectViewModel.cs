/*
 * Builds and drives the on-map presentation of one MapObject: the constructor creates icon, label
 * and polygon view models and their views, copies the object's stored layout and display settings
 * into them, and subscribes to the object's alarm, status and visibility notifications. Status
 * changes can arrive on another thread and are moved onto the UI thread. They rebuild the label
 * text and icon animation and, outside config mode, the SPC or door context menu. OnMapSizeChanged
 * rescales and clamps the icon and caches the map bounds MaxX and MaxY, which
 * OnCalculateLabelPosition and CalculateContextMenuPosition use to keep the label and menu on the
 * map. In config mode edits are reported through Modified and written back by UpdateEntity, while
 * in normal mode clicks run button actions, open grid views or toggle the context menu.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.TextResources;
using Button = SolneDor.BusinessLogic.HeavyweightEntities.Button;
using SolneDor.Controls.ViewModels.Map;

#endregion

namespace SolneDor.Controls {
    /// <summary>
    /// As a DependencyObject its properties belong to the thread that created it, which is why the
    /// notification handlers check CheckAccess and re-run themselves through Dispatcher.
    /// </summary>
    public class MapObjectViewModel : DependencyObject, IDisposable {
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Stored on this view model only; the icon's own animation flag is IconVM.IsAnimated,
        /// which the status handlers set directly.
        /// </summary>
        public static readonly DependencyProperty IsAnimatedProperty =
            DependencyProperty.Register("IsAnimated", typeof (bool), typeof (MapObjectViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Default 89. FOVChanged runs only when a set changes the value, so a MapObject whose
        /// field of view is 89 pushes no angle into the icon from the constructor.
        /// </summary>
        public static readonly DependencyProperty FieldOfViewProperty =
            DependencyProperty.Register("FieldOfView", typeof (double), typeof (MapObjectViewModel), new UIPropertyMetadata(89d, FOVChanged));

        /// <summary>
        /// Default true, so assigning true in the constructor raises no change callback; that is
        /// why the constructor sets LabelVM.Visible itself after the assignment.
        /// </summary>
        public static readonly DependencyProperty LabelAlwaysVisibleProperty =
            DependencyProperty.Register("LabelAlwaysVisible", typeof (bool), typeof (MapObjectViewModel), new UIPropertyMetadata(true, LabelAlwaysVisibleChanged));

        /// <summary>
        /// Plain flag with no change callback; copied from MapObject in the constructor.
        /// </summary>
        public static readonly DependencyProperty SupportsPolygonProperty =
            DependencyProperty.Register("SupportsPolygon", typeof (bool), typeof (MapObjectViewModel));

        /// <summary>
        /// Assigned once in the constructor, either the config-mode icon view or the normal one,
        /// depending on MapViewModel.IsConfigMode.
        /// </summary>
        private readonly UserControl IconView;
        private readonly LabelView LabelView = new LabelView();
        private readonly MapContextMenu ContextMenu = new MapContextMenu();
        private readonly UserControl PolygonView = new PolygonView();
        /// <summary>
        /// Invoked after field-of-view, label-visibility and relative-size changes and, in config
        /// mode, after icon edits; it may be null and every caller checks before invoking it.
        /// </summary>
        public Action Modified;
        /// <summary>
        /// True only while OnMapSizeChanged runs, so the icon updates it makes are not reported
        /// through OnIconVMModified as edits.
        /// </summary>
        private bool IgnoreModified;
        /// <summary>
        /// Map bounds cached by OnMapSizeChanged for clamping the label and context menu; they stay
        /// 0 until that method has run with a visible icon.
        /// </summary>
        private double MaxX;
        private double MaxY;

        /// <summary>
        /// Created only outside config mode and null in config mode, which is why every menu
        /// builder call is guarded by IsConfigMode.
        /// </summary>
        public MapContextMenuViewModel ContextMenuVM { get; set; }

        public LabelViewModel LabelVM { get; set; }

        public IconViewModel IconVM { get; set; }

        public PolygonViewModel PolygonVM { get; set; }

        public MapObject MapObject { get; set; }

        public MapViewModel MapViewModel { get; set; }

        public bool IsAnimated {
            get { return (bool) GetValue(IsAnimatedProperty); }
            set { SetValue(IsAnimatedProperty, value); }
        }

        /// <summary>
        /// Icon size as a percentage of the map width; every change runs OnRelativeSizeChange.
        /// </summary>
        public double RelativeSize {
            get { return (double) GetValue(RelativeSizeProperty); }
            set { SetValue(RelativeSizeProperty, value); }
        }

        public double FieldOfView {
            get { return (double) GetValue(FieldOfViewProperty); }
            set { SetValue(FieldOfViewProperty, value); }
        }

        public bool LabelAlwaysVisible {
            get { return (bool) GetValue(LabelAlwaysVisibleProperty); }
            set { SetValue(LabelAlwaysVisibleProperty, value); }
        }

        public bool SupportsPolygon {
            get { return (bool) GetValue(SupportsPolygonProperty); }
            set { SetValue(SupportsPolygonProperty, value); }
        }

        /// <summary>
        /// Label and icon share one layer and the polygon sits one below it, so it draws beneath
        /// them; setting 5 gives the polygon 4. The getter reports 0 before the icon view model
        /// exists.
        /// </summary>
        public double ZIndex {
            get {
                if (IconVM == null) {
                    return 0;
                }
                return IconVM.ZIndex;
            }
            set {
                if (IconVM == null || LabelVM == null) {
                    return;
                }
                LabelVM.ZIndex = value;
                IconVM.ZIndex = value;
                PolygonVM.ZIndex = value - 1;
            }
        }

        /// <summary>
        /// Pushes the new angle into the icon's field-of-view geometry and reports the change
        /// through Modified.
        /// </summary>
        public static void FOVChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var viewModel = (MapObjectViewModel) source;
            if (viewModel.LabelVM == null) {
                return;
            }
            viewModel.IconVM.CircleDataGenerator.Angle = (double) e.NewValue;
            if (viewModel.Modified != null) {
                viewModel.Modified();
            }
        }

        /// <summary>
        /// Mirrors the flag onto the label's visibility; returns early while the label view model
        /// does not exist yet.
        /// </summary>
        public static void LabelAlwaysVisibleChanged(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var viewModel = (MapObjectViewModel) source;
            if (viewModel.LabelVM == null) {
                return;
            }
            viewModel.LabelVM.Visible = (bool) e.NewValue;
            if (viewModel.Modified != null) {
                viewModel.Modified();
            }
        }

        /// <summary>
        /// Size is recomputed before the label position because OnCalculateLabelPosition reads the
        /// icon's new width and height and the MaxX and MaxY that OnMapSizeChanged caches.
        /// </summary>
        public static void OnRelativeSizeChange(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            var viewModel = (MapObjectViewModel) source;
            if (viewModel.IconVM == null) {
                return;
            }
            viewModel.OnMapSizeChanged();
            viewModel.OnCalculateLabelPosition();
            if (viewModel.Modified != null) {
                viewModel.Modified();
            }
        }

        /// <summary>
        /// Centroid by the shoelace formula: area collects twice the signed area, and the
        /// coordinate sums are divided by three times that, which is six times the area, so the
        /// winding direction cancels out. For the square (0,0),(1,0),(1,1),(0,1) the sums are -3
        /// and -3 and area is -2, giving (-3/-6, -3/-6) = (0.5, 0.5). An empty list, fewer than
        /// three points or collinear points give area 0 and return (0,0).
        /// </summary>
        public static Point GetCentroid(List<Point> poly) {
            var area = 0d;
            var centroidX = 0d;
            var centroidY = 0d;
            // previous starts at the last vertex, so the closing edge from the last point back to
            // the first is included.
            for (int current = 0, previous = poly.Count - 1; current < poly.Count; previous = current++) {
                var cross = poly[current].X * poly[previous].Y - poly[previous].X * poly[current].Y;
                area += cross;
                centroidX += (poly[current].X + poly[previous].X) * cross;
                centroidY += (poly[current].Y + poly[previous].Y) * cross;
            }
            if (area == 0) {
                return new Point(0, 0);
            }
            area *= 3;
            return new Point(centroidX / area, centroidY / area);
        }

        /// <summary>
        /// Only SPC area and directional area triggers react; every other entity type is ignored.
        /// </summary>
        public void OnEnabledStateChanged(bool enabled) {
            const string methodName = "OnEnabledStateChanged";
            if (MapObject.Entity.Type == EntityType.SPC_AREA || MapObject.Entity.Type == EntityType.SPC_DIRECTIONAL_AREA) {
                var trigger = MapObject.Entity as SPCAreaTrigger;
                if (trigger != null) {
                    // true becomes 1 and false 0. SetState is called only when the current status
                    // differs, so enabling an area whose status is already 1 sends nothing; a
                    // non-OK result is logged, not thrown.
                    var state = Convert.ToInt32(enabled);
                    if (MapObject.LightweightEntity.Status != state &&
                        SPCHelper.SetState(trigger.InstallationID, trigger.ID, state) != Error.OK) {
                        Log.Warn(methodName, "Failed to set state for SPC area trigger with name " + trigger.Name + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Icon and polygon are highlighted together; both view models must already exist.
        /// </summary>
        public void HighlightIcon(bool flag) {
            IconVM.Highlight = flag;
            PolygonVM.Highlight = flag;
        }

        /// <summary>
        /// The three view models are created before any dependency property is set, since the
        /// change callbacks return early while they are missing. The view is then chosen by mode
        /// before events are wired and the initial status and position are applied.
        /// </summary>
        public MapObjectViewModel(MapViewModel mapViewModel, MapObject mapObject) {
            MapViewModel = mapViewModel;
            MapObject = mapObject;
            // Plain assignment rather than +=, so it replaces any visibility callback already set
            // on this MapObject.
            MapObject.VisibilityChanged = OnMapObjectVisiblityChanged;

            LabelVM = new LabelViewModel(this);
            IconVM = new IconViewModel(this);
            PolygonVM = new PolygonViewModel(this);
            LabelVM.IsEnabled = MapObject.IsEnabled;
            if (MapObject.LayoutElement.IsArea) {
                // the stuff below is absolutely necessary for 
                // conference islands to function properly
                // but one can argue what is better..
                IconVM.IsEnabled = false;
            } else {
                IconVM.IsEnabled = MapObject.IsEnabled;
            }
            PolygonVM.IsEnabled = MapObject.IsEnabled;
            // A camera counts as fixed unless CanZoom or CanPTZ is set.
            IconVM.IsFixCamera = true;
            IconVM.IsCamera = MapObject.IsCamera;
            IconVM.CanPTZ = MapObject.CanPTZ;
            IconVM.CanZoom = MapObject.CanZoom;
            if (IconVM.CanZoom || IconVM.CanPTZ) {
                IconVM.IsFixCamera = false;
            }
            IconVM.IconVisibility = MapObject.Visibility;
            IconVM.IsUnavailable = MapObject.IsUnavailable;

            LabelAlwaysVisible = MapObject.ShowLabelAlways;
            // These two flags live on the shared MapViewModel, so each object constructed
            // overwrites them with its own settings.
            MapViewModel.ShowFieldOfView = MapObject.ShowFieldOfView;
            MapViewModel.ShowCustomIcons = MapObject.ShowCustomIcons;
            IconVM.LoadMapIcons();
            if (LabelAlwaysVisible) {
                LabelVM.Visible = true;
            }

            SupportsPolygon = MapObject.SupportsPolygon;
            PolygonVM.Width = MapViewModel.Width;
            PolygonVM.Height = MapViewModel.Height;
            PolygonVM.PolygonPoints = MapObject.PolygonPoints;
            PolygonVM.TransparencyLevel = MapObject.PolygonTransparency;
            // Finds the named WPF color equal to the stored polygon color by reflecting over the
            // static Colors properties; the first match is used, and when none matches MaskColor
            // keeps its current value.
            foreach (var prop in typeof (System.Windows.Media.Colors).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)) {
                var color = (System.Windows.Media.Color) prop.GetValue(null, null);
                if (color == MapObject.PolygonColor) {
                    PolygonVM.MaskColor =
                        new KeyValuePair<string, System.Windows.Media.Color>(prop.Name, color);
                    break;
                }
            }
            PolygonVM.ZIndex = -1;

            // The stored size is truncated to a whole number, so 12.7 becomes 12. Assigning it
            // runs OnRelativeSizeChange, which sizes the icon and places the label, unless the
            // value equals the current one.
            RelativeSize = (int) MapObject.Size;

            LabelVM.Name = MapObject.EntityName;
            IconVM.Mirror = MapObject.Mirrored;
            
            FieldOfView = MapObject.FieldOfView;
            IconVM.RotationAngle = (int) MapObject.RotationAngle;
            IconVM.CustomIconRotationAngle = (int) MapObject.CustomIconRotationAngle;

            // Config mode uses the editable icon view, whose mouse press and release hide and show
            // a video preview; normal mode gets the context menu and its view model instead.
            if (MapViewModel.IsConfigMode) {
                IconView = new IconViewConfigMode();
                IconView.PreviewMouseDown += IconView_MouseDown;
                IconView.PreviewMouseUp += IconView_PreviewMouseUp;                
            } else {
                IconView = new IconView();
                ContextMenuVM = new MapContextMenuViewModel(this);
                ContextMenu.DataContext = ContextMenuVM;
                ContextMenuVM.IsEnabled = true;
            }
            PolygonView.DataContext = PolygonVM;
            IconView.DataContext = IconVM;
            LabelView.DataContext = LabelVM;
            IconVM.EntityImage = MapObject.EntityImage;

            // Both an icon move and a label size change re-run label placement.
            IconVM.UpdatePositionEvent += OnCalculateLabelPosition;
            LabelVM.UpdateGeometryEvent += OnCalculateLabelPosition;
            // Dispose removes these two MapObject subscriptions again.
            MapObject.AlarmStateChangedEvent += OnAlarmModeChanged;
            MapObject.StatusChangedEvent += OnMapObjectStatusChanged;
            IconVM.MouseDownClickIcon += OnIconClicked;
            IconVM.MouseDownUpIcon += OnIconClickedFinished;
            IconVM.MouseDownOnIcon += OnIconMouseDown;
            
            // In config mode releasing the mouse on the polygon focuses this object on the map;
            // otherwise it acts like an icon click.
            if (MapViewModel.IsConfigMode) { 
                PolygonVM.MouseUpEvent += PolygonVM_MouseUpEvent;
            } else {
                PolygonVM.MouseUpEvent += OnIconClicked;
            }

            // Applies the current status once, so label text, icon image and enabled state are set
            // before the icon is placed.
            OnMapObjectStatusChanged();
            LabelVM.Height = MapViewModel.SizeOfLabel;
            // LayoutElement stores the icon centre as a percentage of the map size, and
            // subtracting half the icon size turns it into the top-left corner. For X = 50, map
            // width 800 and icon width 40 this gives 50*800/100 - 20 = 380.
            IconVM.X = MapObject.LayoutElement.X * MapViewModel.Width / 100 - (IconVM.Width / 2);
            IconVM.Y = MapObject.LayoutElement.Y * MapViewModel.Height / 100 - (IconVM.Height / 2);
            
					 // Only positions at or beyond the right or bottom edge are reset, and the
					 // reset puts the icon's top-left corner, not its centre, at the middle of the
					 // map.
					 if (IconVM.X >= mapViewModel.Width || IconVM.Y>= mapViewModel.Height) {
                 Log.Warn("MapObjectViewModel", "The position of the map object on the map that was received from ent was invalid. Reset position of the object in center of the map");
					       IconVM.X = mapViewModel.Width / 2;
					       IconVM.Y = mapViewModel.Height / 2;  
           }

            // Icon edits are forwarded to Modified only in config mode, where UpdateEntity can
            // write them back.
            if (MapViewModel.IsConfigMode) {
                IconVM.Modified = OnIconVMModified;
            }

            // SPC areas and rules get a menu that depends on their status and doors get a menu
            // that depends on rights; the status is applied again once the menu and flags are in
            // place.
            if (MapObject.Entity.Type == EntityType.SPC_AREA ||
                MapObject.Entity.Type == EntityType.SPC_DIRECTIONAL_AREA) {
                if (!MapViewModel.IsConfigMode) {
                    BuildSpcAreaContextMenu();
                }
                OnMapObjectStatusChanged();
            } else if (MapObject.Entity.Type == EntityType.SPC_RULE) {
                if (!MapViewModel.IsConfigMode) {
                    BuildSpcRuleContextMenu();
                }
                IconVM.IsSpcRule = true;
                if ((SpcRuleStatus) MapObject.Entity.Status == SpcRuleStatus.Alarm) {
                    IconVM.IsAnimated = true;
                } else {
                    IconVM.IsAnimated = false;
                }
                OnMapObjectStatusChanged();
            } else if (MapObject.Entity.Type == EntityType.ACCESS_CONTROLLED_DOOR) {
                if (!MapViewModel.IsConfigMode) {
                    // Administrators get the door menu even without the access right; without
                    // either, the menu view model is disabled.
                    var privileged = InstallationManager.GetInstance().GetInstallation(MapObject.Entity.InstallationID).AuthAgent.CurrentUserIsAdmin;
                    if (MapObject.LightweightEntity.CurrentUserHasRight(RightType.RIGHT_ACCESS) || privileged) {
                        // the right to view the module is needed for direct control
                        BuildSiPassDoorsetContextMenu();
                        ContextMenuVM.IsEnabled = true;
                    } else {
                        ContextMenuVM.IsEnabled = false;
                    }
                }
                if (MapObject.Entity.Status == (int) SiPassDoorStateFields.SI_DOOR_STATE_ALARMED) {
                    IconVM.IsAnimated = true;
                } else {
                    IconVM.IsAnimated = false;
                }
            }
        }

        /// <summary>
        /// For a video source, releasing the mouse on the config-mode icon shows its preview
        /// window, and pressing it hides the preview.
        /// </summary>
        private void IconView_PreviewMouseUp(object sender,System.Windows.Input.MouseButtonEventArgs e) {
            if(MapObject.Entity is VideoSourceEntity) {
                ApplicationViewModel.ViewModel.ShowPreviewWindow(MapObject.Entity);
            }
        }

        private void IconView_MouseDown(object sender,System.Windows.Input.MouseButtonEventArgs e) {
            if(MapObject.Entity is VideoSourceEntity) {
                ApplicationViewModel.ViewModel.HidePreviewindow();
            }
        }
        public void PolygonVM_MouseUpEvent() {
            MapViewModel.OnObjectGotFocus(this);
        }
        /// <summary>
        /// Registered with a change callback but no default, so it starts at 0, and the first
        /// assignment of a non-zero size triggers OnRelativeSizeChange.
        /// </summary>
        public static readonly DependencyProperty RelativeSizeProperty = DependencyProperty.Register("RelativeSize", typeof(double), typeof(MapObjectViewModel), new UIPropertyMetadata(OnRelativeSizeChange));

        #region IDisposable Members
        /// <summary>
        /// Removing the handlers from MapObject's events drops the references MapObject holds to
        /// this instance. Removing the IconView handlers also runs in normal mode, where they were
        /// never attached, and then has no effect.
        /// </summary>
        public void Dispose() {
            if(IconVM!=null) {
                IconVM.Dispose();
            }
            if(LabelVM!=null) {
                LabelVM.Dispose();
            }
            IconView.PreviewMouseDown -= IconView_MouseDown;
            IconView.PreviewMouseUp -= IconView_PreviewMouseUp;
            MapObject.AlarmStateChangedEvent -= OnAlarmModeChanged;
            MapObject.StatusChangedEvent -= OnMapObjectStatusChanged;
        }
        #endregion

        /// <summary>
        /// Notifications may come from other threads; Dispatcher.Invoke re-runs the call on the UI
        /// thread and blocks the caller until it finishes.
        /// </summary>
        public void OnAlarmModeChanged(bool alarmState) {
            if (!CheckAccess()) {
                Dispatcher.Invoke(new Action<bool>(OnAlarmModeChanged), alarmState); 
                return;
            }
            IconVM.AlarmActive = alarmState;
        }

        /// <summary>
        /// Rebuilds label text, icon state and, outside config mode, the SPC menu from the entity's
        /// current status. For SPC rules and doors the label is the status caption plus a colon,
        /// followed by the entity name; a status not listed in the switch leaves only the name.
        /// </summary>
        public void OnMapObjectStatusChanged() {
            if (!CheckAccess()) {
                Dispatcher.Invoke(new Action(OnMapObjectStatusChanged));
                return;
            }
            IconVM.IsUnavailable = MapObject.IsUnavailable;
            var labelText = string.Empty;
            if (MapObject.Entity.Type == EntityType.SPC_RULE) {
                labelText = "";
                switch ((SpcRuleStatus) MapObject.Entity.Status) {
                    case SpcRuleStatus.Closed:
                        labelText = Resource1.SPC_Rule_Status_Closed + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Closed;
                        break;
                    case SpcRuleStatus.Isolated:
                        labelText = Resource1.SPC_Rule_Status_Isolated + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Isolated;
                        break;
                    case SpcRuleStatus.Inhibited:
                        labelText = Resource1.SPC_Rule_Status_Inhibited + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Inhibited;
                        break;
                    case SpcRuleStatus.Open:
                        labelText = Resource1.SPC_Rule_Status_Open + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Open;
                        break;
                    case SpcRuleStatus.Alarm:
                        labelText = Resource1.SPC_Rule_Status_Alarm + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Alarm;
                        break;
                    case SpcRuleStatus.Soaked:
                        labelText = Resource1.SPC_Rule_Status_Soaked + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Soaked;
                        break;
                    case SpcRuleStatus.Offline:
                        labelText = Resource1.SPC_Rule_Status_Offline + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Offline;
                        break;
                    case SpcRuleStatus.Dcsub:
                        labelText = Resource1.SPC_Rule_Status_Dcsub + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Dcsub;
                        break;
                    case SpcRuleStatus.Masked:
                        labelText = Resource1.SPC_Rule_Status_Masked + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Masked;
                        break;
                    case SpcRuleStatus.Short:
                        labelText = Resource1.SPC_Rule_Status_Short + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Short;
                        break;
                    case SpcRuleStatus.Discon:
                        labelText = Resource1.SPC_Rule_Status_Discon + ":";
                        IconVM.SpcRuleStatus = SpcRuleStatus.Discon;
                        break;
                }
                // When the entity is unavailable, the error caption in brackets replaces the
                // status prefix rather than preceding it, so the label becomes bracketed error
                // caption plus name.
                if (MapObject.IsUnavailable) {
                    labelText = "(" + Resource1.Common_Caption_Error + ") ";
                }
                labelText += MapObject.EntityName;
                // The menu is rebuilt on every status change because its items depend on the
                // rule's status.
                if (!MapViewModel.IsConfigMode) {
                    BuildSpcRuleContextMenu();
                }
                if ((SpcRuleStatus) MapObject.Entity.Status == SpcRuleStatus.Alarm) {
                    IconVM.IsAnimated = true;
                } else {
                    IconVM.IsAnimated = false;
                }
            } else if (MapObject.Entity.Type == EntityType.SPC_AREA || MapObject.Entity.Type == EntityType.SPC_DIRECTIONAL_AREA) {
                if (!MapViewModel.IsConfigMode) {
                    BuildSpcAreaContextMenu();
                }
                var state = "";
                if (MapObject.IsUnavailable) {
                    state = "(" + Resource1.Common_Caption_Error + ") ";
                }
                labelText = state + MapObject.EntityName;
            } else if (MapObject.Entity.Type == EntityType.ACCESS_CONTROLLED_DOOR) {
                switch ((SiPassDoorStateFields) MapObject.Entity.Status) {
                    case SiPassDoorStateFields.FORCED_OPEN:
                        labelText = Resource1.SiPass_DoorState_FORCED_OPEN + ":";
                        break;
                    case SiPassDoorStateFields.LOCKED:
                        labelText = Resource1.SiPass_DoorState_LOCKED + ":";
                        break;
                    case SiPassDoorStateFields.UNKNOWN:
                        labelText = Resource1.SiPass_DoorState_UNKNOWN + ":";
                        break;
                    case SiPassDoorStateFields.UNLOCKED:
                        labelText = Resource1.SiPass_DoorState_UNLOCKED + ":";
                        break;
                    case SiPassDoorStateFields.SI_DOOR_STATE_OPEN_TOO_LONG:
                        labelText = Resource1.SiPass_DoorState_OPEN_TOO_LONG + ":";
                        break;
                    case SiPassDoorStateFields.SI_DOOR_STATE_ALARMED:
                        labelText = Resource1.SiPass_DoorState_ALARMED + ":";
                        break;
                    case SiPassDoorStateFields.SI_DOOR_STATE_TAMPERED:
                        labelText = Resource1.SiPass_DoorState_TAMPERED + ":";
                        break;
                }
                labelText = labelText + MapObject.EntityName;
                if (MapObject.Entity.Status == (int) SiPassDoorStateFields.SI_DOOR_STATE_ALARMED) {
                    IconVM.IsAnimated = true;
                } else {
                    IconVM.IsAnimated = false;
                }
            } else {
                labelText = MapObject.EntityName;
            }
            LabelVM.Name = labelText;
            IconVM.EntityImage = MapObject.EntityImage;
                        
            // Same rule as in the constructor: an area element never gets an enabled icon.
            if (MapObject.LayoutElement.IsArea) {
                IconVM.IsEnabled = false;
            } else {
                IconVM.IsEnabled = MapObject.IsEnabled;
            }

            LabelVM.IsEnabled = MapObject.IsEnabled;

            // The field-of-view flag is copied only while custom icons are off.
            if (!IconVM.ShowCustomIcons) {
                IconVM.ShowFieldOfView = MapObject.ShowFieldOfView;
            }
        }

        /// <summary>
        /// Only buttons react to the mouse release; other entity types are ignored.
        /// </summary>
        public void OnIconClickedFinished() {
            var button = MapObject.Entity as Button;
            if(button != null) {
                ButtonHelper.MouseUpOnButton(button);

                return;
            }
        }

        /// <summary>
        /// A button runs its primary action on click unless UseSecondAction is set, and never goes
        /// on to open a grid view or menu.
        /// </summary>
        public void OnIconClicked() {
            var button = MapObject.Entity as Button;
            if (button != null) {
                if(!button.UseSecondAction) {
                    ButtonHelper.DoButtonAction(button);
                } 
                return;
            }
            // Types are compared through the installation's entity agent, so subtypes of the
            // camera module and door types are also kept out of the grid.
            var ea = InstallationManager.GetInstance().GetInstallation(MapObject.Entity.InstallationID).EntityAgent;
            if (!ea.IsEqualOrSubtypeOf(EntityType.CAMERA_MODULE, MapObject.Entity.Type) &&
                !ea.IsEqualOrSubtypeOf(EntityType.ACCESS_CONTROLLED_DOOR, MapObject.Entity.Type)) {
                // if it is not security module or PSIM camera then try to display it in the grid                           
                ApplicationViewModel.ViewModel.ShowGridLayer(MapObject.Entity.InstallationID,
                    MapObject.Entity.ID, 
                    ApplicationViewModel.ViewModel.CurrentDisplayMode, 0);
            }
            // Toggles this object's menu after hiding every menu on the map.
            if (!MapViewModel.SurroundingGridLayer.IsConfigMode) {
                // Read before HideAllContextMenus runs, so the toggle uses the state the menu had
                // when it was clicked.
                var oldStatus = ContextMenuVM.Visible;
                MapViewModel.HideAllContextMenus();
                var hasItems = ContextMenuVM.Items.Count > 0;
                if (hasItems) {
                    var isSpcEntity = MapObject.Entity.Type == EntityType.SPC_AREA ||
                                MapObject.Entity.Type == EntityType.SPC_DIRECTIONAL_AREA ||
                                MapObject.Entity.Type == EntityType.SPC_RULE;
                    var hasSpcRight = MapObject.LightweightEntity.CurrentUserHasRight(RightType.RIGHT_MANUAL_CONTROL);

                    var isAccessControlledDoor = MapObject.Entity.Type == EntityType.ACCESS_CONTROLLED_DOOR;
                    var hasAccessRight = MapObject.LightweightEntity.CurrentUserHasRight(RightType.RIGHT_ACCESS) ||
                                InstallationManager.GetInstance().GetInstallation(MapObject.Entity.InstallationID).AuthAgent.CurrentUserIsAdmin;
                    // SPC areas and rules need the manual control right, and doors need the access
                    // right or an administrator, as the constructor builds their menu. Any other
                    // entity type never opens the menu here.
                    if ((isSpcEntity && hasSpcRight) || (isAccessControlledDoor && hasAccessRight)) {
                        ContextMenuVM.Visible = !oldStatus;
                        // NaN is WPF's automatic size, so the menu height follows its items.
                        ContextMenuVM.Height = double.NaN;
                        if (ContextMenuVM.Visible) {
                            ContextMenuVM.ZIndex = 1000;
                            // A layout pass is forced before CalculateContextMenuPosition reads
                            // the menu's actual width and height.
                            IconView.UpdateLayout();
                            CalculateContextMenuPosition();
                            IconVM.IsHighlighted = true;
                        } else {
                            IconVM.IsHighlighted = false;
                        }
                    }
                }
            }
        }

        public void OnIconMouseDown() {
            var button = MapObject.Entity as Button;
            if (button != null) {
                ButtonHelper.MouseDownOnButton(button);

                return;
            }
        }

        private void OnMapObjectVisiblityChanged(MapObject sender) {
            SetIconVisibility();
        }

        /// <summary>
        /// Runs on the UI thread and re-invokes itself through the dispatcher when called from
        /// elsewhere. It does nothing until both the icon view model and the MapObject exist.
        /// </summary>
        public void SetIconVisibility() {
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.Invoke(SetIconVisibility);
                return;
            }
            if ((IconVM != null) && (MapObject != null)) {
                IconVM.IconVisibility = MapObject.Visibility;
                PolygonVM.Visible = MapObject.Visibility;
                // The label only follows when the object becomes invisible; becoming visible again
                // leaves the label as it is.
                if (!IconVM.IconVisibility) {
                    LabelVM.Visible = MapObject.Visibility;
                }
                if (MapObject.LayoutElement.IsArea) {
                    IconVM.IsEnabled = false;
                } else {
                    IconVM.IsEnabled = MapObject.IsEnabled;
                }
            }
        }
        /// <summary>
        /// Sizes the icon to RelativeSize percent of the map width, adjusted by the rescale, zoom
        /// and screen factors, then clamps it. With width 1000, RelativeSize 5 and all factors 1
        /// the icon is 50. Nothing happens while the icon is hidden, so MaxX and MaxY keep their
        /// old values.
        /// </summary>
        public void OnMapSizeChanged() {
            if (!IconVM.IconVisibility) {
                return;
            }
            IgnoreModified = true;
            // The old half-width serves both axes because width and height are set equal here.
            // Shifting X and Y by the old half minus the new half keeps the icon centre fixed:
            // growing from 40 to 50 moves the corner 5 left and 5 up.
            var newX = IconVM.Width / 2;
            var newSize = (MapViewModel.Width * RelativeSize / 100) * MapViewModel.IconSizeRescaleFactor
                                / MapViewModel.ScaleX / MapViewModel.ScreenScaleFactor;
            
            LabelVM.Height = MapViewModel.SizeOfLabel / MapViewModel.ScreenScaleFactorForLabels / MapViewModel.ScaleXForLabels;

            var scaleFactor = MapViewModel.IconSizeRescaleFactor / MapViewModel.ScaleX / MapViewModel.ScreenScaleFactor;
            var minIconSize = MapViewModel.IconSizeMin;
            var maxIconSize = MapViewModel.IconSizeMax * scaleFactor;

            // The minimum is not scaled but the maximum is. Min is applied last, so if the scaled
            // maximum falls below the minimum, the maximum wins.
            newSize = Math.Max(newSize, minIconSize);
            newSize = Math.Min(newSize, maxIconSize);
            
            IconVM.Width = newSize;
            IconVM.Height = newSize;

            MaxX = MapViewModel.Width;
            MaxY = MapViewModel.Height;
            IconVM.OnMapSizeChanged(MaxX, MaxY);
            PolygonVM.Width = MapViewModel.Width;
            PolygonVM.Height = MapViewModel.Height;
            PolygonVM.ZIndex = -1;
            IconVM.X = IconVM.X + newX - newSize / 2;
            IconVM.Y = IconVM.Y + newX - newSize / 2;

            // The menu is resized and moved only while the map is not zoomed below a factor of 1.
            if (ContextMenuVM != null && MapViewModel.ScaleX >= 1.0d) {
                ContextMenu.Width = newSize;
                CalculateContextMenuPosition();
            }
            IgnoreModified = false;
        }

        /// <summary>
        /// Ratio of the window's extent to the map's extent, each measured as width plus height: a
        /// 1600x900 window over an 800x450 map gives 2500/1250 = 2. Falls back to 1 when either sum
        /// is not positive.
        /// </summary>
        private double CalculateFaktor() {
            var faktor = 1.0d;
            var windowInfo = MapViewModel.Width + MapViewModel.Height;
            var realMap = MapViewModel.WindowWidth + MapViewModel.WindowHeight;

            if (windowInfo > 0 && realMap > 0) {
                faktor = realMap/windowInfo;
            } else {
                faktor = 1.0d;
            }
            return faktor;
        }

        /// <summary>
        /// Places the label on the polygon centroid when a polygon exists, otherwise centred just
        /// below the icon's middle, then keeps it inside MaxX and MaxY. Returns early until the
        /// label has a measured size.
        /// </summary>
        public void OnCalculateLabelPosition() {
            if (LabelVM.WindowWidth <= 0 || LabelVM.WindowHeight <= 0) {
                return;
            }
            if (PolygonVM.Polygon.Points.Count > 0) {
                var centroid = GetCentroid(PolygonVM.PolygonPoints);
                // The centroid is multiplied by the map size, so the polygon points are treated as
                // fractions of the map rather than pixels.
                LabelVM.X = centroid.X * MapViewModel.Width - LabelVM.WindowWidth / 2;
                LabelVM.Y = centroid.Y * MapViewModel.Height - LabelVM.WindowHeight / 2;
            } else {
                // Centred horizontally on the icon, with the top edge 10% of the icon height below
                // the icon's centre.
                LabelVM.X = IconVM.X + (IconVM.Width*0.5) - (LabelVM.WindowWidth*0.5);
                LabelVM.Y = IconVM.Y + (IconVM.Height*0.5) + (IconVM.Height*0.1);
            }
            if (LabelVM.X < 0) {
                LabelVM.X = 0;
            }
            if (double.IsNaN(LabelVM.X)) {
                LabelVM.X = 1;
            }
            if (double.IsNaN(LabelVM.Y)) {
                LabelVM.Y = 1;
            }

            // The right-edge clamp runs after the left one, so it takes precedence when the label
            // is wider than MaxX.
            if (LabelVM.X + LabelVM.WindowWidth > MaxX) {
                LabelVM.X = MaxX - LabelVM.WindowWidth;
            }
            // A label that would run past the bottom goes beside the icon, vertically centred on
            // it. An icon near the top puts the label beside it at 40% of its height. Otherwise a
            // label in the top half is lifted so it ends at that 40% line, and a label in the
            // lower half that fits keeps the position computed above.
            if (LabelVM.Y + (2.0 * LabelVM.Height) > MaxY) {
                LabelXMovement();
                LabelVM.Y = IconVM.Y + IconVM.Height / 2 - LabelVM.Height / 2;
            } else if (IconVM.Y + 0.4 * IconVM.Height <= LabelVM.WindowHeight) {
                LabelXMovement();
                LabelVM.Y = IconVM.Y + 0.4 * IconVM.Height;
            } else if (LabelVM.Y < MaxY / 2) {
                LabelVM.Y = IconVM.Y + IconVM.Height * 2 / 5 - LabelVM.Height;
            }
        }

        /// <summary>
        /// The menu is centred horizontally on the icon with its top at the icon centre, then moved
        /// above or to the left when it would cross MaxY or MaxX; the check uses ActualHeight and
        /// ActualWidth, which come from a completed layout.
        /// </summary>
        public void CalculateContextMenuPosition() {
            ContextMenuVM.X = IconVM.X + IconVM.Width / 2 - ContextMenuVM.WindowWidth / 2;
            ContextMenuVM.Y = IconVM.Y + IconVM.Height / 2;

            if (ContextMenuVM.Y + ContextMenu.ActualHeight > MaxY) {
                ContextMenuVM.Y = ContextMenuVM.Y - ContextMenu.ActualHeight;
            }
            if (ContextMenuVM.X + ContextMenu.ActualWidth > MaxX) {
                ContextMenuVM.X = ContextMenuVM.X - ContextMenu.ActualWidth;
            }
        }

        /// <summary>
        /// Puts the label beside the icon, overlapping 40% of its width: to the right when the
        /// label is in the left half, otherwise with its right edge 40% into the icon. For icon X
        /// 100 and width 50, the right side gives 130 and the left side gives 120 minus the label
        /// width.
        /// </summary>
        private void LabelXMovement() {
            if (LabelVM.X < MaxX / 2) {
                LabelVM.X = IconVM.X + IconVM.Width - IconVM.Width * 2 / 5;
            }else
            {
                LabelVM.X = IconVM.X + IconVM.Width * 2/5 - LabelVM.WindowWidth;
            }
        }

        /// <summary>
        /// Views to add to the map, in this order; the context menu is included only outside config
        /// mode, the only mode where ContextMenuVM exists.
        /// </summary>
        public List<Control> GetControls() {
            var result = new List<Control> {IconView, LabelView, PolygonView};
            if (!MapViewModel.IsConfigMode) {
                result.Add(ContextMenu);
            }
            return result;
        }

        /// <summary>
        /// Inverse of the constructor's placement: top-left corner plus half the icon size, as a
        /// percentage of the map. Icon X 380, width 40 and map width 800 give (380+20)*100/800 =
        /// 50.
        /// </summary>
        public void UpdateEntity() {
            MapObject.LayoutElement.X = (float) ((IconVM.X + IconVM.Width/2)*100/MapViewModel.Width);
            MapObject.LayoutElement.Y = (float) ((IconVM.Y + IconVM.Height/2)*100/MapViewModel.Height);

            MapObject.Mirrored = IconVM.Mirror;
            MapObject.LabelVisibility = LabelAlwaysVisible;
            MapObject.RotationAngle = IconVM.RotationAngle;
            MapObject.CustomIconRotationAngle = IconVM.CustomIconRotationAngle;
            // Written back as RelativeSize, which holds the size truncated to a whole number at
            // construction unless it has changed since.
            MapObject.Size = RelativeSize;
            MapObject.FieldOfView = (float) FieldOfView;
            MapObject.ShowFieldOfView = MapViewModel.ShowFieldOfView;
            MapObject.ShowCustomIcons = MapViewModel.ShowCustomIcons;
            MapObject.PolygonTransparency = PolygonVM.TransparencyLevel;
            MapObject.PolygonColor = PolygonVM.MaskColor.Value;
            MapObject.PolygonPoints = PolygonVM.PolygonPoints;
        }

        public void OnIconVMModified() {
            if (Modified != null && !IgnoreModified) {
                Modified();
            }
        }

        //Create Buttons depending on Status.
        private void BuildSpcAreaContextMenu() {
            // Cleared first because this runs again on each status change. An unset area offers
            // Set and Force set, a set area offers Unset through the FORCE_UNSET action, and any
            // other status offers only the reset entry, which is always added last.
            ContextMenuVM.ClearItems();
            var showSetButton = MapObject.Entity.Status == (int) SpcAreaStatus.Unset;
            var showUnsetButton = MapObject.Entity.Status == (int) SpcAreaStatus.Set;
            if (showSetButton) {
                var tmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_Set, MapObject.Entity, (int) SpcActionType.MAIN_ACTION);
                tmp.SetStateDelegate = SPCHelper.SetState;
                tmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                var tmp2 = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_ForceSet, MapObject.Entity, (int) SpcActionType.FORCE_SET);
                tmp2.SetStateDelegate = SPCHelper.SetState;
                tmp2.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                ContextMenuVM.AddItem(tmp);
                ContextMenuVM.AddItem(tmp2);
            } else if (showUnsetButton) {
                var tmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_Unset, MapObject.Entity, (int) SpcActionType.FORCE_UNSET);
                tmp.SetStateDelegate = SPCHelper.SetState;
                tmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                ContextMenuVM.AddItem(tmp);
            }
            var atmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_ResetAllAlarms, MapObject.Entity);
            atmp.ResetAllAlarmsDelegate = SPCHelper.ResetAllAlarms;
            atmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
            ContextMenuVM.AddItem(atmp);
        }

        private void BuildSpcRuleContextMenu() {
            // Cleared first because status changes rebuild it; whatever the status, the
            // reset-alarms entry is added last.
            ContextMenuVM.ClearItems();
            // inhibit
            if (MapObject.Entity.Status == (int) SpcRuleStatus.Closed) {
                var tmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Inhibit, MapObject.Entity, (int) SpcActionType.INHIBIT);
                tmp.SetStateDelegate = SPCHelper.SetState;
                tmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                var tmp2 = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Isolate, MapObject.Entity, (int) SpcActionType.ISOLATE);
                tmp2.SetStateDelegate = SPCHelper.SetState;
                tmp2.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                ContextMenuVM.AddItem(tmp);
                ContextMenuVM.AddItem(tmp2);
            // deinhibit
            } else if (MapObject.Entity.Status == (int) SpcRuleStatus.Inhibited) {
                var tmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Deinhibit, MapObject.Entity, (int) SpcActionType.DEINHIBIT);
                tmp.SetStateDelegate = SPCHelper.SetState;
                tmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                ContextMenuVM.AddItem(tmp);
            // deisolate
            } else if (MapObject.Entity.Status == (int) SpcRuleStatus.Isolated) {
                var tmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Deisolate, MapObject.Entity, (int) SpcActionType.DEISOLATE);
                tmp.SetStateDelegate = SPCHelper.SetState;
                tmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                ContextMenuVM.AddItem(tmp);
            // inhibit and isolate in alarm
            } else if (MapObject.Entity.Status == (int) SpcRuleStatus.Alarm) {
                var tmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Inhibit, MapObject.Entity, (int) SpcActionType.INHIBIT);
                tmp.SetStateDelegate = SPCHelper.SetState;
                tmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                var tmp2 = new SpcMapContextMenuItemViewModel(Resource1.SPC_Rule_Isolate, MapObject.Entity, (int) SpcActionType.ISOLATE);
                tmp2.SetStateDelegate = SPCHelper.SetState;
                tmp2.OnItemClickedCallback = MapContextMenuItemClickedHandler;
                ContextMenuVM.AddItem(tmp);
                ContextMenuVM.AddItem(tmp2);
            } 
            // reset alarms
            var atmp = new SpcMapContextMenuItemViewModel(Resource1.SPC_Area_ResetAllAlarms, MapObject.Entity);
            atmp.ResetAllAlarmsDelegate = SPCHelper.ResetAllAlarms;
            atmp.OnItemClickedCallback = MapContextMenuItemClickedHandler;
            ContextMenuVM.AddItem(atmp);
        }
        #region SiPass Doorset
        /// <summary>
        /// Adds one item per logical child of an access-control type that is a lock, unlock or
        /// allow action, in child order; other children get no item because name stays null.
        /// </summary>
        private void BuildSiPassDoorsetContextMenu() {
            ContextMenuVM.ClearItems();
            // Child types are checked through the installation of the lightweight entity, so
            // subtypes also pass the filter.
            var ea = InstallationManager.GetInstance().GetInstallation(MapObject.LightweightEntity.InstallationID).EntityAgent;
            foreach (var child in MapObject.LightweightEntity.GetLogicalChildren()) {
                if (!ea.IsEqualOrSubtypeOf(EntityType.ACCESS_CONTROL_COMMON, child.Type)) {
                    continue;
                }

                string name = null;
                switch ((EntityType) child.Type) {
                    case EntityType.ACCESS_CONTROL_LOCK: {
                        name = Resource1.AccessControl_Action_Lock;
                        break;
                    }
                    case EntityType.ACCESS_CONTROL_UNLOCK: {
                        name = Resource1.AccessControl_Action_Unlock;
                        break;
                    }
                    case EntityType.ACCESS_CONTROL_ALLOW: {
                        name = Resource1.AccessControl_Action_Allow;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(name)) {
                    var item = new SiPassDoorsetMapContextMenuItemViewModel(name, child) {
                        OnItemClickedCallback = MapContextMenuItemClickedHandler
                    };
                    ContextMenuVM.AddItem(item);
                }
            }
        }
        #endregion

        /// <summary>
        /// Each menu item hides the menu and clears the icon highlight once it is clicked, the same
        /// as closing the menu through OnIconClicked.
        /// </summary>
        private void MapContextMenuItemClickedHandler() {
            ContextMenuVM.Visible = false;
            IconVM.IsHighlighted = false;
        }
    }
}
