using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.ImageResources;
using SolneDor.Media;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls
{
    /// <summary>
    /// View model of one tile of a grid layer (camera, map, web page, empty tile) and the base of
    /// the layers themselves. It wraps the grid object that does the work, places the tile in its
    /// layer (row, column, span), keeps its selection, focus and alarm flags and colours its border.
    /// </summary>
    public class GridObjectViewModel : ViewModelBase, IGridObjectViewModel, IGridObjectViewModelDoubleClicked
    {
        private readonly GridObjectViewModelAppearanceSettings _appearanceSettings;
        private UserControl _contentWindow;
        private Brush _borderColor;
        private ImageIdentifier _backgroundImageID;
        private ImageIdentifier _displayImage;
        private string _displayName;
        private bool _colorizeBorders = true;
        private bool _isDragDropAllowed = true;
        private bool _isArchive;
        private bool _isIsearch;
        private bool _isLocked;
        private bool _isRemovable;
        private bool _hideButtonPanel;
        private bool _keepAspectRatio;
        private bool _statisticalDataShow;
        private bool _isDigitalZoomEnabled;
        private int _rowIndex;
        private int _columnIndex;
        private int _rowSpan = 1;
        private int _columnSpan = 1;
        private DetailedAlarmviewType _typeOfDetailedAlarmview = DetailedAlarmviewType.Default;
        private readonly GridObjectViewModelDoubleClickHandler _doubleClickHandler;
        private bool _disableDoubleClick;

        /// <summary>
        /// Builds the tile for an entity as a layer does (camera, map, web page ... or an empty
        /// tile for none); with a grid object manager a camera plays its archive.
        /// </summary>
        public static GridObjectViewModel GetInstance(HeavyweightEntity entity, IGridObjectManager gridObjectManager = null, bool configMode = true)
        {
            return new GridObjectViewModelFactory(new CameraGridObjectFactory()).CreateGridObjectViewModel(
                entity, gridObjectManager, configMode, new GridPosition(), DetailedAlarmviewType.Default, -1);
        }

        /// <summary>The entities an installation's tiles are read from, null for an unknown installation.</summary>
        public static IEntityRepository GetEntityAgent(Guid installationID)
        {
            return InstallationManager.GetInstance().GetInstallation(installationID)?.EntityAgent;
        }

        public GridObjectViewModel(IGridObject gridObject)
        {
            GridObject = gridObject;
            _appearanceSettings = new GridObjectViewModelAppearanceSettings(this);
            _displayName = gridObject.Entity?.Name;
            if (gridObject.Entity != null)
            {
                _displayImage = new ImageIdentifier { InstallationID = gridObject.Entity.InstallationID, MediaID = gridObject.Entity.MediaID, Size = 16 };
            }
            gridObject.IsSelectedChangedEvent += OnGridObjectIsSelectedChanged;
            gridObject.AlarmModeChangedEvent += OnGridObjectAlarmModeChanged;
            gridObject.IsFocusTileChangedEvent += OnGridObjectIsFocusTileChanged;

            _doubleClickHandler = new GridObjectViewModelDoubleClickHandler(this,
                () => SurroundingGridLayer.SendGridObjectToFocusTile(this),
                () => RemoveFromLayer(null),
                ShowIn1X1Layer);
            SelectObjectCommand = new RelayCommand(param => IsSelected = true);
            DigitalZoomModeCommand = new RelayCommand(param => EnableDigitalZoom());
            _appearanceSettings.Update();
        }

        #region The grid object

        /// <summary>The object the tile shows; this view model owns it and disposes it.</summary>
        public IGridObject GridObject { get; private set; }

        /// <summary>The camera the tile shows, or null for other tiles.</summary>
        public ICameraGridObject CameraGridObject => GridObject as ICameraGridObject;

        public Guid InstallationID => GridObject.Entity.InstallationID;

        public virtual long EntityID => GridObject.Entity.ID;

        /// <summary>The archive manager the tile plays with; null for live tiles.</summary>
        public IGridObjectManager GridObjectManager { get; set; }

        /// <summary>The view that shows the tile; it gets this view model as data context.</summary>
        public UserControl ContentWindow
        {
            get { return _contentWindow; }
            set
            {
                if (value != null)
                {
                    value.DataContext = this;
                }
                Set(ref _contentWindow, value);
            }
        }

        /// <summary>Names the tile for UI automation.</summary>
        public string GeneratedAutomationID { get; set; }

        /// <summary>The layer the tile sits in; null while it stands alone (a configuration page's camera).</summary>
        public IGridLayerViewModel SurroundingGridLayer { get; set; }

        /// <summary>Called by the layer to remove this tile from it.</summary>
        public Action<GridObjectViewModel> RemoveMeFromLayerEvent { get; set; }

        #endregion

        #region Position in the layer

        public GridPosition GridPosition
        {
            get { return GridObject.GridPosition; }
            set
            {
                GridObject.GridPosition = value;
                RaisePropertyChanged(nameof(GridPosition));
            }
        }

        public void PositionChanged(GridPosition gridPosition)
        {
            GridPosition = gridPosition;
        }

        public int RowIndex
        {
            get { return _rowIndex; }
            set { Set(ref _rowIndex, value); }
        }

        public int ColumnIndex
        {
            get { return _columnIndex; }
            set { Set(ref _columnIndex, value); }
        }

        public int RowSpan
        {
            get { return _rowSpan; }
            set { Set(ref _rowSpan, value); }
        }

        public int ColumnSpan
        {
            get { return _columnSpan; }
            set { Set(ref _columnSpan, value); }
        }

        #endregion

        #region State

        public bool IsSelected
        {
            get { return GridObject.IsSelected; }
            set { GridObject.IsSelected = value; }
        }

        public bool IsFocusTile
        {
            get { return GridObject.IsFocusTile; }
            set { GridObject.IsFocusTile = value; }
        }

        public bool IsAlarmTile
        {
            get { return GridObject.IsAlarmTile; }
            set
            {
                GridObject.IsAlarmTile = value;
                RaisePropertyChanged(nameof(IsAlarmTile));
                _appearanceSettings.Update();
            }
        }

        public bool AlarmMode => GridObject.AlarmMode;

        public bool IsArchiveMode
        {
            get { return GridObject.IsArchiveMode; }
            set
            {
                GridObject.IsArchiveMode = value;
                RaisePropertyChanged(nameof(IsArchiveMode));
                SetBorderColor();
            }
        }

        /// <summary>The tile shows its archive panel.</summary>
        public bool IsArchive
        {
            get { return _isArchive; }
            set
            {
                if (Set(ref _isArchive, value))
                {
                    SetBorderColor();
                }
            }
        }

        /// <summary>The tile takes part in an ISearch.</summary>
        public bool IsIsearch
        {
            get { return _isIsearch; }
            set
            {
                if (Set(ref _isIsearch, value))
                {
                    SetBorderColor();
                }
            }
        }

        /// <summary>The alarm the tile was opened for (detailed alarm view), else 0.</summary>
        public long AlarmEventID { get; set; }

        public DetailedAlarmviewType TypeOfDetailedAlarmview
        {
            get { return _typeOfDetailedAlarmview; }
            set
            {
                if (Set(ref _typeOfDetailedAlarmview, value))
                {
                    SetBorderColor();
                }
            }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set { Set(ref _isLocked, value); }
        }

        public bool IsRemovable
        {
            get { return _isRemovable; }
            set { Set(ref _isRemovable, value); }
        }

        public bool IsDragDropAllowed
        {
            get { return _isDragDropAllowed; }
            set { Set(ref _isDragDropAllowed, value); }
        }

        public bool HideButtonPanel
        {
            get { return _hideButtonPanel; }
            set { Set(ref _hideButtonPanel, value); }
        }

        public virtual bool KeepAspectRatio
        {
            get { return _keepAspectRatio; }
            set { Set(ref _keepAspectRatio, value); }
        }

        public bool StatisticalDataShow
        {
            get { return _statisticalDataShow; }
            set { Set(ref _statisticalDataShow, value); }
        }

        #endregion

        #region Appearance

        public string DisplayName
        {
            get { return _displayName; }
            set { Set(ref _displayName, value); }
        }

        public ImageIdentifier DisplayImage
        {
            get { return _displayImage; }
            set { Set(ref _displayImage, value); }
        }

        public ImageIdentifier BackgroundImageID
        {
            get { return _backgroundImageID; }
            set { Set(ref _backgroundImageID, value); }
        }

        public Brush BorderColor
        {
            get { return _borderColor; }
            set { Set(ref _borderColor, value); }
        }

        /// <summary>Without coloured borders a tile gets an empty border brush.</summary>
        public bool ColorizeBorders
        {
            get { return _colorizeBorders; }
            set
            {
                if (Set(ref _colorizeBorders, value))
                {
                    SetBorderColor();
                }
            }
        }

        /// <summary>The tile sits in the alarm window, where its border shows the alarm state.</summary>
        public bool IsIncludedInAlarmWindow => SurroundingGridLayer?.IsAlarmWindowLayer == true;

        public Brush BorderBrushForAlarmWindow => AlarmMode ? GuiConstants.GridObjectAlarmModeBorder : GuiConstants.GridObjectStandardBorder;

        public void SetBorderColor()
        {
            _appearanceSettings.SetBorderColor();
        }

        /// <summary>Controls shown over the tile's picture (drawing overlays of the configuration).</summary>
        public ObservableCollection<UserControl> OSDControls { get; } = new ObservableCollection<UserControl>();

        public void AddControlToOSD(UserControl control)
        {
            OSDControls.Add(control);
        }

        public void ClearOSDControls()
        {
            OSDControls.Clear();
        }

        #endregion

        #region Digital zoom

        public virtual bool IsDigitalZoomEnabled
        {
            get { return _isDigitalZoomEnabled; }
            protected set { Set(ref _isDigitalZoomEnabled, value); }
        }

        public ICommand DigitalZoomModeCommand { get; protected set; }

        public virtual void EnableDigitalZoom()
        {
            IsDigitalZoomEnabled = true;
        }

        #endregion

        #region Commands and actions

        public ICommand SelectObjectCommand { get; private set; }

        /// <summary>The tile became visible in its layer.</summary>
        public virtual void OnGridObjectShow()
        {
            GridObject.Visibility = true;
        }

        /// <summary>The tile's layer was hidden.</summary>
        public virtual void OnGridObjectHide()
        {
            GridObject.Visibility = false;
        }

        public bool IsDisposed { get; protected set; }

        /// <summary>The alarm window's tiles stay where the alarm put them.</summary>
        public bool DisableDoubleClick
        {
            get { return _disableDoubleClick; }
            set { Set(ref _disableDoubleClick, value); }
        }

        public bool IsCloseable => IsRemovable;

        /// <summary>
        /// A double click sends the tile to the layer's focus tile, closes a 1x1 layer's only tile,
        /// or opens the tile's entity alone in a 1x1 layer.
        /// </summary>
        public virtual void OnMouseDoubleClick()
        {
            _doubleClickHandler.OnDoubleClicked();
        }

        private void ShowIn1X1Layer()
        {
            var application = ApplicationViewModel.ViewModel;
            application.ShowGridLayer(InstallationID, EntityID, SurroundingGridLayer.CurrentDisplayMode, (int)GridPosition.Form);
        }

        protected virtual void RemoveFromLayer(object param)
        {
            RemoveMeFromLayerEvent?.Invoke(this);
        }

        /// <summary>Messages to show before the tile's layer is closed (an alarm recording running ...).</summary>
        internal virtual List<string> GetCloseMessages()
        {
            return new List<string>();
        }

        #endregion

        private void OnGridObjectIsSelectedChanged(IGridObject gridObject, bool isSelected)
        {
            RaisePropertyChanged(nameof(IsSelected));
            SetBorderColor();
        }

        private void OnGridObjectAlarmModeChanged(bool alarmMode)
        {
            RaisePropertyChanged(nameof(AlarmMode));
            SetBorderColor();
        }

        private void OnGridObjectIsFocusTileChanged(bool isFocusTile)
        {
            RaisePropertyChanged(nameof(IsFocusTile));
            _appearanceSettings.Update();
        }

        public virtual void Dispose()
        {
            GridObject.IsSelectedChangedEvent -= OnGridObjectIsSelectedChanged;
            GridObject.AlarmModeChangedEvent -= OnGridObjectAlarmModeChanged;
            GridObject.IsFocusTileChangedEvent -= OnGridObjectIsFocusTileChanged;
            RemoveMeFromLayerEvent = null;
            IsDisposed = true;
            GridObject.Dispose();
            Cleanup();
        }
    }
}
