using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Layers;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// View model of one client window (the main window, a side window, the alarm window): the
    /// grid layers it shows in each display mode, its configuration layers, its place on screen
    /// and full screen state, all kept in the client configuration under its window index.
    /// </summary>
    public class VmsWindowViewModel : ViewModelBase, IDisposable
    {
        private DisplayMode _currentDisplayMode = DisplayMode.SURVEILLANCE;
        private bool _visible;
        private bool _fullScreenMode;
        private WindowState _windowState = WindowState.Normal;
        private double _left;
        private double _top;
        private double _width = 800;
        private double _height = 600;
        /// <summary>The place and state the window had before full screen: it gets them back after it, and they are stored meanwhile.</summary>
        private Tuple<double, double, double, double, WindowState> _placeBeforeFullScreen;

        public VmsWindowViewModel(int windowIndex)
        {
            WindowIndex = windowIndex;
            SurveillenceModeGridLayers = new GridLayersViewModel(this);
            ArchiveModeGridLayers = new GridLayersViewModel(this);
            LPRModeGridLayers = new GridLayersViewModel(this);
            ConfigModeGridLayers = new ConfigLayersViewModel(this);
            CloseLayerCommand = new RelayCommand(param => CloseLayer(), param => CloseLayerEnabled());
            CloseAllLayersCommand = new RelayCommand(param => CloseAllLayers(), param => CloseAllLayersEnabled());
            CloseAllConfigLayersCommand = new RelayCommand(param => ConfigModeGridLayers.RemoveConfigLayerViewModels(layer => true));
            FullScreenModeCommand = new RelayCommand(param => ToggleFullScreenMode());
        }

        #region Window

        public int WindowIndex { get; private set; }

        public virtual string WindowTitle => string.Empty;

        /// <summary>The window that shows this view model, if it is open.</summary>
        public Window Window => Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.DataContext == this);

        public bool Visible
        {
            get { return _visible; }
            set { Set(ref _visible, value); }
        }

        public WindowState WindowState
        {
            get { return _windowState; }
            set { Set(ref _windowState, value); }
        }

        public double Left
        {
            get { return _left; }
            set { Set(ref _left, value); }
        }

        public double Top
        {
            get { return _top; }
            set { Set(ref _top, value); }
        }

        public double Width
        {
            get { return _width; }
            set { Set(ref _width, value); }
        }

        public double Height
        {
            get { return _height; }
            set { Set(ref _height, value); }
        }

        /// <summary>A window that stays in live mode whatever mode the client is in (the alarm window).</summary>
        public bool StayInLiveMode { get; set; }

        /// <summary>
        /// While set, the window is borderless and maximised. It passes through the normal state both ways, as one
        /// maximised with its border would keep out of the task bar, and it comes back to its place and state.
        /// </summary>
        public bool FullScreenMode
        {
            get { return _fullScreenMode; }
            private set
            {
                if (value == _fullScreenMode)
                {
                    return;
                }
                if (value)
                {
                    _placeBeforeFullScreen = Tuple.Create(Left, Top, Width, Height, WindowState);
                }
                WindowState = WindowState.Normal;
                Set(ref _fullScreenMode, value);
                if (!value)
                {
                    Left = _placeBeforeFullScreen.Item1;
                    Top = _placeBeforeFullScreen.Item2;
                    Width = _placeBeforeFullScreen.Item3;
                    Height = _placeBeforeFullScreen.Item4;
                }
                WindowState = value ? WindowState.Maximized : _placeBeforeFullScreen.Item5;
            }
        }

        public ICommand FullScreenModeCommand { get; private set; }

        public void SetFullScreenMode()
        {
            FullScreenMode = true;
        }

        public void ClearFullScreenMode()
        {
            FullScreenMode = false;
        }

        public void ToggleFullScreenMode()
        {
            FullScreenMode = !FullScreenMode;
        }

        #endregion

        #region Display mode and layers

        public GridLayersViewModel SurveillenceModeGridLayers { get; private set; }

        public GridLayersViewModel ArchiveModeGridLayers { get; private set; }

        public GridLayersViewModel LPRModeGridLayers { get; private set; }

        public ConfigLayersViewModel ConfigModeGridLayers { get; private set; }

        public DisplayMode CurrentDisplayMode
        {
            get { return _currentDisplayMode; }
            set { Set(ref _currentDisplayMode, value); }
        }

        /// <summary>
        /// Hides the layers of the mode left and shows the selected layer of the mode entered; a
        /// window that stays in live mode keeps its layers.
        /// </summary>
        public void SetCurrentDisplayMode(DisplayMode newMode)
        {
            if (StayInLiveMode || newMode == CurrentDisplayMode)
            {
                return;
            }
            GetGridLayersViewModel(CurrentDisplayMode)?.HideAllLayer();
            CurrentDisplayMode = newMode;
            GetGridLayersViewModel(newMode)?.SelectedLayerShow();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>The layers of a grid mode (live, archive, LPR); null for the other modes.</summary>
        public GridLayersViewModel GetGridLayersViewModel(DisplayMode mode)
        {
            switch (mode)
            {
                case DisplayMode.SURVEILLANCE:
                    return SurveillenceModeGridLayers;
                case DisplayMode.Archive:
                    return ArchiveModeGridLayers;
                case DisplayMode.LPR:
                    return LPRModeGridLayers;
                default:
                    return null;
            }
        }

        public GridLayersViewModel GetGridLayersViewModel()
        {
            return GetGridLayersViewModel(CurrentDisplayMode);
        }

        public IEnumerable<GridLayersViewModel> GetGridLayersViewModels()
        {
            return new[] { SurveillenceModeGridLayers, ArchiveModeGridLayers, LPRModeGridLayers };
        }

        public bool ContainsGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            return GetGridLayersViewModel(mode)?.ContainsGridLayer(installationID, entityID) == true;
        }

        public GridLayerViewModel GetGridLayerViewModel(Guid installationID, long entityID, DisplayMode mode)
        {
            return GetGridLayersViewModel(mode)?.GetGridLayerViewModel(installationID, entityID);
        }

        public List<GridLayerViewModel> GetAllGridLayerViewModels(Guid installationID, long entityID, DisplayMode mode)
        {
            return GetGridLayersViewModel(mode)?.GetAllGridLayerViewModel(installationID, entityID) ?? new List<GridLayerViewModel>();
        }

        public void BringToFrontGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            GetGridLayersViewModel(mode)?.BringToFront(installationID, entityID);
        }

        /// <summary>
        /// Adds a layer to the mode's layers and lets the main window and the application follow
        /// its selections (the grid layers detach these handlers when the layer is removed).
        /// </summary>
        public void AddGridLayerViewModel(GridLayerViewModel gridLayerViewModel, DisplayMode mode)
        {
            AddGridLayerViewModel(gridLayerViewModel, mode, true);
        }

        private void AddGridLayerViewModel(GridLayerViewModel gridLayerViewModel, DisplayMode mode, bool selectLayer)
        {
            var gridLayers = GetGridLayersViewModel(mode);
            if (gridLayerViewModel == null || gridLayers == null)
            {
                return;
            }
            var application = ApplicationViewModel.ViewModel;
            if (application != null)
            {
                gridLayerViewModel.GridObjectSelectEvent += application.MainWindow.OnGridObjectSelected;
                gridLayerViewModel.GridObjectDeselectEvent += application.MainWindow.OnGridObjectDeselected;
                gridLayerViewModel.LayerSelected += application.OnLayerSelected;
            }
            gridLayerViewModel.Form = WindowIndex;
            gridLayerViewModel.CurrentDisplayMode = mode;
            gridLayers.AddGridLayerViewModel(gridLayerViewModel, selectLayer);
            if (!selectLayer && mode == CurrentDisplayMode && gridLayers.SelectedGridLayerViewModel == null)
            {
                gridLayers.SelectedGridLayerViewModel = gridLayerViewModel;
            }
        }

        /// <summary>
        /// Opens the entity (a layer, or a camera in a 1x1 layer) in this window; archive and LPR
        /// layers play with the controller of their mode.
        /// </summary>
        public void AddGridLayerViewModel(Guid installationID, long entityID, DisplayMode mode, bool suppressLayerSelectionChange, long digitalPresetID, DigitalPresetPosition digitalZoomPosition)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation == null)
            {
                return;
            }
            MethodResult<HeavyweightEntity> entity = installation.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(entityID);
            if (entity.Result != Error.OK || entity.ReturnValue == null)
            {
                return;
            }
            IGridObjectManager gridObjectManager = null;
            if (mode == DisplayMode.Archive)
            {
                gridObjectManager = ApplicationViewModel.ViewModel.ArchiveController?.GetGridObjectManager();
            }
            else if (mode == DisplayMode.LPR)
            {
                gridObjectManager = ApplicationViewModel.ViewModel.LPRController?.GetGridObjectManager();
            }
            var gridLayerViewModel = GridLayerViewModel.CreateGridLayer(entity.ReturnValue, gridObjectManager, false, false, digitalPresetID, digitalZoomPosition);
            AddGridLayerViewModel(gridLayerViewModel, mode, !suppressLayerSelectionChange);
        }

        public GridLayerViewModel RemoveGridLayerViewModel(Guid installationID, long entityID, DisplayMode mode)
        {
            return GetGridLayersViewModel(mode)?.RemoveGridLayerViewModel(installationID, entityID);
        }

        public void RemoveGridLayerViewModel(GridLayerViewModel gridLayerViewModel, DisplayMode mode)
        {
            GetGridLayersViewModel(mode)?.RemoveGridLayerViewModel(gridLayerViewModel);
        }

        public void RemoveAndDisposeGridLayerViewModel(GridLayerViewModel gridLayerViewModel, DisplayMode mode)
        {
            GetGridLayersViewModel(mode)?.RemoveAndDisposeGridLayerViewModel(gridLayerViewModel, true);
        }

        /// <summary>Closes the layers of an installation (logged off or disconnected).</summary>
        public void RemoveGridLayers(Guid installationID)
        {
            foreach (var gridLayers in GetGridLayersViewModels())
            {
                gridLayers.RemoveGridLayerViewModels(layer => layer.InstallationID == installationID);
            }
        }

        public void RemoveVideowallGridLayers()
        {
            foreach (var gridLayers in GetGridLayersViewModels())
            {
                gridLayers.RemoveGridLayerViewModels(layer => layer.GridLayerEntity.VideowallScreenModuleID > 0);
            }
        }

        /// <summary>Closes the layers the current user may no longer see.</summary>
        public void CheckRightsAndRemoveLayers()
        {
            foreach (var gridLayers in GetGridLayersViewModels())
            {
                gridLayers.RemoveGridLayerViewModels(layer => !IsUserAuthorized(layer));
            }
        }

        private static bool IsUserAuthorized(GridLayerViewModel layer)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(layer.InstallationID);
            if (installation == null || !layer.IsPredefinedLayer)
            {
                return true;
            }
            return installation.AuthAgent.IsUserAuthorizedForAny(installation.AuthAgent.CurrentUserID, layer.EntityID, RightType.VIEW_LAYER);
        }

        public IEnumerable<Tuple<IGridLayerViewModel, GridElement>> GetGridElementsWithAlarmTiles()
        {
            return SurveillenceModeGridLayers.GridLayerViewModels
                .SelectMany(layer => layer.GridLayerEntity.AlarmTileGridElements.Select(element => Tuple.Create((IGridLayerViewModel)layer, element)))
                .ToList();
        }

        /// <summary>The focus tiles of the layer shown in live mode.</summary>
        public IEnumerable<Tuple<IGridLayerViewModel, GridElement>> GetGridElementsWithFocusTiles()
        {
            var layer = SurveillenceModeGridLayers.SelectedGridLayerViewModel;
            if (layer == null || !Visible)
            {
                return new List<Tuple<IGridLayerViewModel, GridElement>>();
            }
            return layer.GridLayerEntity.FocusTileGridElements.Select(element => Tuple.Create((IGridLayerViewModel)layer, element)).ToList();
        }

        /// <summary>Moves this window's layers to the main window (when it closes).</summary>
        public virtual void MoveAllLayersToMainWindow()
        {
            var mainWindow = ApplicationViewModel.ViewModel.MainWindow;
            if (mainWindow == this)
            {
                return;
            }
            foreach (var mode in new[] { DisplayMode.SURVEILLANCE, DisplayMode.Archive, DisplayMode.LPR })
            {
                foreach (var layer in GetGridLayersViewModel(mode).GridLayerViewModels.ToList())
                {
                    RemoveGridLayerViewModel(layer, mode);
                    mainWindow.AddGridLayerViewModel(layer, mode);
                }
            }
        }

        /// <summary>Turns Click2Track on or off for the camera selected in the shown layer.</summary>
        public void ToggleClick2Track()
        {
            var camera = GetGridLayersViewModel()?.SelectedGridLayerViewModel?.SelectedGridObject as CameraGridObjectViewModel;
            camera?.ToggleClick2Track();
        }

        /// <summary>The layers' close commands follow the lock of their layouts.</summary>
        public void CheckForLayerLocking()
        {
            foreach (var layer in GetGridLayersViewModels().SelectMany(gridLayers => gridLayers.GridLayerViewModels))
            {
                layer.CheckForLayerLocking();
            }
        }

        /// <summary>A profile blocks UI changes: the user closes no layers and uses no configurable shortcuts.</summary>
        public bool LockUserInterface { get; private set; }

        public void CheckForUserInterfaceLocking()
        {
            LockUserInterface = InstallationManager.GetInstance().GetInstallationIDs()
                .Select(id => InstallationManager.GetInstance().GetInstallation(id))
                .Any(installation => installation != null && installation.EventAgent.GetCurrentUserProfile()?.BlockUIChanges == true);
            CommandManager.InvalidateRequerySuggested();
        }

        public ICommand CloseLayerCommand { get; private set; }

        public ICommand CloseAllLayersCommand { get; private set; }

        public ICommand CloseAllConfigLayersCommand { get; private set; }

        internal virtual bool CloseLayerEnabled()
        {
            var layer = GetGridLayersViewModel()?.SelectedGridLayerViewModel;
            return !LockUserInterface && !IsAlarmActive && layer != null && layer.IsClosableLayer;
        }

        internal virtual bool CloseAllLayersEnabled()
        {
            return !LockUserInterface && !IsAlarmActive && GetGridLayersViewModels().Any(gridLayers => gridLayers.GridLayerViewModels.Count > 0);
        }

        internal virtual void CloseLayer()
        {
            var gridLayers = GetGridLayersViewModel();
            var layer = gridLayers?.SelectedGridLayerViewModel;
            if (layer != null)
            {
                gridLayers.RemoveAndDisposeGridLayerViewModel(layer, true);
            }
        }

        private void CloseAllLayers()
        {
            foreach (var gridLayers in GetGridLayersViewModels())
            {
                gridLayers.RemoveGridLayerViewModels(layer => layer.IsClosableLayer);
            }
        }

        #endregion

        #region Configuration layers

        public void AddConfigLayerViewModel(ConfigLayerViewModel configLayerViewModel)
        {
            ConfigModeGridLayers.AddConfigLayerViewModel(configLayerViewModel);
        }

        public void RemoveConfigLayerViewModel(ConfigLayerViewModel configLayerViewModel)
        {
            ConfigModeGridLayers.RemoveConfigLayerViewModel(configLayerViewModel);
        }

        public void BringToFrontConfigLayer(ConfigLayerViewModel configLayerViewModel)
        {
            ConfigModeGridLayers.BringToFront(configLayerViewModel);
        }

        public bool ContainsConfigLayer(IConfigLayerViewModel configLayerViewModel)
        {
            return ConfigModeGridLayers.ContainsConfigLayer(configLayerViewModel);
        }

        public bool ContainsConfigLayer(long id)
        {
            return ConfigModeGridLayers.ContainsConfigLayer(id);
        }

        public IEnumerable<ConfigLayerViewModel> GetConfigLayersViewModels()
        {
            return ConfigModeGridLayers.ConfigLayerViewModels;
        }

        #endregion

        #region Events of the layers and the client

        public virtual void OnGridObjectSelected(HeavyweightEntity entity)
        {
        }

        public virtual void OnGridObjectDeselected(HeavyweightEntity entity)
        {
        }

        /// <summary>While an alarm shows its layers, the user does not close them.</summary>
        public bool IsAlarmActive { get; private set; }

        public void AlarmActivated()
        {
            IsAlarmActive = true;
            CommandManager.InvalidateRequerySuggested();
        }

        public void AlarmDeactivated()
        {
            IsAlarmActive = false;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Keys pressed in this window go to the client's keyboard shortcuts.</summary>
        public void OnKeyPressDown(KeyEventArgs e)
        {
            ApplicationViewModel.ViewModel.OnKeyPressDown(this, e);
        }

        public void OnKeyPressUp(object sender, KeyEventArgs e)
        {
            ApplicationViewModel.ViewModel.OnKeyPressUp(e);
        }

        #endregion

        #region Client configuration

        private VmsWindow GetStoredWindow(Base.Configuration.Configuration configuration)
        {
            return configuration.Windows.FirstOrDefault(window => window.Index == WindowIndex);
        }

        /// <summary>Takes this window's place, state, visibility and live-mode setting from the client configuration.</summary>
        public virtual void Init(Base.Configuration.Configuration configuration)
        {
            var stored = GetStoredWindow(configuration);
            if (stored == null)
            {
                return;
            }
            if (stored.Initialized)
            {
                Left = stored.Left;
                Top = stored.Top;
                Width = stored.Width;
                Height = stored.Height;
                WindowState = (WindowState)stored.WindowState;
            }
            Visible = stored.Visible;
            FullScreenMode = stored.FullScreen;
            StayInLiveMode |= stored.StayInLiveMode;
        }

        /// <summary>Writes this window's place and state (those before full screen while it is full screen) and open live layers into the client configuration.</summary>
        public virtual void UpdateConfiguration(Base.Configuration.Configuration configuration)
        {
            var stored = GetStoredWindow(configuration);
            if (stored == null)
            {
                stored = new VmsWindow { Index = WindowIndex };
                configuration.Windows.Add(stored);
            }
            stored.Initialized = true;
            stored.Visible = Visible;
            var place = FullScreenMode ? _placeBeforeFullScreen : Tuple.Create(Left, Top, Width, Height, WindowState);
            stored.Left = (int)place.Item1;
            stored.Top = (int)place.Item2;
            stored.Width = (int)place.Item3;
            stored.Height = (int)place.Item4;
            stored.WindowState = (int)place.Item5;
            stored.FullScreen = FullScreenMode;
            stored.StayInLiveMode = StayInLiveMode;
            stored.SurveillenceModeLayers = SurveillenceModeGridLayers.GridLayerViewModels
                .Select(layer => new EntityIdentifier { InstallationID = layer.InstallationID, EntityID = layer.EntityID })
                .ToList();
        }

        /// <summary>Opens the live layers this window showed when the client was closed.</summary>
        public void AddStoredLayers(Base.Configuration.Configuration configuration)
        {
            var stored = GetStoredWindow(configuration);
            if (stored == null)
            {
                return;
            }
            foreach (var layer in stored.SurveillenceModeLayers)
            {
                if (!ContainsGridLayer(layer.InstallationID, layer.EntityID, DisplayMode.SURVEILLANCE))
                {
                    AddGridLayerViewModel(layer.InstallationID, layer.EntityID, DisplayMode.SURVEILLANCE, true, -1, null);
                }
            }
        }

        #endregion

        public virtual void Dispose()
        {
            foreach (var gridLayers in GetGridLayersViewModels())
            {
                gridLayers.Dispose();
            }
            ConfigModeGridLayers.Dispose();
        }
    }
}
