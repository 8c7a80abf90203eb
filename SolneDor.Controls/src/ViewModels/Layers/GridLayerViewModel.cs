/*
 * A view model for one grid layer: it keeps one GridObjectViewModel per GridElement of the layer's
 * GridLayerEntity, matched by column and row index, and keeps the entity's element lists in step
 * when objects are swapped, replaced or deleted. Those lists are all elements, focus tiles and
 * alarm tiles. Init and its archive overload load the entities behind the elements either at once
 * or on a background task, then build the view models on the dispatcher thread; a generation
 * counter drops results from a load that a newer Init has overtaken. The constructors and Init
 * subscribe to joystick, alarm, connection-state and entity-change events, and Dispose detaches
 * these. Most public entry points first re-invoke themselves on the dispatcher thread and guard
 * GridObjects with _gridObjectsLock. Replacements push the layout to a videowall when the entity
 * has a videowall screen module ID, and they fire GridObjectChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.DigitalZoom;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.Joystick;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Click2Track;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.ImageResources;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.TextResources;
using Xceed.Wpf.Toolkit;

namespace SolneDor.Controls.ViewModels.Layers
{
    public class GridLayerViewModel : LayerImpl, DragSource, DropTarget, IGridLayerViewModel
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Maps a tile's layer position to the entity ID it showed before an alarm camera took it
        /// over. AddToPreviousLayoutDictionary fills it and ResetAlarmTile reads and removes
        /// entries to restore the tile.
        /// </summary>
        private readonly Dictionary<long, long> _previousAlarmTileLayout = new Dictionary<long, long>();
        /// <summary>
        /// Alarm-tile requests that arrive while GridObjects is still empty, for example during a
        /// lazy Init. Each tuple holds the installation, the entity ID, an index into GridElements
        /// and the doNotRestore flag. AddGridObjects drains the stack once the objects exist.
        /// </summary>
        private readonly Stack<Tuple<Guid, long, int, bool>> _alarmCamerasToShowInAlarmTiles = new Stack<Tuple<Guid, long, int, bool>>();
        private readonly IGridObjectViewModelFactory _gridObjectViewModelFactory;
        /// <summary>
        /// When false, Init loads the grid objects synchronously even outside the embedded
        /// configuration.
        /// </summary>
        private bool _canBeLazy = true;
        protected ObservableCollection<GridObjectViewModel> GridObjectsProperty = new ObservableCollection<GridObjectViewModel>();
        /// <summary>
        /// Invoked through CallGridObjectChangedAction after swaps, replacements and focus or alarm
        /// tile changes on the selected object.
        /// </summary>
        public Action GridObjectChanged;
        private bool _isObjectFocusTileProperty;
        private bool _isObjectAlarmTileProperty;
        private bool _isConfigModeProperty;
        private bool _isObjectSelectedProperty;
        private ICommand _deleteSelectedObjectCommandProperty;
        private bool _disposed;
        /// <summary>
        /// Set under _gridObjectsLock at the start of Dispose. AddGridObjects and both
        /// ReplaceGridObject paths check it, so objects produced by a load or replace that finishes
        /// late are disposed or dropped instead of being added.
        /// </summary>
        private bool _disposing;
        private object _gridObjectsLock = new object();
        protected object GridLayerLock = new object();
        protected bool DoDelayedInit;
        /// <summary>
        /// Incremented by every Init. A background load captures the value and applies its result
        /// only if no newer Init has started in the meantime.
        /// </summary>
        private int _initGeneration;
        private DisplayMode _currentDisplayModeProperty;
        private long _formProperty;
        /// <summary>
        /// Camera IDs of the active alarm, set by SetAlarm and set to null by EndAlarm. While it is
        /// non-null, every newly wired grid object gets SetAlarm with it.
        /// </summary>
        protected IEnumerable<long> AlarmCameraIDs = new List<long>();
        protected Guid AlarmInstallationID = Guid.Empty;
        /// <summary>
        /// Records that a show was requested: LayerShow sets it and LayerHide clears it.
        /// AddGridObjects and AddArchiveGridObjects call LayerShow again when it is set, so objects
        /// created after the request start showing too.
        /// </summary>
        private bool _doDelayedGridObjectShow;
        /// <summary>
        /// True only while Update rearranges objects through SortAndAddGridObjects. It suppresses
        /// the videowall push in ExchangeGridObjects and ReplaceGridObject during that
        /// rearrangement.
        /// </summary>
        private bool _ignoreChanges;
        private GridLayersViewModel _gridLayersViewModel;
        private bool _isPause;
        /// <summary>
        /// Form index picked by the last joystick form-select action. Other joystick actions apply
        /// only to a layer whose Form equals this value.
        /// </summary>
        private long _lastSelectedFormIndex;
        private bool _isPredefinedLayer;
        private bool _is1X1LayerAutoSelectedProperty = true;
        private bool _isLockedLayer = true;
        private bool _isAlarmWindowLayer;
        private readonly GridLayerViewModelDragDropHandler _gridLayerViewModelDragDropHandler;

        public Action DigitalPTZPositionChanged { get; set; }

        /// <summary>
        /// Copies the flag to the selected object and adds or removes that object's element in
        /// FocusTileGridElements. Adding is skipped when the cell already has a focus tile entry,
        /// and removing is skipped when it has none; both early returns also skip
        /// GridObjectChanged. With nothing selected, nothing happens.
        /// </summary>
        private void OnIsObjectFocusTileChanged(bool value)
        {
            if (SelectedGridObject != null)
            {
                SelectedGridObject.IsFocusTile = value;
                if (SelectedGridObject.IsFocusTile)
                {
                    if (GetCorrespondingFocusTileElement(SelectedGridObject) != null)
                    {
                        return;
                    }
                    GridElement correspondingGridElement = GetCorrespondingGridElement(SelectedGridObject);
                    if (correspondingGridElement == null)
                    {
                        Log.Warn("OnIsObjectFocusTileChanged", "There is no GridElement for this VM.");
                        return;
                    }
                    // The element instance taken from GridElements is added as it is, so the focus
                    // tile list and GridElements share that object.
                    GridLayerEntity.FocusTileGridElements.Add(correspondingGridElement);
                }
                else
                {
                    GridElement temp = GetCorrespondingFocusTileElement(SelectedGridObject);
                    if (temp == null)
                    {
                        return;
                    }
                    GridLayerEntity.FocusTileGridElements.Remove(temp);
                }
                CallGridObjectChangedAction();
            }
        }

        /// <summary>
        /// Called from the IsLockedLayer setter so that every object follows the layer's lock
        /// state.
        /// </summary>
        private void SetIsLockedOnGridObjects()
        {
            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gov in GridObjects)
                {
                    gov.IsLocked = IsLockedLayer;
                }
            }
        }

        /// <summary>
        /// Works like OnIsObjectFocusTileChanged, but for AlarmTileGridElements: elements are
        /// matched by cell, and duplicates or missing entries return early without firing
        /// GridObjectChanged.
        /// </summary>
        private void OnIsObjectAlarmTileChanged(bool value)
        {
            if (SelectedGridObject != null)
            {
                SelectedGridObject.IsAlarmTile = value;
                if (SelectedGridObject.IsAlarmTile)
                {
                    if (GetCorrespondingAlarmTileElement(SelectedGridObject) != null)
                    {
                        return;
                    }

                    GridElement correspondingGridElement = GetCorrespondingGridElement(SelectedGridObject);
                    if (correspondingGridElement == null)
                    {
                        Log.Warn("OnIsObjectAlarmTileChanged", "There is no GridElement for this VM.");
                        return;
                    }

                    GridLayerEntity.AlarmTileGridElements.Add(correspondingGridElement);
                }
                else
                {
                    GridElement temp = GetCorrespondingAlarmTileElement(SelectedGridObject);
                    if (temp == null)
                    {
                        return;
                    }

                    GridLayerEntity.AlarmTileGridElements.Remove(temp);
                }
                CallGridObjectChangedAction();
            }
        }
        
        /// <summary>
        /// Gates the joystick focus-tile action. It is false when Entity is not a GridLayerEntity
        /// or the layer has no focus tile elements.
        /// </summary>
        public bool IsFocusTileEnabled
        {
            get
            {
                var temp = Entity as GridLayerEntity;
                return temp != null && temp.FocusTileGridElements.Count > 0;
            }
        }
        
        public bool IsObjectFocusTile
        {
            get { return _isObjectFocusTileProperty; }
            // Focus tile and alarm tile exclude each other. Setting this true sets
            // IsObjectAlarmTile to false, and that setter removes the selected object's alarm tile
            // entry. OnIsObjectFocusTileChanged runs even when the value did not change; its
            // duplicate checks keep the list consistent.
            set
            {
                Set(() => IsObjectFocusTile, ref _isObjectFocusTileProperty, value);
                if (value)
                {
                    IsObjectAlarmTile = false;
                }
                OnIsObjectFocusTileChanged(value);
            }
        }
        
        public bool IsObjectAlarmTile
        {
            get { return _isObjectAlarmTileProperty; }
            // The mirror of IsObjectFocusTile. A true value clears the focus tile flag first, and
            // the change handler runs even when the value is unchanged.
            set
            {
                Set(() => IsObjectAlarmTile, ref _isObjectAlarmTileProperty, value);
                if (value)
                {
                    IsObjectFocusTile = false;
                }
                OnIsObjectAlarmTileChanged(value);
            }
        }
        
        public bool IsConfigMode
        {
            get { return _isConfigModeProperty; }
            // The write is queued with BeginInvoke, so the getter can still return the old value
            // right after the setter returns. For that reason the constructor writes the backing
            // field directly.
            set
            {
                DelegateUtils.BeginInvoke(() => Set(() => IsConfigMode, ref _isConfigModeProperty, value));
            }
        }
        
        public bool IsObjectSelected
        {
            get { return _isObjectSelectedProperty; }
            // Queued like IsConfigMode. OnSelectionChanged writes it and views bind to it.
            set
            {
                DelegateUtils.BeginInvoke(() => Set(() => IsObjectSelected, ref _isObjectSelectedProperty, value));
            }
        }
        
        public ICommand DeleteSelectedObjectCommand
        {
            get { return _deleteSelectedObjectCommandProperty; }
            set
            {
                Set(() => DeleteSelectedObjectCommand, ref _deleteSelectedObjectCommandProperty, value);
            }
        }
        public override string ToString()
        {
            return DisplayName;
        }
        
        /// <summary>
        /// The getter returns the position of the first selected object, or -1 when nothing is
        /// selected. The setter marks every object at the given position as selected and does not
        /// clear other selections itself. A value that matches no object changes nothing.
        /// </summary>
        public long SelectedPosition
        {
            get
            {
                lock (_gridObjectsLock)
                {
                    return GridObjects.FirstOrDefault(x => x.IsSelected)?.GridPosition.Position ?? -1;
                }
            }
            set
            {
                lock (_gridObjectsLock)
                {
                    foreach (GridObjectViewModel g in GridObjects)
                    {
                        if (g.GridPosition.Position == value)
                        {
                            g.IsSelected = true;
                        }
                    }
                }
            }
        }

        
        public ObservableCollection<GridObjectViewModel> GridObjects => GridObjectsProperty;

        /// <summary>
        /// Counts view models, not grid elements. Equals, DeleteGridObject, OnEntityChanged and
        /// ReplaceLayerName use it to treat a single-object layer as standing for its one entity.
        /// </summary>
        public bool Is1x1Layer => GridObjects.Count == 1;
        /// <summary>
        /// Returns the first selected object in collection order, or null. The lock is released
        /// before null is returned.
        /// </summary>
        public GridObjectViewModel SelectedGridObject
        {
            get
            {
                lock (_gridObjectsLock)
                {
                    foreach (GridObjectViewModel g in GridObjects)
                    {
                        if (g.IsSelected)
                        {
                            return g;
                        }
                    }
                }

                return null;
            }
        }

        public ICommand CloseCommand { get; }
        
        public GridLayersViewModel GridLayersViewModel
        {
            get { return _gridLayersViewModel; }
            set { Set(() => GridLayersViewModel, ref _gridLayersViewModel, value); }
        }

        /// <summary>
        /// Not raised through Set, so no change notification is sent. Switching to
        /// GridMapRelationSelector turns iSearch off on every camera object; other modes leave that
        /// flag as it is.
        /// </summary>
        public DisplayMode CurrentDisplayMode {
            get { return _currentDisplayModeProperty; }
            set
            {
                _currentDisplayModeProperty = value;
                foreach (var gridObject in GridObjects)
                {
                    if (gridObject is CameraGridObjectViewModel)
                    {
                        var camera = (gridObject as CameraGridObjectViewModel);
                        if (_currentDisplayModeProperty == DisplayMode.GridMapRelationSelector)
                        {
                            camera.IsIsearchAllowed = false;
                        }
                    }
                }
            }
        }

        public bool IsPause
        {
            get { return _isPause; }
            set { Set(() => IsPause, ref _isPause, value); }
        }

        public long LastSelectedFormIndex
        {
            get { return _lastSelectedFormIndex; }
            set { Set(() => LastSelectedFormIndex, ref _lastSelectedFormIndex, value); }
        }

        
        /// <summary>
        /// A change recomputes each object's layer position from its matching element and notifies
        /// the object with the new form and position pair. Setting the same value does nothing.
        /// </summary>
        public long Form
        {
            get { return _formProperty; }
            set
            {
                if (_formProperty != value)
                {
                    _formProperty = value;
                    lock (_gridObjectsLock)
                    {
                        foreach (GridObjectViewModel g in GridObjects)
                        {
                            long position = GridElement.CalculateLayerPosition(GetCorrespondingGridElement(g), GridLayerEntity.GridElements);
                            g.PositionChanged(new GridPosition(_formProperty, position));
                        }
                    }
                }
            }
        }
        
        public bool Is1x1LayerAutoSelected
        {
            get { return _is1X1LayerAutoSelectedProperty; }
            set { Set(() => Is1x1LayerAutoSelected, ref _is1X1LayerAutoSelectedProperty, value); }
        }

        /// <summary>
        /// Chains with suppressPlay false and canBeLazy true, so Init may load the objects in the
        /// background.
        /// </summary>
        public GridLayerViewModel(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode = false, IGridObjectViewModelFactory gridObjectViewModelFactory = null)
            :
            this(gridLayerObject, gridObjectManager, configMode, false, true, gridObjectViewModelFactory)
        {
        }

        /// <summary>
        /// Shared setup for all public constructors. Factories that are not given are created here,
        /// the commands are built, and the joystick and alarm handlers are attached. It does not
        /// call Init; the public constructors do that and also subscribe to
        /// HeavyweightEventReceived.
        /// </summary>
        private GridLayerViewModel(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, IGridObjectViewModelFactory gridObjectViewModelFactory, ICameraGridObjectFactory gridObjectFactory)
            : base(gridLayerObject)
        {
            _gridLayerViewModelDragDropHandler = new GridLayerViewModelDragDropHandler(this);
            if (gridObjectFactory == null)
            {
                gridObjectFactory = new CameraGridObjectFactory();
            }
            if (gridObjectViewModelFactory == null)
            {
                gridObjectViewModelFactory = new GridObjectViewModelFactory(gridObjectFactory);
            }
            _gridObjectViewModelFactory = gridObjectViewModelFactory;
            IsDragDropAllowed = true;
            
            
            CloseCommand = new RelayCommand(Close, CloseEnabled);
            DeleteSelectedObjectCommand = new RelayCommand(e => DeleteSelectedObject());
            GridObjectManager = gridObjectManager;
            ColorizeBorders = false; 
            // Written to the field directly because the IsConfigMode setter only queues the
            // change.
            _isConfigModeProperty = configMode;
            JoystickManagerFactory.GetInstance().ButtonAction += OnJoystickButton;
            AlarmManager.GetInstance().AlarmEvent += OnAlarmEvent;
        }

        /// <summary>
        /// Uses the default _canBeLazy of true, so a non-embedded client loads the grid objects on
        /// a background task.
        /// </summary>
        public GridLayerViewModel(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, IGridObjectViewModelFactory gridObjectViewModelFactory = null, ICameraGridObjectFactory gridObjectFactory = null)
            : this(gridLayerObject, gridObjectManager, configMode, gridObjectViewModelFactory, gridObjectFactory)
        {
            Init(gridLayerObject.Entity, suppressPlay);
            InstallationManager.GetInstance().HeavyweightEventReceived += OnEntityChanged;
        }

        public GridLayerViewModel(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, bool canBeLazy, IGridObjectViewModelFactory gridObjectViewModelFactory = null, ICameraGridObjectFactory gridObjectFactory = null)
            : this(gridLayerObject, gridObjectManager, configMode, gridObjectViewModelFactory, gridObjectFactory)
        {
            _canBeLazy = canBeLazy;
            Init(gridLayerObject.Entity, suppressPlay);
            InstallationManager.GetInstance().HeavyweightEventReceived += OnEntityChanged;
        }
        
        /// <summary>
        /// Archive constructor: config mode is always false, and mediaTime is converted with
        /// TimeConversion.DateTimeToLong for the archive Init overload, which creates playback
        /// objects at that time and speed.
        /// </summary>
        public GridLayerViewModel(GridLayer gridLayerObject, IGridObjectManager gridObjectManager, DateTime mediaTime, float speed, IGridObjectViewModelFactory gridObjectViewModelFactory = null, ICameraGridObjectFactory gridObjectFactory = null)
            : this(gridLayerObject, gridObjectManager, false, gridObjectViewModelFactory, gridObjectFactory)
        {
            Init(gridLayerObject.Entity, TimeConversion.DateTimeToLong(mediaTime), speed);
            InstallationManager.GetInstance().HeavyweightEventReceived += OnEntityChanged;
        }

        /// <summary>
        /// These static helpers all delegate to GridLayerViewModelFactory. The overloads without a
        /// preset pass -1L as the digital preset ID, the value GetCompleteCameraPosition also
        /// writes when no preset applies.
        /// </summary>
        public static GridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager = null, bool configMode = false)
        {
            return new GridLayerViewModelFactory().CreateGridLayer(ent, gridObjectManager, configMode, false, -1L);
        }

        public static GridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay)
        {
            return new GridLayerViewModelFactory().CreateGridLayer(ent, gridObjectManager, configMode, suppressPlay, -1L);
        }

        public static GridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, long digitalPresetID, DateTime mediaTime, float speed)
        {
            return new GridLayerViewModelFactory().CreateGridLayer(ent, gridObjectManager, digitalPresetID, mediaTime, speed);
        }

        public static GridLayerViewModel CreateGridLayer(HeavyweightEntity ent, IGridObjectManager gridObjectManager, bool configMode, bool suppressPlay, long digitalPresetID, DigitalPresetPosition digitalZoomPosition = null)
        {
            return new GridLayerViewModelFactory().CreateGridLayer(ent, gridObjectManager, configMode, suppressPlay, digitalPresetID, digitalZoomPosition);
        }

        public static GridLayerViewModel CreateAlarmWindowGridLayer()
        {
            return new GridLayerViewModelFactory().CreateAlarmWindowGridLayer();
        }

        /// <summary>
        /// True when the given pair names this layer's entity, the installation and entity ID the
        /// layer reports, or the single object of a 1x1 layer. It is always evaluated on the
        /// dispatcher thread.
        /// </summary>
        public bool Equals(Guid installationID, long id)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (bool)DelegateUtils.Invoke(() => Equals(installationID, id));
            }
            if (Entity.InstallationID.Equals(installationID) && Entity.ID == id)
            {
                return true;
            }
            if (InstallationID.Equals(installationID) && EntityID == id)
            {
                return true;
            }
            lock (_gridObjectsLock)
            {
                if (Is1x1Layer)
                {
                    if (GridObjects[0].InstallationID.Equals(installationID) && GridObjects[0].EntityID == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An active-alarm camera event applies the alarm cameras to all objects and an alarm
        /// cancel ends the alarm. Every other event type is ignored.
        /// </summary>
        private void OnAlarmEvent(HeavyweightEvent evt)
        {
            if (evt.Type == EventType.AlarmActiveCam)
            {
                SetAlarmCamerasForActiveAlarm();
            }
            else if (evt.Type == EventType.AlarmCancel)
            {
                EndAlarm();
            }
        }

        /// <summary>
        /// Archive and config layers never show alarm state. Otherwise, when an alarm is active,
        /// its marked client-action cameras are passed to SetAlarm.
        /// </summary>
        private void SetAlarmCamerasForActiveAlarm()
        {
            var isArchiveMode = IsArchiveMode;
            var isConfigMode = IsConfigMode;
            if (!isArchiveMode && !isConfigMode)
            {
                if (AlarmManager.GetInstance().ActiveAlarm != null)
                {
                    SetAlarm(AlarmManager.GetInstance().ActiveAlarm.InstallationID, GetAlarmCamActions());
                }
            }
        }

        /// <summary>
        /// Only button-down actions count. A form-select action is recorded on every layer, even
        /// unselected ones. Any other action applies only to the selected layer whose Form matches
        /// the recorded index. For example, after form 2 is chosen, a selected layer with Form 1
        /// ignores GridobjectSelect.
        /// </summary>
        private void OnJoystickButton(long joystickID, JoystickButtonAction action)
        {
            if (!action.ButtonDown)
            {
                return;
            }

            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<long, JoystickButtonAction>(OnJoystickButton), joystickID, action);
                return;
            }

            if (GridLayersViewModel == null)
            {
                return;
            }

            if (action.Type == JoystickButtonActionType.GridobjectSelectform)
            {
                LastSelectedFormIndex = ((GridObjectSelectFormAction)action).FormIndex;
            }
            if (this != GridLayersViewModel.SelectedGridLayerViewModel)
            {
                return;
            }
            if (Form != LastSelectedFormIndex)
            {
                return;
            }

            switch (action.Type)
            {
                case JoystickButtonActionType.GridobjectSelect:
                    SelectedPosition = ((GridObjectSelectAction)action).GridObjectIndex;
                    break;
                case JoystickButtonActionType.GridobjectToFocustile:
                    if (IsFocusTileEnabled)
                    {
                        GridElement selectedGridElement = GetSelectedGridElement();
                        // GetSelectedGridElement also refreshes the element's camera position, so
                        // the focus tile receives the current zoom or dewarp state. Elements with
                        // a negative ID are skipped.
                        if (selectedGridElement != null && selectedGridElement.ID >= 0L)
                        {
                            SendEntityToFocusTile(selectedGridElement.InstallationID, selectedGridElement.ID, selectedGridElement.DigitalPresetPosition);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// The element's DigitalPresetPosition is refreshed from the live camera view before it is
        /// sent, so the focus tile opens with the same zoom. The object must have an element at its
        /// cell.
        /// </summary>
        public void SendGridObjectToFocusTile(GridObjectViewModel go)
        {
            GridElement correspondingGridElement = GetCorrespondingGridElement(go);
            GetCompleteCameraPosition(correspondingGridElement);
            SendEntityToFocusTile(go.InstallationID, go.EntityID, correspondingGridElement.DigitalPresetPosition);

        }

        /// <summary>
        /// Chooses the target focus tile. With none it returns; with one it uses that tile. With
        /// several, and only if an object is selected, it picks the tile whose centre is nearest
        /// the selected element's centre. The target's GridElements index is then found by column
        /// and row and the entity replaces that tile, keeping the selection.
        /// </summary>
        public void SendEntityToFocusTile(Guid installationID, long entityID, DigitalPresetPosition digitalZoomPosition = null)
        {
            GridElement temp = null;

            if (GridLayerEntity.FocusTileGridElements.Count <= 0)
            {
                return;
            }
            if (GridLayerEntity.FocusTileGridElements.Count == 1)
            {
                var layer = Entity as GridLayerEntity;
                if (layer != null)
                {
                    temp = layer.FocusTileGridElements[0];
                }
            }
            else if (SelectedPosition >= 0)
            {
                GridElement selectedGridElement = GetCorrespondingGridElement(SelectedGridObject);
                // The distance starts at 1000 and is truncated to int, and the comparison is
                // strict, so tiles at equal truncated distance keep the earliest one in the list.
                // Example: a selection at column 0 span 2, row 0 span 1 has centre (1, 0.5). A
                // tile at column 2 span 1 has centre (2.5, 0.5). The distance 1.5 becomes 1.
                var distance = 1000;
                var selectedPosition = new Point(selectedGridElement.ColumIndex + selectedGridElement.ColumSpan/2.0f, selectedGridElement.RowIndex + selectedGridElement.RowSpan/2.0f);
                foreach (GridElement entity in GridLayerEntity.FocusTileGridElements)
                {
                    var currentGridPosition = new Point(entity.ColumIndex + entity.ColumSpan/2.0f, entity.RowIndex + entity.RowSpan/2.0f);
                    var tempDistance = (int)Math.Sqrt(Math.Pow(selectedPosition.X - currentGridPosition.X, 2) + Math.Pow(selectedPosition.Y - currentGridPosition.Y, 2));
                    if (tempDistance < distance)
                    {
                        distance = tempDistance;
                        temp = entity;
                    }
                }
            }
            if (temp != null)
            {
                int index = GridLayerEntity.GridElements.FindIndex(ge => ge.ColumIndex == temp.ColumIndex && ge.RowIndex == temp.RowIndex);
                if (index >= 0)
                {
                    ReplaceGridObject(index, installationID, entityID, true, digitalZoomPosition);
                }
                else
                {
                    Log.Error("SendEntityToFocusTile", "FocusTile with not found!");
                }
            }
            else
            {
                Log.Error("SendEntityToFocusTile", "FocusTile with not found!");
            }
        }

        /// <summary>
        /// Here index is a direct GridElements index, not a layer position. It replaces without
        /// restoring the previous selection.
        /// </summary>
        public void ReplaceGridObject(Guid installationID, long entityID, DigitalPresetPosition digitalZoomPosition, int index)
        {
            if (index >= 0)
            {
                ReplaceGridObject(index, installationID, entityID, false, digitalZoomPosition);
            }
            else
            {
                Log.Error("SendEntityToFocusTile", "FocusTile with not found!");
            }
        }

        /// <summary>
        /// Finds the alarm tile in GridElements by column and row. While no view models exist yet,
        /// the request is queued for AddGridObjects. Otherwise it is shown at once.
        /// </summary>
        public void SendEntityToAlarmTile(Guid installationID, long entityID, GridElement alarmTile, bool doNotRestore)
        { 
        
            int index = GridLayerEntity.GridElements.FindIndex(ge => ge.ColumIndex == alarmTile.ColumIndex && ge.RowIndex == alarmTile.RowIndex);

            if (index >= 0)
            {
                if (GridObjects.Count == 0)
                {
                    _alarmCamerasToShowInAlarmTiles.Push(new Tuple<Guid, long, int, bool>(installationID, entityID, index, doNotRestore));
                }
                else
                {
                    ShowEntityInAlarmTileDelayed(installationID, entityID, index, doNotRestore);
                }
            }
            else
            {
                Log.Error("SendEntityToAlarmTile", string.Format("AlarmTile {0} at position Col:{1} Row:{2} not found!", alarmTile.ID, alarmTile.ColumIndex, alarmTile.RowIndex));
            }
        }

        /// <summary>
        /// Unless doNotRestore is set, the entity currently in the tile is recorded under the
        /// tile's layer position so that ResetAlarmTile can put it back. The alarm camera then
        /// replaces the tile with no digital zoom position.
        /// </summary>
        private void ShowEntityInAlarmTileDelayed(Guid installationId, long entityId, int index, bool doNotRestore)
        {
            if (!doNotRestore)
            {
                GridElement gridElement = GridLayerEntity.GridElements[index];
                var gridObject = GridObjects.Find(o => o.ColumnIndex == gridElement.ColumIndex && o.RowIndex == gridElement.RowIndex);
                AddToPreviousLayoutDictionary(gridObject.GridPosition.Position, gridObject.GridObject.Entity.ID);
            }
            ReplaceGridObject(index, installationId, entityId, true, null);
        }

        /// <summary>
        /// Overwrites any earlier entry, so the latest entity recorded for a position wins.
        /// </summary>
        public void AddToPreviousLayoutDictionary(long position, long entityId)
        {
            if (!_previousAlarmTileLayout.ContainsKey(position))
            {
                _previousAlarmTileLayout.Add(position, entityId);
            }
            else
            {
                _previousAlarmTileLayout.Remove(position);
                _previousAlarmTileLayout.Add(position, entityId);
            }
        }

        /// <summary>
        /// Video walls are left alone, and so are tiles not in alarm mode. If an earlier entity was
        /// recorded for the tile's position, it is sent back with doNotRestore true so the restore
        /// itself is not recorded. If none was recorded, or the stored ID is 0, the tile becomes an
        /// empty object.
        /// </summary>
        public void ResetAlarmTile(Guid installationID, GridElement alarmTile)
        {
            if(GridLayerEntity.IsVideoWall)
                return;
            
            long entityId = 0;
            var toReset = GridObjects.Find(o => o.ColumnIndex == alarmTile.ColumIndex && o.RowIndex == alarmTile.RowIndex);
            if (!toReset.AlarmMode)
            {
                return;
            }
            if (_previousAlarmTileLayout.ContainsKey(toReset.GridPosition.Position))
            {
                entityId = _previousAlarmTileLayout[toReset.GridPosition.Position];
                _previousAlarmTileLayout.Remove(toReset.GridPosition.Position);
            }
            if (entityId == 0)
            {
                ReplaceGridObject(toReset, null);
            }
            else
            {
                SendEntityToAlarmTile(installationID, entityId, alarmTile, true);
            }
            
        }

        /// <summary>
        /// Runs on the dispatcher thread. base.Dispose is called before the _disposed check, so
        /// repeated calls still reach it. The grid objects are disposed and the four event
        /// subscriptions are detached only once.
        /// </summary>
        public override void Dispose()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(Dispose);
                return;
            }

            base.Dispose();
            if (_disposed)
            {
                return;
            }

            lock (_gridObjectsLock)
            {
                // Set under the lock so that a concurrent AddGridObjects or ReplaceGridObject sees
                // it and disposes what it created.
                _disposing = true;
                DisposeGridObjects();
            }
            InstallationManager.GetInstance().HeavyweightEventReceived -= OnEntityChanged;
            InstallationManager.GetInstance().ConnectionStateChanged -= OnConnectionStateChanged;
            AlarmManager.GetInstance().AlarmEvent -= OnAlarmEvent;
            JoystickManagerFactory.GetInstance().ButtonAction -= OnJoystickButton;
            base.Dispose();
            _disposed = true;
            IsDisposed = true;
        }

        /// <summary>
        /// Callers hold _gridObjectsLock. The selection handler is detached after each object is
        /// disposed, and then the collection is emptied.
        /// </summary>
        private void DisposeGridObjects()
        {
            foreach (GridObjectViewModel gov in GridObjects)
            {
                gov.Dispose();
                if (gov.GridObject != null)
                {
                    gov.GridObject.IsSelectedChangedEvent -= Layer_OnObjSelect;
                }
            }
            GridObjects.Clear();
        }
        
        [Obsolete("Review if needed, Update got obsoleted", true)]
        public void UpdateEntity()
        {
        }

        private void DeleteSelectedObject()
        {
            DeleteGridObject(SelectedGridObject);
        }
        
        public GridLayerEntity GridLayerEntity => (GridLayerEntity)Entity;

        /// <summary>
        /// Plain re-initialisation: the grid objects start playing once they are created.
        /// </summary>
        public override Error Init(HeavyweightEntity ent)
        {
            return Init(ent, false);
        }

        /// <summary>
        /// Every call bumps the generation, removes and disposes all current objects, swaps in the
        /// new entity and recomputes the predefined and locked flags. Only then does it check that
        /// the entity is a grid layer. Grid objects load synchronously on an embedded system or
        /// when lazy loading is off. Otherwise a background task loads them and hands the result to
        /// DelayedInit on the dispatcher thread.
        /// </summary>
        public override Error Init(HeavyweightEntity ent, bool suppressPlay)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (Error)DelegateUtils.Invoke(new Func<HeavyweightEntity, bool, Error>(Init), ent, suppressPlay);
            }

            _initGeneration++;
            RemoveGridObjects();
            HeavyweightEntityProperty = ent;
            IsPredefinedLayer = CalculateIsPredefinedLayer();
            IsLockedLayer = GridLayerEntity.IsLocked;

            // Detaching before attaching keeps exactly one connection-state subscription however
            // often Init runs.
            InstallationManager.GetInstance().ConnectionStateChanged -= OnConnectionStateChanged;
            InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
            if (ent.Type != EntityType.GridLayer)
            {
                return new Error(ErrorCode.MISSING_PARAMETER);
            }
            DisplayName = ent.Name;
            DisplayImage = new ImageIdentifier { InstallationID = ent.InstallationID, MediaID = ent.MediaID, Size = 16 };

            Error err = base.Init(ent, false);
            if (err != Error.OK)
            {
                return err;
            }

            if (ConfigurationManager.Conf.IsEmbedded || !_canBeLazy)
            {
                lock (GridLayerLock)
                {
                    List<HeavyweightEntity> gridObjectEntities;

                    // If the lookup fails, gridObjectEntities stays null. AddGridObjects then logs
                    // this and returns Error.Unknown, so no objects are created.
                    err = GetGridObjectEntities((GridLayerEntity)ent, out gridObjectEntities);
                    if (err != Error.OK)
                    {
                        Log.Error("Init", err.ToString());
                    }
                    err = AddGridObjects((GridLayerEntity)ent, gridObjectEntities);
                    if (err != Error.OK)
                    {
                        Log.Error("Init", err.ToString());
                    }
                    if (!suppressPlay)
                    {
                        LayerShow();
                    }
                }
            }
            else
            {
                // Generation check example: Init A captures 3, then Init B raises the counter to 4
                // before A's lookup ends. A's dispatcher callback sees 4, not 3, and discards its
                // result.
                int initGeneration = _initGeneration;
                var t0 = new Task(() =>
                {
                    List<HeavyweightEntity> gridObjectEntities;
                    lock (GridLayerLock)
                    {
                        err = GetGridObjectEntities((GridLayerEntity)ent, out gridObjectEntities);
                        if (err != Error.OK)
                        {
                            Log.Error("Init", err.ToString());
                        }
                    }
                    DelegateUtils.Invoke(() =>
                    {
                        if (initGeneration == _initGeneration)
                        {
                            DelayedInit(ent, suppressPlay, gridObjectEntities);
                        }
                    });
                });
                t0.Start();
            }
            if (IsModifyingAllowed)
            {
                IsDragDropAllowed = true;
            }
            // In the lazy path, grid object errors reach only the log. The caller learns only the
            // outcome of the steps done before the task starts.
            return err;
        }

        /// <summary>
        /// Receives the entities loaded in the background. It does nothing once the layer is
        /// disposed, so a load that outlives the layer creates no objects.
        /// </summary>
        private void DelayedInit(HeavyweightEntity ent, bool suppressPlay, List<HeavyweightEntity> listGridObjects)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<HeavyweightEntity, bool, List<HeavyweightEntity>>(DelayedInit), ent, suppressPlay, listGridObjects);
                return;
            }

            if (_disposed)
            {
                Log.Info("DelayedInit", "Already Disposed. Skip creating GridLayer");
                return;
            }
            Error err = AddGridObjects((GridLayerEntity) ent, listGridObjects);
            if (err != Error.OK)
            {
                Log.Error("Init", err.ToString());
            }
            if (!suppressPlay)
            {
                LayerShow();
            }
        }

        /// <summary>
        /// Archive counterpart of Init. It creates playback objects at the given time and speed.
        /// Unlike the live overload it does not refresh IsLockedLayer, it ignores _canBeLazy so
        /// only the embedded configuration loads synchronously, and it never calls LayerShow
        /// itself.
        /// </summary>
        public Error Init(HeavyweightEntity ent, long time, float playbackspeed)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (Error)DelegateUtils.Invoke(new Func<HeavyweightEntity, long, float, Error>(Init), ent, time, playbackspeed);
            }

            _initGeneration++;
            RemoveGridObjects();
            HeavyweightEntityProperty = ent;
            IsPredefinedLayer = CalculateIsPredefinedLayer();

            InstallationManager.GetInstance().ConnectionStateChanged -= OnConnectionStateChanged;
            InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
            if (ent.Type != EntityType.GridLayer)
            {
                return new Error(ErrorCode.MISSING_PARAMETER);
            }
            DisplayName = ent.Name;
            DisplayImage = new ImageIdentifier { InstallationID = ent.InstallationID, MediaID = ent.MediaID, Size = 16 };

            Error err = base.Init(ent, false);
            if (err != Error.OK)
            {
                return err;
            }
            if (ConfigurationManager.Conf.IsEmbedded)
            {
                lock (GridLayerLock)
                {
                    List<HeavyweightEntity> gridObjectEntities;

                    err = GetGridObjectEntities((GridLayerEntity)ent, out gridObjectEntities);
                    if (err != Error.OK)
                    {
                        Log.Error("Init", err.ToString());
                    }
                    err = AddArchiveGridObjects((GridLayerEntity)ent, gridObjectEntities, time, playbackspeed);
                    if (err != Error.OK)
                    {
                        Log.Error("Init", err.ToString());
                    }
                }
            }
            else
            {
                int initGeneration = _initGeneration;
                var t0 = new Task(() =>
                {
                    List<HeavyweightEntity> gridObjectEntities;
                    lock (GridLayerLock)
                    {
                        err = GetGridObjectEntities((GridLayerEntity)ent, out gridObjectEntities);
                        if (err != Error.OK)
                        {
                            Log.Error("Init", err.ToString());
                        }
                    }
                    DelegateUtils.Invoke(() =>
                    {
                        if (initGeneration == _initGeneration)
                        {
                            DelayedArchiveInit(ent, gridObjectEntities, time, playbackspeed);
                        }
                    });
                });
                t0.Start();
            }
            if (IsModifyingAllowed)
            {
                IsDragDropAllowed = true;
            }

            return err;
        }

        /// <summary>
        /// Archive counterpart of DelayedInit, with the same disposal check and generation guard
        /// applied by its caller.
        /// </summary>
        private void DelayedArchiveInit(HeavyweightEntity ent, List<HeavyweightEntity> listGridObjects, long time, float playbackspeed)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<HeavyweightEntity, List<HeavyweightEntity>, long, float>(DelayedArchiveInit), ent, listGridObjects, time, playbackspeed);
                return;
            }

            if (_disposed)
            {
                Log.Info("DelayedInit", "Already Disposed. Skip creating GridLayer");
                return;
            }
            Error err = AddArchiveGridObjects((GridLayerEntity) ent, listGridObjects, time, playbackspeed);
            if (err != Error.OK)
            {
                Log.Error("Init", err.ToString());
            }
        }

        /// <summary>
        /// Outside FullDistribution mode closing is always enabled. In that mode it is enabled only
        /// for layers that IsClosableLayer allows.
        /// </summary>
        private bool CloseEnabled(object obj)
        {
            return ApplicationViewModel.ViewModel.CurrentDisplayMode != DisplayMode.FullDistribution || IsClosableLayer;
        }

        /// <summary>
        /// Without a parent container nothing happens. For a selected camera with iSearch enabled,
        /// the iSearch deletion question is suppressed once, so closing the layer does not ask it
        /// again.
        /// </summary>
        private void Close(object obj)
        {
            if (GridLayersViewModel != null)
            {
                var gridObject = SelectedGridObject as CameraGridObjectViewModel;
                if (gridObject != null)
                {
                    CameraGridObjectViewModel temp = gridObject;
                    if (temp.ISearch.IsISearchEnabled)
                    {
                        temp.ISearch.Results.SuppressAskForDeletionOnce = true;
                    }
                }
                GridLayersViewModel.RemoveAndDisposeGridLayerViewModel(this, true);
            }
        }

        /// <summary>
        /// Collects the close messages of every object on the dispatcher thread, so that the caller
        /// can ask one combined question.
        /// </summary>
        internal override List<string> GetCloseMessages()
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (List<string>)DelegateUtils.Invoke(GetCloseMessages);
            }

            List<string> messages = new List<string>();
            lock (_gridObjectsLock)
            {
                GridObjects.ForEach(gridobject => messages.AddRange(gridobject.GetCloseMessages()));
            }
            return messages;
        }

        /// <summary>
        /// Skips elements with ID 0, which are empty cells. Elements with no installation, and
        /// every element of a predefined layer, get the layer's installation ID written into the
        /// element itself. Entities that cannot be loaded are left out and the result is still OK.
        /// MISSING_PARAMETER, with a null list, comes back only when the layer's own installation
        /// has no repository.
        /// </summary>
        private Error GetGridObjectEntities(GridLayerEntity gridLayerEnt, out List<HeavyweightEntity> gridObjectEntities)
        {
            IEntityRepository layerCachedEntities = GridObjectViewModel.GetEntityAgent(gridLayerEnt.InstallationID);
            if (layerCachedEntities == null)
            {
                gridObjectEntities = null;
                return new Error(ErrorCode.MISSING_PARAMETER);
            }
            gridObjectEntities = new List<HeavyweightEntity>();
            foreach (GridElement gridElement in gridLayerEnt.GridElements.Where(gridElement => gridElement.ID != 0))
            {
                if (Guid.Empty.Equals(gridElement.InstallationID) || IsPredefinedLayer)
                {
                    gridElement.InstallationID = gridLayerEnt.InstallationID;
                }
                layerCachedEntities = GridObjectViewModel.GetEntityAgent(gridElement.InstallationID);
                if (layerCachedEntities != null)
                {
                    MethodResult<HeavyweightEntity> resEnt = layerCachedEntities.GetHeavyweightEntityByID<HeavyweightEntity>(gridElement.ID, VmsTimeout.Default);
                    if (resEnt.Result == Error.OK)
                    {
                        gridObjectEntities.Add(resEnt.ReturnValue);
                    }
                }
            }
            return Error.OK;
        }

        /// <summary>
        /// Creates one view model per element in element order, taking the loaded entity with the
        /// same ID. Cells with no loaded entity are passed on as null and handled by the factory.
        /// After that it checks for disposal, repeats a pending show, drains the queued alarm-tile
        /// requests and applies the active alarm.
        /// </summary>
        private Error AddGridObjects(GridLayerEntity gridLayerEnt, List<HeavyweightEntity> gridObjectEntities)
        {
            Error res = Error.OK;
            if (gridObjectEntities == null)
            {
                Log.Info("AddGridObjects", "gridObjectEntitirs == null");
                return Error.Unknown;
            }

            NumColums = gridLayerEnt.NumberColums;
            NumRows = gridLayerEnt.NumberRows;

            foreach (GridElement gridElement in gridLayerEnt.GridElements)
            {
                if (Guid.Empty.Equals(gridElement.InstallationID))
                {
                    gridElement.InstallationID = gridLayerEnt.InstallationID;
                }
                long position = GridElement.CalculateLayerPosition(gridElement, gridLayerEnt.GridElements);
                HeavyweightEntity gridEnt = gridObjectEntities.Find(entity => entity.ID == gridElement.ID);
                // Removing each matched entity lets two elements with the same ID take the two
                // entities loaded for them one after the other.
                gridObjectEntities.Remove(gridEnt);
                if (AddGridObject(gridEnt, gridElement, position) == null)
                {
                    res = Error.Unknown;
                }

            }
            HeavyweightEntityProperty = gridLayerEnt;
            lock (_gridObjectsLock)
            {
                // If Dispose started while the objects were being built, they are disposed here
                // and the load reports Aborted.
                if (_disposing)
                {
                    DisposeGridObjects();
                    return new Error(ErrorCode.Aborted);
                }
            }
            if (_doDelayedGridObjectShow)
            {
                LayerShow();
            }
            // Each queued request is paired with the element at its stored index before the stack
            // is cleared. The index is then found again by column and row. A stack enumerates the
            // most recently queued request first.
            var pendingAlarmTiles = _alarmCamerasToShowInAlarmTiles.Select(item => Tuple.Create(item, GridLayerEntity.GridElements[item.Item3])).ToList();
            _alarmCamerasToShowInAlarmTiles.Clear();
            foreach (var pending in pendingAlarmTiles)
            {
                int index = GridLayerEntity.GridElements.FindIndex(ge => ge.ColumIndex == pending.Item2.ColumIndex && ge.RowIndex == pending.Item2.RowIndex);
                ShowEntityInAlarmTileDelayed(pending.Item1.Item1, pending.Item1.Item2, index, pending.Item1.Item4);
            }
            SetAlarmCamerasForActiveAlarm();
            return res;
        }

        /// <summary>
        /// Archive counterpart of AddGridObjects. It keeps the last non-OK error and runs no
        /// disposal check, alarm-tile queue or alarm update.
        /// </summary>
        private Error AddArchiveGridObjects(GridLayerEntity gridLayerEnt, List<HeavyweightEntity> gridObjectEntities, long time, float playbackspeed)
        {
            Error res = Error.OK;
            if (gridObjectEntities == null)
            {
                Log.Info("AddGridObjects", "gridObjectEntitirs == null");
                return Error.Unknown;
            }

            NumColums = gridLayerEnt.NumberColums;
            NumRows = gridLayerEnt.NumberRows;

            foreach (GridElement gridElement in gridLayerEnt.GridElements)
            {
                if (Guid.Empty.Equals(gridElement.InstallationID))
                {
                    gridElement.InstallationID = gridLayerEnt.InstallationID;
                }
                long position = GridElement.CalculateLayerPosition(gridElement, gridLayerEnt.GridElements);
                HeavyweightEntity gridEnt = gridObjectEntities.Find(entity => entity.ID == gridElement.ID);
                gridObjectEntities.Remove(gridEnt);
                Error error = AddArchiveGridObject(gridEnt, gridElement, position, time, playbackspeed);
                if (error != Error.OK)
                {
                    res = error;
                }

            }
            HeavyweightEntityProperty = gridLayerEnt;
            if (_doDelayedGridObjectShow)
            {
                LayerShow();
            }
            return res;
        }

        /// <summary>
        /// Removes index 0 until the collection is empty. Each removal sends a deselect when needed
        /// and disposes the object.
        /// </summary>
        private void RemoveGridObjects()
        {
            while (GridObjects.Count != 0)
            {
                RemoveGridObject(0);
            }
        }

        /// <summary>
        /// Removes the object at a collection index. If it was selected, a deselect for its entity
        /// is fired. The back reference to the layer is cleared before the object is disposed.
        /// </summary>
        virtual protected Error RemoveGridObject(int actIndex)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (Error)DelegateUtils.Invoke(() => RemoveGridObject(actIndex));
            }

            lock (_gridObjectsLock)
            {
                GridObjectViewModel gridObjectViewModel = GridObjects[actIndex];
                GridObjects.Remove(gridObjectViewModel);
                if (gridObjectViewModel.IsSelected)
                {
                    FireGridObjectDeselect(gridObjectViewModel.GridObject.Entity);
                }
                gridObjectViewModel.SurroundingGridLayer = null;
                gridObjectViewModel.Dispose();
            }
            return Error.OK;
        }

        /// <summary>
        /// Keeps at most one object selected. The handler is detached from every object while
        /// selection is adjusted, so IsSelectedChangedEvent raised by the changes made here does
        /// not reach this method; both exit paths attach it again. A deselect only forwards the
        /// event. A select clears every other object with a deselect event and fires layer-selected
        /// and object-select for the sender.
        /// </summary>
        private void Layer_OnObjSelect(IGridObject senderGridObject, bool isSelected)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(() => Layer_OnObjSelect(senderGridObject, isSelected));
                return;
            }
            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    gridObject.GridObject.IsSelectedChangedEvent -= Layer_OnObjSelect;
                }

                if (isSelected == false)
                {
                    FireGridObjectDeselect(senderGridObject.Entity);
                    foreach (GridObjectViewModel gridObject in GridObjects)
                    {
                        gridObject.GridObject.IsSelectedChangedEvent += Layer_OnObjSelect;
                    }
                    OnSelectionChanged();
                    return;
                }

                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    if (senderGridObject != gridObject.GridObject)
                    {
                        if (gridObject.IsSelected)
                        {
                            gridObject.IsSelected = false;
                            FireGridObjectDeselect(gridObject.GridObject.Entity);
                        }
                    }
                    else
                    {
                        FireLayerSelected();
                        FireGridObjectSelect(senderGridObject.Entity);
                    }
                }
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    gridObject.GridObject.IsSelectedChangedEvent += Layer_OnObjSelect;
                }
            }
            OnSelectionChanged();
        }

        /// <summary>
        /// Copies the selected object's state into the layer's flags. Setting IsObjectFocusTile and
        /// IsObjectAlarmTile runs their change handlers, which only add missing list entries or
        /// remove existing ones. With no selection, the two tile flags keep their last values.
        /// </summary>
        private void OnSelectionChanged()
        {
            if (SelectedGridObject == null)
            {
                IsObjectSelected = false;
            }
            else
            {
                IsObjectSelected = true;
                IsObjectFocusTile = SelectedGridObject.IsFocusTile;
                IsObjectAlarmTile = SelectedGridObject.IsAlarmTile;
            }
        }

        /// <summary>
        /// Hides every object and clears the pending-show flag, so objects added afterwards stay
        /// hidden.
        /// </summary>
        public override void LayerHide()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(LayerHide);
                return;
            }

            lock (_gridObjectsLock)
            {
                _doDelayedGridObjectShow = false;
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    gridObject.OnGridObjectHide();
                }
            }
        }

        /// <summary>
        /// Shows every object and records the request for objects added later. A single-element
        /// layer is selected automatically only when all of these hold: its display mode matches
        /// the main window's, auto-selection is on, the configuration allows it, and the layer is
        /// not a videowall.
        /// </summary>
        override public void LayerShow()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(LayerShow);
                return;
            }
            lock (_gridObjectsLock)
            {
                _doDelayedGridObjectShow = true;
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    gridObject.OnGridObjectShow();
                }
                if (CurrentDisplayMode != ApplicationViewModel.ViewModel.MainWindow.CurrentDisplayMode)
                {
                    return;
                }
                if (_is1X1LayerAutoSelectedProperty)
                {
                    if (GridLayerEntity.GridElements.Count == 1 && GridObjects.Count > 0 && !ConfigurationManager.Conf.DoNotSelect1x1LayerPerDefault && !GridLayerEntity.IsVideoWall)
                    {
                        IsSelected = true;
                        GridObjects[0].IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the listed objects and hides the rest. Auto-selection of a single-element
        /// layer here skips the display-mode, configuration and videowall checks of the
        /// parameterless overload.
        /// </summary>
        public void LayerShow(List<GridObjectViewModel> gridObjectsToShow)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<List<GridObjectViewModel>>(LayerShow), gridObjectsToShow);
                return;
            }

            lock (_gridObjectsLock)
            {
                _doDelayedGridObjectShow = true;
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    if (gridObjectsToShow.Contains(gridObject))
                    {
                        gridObject.OnGridObjectShow();
                    }
                    else
                    {
                        gridObject.OnGridObjectHide();
                    }
                }
                if (GridLayerEntity.GridElements.Count == 1 && GridObjects.Count > 0)
                {
                    IsSelected = true;
                    GridObjects[0].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Only Disconnected is handled. A predefined layer from that installation closes as a
        /// whole. Otherwise the objects from that installation are copied under the lock and
        /// deleted outside it, because DeleteGridObject can show a dialog and changes GridObjects.
        /// </summary>
        private void OnConnectionStateChanged(Guid installationID, ConnectionState state)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, ConnectionState>(OnConnectionStateChanged), installationID, state);
                return;
            }

            if (state == ConnectionState.Disconnected)
            {
                if (IsPredefinedLayer)
                {
                    if (GridLayerEntity.InstallationID.Equals(installationID))
                    {
                        Close(null);
                    }
                }
                else
                {
                    List<GridObjectViewModel> toDelete = new List<GridObjectViewModel>();
                    lock (_gridObjectsLock)
                    {
                        toDelete.AddRange(GridObjects.Where(gridObject => gridObject.InstallationID.Equals(installationID)));
                    }
                    foreach (GridObjectViewModel gridObject in toDelete)
                    {
                        DeleteGridObject(gridObject);
                    }
                }
            }
        }

        /// <summary>
        /// Cheap filters run before the switch to the dispatcher thread: no entity, window messages
        /// and status events all return at once. Events about the layer itself go to
        /// GridLayerChanged. Objects affected by the event are removed when the event is a delete
        /// or their entity is disabled; otherwise they are updated and their name and icon
        /// refreshed.
        /// </summary>
        private void OnEntityChanged(HeavyweightEvent heavyEvent)
        {
            if (Entity == null)
            {
                return;
            }
            if (heavyEvent.Type == EventType.WindowMessage)
            {
                return;
            }
            switch (heavyEvent.Type)
            {
                case EventType.MediaServerUp:
                case EventType.MediaServerDown:
                case EventType.MediaServerSolneDorOfflineStorage:
                case EventType.DeviceStatusOnline:
                case EventType.DeviceStatusOffline:
                case EventType.DeviceStatusChanged:
                    return;
            }
            if (!DelegateUtils.CheckAccess())
            {
                // BeginInvoke queues the work without blocking the thread that raised the event.
                DelegateUtils.BeginInvoke(() => OnEntityChanged(heavyEvent));
                return;
            }
            if (heavyEvent.SourceID == Entity.ID)
            {
                GridLayerChanged(heavyEvent);
                return;
            }
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<HeavyweightEvent>(OnEntityChanged), heavyEvent);
                return;
            }
            lock (_gridObjectsLock)
            {
                List<GridObjectViewModel> gridObjectsToRemove = new List<GridObjectViewModel>();
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    // Map objects ignore map item create and delete events.
                    if (gridObject is MapViewModel && (heavyEvent.Type == EventType.MapItemCreated || (heavyEvent.Type == EventType.MapItemDeleted)))
                    {
                        continue;
                    }
                    if (gridObject.GridObject.IsAffected(heavyEvent))
                    {
                        if (heavyEvent.Type == EventType.Deleted || !gridObject.GridObject.Entity.Enabled)
                        {
                            gridObjectsToRemove.Add(gridObject);
                        }
                        else
                        {
                            gridObject.GridObject.Update(heavyEvent.Type);
                            InstallationFacade inst = InstallationManager.GetInstance().GetInstallation(gridObject.InstallationID);
                            if (inst != null)
                            {
                                LightweightEntity lEnt = inst.EntityAgent.GetLightweightEntity(gridObject.EntityID);
                                if (lEnt != null)
                                {
                                    gridObject.DisplayName = lEnt.Name;
                                    gridObject.DisplayImage = new ImageIdentifier { InstallationID = lEnt.InstallationID, MediaID = lEnt.MediaID, Size = 16 };
                                }
                            }
                        }
                        // A 1x1 layer takes its name and icon from its single object on every
                        // Changed event.
                        if (Is1x1Layer)
                        {
                            if (heavyEvent.Type == EventType.Changed)
                            {
                                InstallationFacade inst = InstallationManager.GetInstance().GetInstallation(gridObject.InstallationID);
                                if (inst != null)
                                {
                                    LightweightEntity lEnt = inst.EntityAgent.GetLightweightEntity(gridObject.EntityID);
                                    if (lEnt != null)
                                    {
                                        DisplayName = lEnt.Name;
                                        DisplayImage = new ImageIdentifier { InstallationID = lEnt.InstallationID, MediaID = lEnt.MediaID, Size = 16 };
                                    }
                                }
                            }
                        }
                    }
                }
                // Deletion waits until the loop ends, because DeleteGridObject changes
                // GridObjects. A C# lock is re-entrant on the same thread, so the nested locks
                // taken during deletion do not block.
                foreach (GridObjectViewModel gridObject in gridObjectsToRemove)
                {
                    DeleteGridObject(gridObject);
                }

                gridObjectsToRemove.Clear();
            }
        }

        /// <summary>
        /// The setter runs on the dispatcher thread and pushes the value to each object.
        /// </summary>
        public override bool KeepAspectRatio
        {
            get
            {
                return base.KeepAspectRatio;
            }
            set
            {
                if (!DelegateUtils.CheckAccess())
                {
                    DelegateUtils.Invoke(() => KeepAspectRatio = value);
                    return;
                }
                base.KeepAspectRatio = value;
                lock (_gridObjectsLock)
                {
                    foreach (GridObjectViewModel gridObject in GridObjects)
                    {
                        gridObject.KeepAspectRatio = value;
                    }
                }
            }
        }

        /// <summary>
        /// For Changed, the layer entity is reloaded from the repository; if that fails the event
        /// is ignored, otherwise Update applies it and a camera-changed event is fired. For Deleted
        /// the layer is closed and LayerClose is called.
        /// </summary>
        private void GridLayerChanged(HeavyweightEvent ivsEvent)
        {
            switch (ivsEvent.Type)
            {
                case EventType.Changed:
                    {
                        MethodResult<HeavyweightEntity> res = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(Entity.ID);
                        if (res.Result != Error.OK)
                        {
                            return;
                        }
                        Update(res.ReturnValue);
                        FireCameraChangedEvent(res.ReturnValue);
                        break;
                    }
                case EventType.Deleted:
                    Close(null);
                    LayerClose();
                    break;
            }
        }

        /// <summary>
        /// An entity equal to the current one by EqualsExtendedForVideowall is ignored. A null
        /// entity resets the layer to an empty grid layer. Structural differences, as judged by
        /// IsReInitNeeded, trigger a full Init. Otherwise the existing objects are rearranged in
        /// place. In every case the alarm cameras are applied again afterwards.
        /// </summary>
        public Error Update(HeavyweightEntity ent)
        {
            if (ent is GridLayerEntity && ent.Type == EntityType.GridLayer && ((GridLayerEntity)ent).EqualsExtendedForVideowall(GridLayerEntity))
            {
                return Error.OK;
            }

            var oldStateLayerEntity = GridLayerEntity;
            var newStateLayerEntity = (GridLayerEntity)ent;
            Error res = Error.OK;
            if (newStateLayerEntity == null)
            {
                res = Init(GridLayerDefinitions.CreateEmptyGridLayer());
            }
            else if (oldStateLayerEntity == null)
            {
                res = Init(ent);
            }
            else if (IsReInitNeeded(oldStateLayerEntity, newStateLayerEntity))
            {
                res = Init(ent);
            }
            else
            {
                lock (GridLayerLock)
                {
                    _ignoreChanges = true;
                    SortAndAddGridObjects(newStateLayerEntity.GridElements);
                    _ignoreChanges = false;
                }
            }
            SetAlarmCamerasForActiveAlarm();
            return res;
        }

        /// <summary>
        /// Any of these forces a full Init: another installation, a different element count, a
        /// different lock state, a different OriginalEntityID, or different alarm or focus tile
        /// counts. A changed ID counts only when OriginalEntityID is -1. Example: four cameras that
        /// only trade places with nothing else changed give false, so they are rearranged in place.
        /// </summary>
        private static bool IsReInitNeeded(GridLayerEntity oldStateLayerEntity, GridLayerEntity newStateLayerEntity)
        {
            if (!Guid.Equals(newStateLayerEntity.InstallationID, oldStateLayerEntity.InstallationID) ||
                newStateLayerEntity.GridElements.Count != oldStateLayerEntity.GridElements.Count ||
                newStateLayerEntity.IsLocked != oldStateLayerEntity.IsLocked ||
                newStateLayerEntity.OriginalEntityID != oldStateLayerEntity.OriginalEntityID || (newStateLayerEntity.OriginalEntityID == -1 && newStateLayerEntity.ID != oldStateLayerEntity.ID) ||
                newStateLayerEntity.AlarmTileGridElements.Count != oldStateLayerEntity.AlarmTileGridElements.Count ||
                newStateLayerEntity.FocusTileGridElements.Count != oldStateLayerEntity.FocusTileGridElements.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks positions 0 to n-1. For each new element it finds an unhandled object showing the
        /// same entity, or any empty object for an empty element, and exchanges it with the object
        /// now at that position. Elements that find no match are replaced by position. Last, the
        /// tile flags are recomputed from the entity lists.
        /// </summary>
        private void SortAndAddGridObjects(List<GridElement> newGridElements)
        {
            var handledElements = new List<GridElement>();
            var handledGridObjects = new List<GridObjectViewModel>();
            for (int position = 0; position < newGridElements.Count; position++)
            {
                long index = GridElement.FindIndexForPosition(position, newGridElements);
                GridElement newGridElement = newGridElements[(int) index];

                foreach (GridObjectViewModel oldGridObjectVm in GridObjects)
                {
                    if (handledGridObjects.Contains(oldGridObjectVm))
                    {
                        continue;
                    }

                    // An empty element accepts any empty view model and falls through to the
                    // exchange below.
                    if (newGridElement.ID == 0 && oldGridObjectVm is EmptyGridObjectViewModel)
                    {
                        
                    }
                    else if (oldGridObjectVm.EntityID != newGridElement.ID || oldGridObjectVm.InstallationID != newGridElement.InstallationID)
                    {
                        continue;
                    }

                    var targetGridObjectViewModel = GridObjects.FirstOrDefault(target => target.GridPosition.Position == position);
                    // When no object holds this position, the search stops and the element is left
                    // for the replacement pass.
                    if (targetGridObjectViewModel == null)
                    {
                        break;
                    }

                    ExchangeGridObjects(targetGridObjectViewModel, oldGridObjectVm);
                    ApplyDigitalCameraPosition(newGridElement, oldGridObjectVm);

                    handledElements.Add(newGridElement);
                    handledGridObjects.Add(oldGridObjectVm);
                    break;
                }
            }

            foreach (GridElement newElement in newGridElements)
            {
                if (!handledElements.Contains(newElement))
                {
                    long newPosition = GridElement.CalculateLayerPosition(newElement, newGridElements);
                    // This flag goes into the preserveSelectedPosition parameter, so the previous
                    // selection is restored only when the new layout has at most one element.
                    bool doShow = newGridElements.Count <= 1;
                    ReplaceGridObject(newElement.InstallationID, newElement.ID, (int) newPosition, doShow);
                }
            }

            UpdateIsAlarmTileAndIsFocusTileForGridObjects();
        }

        /// <summary>
        /// Recomputes both flags of every object from the entity's focus and alarm tile lists,
        /// matched by cell.
        /// </summary>
        private void UpdateIsAlarmTileAndIsFocusTileForGridObjects()
        {
            GridObjects.ForEach(gridObject => { gridObject.IsFocusTile = (GetCorrespondingFocusTileElement(gridObject) != null); });
            GridObjects.ForEach(gridObject => { gridObject.IsAlarmTile = (GetCorrespondingAlarmTileElement(gridObject) != null); });
        }

        /// <summary>
        /// Clears the selection of every object. The layer's own IsSelected is not changed here.
        /// </summary>
        public override void LayerDeselect()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(LayerDeselect);
                return;
            }

            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    if (gridObject.IsSelected)
                    {
                        gridObject.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Selects every object whose entity has this ID and fires a select for each of them. The
        /// installation is not compared.
        /// </summary>
        virtual public void LayerSelect(long id)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<long>(LayerSelect), id);
                return;
            }

            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    if (gridObject.GridObject.Entity.ID == id)
                    {
                        gridObject.IsSelected = true;
                        FireGridObjectSelect(gridObject.GridObject.Entity);
                    }
                }
            }
        }

        /// <summary>
        /// The sequence is stored so that objects created later receive the alarm as well. Existing
        /// objects get one list made from it here. When it comes from GetAlarmCamActions, the
        /// stored sequence is lazy, so later objects read whatever alarm is active at that moment.
        /// Exceptions are only logged.
        /// </summary>
        public void SetAlarm(Guid installationID, IEnumerable<long> alarmCameraIDs)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, IEnumerable<long>>(SetAlarm), installationID, alarmCameraIDs);
                return;
            }

            try
            {
                AlarmCameraIDs = alarmCameraIDs;
                AlarmInstallationID = installationID;
                lock (_gridObjectsLock)
                {
                    var cameraIds = AlarmCameraIDs.ToList();
                    foreach (GridObjectViewModel gov in GridObjects)
                    {
                        gov.GridObject.SetAlarm(AlarmInstallationID, cameraIds);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info("SetAlarm", "Exception: " + e);
            }
        }

        /// <summary>
        /// Clears the stored cameras so that new objects start without an alarm, and ends the alarm
        /// on every current object. AlarmInstallationID is kept.
        /// </summary>
        public void EndAlarm()
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(EndAlarm);
                return;
            }

            AlarmCameraIDs = null;
            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gov in GridObjects)
                {
                    gov.GridObject.EndAlarm();
                }
            }
        }

        /// <summary>
        /// An iterator: nothing is read until it is enumerated, and each enumeration yields the
        /// cameras of the marked client actions of the alarm active at that time. It is empty when
        /// no alarm is active.
        /// </summary>
        protected IEnumerable<long> GetAlarmCamActions()
        {
            TriggeredAlarm activeAlarm = AlarmManager.GetInstance().ActiveAlarm;
            if (activeAlarm != null)
            {
                foreach (ClientAction clientAction in activeAlarm.Alarm.ClientActions)
                {
                    if (clientAction.Mark)
                    {
                        yield return clientAction.Cam;
                    }
                }
            }
        }

        [Obsolete("Review if needed, GetRecordingCamActions got obsoleted", true)]
        protected IEnumerable<long> GetRecordingCamActions()
        {
            return new List<long>();
        }

        /// <summary>
        /// Returns null when nothing is selected. The returned element has its preset ID and
        /// digital position refreshed in place from the live camera.
        /// </summary>
        public GridElement GetSelectedGridElement()
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (GridElement)DelegateUtils.Invoke(GetSelectedGridElement);
            }
            GridElement selectedGridElement = null;
            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gridObjectViewModel in GridObjects)
                {
                    if (gridObjectViewModel.IsSelected)
                    {
                        selectedGridElement = GetCorrespondingGridElement(gridObjectViewModel);
                        GetCompleteCameraPosition(selectedGridElement);
                        break;
                    }
                }
            }
            return selectedGridElement;
        }

        public bool IsPredefinedLayer {
            get { return _isPredefinedLayer; }
            set { Set(() => IsPredefinedLayer, ref _isPredefinedLayer, value); }
        }

        public bool IsAlarmWindowLayer {
            get { return _isAlarmWindowLayer; }
            set { Set(() => IsAlarmWindowLayer, ref _isAlarmWindowLayer, value); }
        }

        /// <summary>
        /// Each change is pushed to all current objects, and new objects read it when they are
        /// wired.
        /// </summary>
        public bool IsLockedLayer
        {
            get { return _isLockedLayer; }
            set
            {
                Set(() => IsLockedLayer, ref _isLockedLayer, value);
                SetIsLockedOnGridObjects();
            }
        }

        /// <summary>
        /// A layer counts as predefined when the installation's repository knows its ID as a
        /// lightweight entity. Without a repository it never does.
        /// </summary>
        private bool CalculateIsPredefinedLayer()
        {
            IEntityRepository layerCachedEntities = GridObjectViewModel.GetEntityAgent(Entity.InstallationID);
            if(layerCachedEntities == null){return false;}
            if (layerCachedEntities.GetLightweightEntity(Entity.ID) != null){return true;}
            if (ApplicationViewModel.ViewModel.IsVideowallDispatcherMode || ApplicationViewModel.ViewModel.IsDisplayAgentMode)
            {
                //Predefined Layers are checked with the Original EntityId for Videowall Lazy Init Screens because their ID is generated by the Layouter
                if (GridLayerEntity != null)
                {
                    if (layerCachedEntities.GetLightweightEntity(GridLayerEntity.OriginalEntityID) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Alarm window layers can never be closed, and modifiable layers always can. If the
        /// installation is gone the layer is closable. Otherwise it is closable only when the
        /// current user profile does not list its ID.
        /// </summary>
        public bool IsClosableLayer
        {
            get
            {
                if (IsAlarmWindowLayer)
                {
                    return false;
                }

                if (IsModifyingAllowed)
                {
                    return true;
                }

                var inst = InstallationManager.GetInstance().GetInstallation(GridLayerEntity.InstallationID);
                if (inst == null)
                {
                    return true;
                }

                return !inst.EventAgent.GetCurrentUserProfile().LayerIDs.Contains(GridLayerEntity.ID);
            }
        }

        /// <summary>
        /// Only a layer that is both predefined and locked cannot be modified; every other
        /// combination can.
        /// </summary>
        public bool IsModifyingAllowed
        {
            get { return !IsPredefinedLayer || !IsLockedLayer; }
        }

        public GridLayerViewModelDragDropHandler GridLayerViewModelDragDropHandler
        {
            get { return _gridLayerViewModelDragDropHandler; }
        }

        /// <summary>
        /// Makes the close button ask CloseEnabled again, for example after lock or predefined
        /// state changes.
        /// </summary>
        public void CheckForLayerLocking()
        {
            var cv = CloseCommand as RelayCommand;
            if (cv != null)
            {
                cv.FireCanExecuteChanged();
            }
        }

        /// <summary>
        /// Drag-and-drop calls are passed on to the handler created in the constructor.
        /// </summary>
        public void StartDrag(DragInfo dragInfo)
        {
            _gridLayerViewModelDragDropHandler.StartDrag(dragInfo);
        }

        public void DragOver(DropInfo dropInfo)
        {
            _gridLayerViewModelDragDropHandler.DragOver(dropInfo);
		}

        public void Drop(DropInfo dropInfo)
        {
            _gridLayerViewModelDragDropHandler.Drop(dropInfo);
        }

        #region mapping gridObject <-> gridElement/entity    

        /// <summary>
        /// These three lookups match only on the top-left cell, column and row, and ignore spans.
        /// Each returns the first match or null.
        /// </summary>
        public GridElement GetCorrespondingFocusTileElement(GridObjectViewModel gridObject)
        {
            return GridLayerEntity.FocusTileGridElements.FirstOrDefault(element => gridObject.ColumnIndex == element.ColumIndex && gridObject.RowIndex == element.RowIndex);
        }

        public GridElement GetCorrespondingAlarmTileElement(GridObjectViewModel gridObject)
        {
            return GridLayerEntity.AlarmTileGridElements.FirstOrDefault(element => gridObject.ColumnIndex == element.ColumIndex && gridObject.RowIndex == element.RowIndex);
        }

        public GridElement GetCorrespondingGridElement(GridObjectViewModel gridObject)
        {
            return GridLayerEntity.GridElements.FirstOrDefault(element => gridObject.ColumnIndex == element.ColumIndex && gridObject.RowIndex == element.RowIndex);
        }
        
        /// <summary>
        /// Inverse of GetCorrespondingGridElement: the first object at the element's cell, looked
        /// up on the dispatcher thread under the lock.
        /// </summary>
        public GridObjectViewModel GetCorrespondingGridObject(GridElement gridElement)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (GridObjectViewModel)DelegateUtils.Invoke(() => GetCorrespondingGridObject(gridElement));
            }
            GridObjectViewModel correspondingGridObject = null;
            lock (_gridObjectsLock)
            {
                foreach (GridObjectViewModel gridObject in GridObjects)
                {
                    if (gridObject.ColumnIndex == gridElement.ColumIndex && gridObject.RowIndex == gridElement.RowIndex)
                    {
                        correspondingGridObject = gridObject;
                        break;
                    }
                }
            }
            return correspondingGridObject;
        }

        /// <summary>
        /// Refreshes the camera position of every element in place and returns the same entity
        /// instance. The videowall updates send this result.
        /// </summary>
        public GridLayerEntity GetGridLayerEntityWithCameraPositions()
        {
            foreach (GridElement element in GridLayerEntity.GridElements)
            {
                GetCompleteCameraPosition(element);
            }
            return GridLayerEntity;
        }

        /// <summary>
        /// Affects only camera objects. The element's preset ID is reset to -1, then set from the
        /// preset that matches the camera's current label, if there is one. The digital position
        /// holds the dewarping position; the analog zoom info is read only when there is no
        /// dewarping position.
        /// </summary>
        public void GetCompleteCameraPosition(GridElement element)
        {
            CameraGridObjectViewModel cgov = GetCorrespondingGridObject(element) as CameraGridObjectViewModel;
            if (cgov != null)
            {
                element.DigitalPresetID = -1;
                element.DigitalPresetPosition = null;
                DigitalPresetPositionEntity dppe = cgov.GetDigitalPresetPositionEntity(cgov.PreSetLabelText);
                if (dppe != null)
                {
                    element.DigitalPresetID = dppe.ID;
                }
                ZoomInfo analogZoomInfo = null;
                DewarpingPosition dewarpingPosition = cgov.GetDewarpingPosition();
                if (dewarpingPosition == null)
                {
                    analogZoomInfo = cgov.GetZoomInfo();
                }
                element.DigitalPresetPosition = new DigitalPresetPosition(dewarpingPosition, analogZoomInfo);
            }
        }
        
        #endregion

        /// <summary>
        /// When the object has close messages, they are shown in one question and No cancels.
        /// iSearch's own deletion question is then suppressed. In a 1x1 layer with a parent
        /// container the whole layer is removed. Otherwise the cell becomes an empty object.
        /// </summary>
        internal void DeleteGridObject(GridObjectViewModel gridObject)
        {
            if (gridObject == null)
            {
                return;
            }
            var ToDelMessages = gridObject.GetCloseMessages();
            if (ToDelMessages.Count > 0)
            {
                string caption = Resource1.CameraCloseQuestion;
                var sb = new StringBuilder();
                ToDelMessages.ForEach(line => sb.AppendLine(line));
                if (VmsDialogs.ShowQuestion(caption, sb.ToString()) == VmsDialogResult.No)
                {
                    return;
                }
            }
            var toDeleteCameraGridObject = gridObject as CameraGridObjectViewModel;
            if (toDeleteCameraGridObject != null && toDeleteCameraGridObject.ISearch.IsISearchEnabled)
            {
                toDeleteCameraGridObject.ISearch.Results.SuppressAskForDeletionOnce = true;
            }

            if (Is1x1Layer && GridLayersViewModel != null)
            {
                GridLayersViewModel.RemoveAndDisposeGridLayerViewModel(this, false);
                return;
            }
            ReplaceGridObject(gridObject, null);
        }

        /// <summary>
        /// Turns a layer position into a GridElements index, where -1 means no such position, and
        /// deletes the object in that cell through the confirming overload.
        /// </summary>
        internal void DeleteGridObject(int position)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<int>(DeleteGridObject), position);
                return;
            }

            long index = GridElement.FindIndexForPosition(position, GridLayerEntity.GridElements);
            if (index != -1)
            {
                GridObjectViewModel gridObject = GetCorrespondingGridObject(GridLayerEntity.GridElements[(int) index]);
                if (gridObject != null)
                {
                    DeleteGridObject(gridObject);
                }
            }
        }

        /// <summary>
        /// Only positive event IDs are handled. Objects opened for that alarm event become empty
        /// objects, with no confirmation.
        /// </summary>
        internal void DeleteGridObjects(long eventID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<long>(DeleteGridObjects), eventID);
                return;
            }

            if (eventID > 0)
            {
                lock (_gridObjectsLock)
                {
                    foreach (GridObjectViewModel gridObject in GridObjects.FindAll(p => p.AlarmEventID == eventID))
                    {
                        ReplaceGridObject(gridObject, null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns null when the factory cannot create a view model. AddGridObjects counts that as
        /// Error.Unknown.
        /// </summary>
        protected virtual GridObjectViewModel AddGridObject(HeavyweightEntity gridEnt, GridElement gridElement,
            long position)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (GridObjectViewModel)DelegateUtils.Invoke(() => AddGridObject(gridEnt, gridElement, position));
            }
            
            GridObjectViewModel gridObject = CreateGridObject(gridEnt, position);
            if (gridObject == null)
            {
                return null;
            }
            InitGridObjectFromGridElement(gridElement, gridObject);
            return gridObject;
        }

        /// <summary>
        /// Copies geometry and lock state into the new object and sets its tile flags. Tile
        /// membership here uses EqualsDimensionAndPosition, which is more than the cell-only match
        /// used elsewhere. It hooks selection, alarm and removal, applies the digital position and
        /// turns off map lasso in config mode. The object joins GridObjects only as the last step,
        /// already configured.
        /// </summary>
        private void InitGridObjectFromGridElement(GridElement gridElement, GridObjectViewModel gridObject)
        {
            SetGridObjectPosition(gridElement, gridObject);

            gridObject.HideButtonPanel = HideButtonPanel;
            gridObject.IsLocked = GridLayerEntity.IsLocked;
            try
            {
                if (GridLayerEntity.FocusTileGridElements.Any(ge => ge.EqualsDimensionAndPosition(gridElement)))
                {
                    LayerDeselect();
                    gridObject.IsFocusTile = true;
                }
                if (GridLayerEntity.AlarmTileGridElements.Any(ge => ge.EqualsDimensionAndPosition(gridElement)))
                {
                    LayerDeselect();
                    gridObject.IsAlarmTile = true;
                }
            }
            catch (Exception e)
            {
                Log.Warn("", "Exception initializing gridObject" + e);
            }
            gridObject.GridObject.IsSelectedChangedEvent += Layer_OnObjSelect;
            gridObject.SetBorderColor();
            if (AlarmCameraIDs != null)
            {
                gridObject.GridObject.SetAlarm(AlarmInstallationID, AlarmCameraIDs);
            }
            gridObject.SurroundingGridLayer = this;
            gridObject.RemoveMeFromLayerEvent = DeleteGridObject;
            gridObject.IsRemovable = IsModifyingAllowed;

            ApplyDigitalCameraPosition(gridElement, gridObject);

            if (IsConfigMode)
            {
                MapViewModel mapViewModel = gridObject as MapViewModel;
                if (mapViewModel != null)
                {
                    mapViewModel.LassoModeEnabled = false;
                }
            }

            lock (_gridObjectsLock)
            {
                GridObjects.Add(gridObject);
            }
        }

        private static void SetGridObjectPosition(GridElement gridElement, GridObjectViewModel gridObject)
        {
            gridObject.ColumnIndex = gridElement.ColumIndex;
            gridObject.RowIndex = gridElement.RowIndex;
            gridObject.ColumnSpan = gridElement.ColumSpan;
            gridObject.RowSpan = gridElement.RowSpan;
        }

        /// <summary>
        /// Layers that use the detailed alarm view get detail view models built with the alarm
        /// event time. All others get plain live view models. Both use the current Form.
        /// </summary>
        private GridObjectViewModel CreateGridObject(HeavyweightEntity gridEnt, long position)
        {
            GridObjectViewModel gridObject;
            if (GridLayerEntity.UseDetailedAlarmView)
            {
                gridObject = _gridObjectViewModelFactory.CreateDetailedAlarmGridObjectViewModel(gridEnt, GridLayerEntity.AlarmEventTime, Form, position);
            }
            else
            {
                gridObject = _gridObjectViewModelFactory.CreateGridObjectViewModel(
                    gridEnt, GridObjectManager, false, new GridPosition(Form, position), 
                    DetailedAlarmviewType.DetailedAlarmviewTypeNoDetail, -1, false);
            }
            return gridObject;
        }

        private static void ApplyDigitalCameraPosition(GridElement gridElement, GridObjectViewModel gridObject)
        {
            ApplyDigitalCameraPosition(gridElement.DigitalPresetID, gridElement.DigitalPresetPosition, gridObject);
        }
        
        /// <summary>
        /// Does nothing for objects that are not cameras.
        /// </summary>
        private static void ApplyDigitalCameraPosition(long digitalPresetID, DigitalPresetPosition digitalZoomPosition, GridObjectViewModel gridObject)
        {
            CameraGridObjectViewModel cgov = gridObject as CameraGridObjectViewModel;
            if (cgov != null)
            {
                cgov.ApplyDigitalCameraPosition(digitalPresetID, digitalZoomPosition);
            }
        }

        /// <summary>
        /// Archive variant of AddGridObject: the view model is created for the given time and
        /// playback speed, and failure comes back as Error.Unknown instead of null.
        /// </summary>
        virtual protected Error AddArchiveGridObject(HeavyweightEntity gridEnt, GridElement gridElement, long position, long time, float playbackspeed)
        {
            if (!DelegateUtils.CheckAccess())
            {
                return (Error)DelegateUtils.Invoke(new Func<HeavyweightEntity, GridElement, long, long, float, Error>(AddArchiveGridObject), gridEnt, gridElement, position, time, playbackspeed);
            }
            GridObjectViewModel gridObject;
            if (GridLayerEntity.UseDetailedAlarmView)
            {
                gridObject = _gridObjectViewModelFactory.CreateDetailedAlarmGridObjectViewModel(gridEnt, GridLayerEntity.AlarmEventTime, Form, position);
            }
            else
            {
                gridObject = _gridObjectViewModelFactory.CreateGridObjectViewModel(gridEnt, GridObjectManager, new GridPosition(Form, position), time, playbackspeed);
            }
            if (gridObject == null)
            {
                return Error.Unknown;
            }

            InitGridObjectFromGridElement(gridElement, gridObject);
            return Error.OK;
        }

        /// <summary>
        /// Swaps cell geometry and tile flags between two objects and gives their elements the
        /// swapped geometry too, so the entity stays in step with the view models. Both objects
        /// then get their new layer positions, and GridObjectChanged fires.
        /// </summary>
        internal void ExchangeGridObjects(GridObjectViewModel targetGridObject, GridObjectViewModel sourceGridObject)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<GridObjectViewModel, GridObjectViewModel>(ExchangeGridObjects), targetGridObject, sourceGridObject);
                return;
            }
            
            // Both elements must be looked up before any geometry changes, because lookup is by
            // column and row.
            GridElement sourceElement = GetCorrespondingGridElement(sourceGridObject);
            GridElement targetElement = GetCorrespondingGridElement(targetGridObject);

            #region exchange positions

            int tmpColIndex = sourceGridObject.ColumnIndex;
            int tmpRowIndex = sourceGridObject.RowIndex;
            int tmpColspan = sourceGridObject.ColumnSpan;
            int tmpRowspan = sourceGridObject.RowSpan;
            bool tmpOFT = sourceGridObject.IsFocusTile;
            bool tmpOAT = sourceGridObject.IsAlarmTile;

            sourceGridObject.ColumnIndex = targetGridObject.ColumnIndex;
            sourceGridObject.RowIndex = targetGridObject.RowIndex;
            sourceGridObject.ColumnSpan = targetGridObject.ColumnSpan;
            sourceGridObject.RowSpan = targetGridObject.RowSpan;
            sourceGridObject.IsFocusTile = targetGridObject.IsFocusTile;
            sourceGridObject.IsAlarmTile = targetGridObject.IsAlarmTile;

            sourceElement.ColumIndex = targetGridObject.ColumnIndex;
            sourceElement.RowIndex = targetGridObject.RowIndex;
            sourceElement.ColumSpan = targetGridObject.ColumnSpan;
            sourceElement.RowSpan = targetGridObject.RowSpan;

            targetGridObject.ColumnIndex = tmpColIndex;
            targetGridObject.RowIndex = tmpRowIndex;
            targetGridObject.ColumnSpan = tmpColspan;
            targetGridObject.RowSpan = tmpRowspan;
            targetGridObject.IsFocusTile = tmpOFT;
            targetGridObject.IsAlarmTile = tmpOAT;

            targetElement.ColumIndex = tmpColIndex;
            targetElement.RowIndex = tmpRowIndex;
            targetElement.ColumSpan = tmpColspan;
            targetElement.RowSpan = tmpRowspan;

            // The videowall gets the new layout unless Update is rearranging, since it would
            // otherwise send once per exchange.
            if (GridLayerEntity.VideowallScreenModuleID > 0 && !_ignoreChanges)
            {
                VideowallDispatcherViewModel.UpdateGridLayerEntityOnVideowall(GetGridLayerEntityWithCameraPositions());
            }            
            #endregion

            long position;
            position = GridElement.CalculateLayerPosition(targetElement, GridLayerEntity.GridElements);
            targetGridObject.PositionChanged(new GridPosition(Form, position));
            position = GridElement.CalculateLayerPosition(sourceElement, GridLayerEntity.GridElements);
            sourceGridObject.PositionChanged(new GridPosition(Form, position));
            
            CallGridObjectChangedAction();
        }

        /// <summary>
        /// Returns null while disposing, when the old object has no element, or when newEnt is
        /// null. A new element takes the old cell's geometry but none of the old preset data. It is
        /// appended to GridElements while the old one is removed, so list order changes; positions
        /// come from CalculateLayerPosition. The new view model is added before the old one is
        /// disposed.
        /// </summary>
        public GridObjectViewModel ReplaceGridObject(HeavyweightEntity newEnt, GridObjectViewModel oldGridObject, DigitalPresetPosition digitalZoomPosition = null)
        {
            if (_disposing)
            {
                Log.Info("ReplaceGridObject", "Already Disposed");
                return null;
            }

            if (!DelegateUtils.CheckAccess())
            {
                return (GridObjectViewModel)DelegateUtils.Invoke(new Func<HeavyweightEntity, GridObjectViewModel, DigitalPresetPosition, GridObjectViewModel>(ReplaceGridObject), newEnt, oldGridObject, digitalZoomPosition);
            }
            GridElement element = GetCorrespondingGridElement(oldGridObject);
            if (element == null)
            {
                Log.Error("ReplaceGridObject", "Can't find a valid old GridElement");
                return null;
            }
            if (newEnt == null)
            {
                Log.Warn("ReplaceGridObject", "There is no camera in this region");
                return null;
            }
            GridElement newElement = new GridElement(newEnt.InstallationID, newEnt.ID, oldGridObject.ColumnIndex, oldGridObject.RowIndex, oldGridObject.ColumnSpan, oldGridObject.RowSpan);
            GridLayerEntity.GridElements.Remove(element);
            GridLayerEntity.GridElements.Add(newElement);
            long position = GridElement.CalculateLayerPosition(newElement, GridLayerEntity.GridElements);

            GridObjectViewModel temp = AddGridObject(newEnt, newElement, position);
            lock (_gridObjectsLock)
            {
                GridObjects.Remove(oldGridObject);
                oldGridObject.Dispose();
            }
            if (temp == null)
            {
                Log.Warn("ReplaceGridObject", "Cannot create a view model for this entity");
            }

            CameraGridObjectViewModel camVM = temp as CameraGridObjectViewModel;
            if (camVM != null)
            {
                // A camera in Play mode starts streaming at once, and the requested digital zoom
                // is applied with preset ID -1.
                if (camVM.CameraGridObject.StreamMode == StreamMode.Play)
                {
                    camVM.Play();
                }
                camVM.ApplyDigitalCameraPosition(-1, digitalZoomPosition);
            }
            if (GridLayerEntity.VideowallScreenModuleID > 0 && !_ignoreChanges)
            {
                VideowallDispatcherViewModel.UpdateGridLayerEntityOnVideowall(GetGridLayerEntityWithCameraPositions());
            }

            LightweightEntity entity = GridObjectViewModel.GetEntityAgent(newEnt.InstallationID).GetLightweightEntity(newEnt.ID);
            ReplaceLayerName(entity);
            CallGridObjectChangedAction();
            return temp;
        }

        /// <summary>
        /// A null new object stands for an empty view model from the factory. The tile flags carry
        /// over from the old object. The old object is removed and disposed first; if Dispose began
        /// in the meantime, the new object is disposed and not added. The handler is detached
        /// before it is attached, so an object that was already hooked is not hooked twice.
        /// </summary>
        internal void ReplaceGridObject(GridObjectViewModel oldGridObject, GridObjectViewModel newGridObject)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<GridObjectViewModel, GridObjectViewModel>(ReplaceGridObject), oldGridObject, newGridObject);
                return;
            }
            GridElement oldElement = GetCorrespondingGridElement(oldGridObject);
            if (oldElement == null)
            {
                Log.Error("replaceGridObject", "Can't find a valid old GridElement");
                return;
            }
            if (newGridObject == null)
            {
                newGridObject = _gridObjectViewModelFactory.CreateEmptyGridObjectViewModel();
            }
            GridElement newElement = new GridElement(newGridObject.GridObject.Entity.InstallationID, newGridObject.GridObject.Entity.ID, oldGridObject.ColumnIndex, oldGridObject.RowIndex, oldGridObject.ColumnSpan, oldGridObject.RowSpan);
            newGridObject.IsFocusTile = oldGridObject.IsFocusTile;
            newGridObject.IsAlarmTile = oldGridObject.IsAlarmTile;
            GridLayerEntity.GridElements.Remove(oldElement);
            GridLayerEntity.GridElements.Add(newElement);
            long position;
            lock (_gridObjectsLock)
            {
                GridObjects.Remove(oldGridObject);
                oldGridObject.Dispose();
            }
            position = GridElement.CalculateLayerPosition(newElement, GridLayerEntity.GridElements);
            newGridObject.PositionChanged(new GridPosition(Form, position));

            lock (_gridObjectsLock)
            {
                if (_disposing)
                {
                    Log.Info("ReplaceGridObject", "Already Disposed");
                    newGridObject.Dispose();
                    return;
                }
                GridObjects.Add(newGridObject);
            }
            newGridObject.SurroundingGridLayer = this;
            newGridObject.RemoveMeFromLayerEvent = DeleteGridObject;
            newGridObject.IsLocked = IsLockedLayer;
            newGridObject.IsRemovable = IsModifyingAllowed;
            newGridObject.ColumnIndex = newElement.ColumIndex;
            newGridObject.RowIndex = newElement.RowIndex;
            newGridObject.ColumnSpan = newElement.ColumSpan;
            newGridObject.RowSpan = newElement.RowSpan;
            newGridObject.HideButtonPanel = HideButtonPanel;
            newGridObject.GridObject.IsSelectedChangedEvent -= Layer_OnObjSelect;
            newGridObject.GridObject.IsSelectedChangedEvent += Layer_OnObjSelect;
            newGridObject.SetBorderColor();
            if (AlarmCameraIDs != null)
            {
                newGridObject.GridObject.SetAlarm(AlarmInstallationID, AlarmCameraIDs);
            }
            if (GridLayerEntity.VideowallScreenModuleID > 0 && !_ignoreChanges)
            {
                VideowallDispatcherViewModel.UpdateGridLayerEntityOnVideowall(GetGridLayerEntityWithCameraPositions());
            }

            ReplaceLayerName(newGridObject.GridObject.LightEntity);

            CallGridObjectChangedAction();
        }

        /// <summary>
        /// Turns a layer position into a GridElements index; an unknown position is ignored.
        /// </summary>
        virtual public void ReplaceGridObject(Guid installationID, long id, int position, bool preserveSelectedPosition = true, DigitalPresetPosition digitalZoomPosition = null)
        {
            long index = GridElement.FindIndexForPosition(position, GridLayerEntity.GridElements);
            if (index != -1)
            {
                ReplaceGridObject((int) index, installationID, id, preserveSelectedPosition, digitalZoomPosition);
            }
        }

        /// <summary>
        /// Short form that keeps the previous selection.
        /// </summary>
        virtual protected void ReplaceGridObject(int index, Guid installationID, long id)
        {
            ReplaceGridObject(index, installationID, id, true);
        }

        /// <summary>
        /// The element's live camera position is refreshed first, so that IsSame compares against
        /// what the tile shows now; an identical request does nothing. A valid installation and a
        /// positive ID load and show that entity. Anything else empties the cell. Example: if tile
        /// 2 was selected and gets camera 17, the new view model, appended last to GridObjects, is
        /// selected again.
        /// </summary>
        virtual protected void ReplaceGridObject(int index, Guid installationID, long id, bool preserveSelectedPosition, DigitalPresetPosition digitalZoomPosition = null)
        {
            GridElement toReplaceElement = GridLayerEntity.GridElements[index];
            GetCompleteCameraPosition(toReplaceElement);

            if (new GridElementCheck().IsSame(toReplaceElement, installationID, id, digitalZoomPosition)) return;

            GridObjectViewModel theSelectedViewModel = SelectedGridObject;
            bool preserveSelected = false;

            GridObjectViewModel toReplaceGridObject = GetCorrespondingGridObject(toReplaceElement);
            if (toReplaceGridObject == null)
            {
                return;
            }
            if (toReplaceGridObject.IsSelected)
            {
                preserveSelected = true;
            }

            // If the entity cannot be loaded, the tile is left unchanged.
            if (installationID != Guid.Empty && id > 0)
            {
                MethodResult<HeavyweightEntity> resEnt = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(id);
                if (resEnt.Result != Error.OK)
                {
                    Log.Warn("ReplaceGridElement", "Failed to get the entity");
                    return;
                }
                ReplaceGridObject(resEnt.ReturnValue, toReplaceGridObject, digitalZoomPosition);
            }
            else
            {
                ReplaceGridObject(toReplaceGridObject, null);
            }
            if (preserveSelectedPosition)
            {
                if (theSelectedViewModel != null)
                {
                    theSelectedViewModel.IsSelected = true;
                }
                if (preserveSelected)
                {
                    // Both replace paths append the new view model, so the last item is the
                    // replacement.
                    GridObjects[GridObjects.Count - 1].IsSelected = true;
                }
            }
        }
        
        /// <summary>
        /// A 1x1 layer takes the name and icon of the entity it shows. Larger layers and null
        /// entities keep theirs.
        /// </summary>
        private void ReplaceLayerName(LightweightEntity entity)
        {
            if (Is1x1Layer && entity != null)
            {
                DisplayName = entity.Name;
                DisplayImage = new ImageIdentifier { InstallationID = entity.InstallationID, MediaID = entity.MediaID, Size = 16 };
            }
        }

        /// <summary>
        /// Loads the entity through the old object's installation. When the old object is
        /// click-to-track and no setting is given, playback carries over: same stream mode, same
        /// start time, and speed 1.0 in Play mode or the old speed otherwise. The history carries
        /// over too. The returned setting is null when there was none to carry.
        /// </summary>
        public PlaybackSetting ReplaceClick2TrackGridObject(long id, GridObjectViewModel oldGridObjectViewModel, PlaybackSetting playbackSetting = null, HistoryMode historyMode = HistoryMode.NONE)
        {
            MethodResult<HeavyweightEntity> resEnt = GridObjectViewModel.GetEntityAgent(oldGridObjectViewModel.InstallationID).GetHeavyweightEntityByID<HeavyweightEntity>(id);
            if (resEnt.Result != Error.OK)
            {
                Log.Error("ReplaceClick2TrackGridObject", string.Format("Error getting entity: {0} {1}", id, resEnt.Result));
                return null;
            }
            NavigableExtendedStack<PlaybackSetting> history = null;
            if (oldGridObjectViewModel is IClick2TrackControl)
            {
                var oldClick2TrackViewModel = (IClick2TrackControl)oldGridObjectViewModel;
                if (playbackSetting == null)
                {
                    playbackSetting = new PlaybackSetting(resEnt.ReturnValue, StreamMode.Play, 0.0f, 0, 0);
                    playbackSetting.StreamMode = oldClick2TrackViewModel.StreamMode;
                    playbackSetting.Speed = oldClick2TrackViewModel.StreamMode == StreamMode.Play ? 1.0f : oldClick2TrackViewModel.Speed;
                    playbackSetting.StartTimestamp = oldClick2TrackViewModel.Time;
                }
                history = oldClick2TrackViewModel.GetClick2TrackHistory();
            }
 
            if (GridObjectManager != null)
            {
                // Set only for the length of this replacement, so camera change events are handled
                // directly while the object is swapped.
                GridObjectManager.HandleCameraChangeEventDirectly = true;
            }

            GridObjectViewModel newGridObjectViewModel = ReplaceGridObject(resEnt.ReturnValue, oldGridObjectViewModel);

            if (GridObjectManager != null)
            {
                GridObjectManager.HandleCameraChangeEventDirectly = false;
            }

            IClick2TrackControl newObjectClick2TrackViewModel = newGridObjectViewModel as IClick2TrackControl;
            if (newObjectClick2TrackViewModel != null)
            {
                newObjectClick2TrackViewModel.HandleClick2TrackReplacement(playbackSetting, history, historyMode);
            }
            return playbackSetting;
        }

        /// <summary>
        /// Null-conditional, so it is a no-op when nobody subscribed.
        /// </summary>
        private void CallGridObjectChangedAction()
        {
            GridObjectChanged?.Invoke();
        }

        /// <summary>
        /// Applies the layout to the current entity and rebuilds all objects through Init. A
        /// temporary edit first gets a fresh ID from the installation and a name suffix, so that
        /// "Lobby" becomes "Lobby*", and it is marked as not predefined.
        /// </summary>
        public void EditLayout(GridLayerEntity gridLayerLayout, bool temporary = false)
        {
            GridLayerEntity.EditLayout(gridLayerLayout);
            if (temporary)
            {
                Entity.ID = InstallationManager.GetInstance().GetInstallation(Entity.InstallationID).EntityAgent.NextId;
                Entity.Name += "*";
                IsPredefinedLayer = false;
            }
            Init(GridLayerEntity);
        }
    }
}
