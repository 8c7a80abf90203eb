/*
 * Runs the device finder window: it builds the manufacturer and device-management choices, starts
 * discovery finders, and lets the user add found or imported devices in bulk. Finder threads drop
 * devices into a locked cache, and a timer drains that cache on the UI thread into _allDevices,
 * the master list. Devices holds only the rows on show and _hiddenDevices the rest. Text filtering
 * is debounced by a one-shot timer that rebuilds Devices from _allDevices. Adding counts success
 * and failure events until the batch completes. An imported file is applied on a background task
 * once no search is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.Annotations;
using SolneDor.ConfigurationUI.DeviceFinder;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Represent a ViewModel for <see cref="DeviceFinderView"/>
    /// </summary>
    /// <seealso cref="SolneDor.Controls.WindowPositioningViewModel" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class DeviceFinderViewModel : SolneDor.Controls.WindowPositioningViewModel, INotifyPropertyChanged
    {
        #region Fields


        /// <summary>
        /// The update timer interval
        /// </summary>
        private const int UpdateTimerInterval = 500;

        /// <summary>
        /// Debounce delay. Each filter text change re-arms a one-shot timer with this delay, so a
        /// burst of keystrokes rebuilds the list only once.
        /// </summary>
        private const int FilterTextChangedDelayTimeInMs = 300;

        /// <summary>
        /// All device definitions, available from the device library
        /// </summary>
        private List<DeviceDefinition> _deviceDefinitions;

        /// <summary>
        /// Set while a single row's check change clears SelectAllDevices, so
        /// OnSelectAllDevicesChanged does not then uncheck every visible row.
        /// </summary>
        private bool _ignoreSelectAllDevicesChanged;

        /// <summary>
        /// Timer that executes callback-function after start.
        /// After the callback has been executed, the timer stops and continues waiting, until
        /// it will be reset within the callback-function, after a certain delay time.
        /// </summary>
        private Timer _filterTextChangedTimer;

        /// <summary>
        /// Set by OnViewClosed; filter rebuilds that run after it return without touching the
        /// collections.
        /// </summary>
        private bool _isViewClosed;

        /// <summary>
        /// The DevicMangement that is to be used for new devices when the user select a new value in the combobox "Multi-Select"
        /// </summary>
        private LightweightEntity _multiSelectedDeviceManager;

        /// <summary>
        /// The Password that is to be used for new devices when the user enters a new value in the textbox "Multi-Select"
        /// </summary>
        private string _multiSelectedPassword;

        /// <summary>
        /// The Username that is to be used for new devices when the user enters a new value in the textbox "Multi-Select"
        /// </summary>
        private string _multiSelectedUsername;

        /// <summary>
        /// The RecordOnMotion-flag that is to be used for new devices when the user select a new value in the combobox "Multi-Select"
        /// </summary>
        private bool _multiSelectedRecordOnMotion;

        /// <summary>
        /// The select all item
        /// </summary>
        private QueryPanelItemViewModel _selectAllItem;

        /// <summary>
        /// The separator item
        /// </summary>
        private QueryPanelItemViewModel _separatorItem;

        /// <summary>
        /// True while OnSelectAlleDevices checks or unchecks every visible row, so
        /// DeviceVM_IsCheckedChanged leaves SelectAllDevices and the column width alone during that
        /// loop.
        /// </summary>
        private bool _isSelectAllDevicesRoutine;

        //#1638902 [Alert][Device Finder][Selection] A crash sometimes occurs when the search is launched: #1638902
        private Timer _updateFromCacheTimer;

        /// <summary>
        /// Gets or sets a boolean value indicating whether the update timer is currently running.
        /// </summary>
        private bool _isTimerRunning;

        /// <summary>
        /// Set while the select-all item pushes its state to every manufacturer item, so their
        /// change events do not uncheck the select-all item again.
        /// </summary>
        private bool _selectAllHasBeenCheckedBefore;
        /// <summary>
        /// Null before the first search and after the user stops one; ToggleSearchCommandHandler
        /// creates a new one for each search.
        /// </summary>
        private DeviceFinderManager _deviceFinderManager;
        /// <summary>
        /// Batch counters for AddDevicesCommandHandler. A batch is complete when added plus
        /// not-added equals the number to be added.
        /// </summary>
        private int _numberOfDevicesToBeAdded;
        private int _numberOfDevicesNotAdded;
        private int _numberOfDevicesAdded;
        /// <summary>
        /// Counts devices whose settings check did not run during the current batch; a positive
        /// count triggers the info dialog at batch end.
        /// </summary>
        private int _numberOfDevicesNotChecked;
        /// <summary>
        /// Holds the last loaded import file, or null when loading failed. It is not cleared after
        /// applying, so ApplyImportedConfiguration runs it again whenever IsSearchInprogress turns
        /// false.
        /// </summary>
        private Configuration _importedConfiguration;


        #endregion


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFinderViewModel"/> class.
        /// </summary>
        public DeviceFinderViewModel()
        {
            // The collections are created first because the select-all item,
            // CheckForRunningServices and Init all fill or read them.
            Manufacturers = new ObservableCollection<QueryPanelItemViewModel>();
            ManufacturerStrings = new ObservableCollection<string>();
            Devices = new ObservableCollection<DeviceViewModel>();
            DeviceManagementEntities = new ObservableCollection<LightweightEntity>();

            // The select-all item carries id 0, which VendorItem_IsCheckedChanged treats as "apply
            // to all manufacturers".
            _selectAllItem = new QueryPanelItemViewModel(Resource1.DeviceFinder_SelectAll, true, 0);
            _selectAllItem.IsCheckedChanged += VendorItem_IsCheckedChanged;

            // The separator uses id -1. VendorItem_IsCheckedChanged reacts only to 0 and to ids
            // above 1, so a change on it does nothing.
            _separatorItem = new QueryPanelItemViewModel("-------------------------- ", false, false, -1);

            NumberOfDevicesFoundText =
                string.Format(Resource1.DeviceFinder_NumberOfDevicesFoundText, 0);

            // read a positions
            WindowPositionLeft = ConfigurationManager.Conf.DeviceFinderLocation.Left;
            WindowPositionTop = ConfigurationManager.Conf.DeviceFinderLocation.Top;
            WindowHeight = ConfigurationManager.Conf.DeviceFinderLocation.Height;
            WindowWidth = ConfigurationManager.Conf.DeviceFinderLocation.Width;
            // The stored window state is an int cast back to the WPF WindowState enum;
            // StoreNewWindowState writes it back the same way.
            WindowState = (WindowState)ConfigurationManager.Conf.DeviceFinderWindowState;

            WindowText = Resource1.DeviceFinderTitle;

            // Can turn UseUPnP off before any search, and may show a dialog while the view model
            // is still being built.
            CheckForRunningServices();

            // Any change here runs OnIsCheckDeviceSettingsCheckedPropertyPropertyChanged, which
            // writes the value back to configuration.
            IsCheckDeviceSettingsChecked = ConfigurationManager.Conf.CheckDeviceSettingsDeviceFinder;

            // have to be called always after reading the position from settings, otherwise it will overwrite the settings!
            Init();

            // For new updates, see TimerCallback(object state).
            _updateFromCacheTimer = new Timer(new TimerCallback(TimerCallback), null, Timeout.Infinite,
                UpdateTimerInterval);
        }

        #endregion

        #region Methods

        // leftpanel
        /// <summary>
        /// Initializes the fields with sensible default values
        /// </summary>
        private void Init()
        {
            // InstallationID must be set first, because EntAgent and InitManufacturers look up the
            // installation by it.
            InstallationID = ApplicationViewModel.ViewModel.ConfigModeInstallationID;
            // Kept for manufacturer filtering and for the import-time manufacturer and generic
            // driver lookups.
            _deviceDefinitions = Definitions.GetAllDeviceDefinitions();

            InitCommands();
            InitManufacturers();
            InitDMs();
            InitVideoServers();

            // Turning this on runs OnIsGroupingActivatedChanged, which groups the device view by
            // manufacturer.
            IsGroupingActivated = true;
        }

        /// <summary>
        /// read all device managements from server and store them locally
        /// </summary>
        private void InitDMs()
        {
            // Replaces the whole list. The first entry becomes the default device management of
            // each new row.
            var dms = EntAgent.GetLightweightEntitiesByType(EntityType.DeviceManagement);
            DeviceManagementEntities.ClearAndAddRange(dms);
        }

        /// <summary>
        /// Read all manufacturers where we have a device of type <see cref="EntityType.VideoServer"/> or <see cref="EntityType.AlarmServer"/>
        /// and store them locally
        /// </summary>
        private void InitManufacturers()
        {
            // Keeps definitions whose entity type is AlarmServer, VideoServer, or a subtype of
            // either.
            var relevantDeviceDefinitions = _deviceDefinitions.FindAll(p =>
                InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent
                    .IsEqualOrSubtypeOf(
                        EntityType.AlarmServer,
                        (EntityType)p.EntityType)
                || InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent
                    .IsEqualOrSubtypeOf(EntityType.VideoServer,
                        (EntityType)p.EntityType));

            // Keeps manufacturers from the global list that have at least one relevant definition,
            // in the global list's order.
            var relevantManufacturers = MANUFACTURERS.GetList()
                .FindAll(item => relevantDeviceDefinitions.Find(p => p.Manufacturer.Equals(item)) != null);

            Manufacturers.Clear();
            // The select-all and separator items always occupy the first two slots.
            Manufacturers.Add(_selectAllItem);
            Manufacturers.Add(_separatorItem);
            // Manufacturer ids start at 2, so id 1 is never used and VendorItem_IsCheckedChanged
            // can tell manufacturers (id above 1) from select-all (id 0).
            var counter = 2;
            foreach (var m in relevantManufacturers)
            {
                // These names get no panel item and are not added to ManufacturerStrings, so the
                // finders never receive them.
                if (m != "SolneDor" &&
                    m != "SolneDor Verticals" &&
                    m != "SolneDor Video Analytics" &&
                    m != "SolneDor Verticals")
                {
                    var tmpItem = new QueryPanelItemViewModel(m, true, counter);
                    tmpItem.IsCheckedChanged += VendorItem_IsCheckedChanged;
                    Manufacturers.Add(tmpItem);
                    // ManufacturerStrings is the list copied into each finder when a search
                    // starts.
                    ManufacturerStrings.Add(m);
                    ++counter;
                }
            }
        }

        /// <summary>
        /// Read all <see cref="VideoServerEntity"/>-objects and store it locally in a list.
        /// </summary>
        private void InitVideoServers()
        {
            // On an error result the previously loaded video servers are kept.
            var result = EntAgent.GetHeavyweightEntitiesByType<VideoServerEntity>(EntityType.VideoServer);
            if (result.Result == Error.OK)
            {
                _videoServers.Clear();
                _videoServers.AddRange(result.ReturnValue);
            }
        }

        /// <summary>
        /// Handles the IsCheckedChanged event of the VendorItem control.
        /// Select a device when it is checked inside manufacturer panel.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        private void VendorItem_IsCheckedChanged(long id, bool isChecked)
        {
            // select all manufacturers
            if (id == 0)
            {
                // Guard so the change events raised by the loop below do not clear the select-all
                // item again through the else branch.
                _selectAllHasBeenCheckedBefore = true;

                foreach (var item in Manufacturers)
                {
                    // The loop also reaches the select-all item itself, which already holds this
                    // value, and the separator.
                    item.IsChecked = isChecked;
                }

                _selectAllHasBeenCheckedBefore = false;
            }
            else if (id > 1 && !_selectAllHasBeenCheckedBefore)
            {
                // Any single manufacturer change clears select-all, whether that manufacturer was
                // checked or unchecked.
                _selectAllItem.IsChecked = false;
            }
        }

        /// <summary>
        /// Initialize all commands
        /// </summary>
        private void InitCommands()
        {
            // Each command ignores its parameter and only calls its handler.
            ToggleSearchCommand = new RelayCommand(param => ToggleSearchCommandHandler());
            AddDevicesCommand = new RelayCommand(param => AddDevicesCommandHandler());
            ImportCommand = new RelayCommand(param => ImportCommandHandler());
            ClearFilterCommand = new RelayCommand(param => ClearFilterCommandHandler());
            ToggleShowOnlyUnknownDevicesCommand =
                new RelayCommand(param => ToggleShowOnlyUnknownDevicesCommandHandler());
            ToggleGroupingCommand = new RelayCommand(param => ToggleGroupingCommandHandler());
        }

        /// <summary>
        /// Runs on a finder thread. It only copies the new devices into the cache under the lock
        /// and makes sure the drain timer runs; all UI work happens in TimerCallback.
        /// </summary>
        private void DeviceFinderManager_NewDevicesFound(object sender, EventArgs e)
        {
            lock (_newDevicesCacheLock)
            {
                // The manager is set to null when the user stops a search; events still arriving
                // then only touch the timer logic.
                if (_deviceFinderManager != null)
                    _newDevicesCache.AddRange(_deviceFinderManager.NewDevices);

                //#1638902 [Alert][Device Finder][Selection] A crash sometimes occurs when the search is launched: #1638902
                // The timer fires the callback; the callback stops it again once the cache is empty.
                // The timer is only started if it is not already running.
                if (!_isTimerRunning)
                {
                    // A due time of 0 drains the cache right away, then every UpdateTimerInterval
                    // ms.
                    _updateFromCacheTimer.Change(0, UpdateTimerInterval);
                    // _isTimerRunning is only read and written under the cache lock, so starting
                    // here and stopping in TimerCallback cannot interleave.
                    _isTimerRunning = true;
                }
            }
        }

        //#1638902 [Alert][Device Finder][Selection] A crash sometimes occurs when the search is launched: #1638902
        /// <summary>
        /// Handles the timer callback function
        /// It calls UpdateDevicesFromCache and deactivates the timer once the cache is empty. 
        /// </summary>
        /// <param name="state">The state.</param>
        private void TimerCallback(Object state)
        {
            // Called outside the lock because UpdateDevicesFromCache waits on the UI thread, which
            // then takes the same lock. Holding it here would leave the UI thread waiting on this
            // timer thread.
            UpdateDevicesFromCache();
            lock (_newDevicesCacheLock)
            {
                // Devices that arrived during the update keep the timer running for another round.
                if (_newDevicesCache.Count == 0)
                {
                    _updateFromCacheTimer.Change(Timeout.Infinite, UpdateTimerInterval);
                    _isTimerRunning = false;
                }
            }
        }

        /// <summary>
        /// Fetches new added devices and removes items from cache afterwards
        /// </summary>
        private void UpdateDevicesFromCache()
        {
            // Timer threads re-enter through Dispatcher.Invoke, which blocks until the UI-thread
            // run is finished.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(UpdateDevicesFromCache));
                return;
            }

            List<Device> newDevices = null;
            lock (_newDevicesCacheLock)
            {
                // Takes a snapshot and clears the cache under the lock, so finder threads can keep
                // adding while rows are built without the lock.
                newDevices = new List<Device>(_newDevicesCache);
                _newDevicesCache.Clear();
            }

            var newDeviceVM = new List<DeviceViewModel>();
            foreach (var device in newDevices)
            {
                // A device whose IP equals an existing video server's HardwareHost is marked
                // known, so ShowOnlyUnknownDevices can hide it.
                if (_videoServers.Find(item => { return item.HardwareHost.Equals(device.IP); }) != null)
                {
                    device.IsKnownDevice = true;
                }

                // The row id given here is the current number of shown rows in Devices.
                DeviceViewModel deviceVM = new DeviceViewModel(device, Devices.Count);
                // Every row is wired to the batch counters and the selection handler, the same way
                // AddDevice wires imported rows.
                deviceVM.DeviceSuccessfullyAdded += DeviceVM_DeviceSuccessfullyAdded;
                deviceVM.DeviceNotAdded += DeviceVM_DeviceNotAdded;
                deviceVM.IsCheckedChanged += DeviceVM_IsCheckedChanged;
                deviceVM.DeviceSettingsNotChecked += DeviceVM_DeviceSettingsNotChecked;
                if (deviceVM.Manufacturer == "")
                {
                    deviceVM.Manufacturer = Resource1.Common_Unknown;
                }

                // With no device managements loaded, the row keeps no default selection.
                if (DeviceManagementEntities.Count > 0)
                {
                    deviceVM.SelectedDeviceManagement = DeviceManagementEntities[0];
                }

                // A row with an empty address is always kept. Otherwise it is dropped when a shown
                // row already has the same address.
                if (deviceVM.Address == "" || Devices.Find((item) => { return item.Address.Equals(deviceVM.Address); }) == null)
                {
                    // add new device only if it does not allready exists
                    newDeviceVM.Add(deviceVM);
                }
            }

            // New rows go only into the master list; the filter pass below decides which of them
            // appear in Devices.
            _allDevices.AddRange(newDeviceVM);

            // Reuses the filter rebuild to place the new rows and refresh the count text.
            FilterTextChangedTimerCallback(null);
        }

        /// <summary>
        /// A failed add counts toward completion like a success, so a batch still finishes when
        /// some devices fail. Example: 3 to add, 2 fail, 1 succeeds. Each failure leaves added
        /// unchanged and raises not-added, the success raises added to 1, and 1 + 2 = 3 completes
        /// the batch once.
        /// </summary>
        private void DeviceVM_DeviceNotAdded(object sender, EventArgs e)
        {
            _numberOfDevicesNotAdded++;
            // The success handler runs the batch completion check; the added counter is lowered
            // first because that handler raises it again.
            _numberOfDevicesAdded--;
            DeviceVM_DeviceSuccessfullyAdded(sender, e);
        }

        /// <summary>
        /// Only counted here; the completion block in DeviceVM_DeviceSuccessfullyAdded reports the
        /// total.
        /// </summary>
        private void DeviceVM_DeviceSettingsNotChecked(object sender, EventArgs e)
        {
            _numberOfDevicesNotChecked++;
        }

        private void DeviceVM_DeviceSuccessfullyAdded(object sender, EventArgs e)
        {
            // Runs for every success and, through DeviceVM_DeviceNotAdded, every failure.
            UpdateNumberOfDevicesFoundText();

            _numberOfDevicesAdded++;

            // The completion block runs only on the event that brings the sum to the target. With
            // no checked devices no event fires, so it never runs.
            if (_numberOfDevicesAdded + _numberOfDevicesNotAdded == _numberOfDevicesToBeAdded)
            {
                // The dialog is skipped once the user has chosen to hide it, and that choice is
                // saved to configuration.
                if (_numberOfDevicesNotChecked > 0 && !ConfigurationManager.Conf.DeviceFinderHideDevicesNotCheckedDialog)
                {
                    var hideDialogNextTime = false;
                    VmsDialogs.ShowInfo(Resource1.DeviceFinder_DevicesNotChecked_Msg,
                        string.Format(Resource1.DeviceFinder_DevicesNotCheckedCount, _numberOfDevicesNotChecked),
                        Resource1.Common_HideDialog, ref hideDialogNextTime);

                    if (hideDialogNextTime)
                    {
                        ConfigurationManager.Conf.DeviceFinderHideDevicesNotCheckedDialog = true;
                    }
                }

                // With multi-config on, tree nodes whose physical parent is an added row's entity
                // are checked, and the tree's edit command then opens them together.
                if (UseMultiConfig)
                {
                    foreach (var deviceVM in Devices)
                    {
                        // Only rows with a positive EntityID are looked up in the configuration
                        // tree.
                        if (deviceVM.EntityID > 0)
                        {
                            var node =
                                ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.FindNode(
                                    item => { return item.EntityModel.PhysicalParentID == deviceVM.EntityID; }, true);
                            if (node != null)
                            {
                                node.IsChecked = true;
                            }
                        }
                    }

                    // The edit command runs only when it reports it can, for example when no
                    // checked node allowed it.
                    if (ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.EditCommand.CanExecute(null))
                    {
                        ApplicationViewModel.ViewModel.MainWindow.ConfigurationTree.EditCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// May be raised off the UI thread, so it re-invokes itself on the dispatcher before
        /// touching dependency properties.
        /// </summary>
        private void DeviceFinderManager_ScanningDone(object sender, EventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object, EventArgs>(DeviceFinderManager_ScanningDone), sender, e);
                return;
            }

            UpdateNumberOfDevicesFoundText();
            // Setting this to false runs OnIsSearchInprogressChange, which applies any loaded
            // import.
            IsSearchInprogress = false;
        }

        /// <summary>
        /// Keeps the select-all box and the extra columns in step with clicks on single rows. It
        /// does nothing while select-all itself is changing rows.
        /// </summary>
        private void DeviceVM_IsCheckedChanged(long id, bool isChecked)
        {
            if (!_isSelectAllDevicesRoutine)
            {
                _ignoreSelectAllDevicesChanged = true;
                // Cleared with the guard set, so OnSelectAllDevicesChanged does not uncheck every
                // visible row.
                SelectAllDevices = false;
                _ignoreSelectAllDevicesChanged = false;
                if (isChecked)
                {
                    // NaN lets the extra columns size to their content, and 0.0 collapses them.
                    // They stay open while any row in Devices is checked.
                    ExtraColumnsWidth = double.NaN;
                }
                else
                {
                    var wholeListUnchecked = true;
                    foreach (var deviceVM in Devices)
                    {
                        if (deviceVM.IsChecked)
                        {
                            wholeListUnchecked = false;
                            break;
                        }
                    }

                    if (wholeListUnchecked)
                    {
                        ExtraColumnsWidth = 0.0;
                    }
                    else
                    {
                        ExtraColumnsWidth = double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Only rows shown in Devices that are visible change; hidden rows keep their check state.
        /// </summary>
        private void OnSelectAlleDevices(bool isChecked)
        {
            if (isChecked)
            {
                ExtraColumnsWidth = double.NaN;
            }
            else
            {
                ExtraColumnsWidth = 0.0;
            }

            foreach (var deviceVM in Devices)
            {
                if (deviceVM.IsVisible)
                {
                    deviceVM.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Counts the filtered view of Devices, so both the list rebuild and Filter affect the
        /// number.
        /// </summary>
        private void UpdateNumberOfDevicesFoundText()
        {
            var count = FilteredDevices.Count;
            NumberOfDevicesFoundText = string.Format(Resource1.DeviceFinder_NumberOfDevicesFoundText, count);
        }

        /// <summary>
        /// Predicate installed on the default view of Devices. Non-device items are rejected, and
        /// so are known devices while ShowOnlyUnknownDevices is on. Any other row passes when one
        /// of its text fields contains the lowered filter text.
        /// </summary>
        public bool Filter(object obj)
        {
            var deviceVM = obj as DeviceViewModel;
            if (deviceVM == null)
            {
                return false;
            }

            if (ShowOnlyUnknownDevices && deviceVM.IsKnownDevice)
            {
                return false;
            }

            // An empty filter text is contained in every string, so it passes every row that
            // reaches this point.
            var filterText = FilterText.ToLower();
            if (deviceVM.DisplayName.ToLower().Contains(filterText))
            {
                return true;
            }

            if (deviceVM.Manufacturer.ToLower().Contains(filterText))
            {
                return true;
            }

            if (deviceVM.Type.ToLower().Contains(filterText))
            {
                return true;
            }

            if (deviceVM.Address.Contains(filterText))
            {
                return true;
            }

            if (deviceVM.ModelName.ToLower().Contains(filterText))
            {
                return true;
            }

            if (deviceVM.SerialOrMac.ToLower().Contains(filterText))
            {
                return true;
            }

            return false;
        }

        #region Dependency Properties


        /// <summary>
        /// Its callback saves every change to configuration.
        /// </summary>
        private static readonly DependencyProperty IsCheckDeviceSettingsCheckedProperty =
            DependencyProperty.Register("IsCheckDeviceSettingsChecked", typeof(bool), typeof(DeviceFinderViewModel),
                new UIPropertyMetadata(default(bool),
                    OnIsCheckDeviceSettingsCheckedPropertyPropertyChanged)
            );

        /// <summary>
        /// Defaults to an empty string; each change starts the debounce in OnFilterTextChanged.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register(
            "FilterText", typeof(string),
            typeof(DeviceFinderViewModel),
            new UIPropertyMetadata("", OnFilterTextChanged));

        public static readonly DependencyProperty IsBonjourAvailableProperty = DependencyProperty.Register(
            "IsBonjourAvailable",
            typeof(bool), typeof(DeviceFinderViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsUPnPavailableProperty = DependencyProperty.Register("IsUPnPavailable",
            typeof(bool), typeof(DeviceFinderViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsUPnPrunningProperty = DependencyProperty.Register("IsUPnPrunning",
            typeof(bool), typeof(DeviceFinderViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty NumberOfDevicesFoundTextProperty = DependencyProperty.Register(
            "NumberOfDevicesFoundText", typeof(string), typeof(DeviceFinderViewModel), new UIPropertyMetadata(""));

        /// <summary>
        /// The callback applies a loaded import when the value turns false.
        /// </summary>
        public static readonly DependencyProperty IsSearchInprogressProperty = DependencyProperty.Register(
            "IsSearchInprogress", typeof(bool), typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(default(bool), OnIsSearchInprogressChange));

        public static readonly DependencyProperty UseUPnPProperty = DependencyProperty.Register("UseUPnP", typeof(bool),
            typeof(DeviceFinderViewModel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty UseBonjourProperty = DependencyProperty.Register(
            "UseBonjour", typeof(bool),
            typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to 30 and is copied unchanged into DeviceFinderManager.DeadTime when a search
        /// starts.
        /// </summary>
        public static readonly DependencyProperty DeadTimeProperty =
            DependencyProperty.Register("DeadTime", typeof(int), typeof(DeviceFinderViewModel),
                new UIPropertyMetadata(30));

        public static readonly DependencyProperty UseOnvifProperty = DependencyProperty.Register(
            "UseOnvif", typeof(bool),
            typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(true));

        public static readonly DependencyProperty UseMultiConfigProperty =
            DependencyProperty.Register("UseMultiConfig", typeof(bool), typeof(DeviceFinderViewModel),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Defaults to true, so known devices start hidden.
        /// </summary>
        public static readonly DependencyProperty ShowOnlyUnknownDevicesProperty = DependencyProperty.Register(
            "ShowOnlyUnknownDevices",
            typeof(bool), typeof(DeviceFinderViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// The callback checks or unchecks every visible row unless _ignoreSelectAllDevicesChanged
        /// is set.
        /// </summary>
        public static readonly DependencyProperty SelectAllDevicesProperty = DependencyProperty.Register(
            "SelectAllDevices",
            typeof(bool), typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(false, OnSelectAllDevicesChanged));

        public static readonly DependencyProperty WindowTextProperty = DependencyProperty.Register("WindowText",
            typeof(string), typeof(DeviceFinderViewModel), new UIPropertyMetadata(""));

        public static readonly DependencyProperty SelectedDeviceProperty = DependencyProperty.Register(
            "SelectedDevice",
            typeof(DeviceViewModel), typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(null, OnSelectedDeviceChanged));

        /// <summary>
        /// Defaults to 0, so the extra columns start collapsed until a row is checked.
        /// </summary>
        public static readonly DependencyProperty ExtraColumnsWidthProperty = DependencyProperty.Register(
            "ExtraColumnsWidth",
            typeof(double), typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Defaults to false. Init sets it to true, which runs the callback and adds manufacturer
        /// grouping.
        /// </summary>
        public static readonly DependencyProperty IsGroupingActivatedProperty = DependencyProperty.Register(
            "IsGroupingActivated",
            typeof(bool), typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(false, OnIsGroupingActivatedChanged));

        public static readonly DependencyProperty IsBonjourRunningProperty = DependencyProperty.Register(
            "IsBonjourRunning",
            typeof(bool), typeof(DeviceFinderViewModel),
            new UIPropertyMetadata(false));

        /// <summary>
        /// This and the two progress properties below are written by the import task; their
        /// accessors marshal to the UI thread.
        /// </summary>
        public static readonly DependencyProperty ApplyImportedConfigurationInProgressProperty =
            DependencyProperty.Register("ApplyImportedConfigurationInProgress", typeof(bool),
                typeof(DeviceFinderViewModel),
                new UIPropertyMetadata(false));
        public static readonly DependencyProperty ApplyImportedConfigurationProgressMaxProperty =
            DependencyProperty.Register("ApplyImportedConfigurationProgressMax", typeof(int),
                typeof(DeviceFinderViewModel),
                new UIPropertyMetadata(0));
        public static readonly DependencyProperty ApplyImportedConfigurationProgressCurrentProperty =
            DependencyProperty.Register("ApplyImportedConfigurationProgressCurrent", typeof(int),
                typeof(DeviceFinderViewModel),
                new UIPropertyMetadata(0));

        #endregion


        #region Commands

        public ICommand ToggleSearchCommand { get; set; }
        public ICommand AddDevicesCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ClearFilterCommand { get; private set; }
        public ICommand ToggleShowOnlyUnknownDevicesCommand { get; private set; }


        /// <summary>
        /// Logs failed finder construction and service checks.
        /// </summary>
        private static ILogger Log = LoggerFactory.GetLogger(typeof(DeviceFinderViewModel));
        public ICommand ToggleGroupingCommand { get; protected set; }

        #endregion

        #region Properties

        /// <summary>
        /// Looks up the installation again on every access, using the current InstallationID.
        /// </summary>
        private IEntityAgent EntAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent; }
        }

        public Guid InstallationID { get; private set; }

        public string FilterText
        {
            get { return (string) GetValue(FilterTextProperty); }
            set { SetValue(FilterTextProperty, value); }
        }

        public bool IsBonjourAvailable
        {
            get { return (bool) GetValue(IsBonjourAvailableProperty); }
            set { SetValue(IsBonjourAvailableProperty, value); }
        }

        public bool IsUPnPavailable
        {
            get { return (bool) GetValue(IsUPnPavailableProperty); }
            set { SetValue(IsUPnPavailableProperty, value); }
        }

        public bool IsUPnPrunning
        {
            get { return (bool) GetValue(IsUPnPrunningProperty); }
            set { SetValue(IsUPnPrunningProperty, value); }
        }

        public string NumberOfDevicesFoundText
        {
            get { return (string) GetValue(NumberOfDevicesFoundTextProperty); }
            set { SetValue(NumberOfDevicesFoundTextProperty, value); }
        }

        public bool IsSearchInprogress
        {
            get { return (bool) GetValue(IsSearchInprogressProperty); }

            set { SetValue(IsSearchInprogressProperty, value); }
        }
        /// <summary>
        /// The static callback forwards the new value to the instance handler of the same name.
        /// </summary>
        private static void OnIsSearchInprogressChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var model = source as DeviceFinderViewModel;
            if (model == null)
            {
                return;
            }

            var newValue = (bool)e.NewValue;

            model.OnIsSearchInprogressChange(newValue);
        }

        /// <summary>
        /// Gets or sets a value indicating whether UPnP should be used.
        /// </summary>
        /// <value>
        /// <c>true</c> if UPnP should be used; otherwise, <c>false</c>.
        /// </value>
        public bool UseUPnP
        {
            get { return (bool) GetValue(UseUPnPProperty); }
            set { SetValue(UseUPnPProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Bonjour should be used.
        /// </summary>
        /// <value>
        /// <c>true</c> if Bonjour should be used; otherwise, <c>false</c>.
        /// </value>
        public bool UseBonjour
        {
            get { return (bool) GetValue(UseBonjourProperty); }
            set { SetValue(UseBonjourProperty, value); }
        }

        public int DeadTime
        {
            get { return (int) GetValue(DeadTimeProperty); }
            set { SetValue(DeadTimeProperty, value); }
        }

        public bool UseOnvif
        {
            get { return (bool) GetValue(UseOnvifProperty); }
            set { SetValue(UseOnvifProperty, value); }
        }

        public bool UseMultiConfig
        {
            get { return (bool) GetValue(UseMultiConfigProperty); }
            set { SetValue(UseMultiConfigProperty, value); }
        }

        public bool ShowOnlyUnknownDevices
        {
            get { return (bool) GetValue(ShowOnlyUnknownDevicesProperty); }
            set { SetValue(ShowOnlyUnknownDevicesProperty, value); }
        }

        public bool SelectAllDevices
        {
            get { return (bool) GetValue(SelectAllDevicesProperty); }
            set { SetValue(SelectAllDevicesProperty, value); }
        }

        public string WindowText
        {
            get { return (string) GetValue(WindowTextProperty); }
            set { SetValue(WindowTextProperty, value); }
        }

        public DeviceViewModel SelectedDevice
        {
            get
            {
                return (DeviceViewModel) GetValue(SelectedDeviceProperty);
            }
            set { SetValue(SelectedDeviceProperty, value); }
        }

        public double ExtraColumnsWidth
        {
            get { return (double) GetValue(ExtraColumnsWidthProperty); }
            set { SetValue(ExtraColumnsWidthProperty, value); }
        }


        public bool IsGroupingActivated
        {
            get { return (bool) GetValue(IsGroupingActivatedProperty); }
            set { SetValue(IsGroupingActivatedProperty, value); }
        }

        public bool IsBonjourRunning
        {
            get { return (bool) GetValue(IsBonjourRunningProperty); }
            set { SetValue(IsBonjourRunningProperty, value); }
        }

        public bool IsCheckDeviceSettingsChecked
        {
            get { return (bool) GetValue(IsCheckDeviceSettingsCheckedProperty); }
            set { SetValue(IsCheckDeviceSettingsCheckedProperty, value); }
        }

        /// <summary>
        /// Writes each change to the setting that the constructor read the initial value from.
        /// </summary>
        public static void OnIsCheckDeviceSettingsCheckedPropertyPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            ConfigurationManager.Conf.CheckDeviceSettingsDeviceFinder = (bool) e.NewValue;
        }


        public ObservableCollection<LightweightEntity> DeviceManagementEntities { get; private set; }
        /// <summary>
        /// After InitManufacturers, the first two entries are always the select-all and separator
        /// items.
        /// </summary>
        public ObservableCollection<QueryPanelItemViewModel> Manufacturers { get; private set; }
        public ObservableCollection<string> ManufacturerStrings { get; set; }

        /// <summary>
        /// Only the rows on show; the master list is _allDevices and filtered-out rows sit in
        /// _hiddenDevices.
        /// </summary>
        public ObservableCollection<DeviceViewModel> Devices { get; private set; }

        /// <summary>
        /// Gets or sets the Device-Management to be selected, when the user enters a new value in the combobox "Multi-Select".
        /// </summary>
        /// <value>
        /// The Device-Management.
        /// </value>
        public LightweightEntity MultiSelectedDeviceManager
        {
            get { return _multiSelectedDeviceManager; }
            set
            {
                // Change notification fires only on a real change, but the push to checked rows
                // below runs on every set.
                if (_multiSelectedDeviceManager != value)
                {
                    _multiSelectedDeviceManager = value;
                    OnPropertyChanged("MultiSelectedDeviceManager");
                }

                // Apply changes to any checked control that has a different value.
                Devices.Where(d => d.IsChecked && d.SelectedDeviceManagement != value).ToList()
                    .ForEach(device => device.SelectedDeviceManagement = value);
            }
        }

        /// <summary>
        /// Gets or sets the Password to be used, when the user enters a new value in the textbox "Multi-Select".
        /// </summary>
        /// <value>
        /// The Password.
        /// </value>
        public string MultiSelectedPassword
        {
            get { return _multiSelectedPassword; }
            set
            {
                // Only checked rows shown in Devices are updated; rows hidden by the filter keep
                // their password.
                if (_multiSelectedPassword != value)
                {
                    _multiSelectedPassword = value;
                    OnPropertyChanged("MultiSelectedPassword");
                }

                // Apply changes to any checked control that has a different value.
                Devices.Where(d => d.IsChecked && d.Password != value).ToList().ForEach(device => device.Password = value);
            }
        }

        /// <summary>
        /// Gets or sets the Username to be used, when the user enters a new value in the textbox "Multi-Select".
        /// </summary>
        /// <value>
        /// The Username.
        /// </value>
        public string MultiSelectedUsername
        {
            get { return _multiSelectedUsername; }
            set
            {
                // Only checked rows shown in Devices get the new username.
                if (_multiSelectedUsername != value)
                {
                    _multiSelectedUsername = value;
                    OnPropertyChanged("MultiSelectedUsername");
                }

                // Apply changes to any checked control that has a different value.
                Devices.Where(d => d.IsChecked && d.Username != value).ToList().ForEach(device => device.Username = value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the RecordOnMotion flag is to be enabled for new devices
        /// when the user sets a new value in the combobox "Multi-Select".
        /// </summary>
        /// <value>
        /// The RecordOnMotion flag.
        /// </value>
        public bool MultiSelectedRecordOnMotion
        {
            get { return _multiSelectedRecordOnMotion; }
            set
            {
                // Only checked rows shown in Devices get the new flag.
                if (_multiSelectedRecordOnMotion != value)
                {
                    _multiSelectedRecordOnMotion = value;
                    OnPropertyChanged("MultiSelectedRecordOnMotion");
                }

                // Apply changes to any checked control that has a different value.
                Devices.Where(d => d.IsChecked && d.RecordOnMotion != value).ToList()
                    .ForEach(device => device.RecordOnMotion = value);
            }
        }

        #endregion

        /// <summary>
        /// The grouping.
        /// </summary>
        private PropertyGroupDescription _grouping = new PropertyGroupDescription("Manufacturer");


        /// <summary>
        /// The hidden devices.
        /// </summary>
        private List<DeviceViewModel> _hiddenDevices = new List<DeviceViewModel>();

        /// <summary>
        /// All devices.
        /// </summary>
        private List<DeviceViewModel> _allDevices = new List<DeviceViewModel>();

        /// <summary>
        /// The new found devices
        /// </summary>
        private List<Device> _newDevicesCache = new List<Device>();

        /// <summary>
        /// The new found devices cache lock object
        /// </summary>
        private object _newDevicesCacheLock = new object();

        /// <summary>
        /// All current videoservers
        /// </summary>
        private List<VideoServerEntity> _videoServers = new List<VideoServerEntity>();

        /// <summary>
        /// Returns the shared default view of Devices and assigns Filter again on each access.
        /// Because it is the default view, every binding to Devices sees the same filter and
        /// grouping.
        /// </summary>
        public CollectionView FilteredDevices
        {
            get
            {
                var devices = CollectionViewSource.GetDefaultView(Devices);
                devices.Filter = Filter;
                // The as-cast gives null if the default view is not a CollectionView.
                return devices as CollectionView;
            }
        }

        public event EventHandler SelectedDeviceChanged;

        /// <summary>
        /// Sets _isSelectAllDevicesRoutine around the bulk change, so the per-row handlers it
        /// triggers leave SelectAllDevices alone.
        /// </summary>
        private static void OnSelectAllDevicesChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var deviceFinderViewModel = source as DeviceFinderViewModel;
            if (deviceFinderViewModel != null)
            {
                // Raised by DeviceVM_IsCheckedChanged clearing the box; the rows must not change
                // then.
                if (deviceFinderViewModel._ignoreSelectAllDevicesChanged)
                {
                    return;
                }

                deviceFinderViewModel._isSelectAllDevicesRoutine = true;

                deviceFinderViewModel.OnSelectAlleDevices((bool) args.NewValue);

                deviceFinderViewModel._isSelectAllDevicesRoutine = false;
            }
        }

        private static void OnSelectedDeviceChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var deviceFinderViewModel = source as DeviceFinderViewModel;
            if (deviceFinderViewModel != null)
            {
                deviceFinderViewModel.FireSelectedDeviceChanged();
            }
        }

        /// <summary>
        /// While grouping is on, the list groups the devices by their manufacturer.
        /// </summary>
        private static void OnIsGroupingActivatedChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            // Removes before adding, so at most one copy of the grouping is present. Remove does
            // nothing when the grouping is absent.
            var deviceFinderViewModel = (DeviceFinderViewModel) source;
            var groupDescriptions = deviceFinderViewModel.FilteredDevices.GroupDescriptions;
            groupDescriptions.Remove(deviceFinderViewModel._grouping);
            if ((bool) args.NewValue)
            {
                groupDescriptions.Add(deviceFinderViewModel._grouping);
            }
        }

        private static void OnFilterTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var deviceFinderViewModel = source as DeviceFinderViewModel;
            if (deviceFinderViewModel != null)
            {
                deviceFinderViewModel.OnFilterTextChanged();
            }
        }

        /// <summary>
        /// Resets all members of device finder that have been changed
        /// </summary>
        public void OnViewClosed()
        {
            // Set first so any later filter rebuild returns early instead of working on a closed
            // view.
            _isViewClosed = true;
            if (_deviceFinderManager != null)
            {
                _deviceFinderManager.Stop();
            }

            if (_filterTextChangedTimer != null)
            {
                _filterTextChangedTimer.Dispose();
            }

            //#1614666 Memory issue when opening the Device Finder window
            GC.Collect();
        }

        /// <summary>
        /// Rebuilds Devices and _hiddenDevices from _allDevices, in master-list order, and sets
        /// IsSearchHit on every row. ToggleShowOnlyUnknownDevicesCommandHandler relies on that flag
        /// later.
        /// </summary>
        private void FilterTextChangedTimerCallback(Object state)
        {
            if (_isViewClosed)
            {
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<object>(FilterTextChangedTimerCallback), state);
                return;
            }

            // Both lists are emptied first; every row is then placed in exactly one of them or, if
            // hidden, at least removed from Devices.
            Devices.Clear();
            _hiddenDevices.Clear();

            // The text is lowered and trimmed, so whitespace-only text counts as no filter.
            var filterText = FilterText.ToLower().Trim();

            foreach (var deviceVM in _allDevices)
            {
                if (!filterText.Equals(""))
                {
                    // Whether a row matches is decided by the row's own ContainsString.
                    if (deviceVM.ContainsString(filterText))
                    {
                        deviceVM.IsSearchHit = true;

                        // A matching known row is still hidden while only unknown devices are
                        // shown.
                        if (ShowOnlyUnknownDevices)
                        {
                            if (deviceVM.IsKnownDevice)
                            {
                                HideItem(deviceVM);
                            }
                            else
                            {
                                ShowItem(deviceVM);
                            }
                        }
                        else
                        {
                            ShowItem(deviceVM);
                        }
                    }
                    else
                    {
                        deviceVM.IsSearchHit = false;
                        HideItem(deviceVM);
                    }
                }
                else
                {
                    //match everything
                    deviceVM.IsSearchHit = true;
                    if (ShowOnlyUnknownDevices)
                    {
                        if (deviceVM.IsKnownDevice)
                        {
                            HideItem(deviceVM);
                        }
                        else
                        {
                            ShowItem(deviceVM);
                        }
                    }
                    else
                    {
                        ShowItem(deviceVM);
                    }
                }
            }

            UpdateNumberOfDevicesFoundText();

            // Disarms the debounce timer after each rebuild, whether the rebuild came from the
            // timer or from UpdateDevicesFromCache.
            if (_filterTextChangedTimer != null)
            {
                _filterTextChangedTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void FireSelectedDeviceChanged()
        {
            if (SelectedDeviceChanged != null)
            {
                SelectedDeviceChanged(this, null);
            }
        }

        /// <summary>
        /// The timer is created on the first change and re-armed as one-shot on each change, so
        /// only the last change within the delay triggers a rebuild. Example: changes at 0, 100 and
        /// 250 ms give one rebuild at about 550 ms.
        /// </summary>
        private void OnFilterTextChanged()
        {
            if (_filterTextChangedTimer == null)
            {
                _filterTextChangedTimer = new Timer(FilterTextChangedTimerCallback);
            }
            _filterTextChangedTimer.Change(FilterTextChangedDelayTimeInMs, Timeout.Infinite);
        }

        private void ToggleGroupingCommandHandler()
        {
            IsGroupingActivated = !IsGroupingActivated;
        }

        private void ClearFilterCommandHandler()
        {
            // Setting FilterText goes through the same debounced rebuild.
            FilterText = "";
        }


        #region Device adding

        /// <summary>
        /// Resets the batch counters and then starts the add on each checked row. Completion is
        /// detected later in the success and failure handlers.
        /// </summary>
        private void AddDevicesCommandHandler()
        {
            // Only checked rows currently shown in Devices are added; checked rows hidden by the
            // filter are left out.
            var checkedDevices = Devices.FindAll(item => item.IsChecked);
            var devicesNames = new ObservableCollection<string>();
            _numberOfDevicesNotAdded = 0;
            _numberOfDevicesAdded = 0;
            _numberOfDevicesNotChecked = 0;
            _numberOfDevicesToBeAdded = checkedDevices.Count;
            foreach (var deviceVM in checkedDevices)
            {
                deviceVM.IsCheckDeviceSettingsChecked = IsCheckDeviceSettingsChecked;
                // A name is invalid if the manager rejects it or an earlier row of this batch
                // already took it. Example: three rows named Cam1 give valid, invalid, invalid.
                deviceVM.NameIsInvalid = !DeviceFinderManager.IsNameValid(deviceVM.ModelName) ||
                                         // Devices added in the same batch must have unique names.
                                         devicesNames.Any((device) => device == deviceVM.ModelName);
                if (!deviceVM.NameIsInvalid) devicesNames.Add(deviceVM.ModelName);
                // Passes false, as plain Enter does in OnKeyPressed; Ctrl+Enter passes true.
                deviceVM.AddDevice(false);
            }
        }

        #endregion

        #region Import Config

        /// <summary>
        /// Read and written from the import task. Off the UI thread the getter waits for the
        /// dispatcher, but the setter only queues the write with BeginInvoke and returns at once.
        /// </summary>
        public bool ApplyImportedConfigurationInProgress
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => ApplyImportedConfigurationInProgress);
                }
                return (bool) GetValue(ApplyImportedConfigurationInProgressProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ApplyImportedConfigurationInProgress = value));
                    return;
                }
                SetValue(ApplyImportedConfigurationInProgressProperty, value);
            }
        }

        public int ApplyImportedConfigurationProgressMax
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => ApplyImportedConfigurationProgressMax);
                }
                return (int)GetValue(ApplyImportedConfigurationProgressMaxProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ApplyImportedConfigurationProgressMax = value));
                    return;
                }
                SetValue(ApplyImportedConfigurationProgressMaxProperty, value);
            }
        }
        public int ApplyImportedConfigurationProgressCurrent
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => ApplyImportedConfigurationProgressCurrent);
                }
                return (int)GetValue(ApplyImportedConfigurationProgressCurrentProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => ApplyImportedConfigurationProgressCurrent = value));
                    return;
                }
                SetValue(ApplyImportedConfigurationProgressCurrentProperty, value);
            }
        }

        /// <summary>
        /// Loads a file chosen by the user and applies it now if no search runs, otherwise when the
        /// running search ends.
        /// </summary>
        private void ImportCommandHandler()
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            // The filter string pairs each display text with its pattern, separated by bars: all
            // files, csv and xml.
            ofd.Filter = Resource1.DeviceFinder_Import_AllFiles + " (*.*)|*.*|csv (*.csv)|*.csv|xml (*.xml)|*.xml";
            ofd.Multiselect = false;

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _importedConfiguration = Import.ImportFile(ofd.FileName);
                if (_importedConfiguration != null)
                {
                    VmsDialogs.ShowInfo(Resource1.DeviceFinder_Import_ConfigurationLoaded, string.Empty);
                }
                else
                {
                    VmsDialogs.ShowError(Resource1.DeviceFinder_Import_LoadingConfigurationFailed, string.Empty, (Error)null);
                }

                // Also runs after a failed load; ApplyImportedConfiguration then does nothing
                // because the configuration is null.
                if (!IsSearchInprogress)
                {
                    ApplyImportedConfiguration();
                }
                else
                {
                    VmsDialogs.ShowInfo(Resource1.DeviceFinder_Import_SearchInProgress, string.Empty);
                }
            }
        }

        private void OnIsSearchInprogressChange(bool newValue)
        {
            if (!newValue)
            {
                ApplyImportedConfiguration();
            }
        }

        /// <summary>
        /// Runs the import on a background task. The continuation shows the finished message
        /// whether the task completed or threw.
        /// </summary>
        private void ApplyImportedConfiguration()
        {
            if (_importedConfiguration != null)
            {
                var task = new Task(ApplyImportedConfigurationTask);
                task.ContinueWith(t => ApplyImportedConfigurationTaskEnd());
                task.Start();
            }
        }

        /// <summary>
        /// Makes two passes over the imported video servers. Entries whose IP matches a row in
        /// _allDevices update that row; the rest are probed over ONVIF, then UPnP, and added as new
        /// rows. Max is the count of all servers, and each pass steps Current once per server, so
        /// Current ends at Max.
        /// </summary>
        private void ApplyImportedConfigurationTask()
        {
            ApplyImportedConfigurationProgressCurrent = 0;
            ApplyImportedConfigurationProgressMax = _importedConfiguration.VideoServers.Count;

            ApplyImportedConfigurationInProgress = true;

            // Matching uses exact string equality of row address and imported IP.
            foreach (var videoServer in _importedConfiguration.VideoServers.FindAll(vs => _allDevices.Exists(d => d.Address.Equals(vs.IP))))
            {
                ApplyImportedConfigurationProgressCurrent++;

                DeviceViewModel deviceVM = _allDevices.Find((d) => d.Address.Equals(videoServer.IP));
                if (deviceVM != null)
                {
                    UpdateDevice(deviceVM, videoServer);
                }
            }

            foreach (var videoServer in _importedConfiguration.VideoServers.FindAll(vs => !_allDevices.Exists(d => d.Address.Equals(vs.IP))))
            {
                ApplyImportedConfigurationProgressCurrent++;

                bool found = false;

                string manufacturer = string.Empty;
                string genericDriver = string.Empty;
                string originalManufacturer = string.Empty;
                string originalType = string.Empty;
                string serialOrMac = string.Empty;

                // ONVIF query on port 80 with the imported credentials and a timeout argument of
                // 20000; a null response means no answer.
                var getDeviceInformationRequest = new SolneDor.ONVIF.GetDeviceInformationRequest(videoServer.IP, 80, videoServer.UserName, videoServer.Password, 20000);
                var onvifResponse = getDeviceInformationRequest.Execute();
                if (onvifResponse != null)
                {
                    found = true;
                    // The manufacturer is resolved in this order: the reported manufacturer
                    // matched case-insensitively against definition manufacturers, then a
                    // definition name found inside the lowered server name, then the literal
                    // "Onvif".
                    manufacturer = TryFindManufacturerByLoweredName(onvifResponse.Manufacturer) ?? OnvifDeviceFinder.GetManufacturerFallback(_deviceDefinitions.Select(dd => dd.Name), videoServer.Name.ToLower()) ?? "Onvif";
                    genericDriver = TryFindGenericDriverByManufacturer(manufacturer) ?? string.Empty;
                    originalManufacturer = onvifResponse.Manufacturer;
                    originalType = onvifResponse.Model;
                    serialOrMac = onvifResponse.SerialNumber;
                }
                else
                {
                    // UPnP is queried on port 1900 only when ONVIF gave no answer.
                    var getDeviceInformationRequest2 = new SolneDor.UPnP.GetDeviceInformationRequest(videoServer.IP, 1900, videoServer.UserName, videoServer.Password, 20000);
                    var upnpResponse = getDeviceInformationRequest2.Execute();
                    if (upnpResponse != null)
                    {
                        found = true;
                        manufacturer = TryFindManufacturerByLoweredName(upnpResponse.Manufacturer) ?? string.Empty;
                        genericDriver = TryFindGenericDriverByManufacturer(manufacturer) ?? string.Empty;
                        originalManufacturer = upnpResponse.Manufacturer;
                        originalType = upnpResponse.Model;
                        serialOrMac = upnpResponse.SerialNumber;
                    }
                    else
                    {
                        // Neither protocol answered, so the imported manufacturer and type are
                        // used. found stays false and the row is marked imported but not found;
                        // its serial then falls back to the imported MAC.
                        manufacturer = TryFindManufacturerByLoweredName(videoServer.Manufacturer) ?? string.Empty;
                        originalManufacturer = videoServer.Manufacturer;
                        genericDriver = TryFindGenericDriverByManufacturer(manufacturer) ?? string.Empty;
                        originalType = videoServer.Type;
                    }
                }

                // Marshals to the UI thread itself, so calling it from this task is allowed.
                AddDevice(videoServer, found, manufacturer, genericDriver, originalManufacturer, originalType, serialOrMac, videoServer.ImportedWithAuthentification);
            }
            
            // Resets the progress values; the writes are queued to the UI thread in this order.
            ApplyImportedConfigurationInProgress = false;
            ApplyImportedConfigurationProgressCurrent = 0;
            ApplyImportedConfigurationProgressMax = 0;
        }

        /// <summary>
        /// Returns the name of the first definition with this exact manufacturer that belongs to
        /// the generic driver group, or null.
        /// </summary>
        private string TryFindGenericDriverByManufacturer(string manufacturer)
        {
            return _deviceDefinitions.Where(dd => dd.Manufacturer.Equals(manufacturer) && dd.IsMemberOfDeviceGroup(DeviceGroups.GenericDriver)).Select(dd => dd.Name).FirstOrDefault();
        }

        /// <summary>
        /// Matches name case-insensitively against definition manufacturers and returns the
        /// definition's spelling, or null. name must not be null because it is lowered first.
        /// </summary>
        private string TryFindManufacturerByLoweredName(string name)
        {
            var nameToLower = name.ToLower();
            return _deviceDefinitions.Select(dd => dd.Manufacturer).Where(m => m.ToLower().Equals(nameToLower)).FirstOrDefault();
        }

        /// <summary>
        /// Copies the imported name and credentials onto an existing row and checks it for adding.
        /// It skips the dispatcher switch when the view model has no dispatcher.
        /// </summary>
        private void UpdateDevice(DeviceViewModel deviceVM, VideoServer videoServer)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<DeviceViewModel, VideoServer>(UpdateDevice), deviceVM, videoServer);
                return;
            }

            deviceVM.ModelName = videoServer.Name;
            // A serial or MAC already found by discovery is kept; the imported MAC only fills an
            // empty one.
            if (string.IsNullOrWhiteSpace(deviceVM.SerialOrMac))
            {
                deviceVM.SerialOrMac = videoServer.MAC;
            }
            deviceVM.Username = videoServer.UserName;
            deviceVM.Password = videoServer.Password;
            deviceVM.AuthentificationFieldsSetByImport = videoServer.ImportedWithAuthentification;
            deviceVM.IsImportAndFound = true;
            deviceVM.IsChecked = true;
            UpdateNumberOfDevicesFoundText();
        }

        /// <summary>
        /// Builds a new row from an imported server. Selected manufacturer and type fall back to
        /// empty, the original values fall back to the imported ones, and the serial falls back to
        /// the imported MAC.
        /// </summary>
        private void AddDevice(VideoServer videoServer, bool found, string manufacturerSelected, string typeSelected, string manufacturerOriginal, string typeOriginal, string serialOrMac, bool authentificationFieldsSetByImport)
        {
            if (Dispatcher != null && !Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action<VideoServer, bool, string, string, string, string, string, bool>(AddDevice), videoServer, found, manufacturerSelected, typeSelected, manufacturerOriginal, typeOriginal, serialOrMac, authentificationFieldsSetByImport);
                return;
            }

            var device = new Device();
            // An empty or whitespace serial from the device query falls back to the imported MAC.
            device.SerialOrMac = !string.IsNullOrWhiteSpace(serialOrMac) ? serialOrMac : videoServer.MAC;
            device.IP = videoServer.IP;
            device.Manufacturer = !string.IsNullOrWhiteSpace(manufacturerSelected) ? manufacturerSelected : string.Empty;
            device.Type = !string.IsNullOrWhiteSpace(typeSelected) ? typeSelected : string.Empty;
            device.ModelName = videoServer.Name;
            device.IsKnownDevice = false;

            // The id is one above the largest id in _allDevices, or 1 for an empty list. Example:
            // ids 3 and 7 give 8.
            long deviceVMId = _allDevices != null && _allDevices.Count > 0 ? _allDevices.Max(d => d.ID) + 1 : 1;
            DeviceViewModel deviceVM = new DeviceViewModel(device, deviceVMId);
            deviceVM.DeviceSuccessfullyAdded += DeviceVM_DeviceSuccessfullyAdded;
            deviceVM.DeviceNotAdded += DeviceVM_DeviceNotAdded;
            deviceVM.IsCheckedChanged += DeviceVM_IsCheckedChanged;
            deviceVM.DeviceSettingsNotChecked += DeviceVM_DeviceSettingsNotChecked;
            deviceVM.OriginalManufacturer = !string.IsNullOrWhiteSpace(manufacturerOriginal) ? manufacturerOriginal : videoServer.Manufacturer;
            deviceVM.OriginalType = !string.IsNullOrWhiteSpace(typeOriginal) ? typeOriginal : videoServer.Type;

            // An empty manufacturer is shown as the localized unknown text, as for discovered
            // rows.
            if (deviceVM.Manufacturer == "")
            {
                deviceVM.Manufacturer = Resource1.Common_Unknown;
            }

            if (DeviceManagementEntities.Count > 0)
            {
                deviceVM.SelectedDeviceManagement = DeviceManagementEntities[0];
            }

            deviceVM.Username = videoServer.UserName;
            deviceVM.Password = videoServer.Password;
            deviceVM.IsImportAndFound = found;
            deviceVM.IsImportAndNotFound = !found;
            deviceVM.IsChecked = true;
            deviceVM.AuthentificationFieldsSetByImport = authentificationFieldsSetByImport;

            // Each list is checked on its own by IP, so importing an IP twice adds no second row
            // to either list.
            if (_allDevices.Find((item) => item.Device.IP.Equals(deviceVM.Device.IP)) == null)
                _allDevices.Add(deviceVM);

            if (Devices.Find((item) => item.Device.IP.Equals(deviceVM.Device.IP)) == null)
                Devices.Add(deviceVM);

            UpdateNumberOfDevicesFoundText();
        }

        private void ApplyImportedConfigurationTaskEnd()
        {
            // Runs on the continuation's thread, after the import task ends.
            VmsDialogs.ShowInfo(Resource1.DeviceFinder_Import_ImportMessage, string.Empty);
        }

        #endregion

        #region SearchCommand handling

        /// <summary>
        /// Either stops the running search or starts a fresh one: it clears all rows and builds a
        /// manager with the enabled finders.
        /// </summary>
        private void ToggleSearchCommandHandler()
        {
            // Release memory, otherwise the high CPU mem-less mode may be broken.
            GC.Collect();

            if (IsSearchInprogress)
            {
                // Setting this to false first starts any loaded import, before the manager is
                // stopped and dropped.
                IsSearchInprogress = false;
                _deviceFinderManager.Stop();
                _deviceFinderManager = null;
            }
            else
            {
                // A new search discards every row, including rows added by an import.
                _allDevices.Clear();
                _hiddenDevices.Clear();
                Devices.Clear();

                // Each finder and the manager get their own copy of the manufacturer list.
                _deviceFinderManager = new DeviceFinderManager(ManufacturerStrings.ToList());
                _deviceFinderManager.DeadTime = DeadTime;
                if (UseUPnP)
                {
                    // If the UPnP finder cannot be built, the error is logged and the search
                    // continues without it.
                    try
                    {
                        var upnpDeviceFinder = new UPnPDeviceFinder(ManufacturerStrings.ToList());
                        _deviceFinderManager.AddFinder(upnpDeviceFinder);
                    }
                    catch (Exception ex)
                    {
                        //#1639579: Device-Finder sometimes hangs
                        //Check if the module "ManagedUPnP.dll" is available in the installation, otherwise skip UPnP-search.
                        Log.Error("ToggleSearchCommandHandler", "Instantiating of UPnP-finder failed with the following error: " + ex.ToString());
                    }
                }
                if(UseOnvif)
                {
                    var onvifDeviceFinder = new OnvifDeviceFinder(ManufacturerStrings.ToList());
                    _deviceFinderManager.AddFinder(onvifDeviceFinder);
                }
                // The Bonjour finder is used only when it is both enabled and marked available;
                // construction failures are logged the same way.
                if (UseBonjour && IsBonjourAvailable)
                {
                    try
                    {
                        var bonjourDeviceFinder = new BonjourDeviceFinder(ManufacturerStrings.ToList());
                        _deviceFinderManager.AddFinder(bonjourDeviceFinder);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("ToggleSearchCommandHandler", "Instantiating of Bonjour-finder failed with the following error: " + ex.ToString());
                    }
                }
                // The handlers are attached before the scan starts, so no early event is lost.
                _deviceFinderManager.ScanningDone += DeviceFinderManager_ScanningDone;
                _deviceFinderManager.NewDevicesFound += DeviceFinderManager_NewDevicesFound;
                // IsSearchInprogress takes the value returned by starting the sequential scan.
                IsSearchInprogress = _deviceFinderManager.ScanAsyncSequentially();
            }

            UpdateNumberOfDevicesFoundText();
        }

        #endregion

        #region Other UI event handling

        /// <summary>
        /// Rebuilds the shown list directly, not through the filter rebuild. With the flag on,
        /// every unknown row is shown whatever the text filter; with it off, only rows marked as
        /// search hits are shown.
        /// </summary>
        public void ToggleShowOnlyUnknownDevicesCommandHandler()
        {
            ShowOnlyUnknownDevices = !ShowOnlyUnknownDevices;

            Devices.Clear();
            _hiddenDevices.Clear();

            if (ShowOnlyUnknownDevices)
            {
                foreach (var deviceVM in _allDevices)
                {
                    if (deviceVM.IsKnownDevice)
                    {
                        HideItem(deviceVM);
                    }
                    else
                    {
                        ShowItem(deviceVM);
                    }
                }
            }
            else
            {
                // IsSearchHit comes from the last filter rebuild, so rows added since then by
                // import may not be flagged.
                foreach (var deviceVM in _allDevices)
                {
                    if (deviceVM.IsSearchHit)
                        ShowItem(deviceVM);
                }
            }

            UpdateNumberOfDevicesFoundText();

            // update filter
            FilteredDevices.Refresh();
        }

        /// <summary>
        /// Devices stays unique by IP: an item is added only when no shown row has the same IP.
        /// </summary>
        private void ShowItem(DeviceViewModel item)
        {
            _hiddenDevices.Remove(item);
            if (Devices.Find((i) => i.Device.IP.Equals(item.Device.IP)) == null)
                Devices.Add(item);
        }

        /// <summary>
        /// _hiddenDevices stays unique by IP, while removal from Devices is by reference.
        /// </summary>
        private void HideItem(DeviceViewModel item)
        {
            if (_hiddenDevices.Find((i) => i.Device.IP.Equals(item.Device.IP)) == null)
                _hiddenDevices.Add(item);
            Devices.Remove(item);
        }

        /// <summary>
        /// Enter only adds the selected row when it is checked; Ctrl+Enter passes true to AddDevice
        /// and plain Enter passes false.
        /// </summary>
        public void OnKeyPressed(KeyEventArgs e)
        {
            if (SelectedDevice != null && SelectedDevice.IsChecked)
            {
                // CTRL + ENTER
                if (e.Key == Key.Return &&
                    (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    SelectedDevice.AddDevice(true);
                }
                else if (e.Key == Key.Return)
                {
                    SelectedDevice.AddDevice(false);
                }
            }
        }

        #endregion

        #region Window position related methods

        /// <summary>
        /// Positions are saved as ints, so fractional values are truncated toward zero.
        /// </summary>
        protected override void StoreNewWindowPositionLeft()
        {
            ConfigurationManager.Conf.DeviceFinderLocation.Left = (int) WindowPositionLeft;
        }

        protected override void StoreNewWindowPositionTop()
        {
            ConfigurationManager.Conf.DeviceFinderLocation.Top = (int) WindowPositionTop;
        }

        protected override void StoreNewWindowWidth()
        {
            // The base store runs first for width, height and state, while left and top only write
            // configuration.
            base.StoreNewWindowWidth();
            ConfigurationManager.Conf.DeviceFinderLocation.Width = (int) WindowWidth;
        }

        protected override void StoreNewWindowHeight()
        {
            base.StoreNewWindowHeight();
            ConfigurationManager.Conf.DeviceFinderLocation.Height = (int) WindowHeight;
        }

        protected override void StoreNewWindowState()
        {
            base.StoreNewWindowState();
            ConfigurationManager.Conf.DeviceFinderWindowState = (int)WindowState;
        }

        #endregion

        #region Service operations

        /// <summary>
        /// UPnP counts as available when the SSDPSRV service is installed. If it is installed but
        /// not running, UseUPnP is turned off and a dialog that can be hidden names the service. If
        /// it is not installed, UseUPnP keeps its default.
        /// </summary>
        private void CheckForRunningServices()
        {
            // check if service SSDPSRV ist running
            // SSDPSRV is a requirement for UPnP
            foreach (var tmpService in System.ServiceProcess.ServiceController.GetServices())
            {
                // The name is compared exactly and case-sensitively.
                if (tmpService.ServiceName.Equals("SSDPSRV"))
                {
                    IsUPnPrunning = IsServiceRunning(tmpService);
                    IsUPnPavailable = true;
                }
            }
            string message = ""; 
            if (IsUPnPavailable && !IsUPnPrunning)
            {
                message += "SSDPSRV";
                Log.Info("CheckForRunningServices", "The service 'SSDPSRV' is not running. Using UPnP is not possible.");
                UseUPnP = false;
            }

            // The dialog is skipped once the user has chosen to hide it, and that choice is saved
            // to configuration.
            if (message != "" && !ConfigurationManager.Conf.DeviceFinderHideServiceDialog)
            {

                var hideDialogNextTime = false;
                VmsDialogs.ShowInfo(Resource1.DeviceFinder_StartServices_Msg,
                    message, Resource1.Common_HideDialog, ref hideDialogNextTime);
                if (hideDialogNextTime)
                {
                    ConfigurationManager.Conf.DeviceFinderHideServiceDialog = true;
                }
            }
        }


        /// <summary>
        /// Every status other than paused, stopped and stop-pending counts as running, so
        /// start-pending and continue-pending return true.
        /// </summary>
        private bool IsServiceRunning(System.ServiceProcess.ServiceController service)
        {
            if (service.Status == System.ServiceProcess.ServiceControllerStatus.Paused ||
                service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped ||
                service.Status == System.ServiceProcess.ServiceControllerStatus.StopPending)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when when a property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // In this class only the multi-select properties call this; dependency properties
            // notify through WPF.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #endregion
    }
}
