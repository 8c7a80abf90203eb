using GalaSoft.MvvmLight;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.Joystick;
using SolneDor.BusinessLogic.License;
using SolneDor.BusinessLogic.PTZ;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.Controls.Archive;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.LPR;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Export;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.LPR;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Patrol;
using SolneDor.Controls.ViewModels.ToastMessage;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Media;
using SolneDor.TextResources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Point = System.Drawing.Point;
using Screen = System.Windows.Forms.Screen;
using Size = System.Windows.Size;

namespace SolneDor.Controls
{
    public partial class ApplicationViewModel : ObservableObject, VmsViewModel, IDisposable, SolneDor.Controls.ViewModels.IWindowViewModelRepository
    {
        /// <summary>
        /// Builds the helpers that need only the injected dispatcher and button helper. MainWindow,
        /// Windows and InvisibleWindows are still null after the constructor, so Init(bool) must
        /// run before any method that touches them.
        /// </summary>
        public ApplicationViewModel(IDispatcherWrapper dispatcherWrapper, IButtonHelper buttonHelper,
            bool isService, bool isOfflineMode)
        {
            _dispatcherWrapper = dispatcherWrapper;
            // Export designer handling gets its own dialog services and the installation manager
            // singleton, and shares this instance's dispatcher wrapper.
            ExportDesignerHandling = new ExportDesignerHandling(new DefaultDialogService(),
                InstallationManager.GetInstance(), new LoadBasicExportFromFile(new DefaultDialogService()),
                _dispatcherWrapper);
            _buttonHelperInstance = buttonHelper;
            IsService = isService;
            // Showing, finding and removing grid layers is delegated to this handler, which
            // receives this instance so it can reach the windows.
            _gridLayerHandler = new GridLayerHandling(this);
            // Handles joystick button sequences. Init later connects its
            // OnVirtualSequenceTriggered to the joystick manager, and Dispose disconnects it by
            // setting the delegate to null.
            _joystickButtonSequenceHandler = new JoystickButtonSequenceHandler(InstallationManager.GetInstance(),
                new DefaultDispatcherWrapper(), this, new EntityIdForEntityNumberProvider(),
                new VideoWallRepository());
            // In offline mode the license and rights singletons are not touched at all.
            if (!isOfflineMode)
            {
                LicenseChangeNotification licenseChangeNotification = LicenseChangeNotification.GetInstance();
                LicenseCheckTimer licenseCheckTimer = LicenseCheckTimer.GetInstance();
                // Only the interactive client hands these singletons a dispatcher. It is the
                // dispatcher of the thread that runs this constructor. The service process leaves
                // them as they are.
                if (!IsService)
                {
                    licenseChangeNotification.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    licenseCheckTimer.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    RightsNotifier.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                }
            }
        }

        /// <summary>
        /// Must be called once after the constructor and before Init(Configuration), which relies
        /// on MainWindow and the two window lists created here. The flag is kept in _offlineMode,
        /// and Init(Configuration) reads it so that no display agent starts offline.
        /// </summary>
        public void Init(bool offlineMode = false)
        {
            _offlineMode = offlineMode;
            // The same command is executed by OnKeyPressDown for F1, so that key only works after
            // Init has run.
            ShowHelpCommand = new RelayCommand(ShowHelp);
            // Connects OnJoystickEvent, which handles only the button-action joystick type.
            // OnJoystickButtonAction is connected separately further down for the remaining action
            // types.
            SetupJoystickListener();

            // The main window view model always has window index 0, and AllWindows always lists it
            // first.
            MainWindow = new VmsMainWindowViewModel(_dispatcherWrapper, _buttonHelperInstance, offlineMode);

            MainWindow.AlarmList.Elements.CollectionChanged -= OnAlarmCollectionChanged;
            MainWindow.AlarmList.Elements.CollectionChanged += OnAlarmCollectionChanged;

            MainWindow.SystemEventList.Elements.CollectionChanged -= OnSystemEventsCollectionChanged;
            MainWindow.SystemEventList.Elements.CollectionChanged += OnSystemEventsCollectionChanged;

            // The toast popups exist only in the interactive client. In the service they stay
            // null, which is why Dispose reaches them through the null-conditional operator.
            if (!IsService)
            {
                // The three callbacks let the toast view model open and close its window through
                // this class, and hand an alarm over for editing.
                _alarmPopUpViewModel = new AlarmToastMessageViewModel(OpenAlarmPopUpView, CloseAlarmPopUpView,
                    AlarmPopUpAlarmEdit);
                _alarmPopUpViewModel.Init();
                SystemMessagesToastMessageViewModel = new SystemMessageToastMessageViewModel(
                    OpenSystemMessagePopUpView, CloseSystemMessagePopUpView);
                SystemMessagesToastMessageViewModel.Init();
            }

            // Windows holds the secondary windows on screen. InvisibleWindows keeps closed or
            // hidden window view models so they can be revived with their layers and settings.
            Windows = new ObservableCollection<VmsWindowViewModel>();
            InvisibleWindows = new List<VmsWindowViewModel>();
            // The private setter is used here instead of SetConfigModeBranchID, so the
            // configuration tree and the labels are not touched during startup.
            ConfigModeBranchID = 0;
            // The listener is only created here. The IsDisplayAgentMode setter starts and stops
            // it, and Init(Configuration) sets that property.
            _displayAgentListener = new DisplayAgentListener(null, null);
            // The starting mode is assigned directly, not through SetDisplayMode, so no mode
            // change is announced and no layers are shown or hidden at this point.
            CurrentDisplayMode = DisplayMode.SURVEILLANCE;

            var joystickManager = JoystickManagerFactory.GetInstance();

            // Each subscription to a long-lived manager is removed before it is added. Calling
            // Init again therefore leaves exactly one subscription for each of these handlers.
            joystickManager.ButtonAction -= OnJoystickButtonAction;
            joystickManager.ButtonAction += OnJoystickButtonAction;

            // Plain assignment replaces any delegate set earlier. Dispose clears it by assigning
            // null.
            joystickManager.VirtualSequenceTriggered = _joystickButtonSequenceHandler.OnVirtualSequenceTriggered;

            var installationManager = InstallationManager.GetInstance();
            // The installation manager is a singleton and outlives this instance. Dispose removes
            // the alarm, connection, heavyweight event, profile and authorization handlers again.
            installationManager.AlarmManager.AlarmEvent -= AlarmManager_OnAlarmEvent;
            installationManager.ConnectionStateChanged -= OnConnectionStateChanged;
            installationManager.HeavyweightEventReceived -= OnHeavyweightEventReceived;
            installationManager.ProfileChanged -= OnProfileChanged;
            installationManager.AuthorizationChanged -= OnAuthorizationChanged;
            installationManager.PatrolManager.PatrolStarted -= PatrolManagerOnNewPatrolStarted;
            installationManager.PatrolManager.PatrolStopped -= PatrolManagerOnPatrolStopped;

            installationManager.PatrolManager.PatrolStopped += PatrolManagerOnPatrolStopped;
            installationManager.PatrolManager.PatrolStarted += PatrolManagerOnNewPatrolStarted;
            installationManager.AlarmManager.AlarmEvent += AlarmManager_OnAlarmEvent;
            installationManager.ConnectionStateChanged += OnConnectionStateChanged;
            installationManager.HeavyweightEventReceived += OnHeavyweightEventReceived;
            installationManager.ProfileChanged += OnProfileChanged;
            installationManager.AuthorizationChanged += OnAuthorizationChanged;
            // Read once at startup. After that, OnConnectionStateChanged refreshes it whenever a
            // connection reaches a settled state.
            IsFailoverModeActive = installationManager.IsFailoverStateActive;

            // Only writes log entries when a debugger process is found and SIP is enabled. Startup
            // continues either way.
            CheckForWinDebug();

            // LPR handling is turned on if any installation's license enables it.
            if (installationManager.GetInstallationIDs().Any(g => installationManager.GetInstallation(g).LicenseAgent.CurrentLicense.EnableLPRMode))
            {
                // LprAlarmHandlingAsync checks this flag before it offers any plate for entry or
                // renewal.
                _isLprEnabled = true;
            }

            PreloadGenericSourceFilter();

            // An alarm already active at startup is applied at once, so the layout matches it.
            TriggeredAlarm activeAlarm = AlarmManager.GetInstance().ActiveAlarm;
            if (activeAlarm != null)
            {
                // The arguments follow OnAlarmActivated's order: installation ID, then the
                // scenario ID (the alarm's AlarmID), then the event ID.
                OnAlarmActivated(activeAlarm.InstallationID, activeAlarm.AlarmID, activeAlarm.EventID);
            }

            // Each installation is given a chance to start SIP. After the first successful start
            // IsSipInitialized reports true, so the later CheckSip calls do nothing.
            foreach (Guid installationId in InstallationManager.GetInstance().GetInstallationIDs())
            {
                CheckSip(installationId);
            }
        }

        /// <summary>
        /// A patrol stop is passed to the patrol view only in surveillance mode. In any other mode
        /// the event is ignored here.
        /// </summary>
        private void PatrolManagerOnPatrolStopped(ClientPatrolStopped obj)
        {
            if (CurrentDisplayMode == DisplayMode.SURVEILLANCE)
            {
                MainWindow.Patrols.StopPatrol(obj.InstallationID, obj.CauseID);
            }
        }

        /// <summary>
        /// Patrols started during an alarm are queued rather than run.
        /// </summary>
        private void PatrolManagerOnNewPatrolStarted(ClientPatrolStarted obj)
        {
            // Outside surveillance mode a started patrol is neither run nor queued. It is simply
            // dropped.
            if (CurrentDisplayMode != DisplayMode.SURVEILLANCE)
            {
                return;
            }
            // The alarm manager's active alarm decides whether the patrol runs now or waits.
            if (AlarmManager.GetInstance().ActiveAlarm == null)
            {
                MainWindow.Patrols.StartPatrol(obj.InstallationID, obj.CauseID);
            }
            else
            {
                MainWindow.Patrols.WaitPatrol(obj.InstallationID, obj.CauseID);
            }
        }

        /// <summary>
        /// Unlike CheckSip, this ignores the command line switch and the installation settings, and
        /// asks for a non-lazy start. It still does nothing once SIP is initialized.
        /// </summary>
        public void EnsureSipIsInitialized()
        {
            if (!IsSipInitialized())
            {
                InitializeSip(lazy: false);
            }
        }

        /// <summary>
        /// SIP starts lazily, once, when any installation enables it and the command line allows
        /// it.
        /// </summary>
        private void CheckSip(Guid installationID)
        {
            if (IsSipEnabled(installationID) && !IsSipInitialized())
            {
                InitializeSip(lazy: true);
            }
        }

        /// <summary>
        /// The command line switch is checked first, so installation settings are never read while
        /// SIP is disabled globally. Missing installation settings or missing SIP settings both
        /// count as disabled.
        /// </summary>
        private bool IsSipEnabled(Guid installationID)
        {
            if (!CommandLineArguments.Current.EnableSip)
            {
                return false;
            }
            InstallationSettings installationSettings = ConfigurationManager.Conf.GetInstallationSettings(installationID);
            if (installationSettings == null)
            {
                return false;
            }
            SipSettings sipSettings = installationSettings.Sip;
            return sipSettings != null && sipSettings.Enabled == true;
        }

        /// <summary>
        /// The audio archive panel serves as the marker: SIP counts as initialized as soon as
        /// AudioArchiveControl has been assigned, whichever path assigned it.
        /// </summary>
        private bool IsSipInitialized()
        {
            return (AudioArchiveControl != null);
        }

        private void InitializeSip(bool lazy)
        {
            // Must run before the archive controller link below, which sets the grid manager only
            // when a controller already exists.
            AudioArchiveControl = ArchiveAudioPanel.GetInstance(lazy);
            if (ArchiveController != null)
            {
                AudioArchiveControl.GridObjectManager = ArchiveController.GetGridObjectManager();
            }
            // The phone view model is attached to MainWindow, so this requires Init(bool) to have
            // created the main window first.
            MainWindow.Phone = new SIP.PhoneViewModel(_buttonHelperInstance);
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ApplicationViewModel));
        /// <summary>
        /// Set by InitAudioOutDeadTimer when the push-to-talk shortcut fires. It is cleared by
        /// OnKeyPressUp once the shortcut is no longer held.
        /// </summary>
        private bool _pushToTalkActive = false;

        /// <summary>
        /// Many handlers reach the running instance through this static property rather than
        /// through this, for example the mode-change tasks and GetWindowViewModel. It must point to
        /// the active instance before those paths run.
        /// </summary>
        public static ApplicationViewModel ViewModel { get; set; }

        /// <summary>
        /// Created by Init(bool). Before that it is null, and most methods here dereference it
        /// without a check.
        /// </summary>
        public VmsMainWindowViewModel MainWindow { get; private set; }
        public ObservableCollection<VmsWindowViewModel> Windows { get; private set; }

        public List<VmsWindowViewModel> InvisibleWindows { get; private set; }

        public ExportDesignerHandling ExportDesignerHandling { get; }

        /// <summary>
        /// Derived from CurrentDisplayMode and raises no change notification of its own.
        /// ButtonAvailable uses it to block buttons while configuration mode is active.
        /// </summary>
        public bool ConfigMode
        {
            get { return CurrentDisplayMode == DisplayMode.CONFIGURATION; }
        }

        public ICommand ShowHelpCommand { get; private set; }

        /// <summary>
        /// The setter is private. Only Init and OnConnectionStateChanged copy the installation
        /// manager's failover state into it.
        /// </summary>
        public bool IsFailoverModeActive
        {
            get { return _isFailoverModeActiveProperty; }
            private set { Set("IsFailoverModeActive", ref _isFailoverModeActiveProperty, value); }
        }

        /// <summary>
        /// Reserved window index that AddWindow and Init map to the alarm window view model.
        /// </summary>
        public static int AlarmWindowIndex = 666;

        /// <summary>
        /// A public field, created with this instance and shared by anyone who reads it.
        /// </summary>
        public PreviewWindowHandling PreviewWindowHandling = new PreviewWindowHandling();

        /// <summary>
        /// Set by ShowLprMode from the installation chooser. AnnounceModeChangeEvent sends the LPR
        /// mode event to this installation only.
        /// </summary>
        Guid LPRModeInstallationID
        {
            get { return _lprModeInstallationIDProperty; }
            set { Set("LPRModeInstallationID", ref _lprModeInstallationIDProperty, value); }
        }
        /// <summary>
        /// Set by ShowReportMode from the installation chooser. It is the only target of the report
        /// mode announcement.
        /// </summary>
        Guid ReportModeInstallationID
        {
            get { return _reportModeInstallationIDProperty; }
            set { Set("ReportModeInstallationID", ref _reportModeInstallationIDProperty, value); }
        }
        /// <summary>
        /// Guid.Empty outside configuration mode, because HideOldModeDisplay resets it when that
        /// mode is left. Every branch lock method looks up the installation with this ID and
        /// returns early when none is found.
        /// </summary>
        public Guid ConfigModeInstallationID
        {
            get { return _configModeInstallationIDProperty; }
            set { Set("ConfigModeInstallationID", ref _configModeInstallationIDProperty, value); }
        }
        /// <summary>
        /// -1 means no branch is selected. Outside Init it should be changed through
        /// SetConfigModeBranchID, so that the configuration tree, the branch label and the type
        /// label follow the new value.
        /// </summary>
        public long ConfigModeBranchID
        {
            get { return _configModeBranchIDProperty; }
            private set { Set("ConfigModeBranchID", ref _configModeBranchIDProperty, value); }
        }

        /// <summary>
        /// Loaded from the configuration in Init(Configuration) and written back in
        /// UpdateConfiguration.
        /// </summary>
        public bool ShowHelpIcons
        {
            get { return _showHelpIconsProperty; }
            set { Set("ShowHelpIcons", ref _showHelpIconsProperty, value); }
        }
        /// <summary>
        /// Set returns true only when the value actually changes, so assigning the current value
        /// never starts or stops the agent. StartDisplayAgentMode and StopDisplayAgentMode assign
        /// the value again, but it is already in place, so the change handler is not re-entered.
        /// </summary>
        public bool IsDisplayAgentMode
        {
            get { return _isDisplayAgentModeProperty; }
            set
            {
                if (Set("IsDisplayAgentMode", ref _isDisplayAgentModeProperty, value))
                {
                    OnDisplayAgentModeChanged();
                }
            }
        }

        /// <summary>
        /// Same change-only rule as IsDisplayAgentMode. The flag also decides whether alarm actions
        /// and alarm tiles are routed to videowall displays instead of local windows.
        /// </summary>
        public bool IsVideowallDispatcherMode
        {
            get { return _isVideowallDispatcherModeProperty; }
            set
            {
                if (Set("IsVideowallDispatcherMode", ref _isVideowallDispatcherModeProperty, value))
                {
                    OnVideowallDispatcherModeChanged();
                }
            }
        }

        /// <summary>
        /// Saved in the configuration as an integer cast, and restored the same way in
        /// Init(Configuration).
        /// </summary>
        public ControlMode CurrentControlMode
        {
            get { return _currentControlModeProperty; }
            set { Set("CurrentControlMode", ref _currentControlModeProperty, value); }
        }

        public ControlALARMMode CurrentListControlMode
        {
            get { return _currentListControlModeProperty; }
            set { Set("CurrentListControlMode", ref _currentListControlModeProperty, value); }
        }

        /// <summary>
        /// An unknown or unset type name maps to NO_ADMIN_MODE.
        /// </summary>
        public AdminMode CurrentAdminMode
        {
            get
            {
                AdminMode mode;
                if (!_adminModeDictionary.TryGetValue(_configModeTypeName, out mode))
                {
                    return AdminMode.NO_ADMIN_MODE;
                }
                return mode;
            }
        }

        /// <summary>
        /// Assigning this property only raises a change notification. Hiding and showing layers,
        /// notifying the alarm manager and announcing the change happen only through
        /// SetDisplayMode, so switches should go through TryChangeMode.
        /// </summary>
        public DisplayMode CurrentDisplayMode
        {
            get { return _currentDisplayModeProperty; }
            set { Set("CurrentDisplayMode", ref _currentDisplayModeProperty, value); }
        }
        /// <summary>
        /// Saved in the configuration through StylingModeToInt and restored through
        /// IntToStylingMode.
        /// </summary>
        public StylingMode CurrentStylingMode
        {
            get { return _currentStylingModeProperty; }
            set { Set("CurrentStylingMode", ref _currentStylingModeProperty, value); }
        }
        /// <summary>
        /// Flattens every grid layer of every mode set in every window on screen, with the main
        /// window first. Invisible windows are not included. The Ctrl+Y handler uses the first
        /// layer in this order that has a selected object.
        /// </summary>
        public List<IGridLayerViewModel> GetAllOpenGridLayers()
        {
            List<IGridLayerViewModel> layerViewModels = new List<IGridLayerViewModel>();
            foreach (var window in AllWindows)
            {
                foreach (GridLayersViewModel gridLayersViewModel in window.GetGridLayersViewModels())
                {
                    layerViewModels.AddRange(gridLayersViewModel.GridLayerViewModels);
                }
            }
            return layerViewModels;
        }
        /// <summary>
        /// Same walk as GetAllOpenGridLayers, but for configuration layers. Windows in
        /// InvisibleWindows are skipped here too.
        /// </summary>
        public List<ConfigLayerViewModel> GetAllOpenConfigLayers()
        {
            var layerViewModels = new List<ConfigLayerViewModel>();
            foreach (var window in AllWindows)
            {
                layerViewModels.AddRange(window.GetConfigLayersViewModels());
            }

            return layerViewModels;
        }

        /// <summary>
        /// Mode availability flags belong to the UI thread, so callers from other threads are
        /// marshalled synchronously.
        /// </summary>
        private bool IsModeAvailable(DisplayMode newMode)
        {
            if (!DelegateUtils.CheckAccess())
            {
                // The call is synchronous, so a worker thread blocks until the UI thread has
                // answered.
                return (bool)DelegateUtils.Invoke(new Func<DisplayMode, bool>(IsModeAvailable), newMode);
            }
            // A mode without a case below, such as CLIENTCONFIGURATION, is reported as
            // unavailable.
            bool result = false;
            switch (newMode)
            {
                // Surveillance is always available, so switching back to it never fails at this
                // step.
                case DisplayMode.SURVEILLANCE:
                    result = true;
                    break;
                case DisplayMode.ARCHIVE:
                    result = MainWindow.ArchiveModeAvailable;
                    break;
                case DisplayMode.REPORT:
                    result = MainWindow.ReportModeAvailable;
                    break;
                case DisplayMode.CONFIGURATION:
                    result = MainWindow.ConfigModeAvailable;
                    break;
                case DisplayMode.LPR:
                    result = MainWindow.LPRModeAvailable;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns true at once when the mode is already active. Otherwise the order is: mode
        /// available, config layers released, then the comment. An empty or whitespace comment
        /// cancels the change when a comment is required.
        /// </summary>
        public bool TryChangeMode(DisplayMode newMode)
        {
            // When the requested mode is already active this returns true without any checks.
            // Callers such as AlarmPopUpAlarmEditCallback take true to mean the UI is now in that
            // mode.
            if (CurrentDisplayMode == newMode) return true;
            if (!IsModeAvailable(newMode)) return false;
            // CheckChangeMode may wait for configuration saves, which is one reason the keyboard
            // and joystick handlers start this method on a task.
            if (!CheckChangeMode()) return false;

            string userComment = string.Empty;
            // A new provider is built for every change. It decides per target mode whether the
            // user has to give a reason.
            ChangeModeCommentProvider commentProvider
                = new ChangeModeCommentProvider(InstallationManager.GetInstance(), _dispatcherWrapper,
                    new DefaultDialogService());
            if (commentProvider.IsUserCommentRequired(newMode))
            {
                userComment = commentProvider.GetCommentFromDialog(newMode);
                if (string.IsNullOrWhiteSpace(userComment)) return false;
            }

            // SetDisplayMode moves to the UI thread by itself, so this method can also run on a
            // worker task.
            DelegateUtils.SetWaitCursor();
            SetDisplayMode(newMode, userComment);
            DelegateUtils.ResetWaitCursor();
            return true;
        }
        
        /// <summary>
        /// Leaving configuration mode asks every config layer to exit. Item1 true means a layer
        /// vetoed the exit. The list is copied because Exit may remove the layer from the
        /// collection. Pending saves are then awaited synchronously before the mode changes.
        /// </summary>
        private bool CheckChangeMode()
        {
            if (CurrentDisplayMode == DisplayMode.CONFIGURATION)
            {
                // Every layer is asked to exit before anything is awaited, so the saves can run
                // side by side. If a later layer vetoes, false is returned at once and the saves
                // already started are not awaited.
                var asyncResults = new List<IAsyncResult>();
                foreach (var window in AllWindows)
                {
                    foreach (var configLayerViewModel in new List<ConfigLayerViewModel>(window.ConfigModeGridLayers.ConfigLayerViewModels))
                    {
                        Tuple<bool, IAsyncResult> result = configLayerViewModel.Exit();
                        if (result.Item1) return false;
                        var asyncResult = result.Item2;
                        if (asyncResult != null) asyncResults.Add(asyncResult);
                    }
                }
                // Results that have already completed are skipped. For the rest, the calling
                // thread blocks on each wait handle in turn.
                foreach (var asyncResult in asyncResults.Where(asyncResult => !asyncResult.IsCompleted))
                {
                    asyncResult.AsyncWaitHandle.WaitOne();
                }
            }

            return true;
        }

        /// <summary>
        /// Applies the same exit and wait rule before switching branches within configuration mode.
        /// </summary>
        private bool CheckChangeConfigBranch()
        {
            // Outside configuration mode there are no configuration layers to release, so branch
            // selection goes ahead.
            if (CurrentDisplayMode == DisplayMode.CONFIGURATION)
            {
                var asyncResults = new List<IAsyncResult>();
                foreach (var window in AllWindows)
                {
                    foreach (var configLayerViewModel in new List<ConfigLayerViewModel>(window.ConfigModeGridLayers.ConfigLayerViewModels))
                    {
                        Tuple<bool, IAsyncResult> result = configLayerViewModel.Exit();
                        if (result.Item1) return false;
                        var asyncResult = result.Item2;
                        if (asyncResult != null) asyncResults.Add(asyncResult);
                    }
                }
                foreach (var asyncResult in asyncResults.Where(asyncResult => !asyncResult.IsCompleted))
                {
                    asyncResult.AsyncWaitHandle.WaitOne();
                }
            }

            return true;
        }

        /// <summary>
        /// Clears only the bound result list of the LPR view. The stored results are not touched
        /// here.
        /// </summary>
        public void DeleteLprResult()
        {
            MainWindow.LprViewModel.LprResultViewModel.EventResultsBinding.Clear();
        }

        /// <summary>
        /// CurrentDisplayMode is set before the old mode is hidden and the new one is shown, so
        /// handlers raised during the switch already see the new mode.
        /// </summary>
        public void SetDisplayMode(DisplayMode newDisplayMode, string userComment)
        {
            if (!DelegateUtils.CheckAccess())
            {
                // The invoke is synchronous, so the caller returns only after the whole switch has
                // finished on the UI thread.
                DelegateUtils.Invoke(new Action<DisplayMode, string>(SetDisplayMode), newDisplayMode, userComment);
                return;
            }
            // The old mode is captured before it is overwritten, because both HideOldModeDisplay
            // and the announcement at the end need it.
            DisplayMode oldDisplayMode = CurrentDisplayMode;
            CurrentDisplayMode = newDisplayMode;
            // The alarm manager singleton is handed to the show methods, and each of them checks
            // it for null before telling it about the new mode.
            AlarmManager alarmMgr = AlarmManager.GetInstance();
            HideOldModeDisplay(oldDisplayMode);

            if (newDisplayMode == DisplayMode.REPORT)
            {
                ShowReportMode(alarmMgr);
            }

            if (newDisplayMode == DisplayMode.CONFIGURATION)
            {
                Predicate<Guid> isConfigurationModeAvailable = IsConfigurationModeAvailable;
                // The chooser offers only installations that pass the predicate. Guid.Empty is
                // what comes back when the user cancels.
                var id = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, isConfigurationModeAvailable);
                // An empty ID means the user cancelled the installation choice. The previous mode
                // is restored through TryChangeMode, which skips the config exit checks because
                // the current mode is already CONFIGURATION.
                if (id.Equals(Guid.Empty))
                {
                    TryChangeMode(oldDisplayMode);
                    // Returning here skips the announcement at the end of this call. The nested
                    // mode change makes its own announcement.
                    return;
                }

                ConfigModeInstallationID = id;
                // Rebuilds the branch tree for the chosen installation. It has to run before the
                // lookups below, which read MainWindow.Branches.Roots.
                MainWindow.Branches.Init();

                // The same installation as last time reselects the last branch. A different one
                // resets to the camera view and the first root.
                if (id != _lastConfigModeInstallationID)
                {
                    // Clears the selection first, so the default branch is selected from a clean
                    // state. Example: after the last session used installation A, choosing
                    // installation B lands here and selects B's first root.
                    SetConfigModeBranchID(-1);
                    MainWindow.ConfigurationTree.SetEntityTypes(EntityTypeLists.Video);
                    // The type name also sets CurrentAdminMode, which is looked up from this
                    // localized text.
                    SetConfigModeTypeName(Resource1.ControlAdministrationCameras);
                    SelectDefaultBranchNodeOrShowInformation();
                }
                else
                {
                    EntityTreeNodeViewModel lastConfigNode = GetLastConfigNode();
                    if (lastConfigNode == null)
                    {
                        SetConfigModeBranchID(-1);
                        SelectDefaultBranchNodeOrShowInformation();
                    }
                    else
                    {
                        SelectBranchNodeOrShowInformation(lastConfigNode);
                    }
                }

                // The alarm manager is told about configuration mode only after the branch has
                // been selected.
                if (alarmMgr != null)
                {
                    alarmMgr.StartConfiguration();
                }
                // The export and report menu is visible only in configuration mode.
                // HideOldModeDisplay hides it again when the mode is left.
                MainWindow.ShowExportReportMenu = true;
            }

            if (newDisplayMode == DisplayMode.ARCHIVE)
            {
                ShowArchiveMode(alarmMgr);
            }

            if (newDisplayMode == DisplayMode.SURVEILLANCE)
            {
                ShowSurveillanceMode(alarmMgr);
            }

            if (newDisplayMode == DisplayMode.LPR)
            {
                ShowLprMode();
            }

            // Runs last, after the new mode's layers are shown, so that windows receive their mode
            // only once their content is in place.
            AnnounceModeChangeEvent(newDisplayMode, oldDisplayMode, userComment);
        }

        private EntityTreeNodeViewModel GetLastConfigNode()
        {
            // Only the direct child nodes of each root are searched, not the roots themselves and
            // not deeper levels. Null is returned when the saved branch is no longer among them.
            return MainWindow.Branches.Roots.SelectMany((root) => root.Nodes).FirstOrDefault((node) => node.ID == _lastConfigModeBranchID);
        }

        private void ShowReportMode(AlarmManager alarmMgr)
        {
            Predicate<Guid> isReportModeAvailable = IsReportModeAvailable;

            // An exception from the chooser or the report view is logged and swallowed. The
            // display mode stays REPORT even if setup fails.
            try
            {
                Guid id = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, isReportModeAvailable);
                ReportModeInstallationID = id;
                MainWindow.ReportMode.SetInstallationID(id);
                // Every entry into report mode resets the query range to one day.
                MainWindow.ReportMode.SetSelectedTimeToOneDay();

                if (alarmMgr != null)
                {
                    alarmMgr.StartReport();
                }
            }
            catch (Exception e)
            {
                Log.Error("SetDisplayMode", "Exception: " + e);
            }
        }

        private void SelectDefaultBranchNodeOrShowInformation()
        {
            // With no roots at all, the selection method receives null and does nothing.
            SelectBranchNodeOrShowInformation(MainWindow.Branches.Roots.FirstOrDefault());
        }

        private void SelectBranchNodeOrShowInformation(EntityTreeNodeViewModel entityTreeNodeViewModel)
        {
            // Used when entering configuration mode. Unlike SelectBranch, it never offers to take
            // over a foreign lock. It only tells the user who holds it.
            if (entityTreeNodeViewModel == null) return;

            bool lockAquired;
            SelectBranchWhenNotLocked(entityTreeNodeViewModel.ID, out lockAquired);
            // When the lock cannot be taken, ConfigModeBranchID keeps its earlier value, which is
            // -1 on the entry paths.
            if (!lockAquired)
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(ConfigModeInstallationID);
                if (installation == null) return;
                string lockName, lockDate, lockHost;
                installation.EntityAgent.GetBranchLockName(entityTreeNodeViewModel.ID, out lockName, out lockDate, out lockHost);

                // The message names the branch and the user who holds its lock.
                var message = string.Format(Resource1.ConfigurationBranchLockedMessage,
                    entityTreeNodeViewModel.EntityModel.Name, lockName);

                VmsDialogs.ShowInfo(message, string.Empty);
            }
        }

        private void ShowLprMode()
        {
            // The lambda only forwards to IsLprModeAvailable, so the chooser filters installations
            // by core service and LPR license.
            Predicate<Guid> isLPRModeAvailable = (installationID1) => IsLprModeAvailable(installationID1);

            LPRModeInstallationID = InstallationChoice.InstallationID(VmsDialogs.OwnerWindow, isLPRModeAvailable);

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(LPRModeInstallationID);
            // The recognition agent and the LPR view are set up only for an installation that has
            // a recognition agent. The layers below are shown either way.
            if (installation != null && installation.RecognitionAgent != null)
            {
                installation.RecognitionAgent.InitForClientLprMode(installation.EntityAgent);
                MainWindow.LprViewModel.Init(LPRModeInstallationID);
            }

            MainWindow.LPRModeGridLayers.SelectedLayerShow();
            // Windows marked StayInLiveMode keep their surveillance layers, the same rule used by
            // the surveillance and archive show methods.
            foreach (VmsWindowViewModel window in Windows)
            {
                if (!window.StayInLiveMode)
                {
                    window.LPRModeGridLayers.SelectedLayerShow();
                }
            }
        }

        private static bool IsLprModeAvailable(Guid installationID1)
        {
            InstallationFacade installation1 = InstallationManager.GetInstance().GetInstallation(installationID1);
            // The LPR mode needs both a reachable core service and a current license that enables
            // it. A missing license counts as no.
            bool result1 = installation1.IsMainCoreServiceAvailable;
            SolneDor.BusinessLogic.License.License license1 = installation1.LicenseAgent.CurrentLicense;
            return result1 && license1 != null && license1.EnableLPRMode;
        }

        private void ShowSurveillanceMode(AlarmManager alarmMgr)
        {
            if (alarmMgr != null)
            {
                // The alarm manager is told about live mode before any layer is shown.
                alarmMgr.StartLive();
            }
            MainWindow.SurveillenceModeGridLayers.SelectedLayerShow();
            foreach (VmsWindowViewModel window in Windows)
            {
                if (!window.StayInLiveMode)
                {
                    window.SurveillenceModeGridLayers.SelectedLayerShow();
                }
            }
        }

        private void ShowArchiveMode(AlarmManager alarmMgr)
        {
            if (alarmMgr != null)
            {
                alarmMgr.StartArchive();
            }
            // The main window's selected archive layer is shown first, then the selected layer of
            // each window that follows the mode.
            MainWindow.ArchiveModeGridLayers.SelectedLayerShow();
            foreach (VmsWindowViewModel window in Windows)
            {
                if (!window.StayInLiveMode)
                {
                    window.ArchiveModeGridLayers.SelectedLayerShow();
                }
            }

            // Runs after every window has shown its archive layer.
            MainWindow.OnArchiveDisplayed();
        }

        private void HideOldModeDisplay(DisplayMode oldDisplayMode)
        {
            // Report mode has no case here, so leaving it hides nothing in this method.
            switch (oldDisplayMode)
            {
                case DisplayMode.SURVEILLANCE:
                    // The main window's layers are hidden first, then those of every window that
                    // does not stay in live mode.
                    MainWindow.SurveillenceModeGridLayers.HideAllLayer();
                    HideSurveillanceLayers();
                    break;
                case DisplayMode.ARCHIVE:
                    MainWindow.ArchiveModeGridLayers.HideAllLayer();
                    HideArchiveLayers();
                    break;
                case DisplayMode.LPR:
                    MainWindow.LPRModeGridLayers.HideAllLayer();
                    HideLprLayers();
                    break;
                case DisplayMode.CONFIGURATION:
                    // The installation and branch are stored before the lock is released and
                    // cleared, so re-entering configuration mode can reselect them.
                    _lastConfigModeInstallationID = ConfigModeInstallationID;
                    _lastConfigModeBranchID = ConfigModeBranchID;
                    // ReleaseBranchLock reads ConfigModeInstallationID and ConfigModeBranchID, so
                    // it must run before either one is reset.
                    ReleaseBranchLock();
                    ConfigModeInstallationID = Guid.Empty;
                    SetConfigModeBranchID(-1);
                    MainWindow.ShowExportReportMenu = false;
                    // The selection is cleared and the change is fired, so any view bound to the
                    // branch tree drops the old branch.
                    MainWindow.Branches.SelectedEntry = null;
                    MainWindow.Branches.FireSelectedEntryChanged();
                    // There is no null check, so the hosting view must have assigned
                    // CloseDeviceFinderView before configuration mode is ever left.
                    CloseDeviceFinderView.Invoke();
                    break;
            }
        }

        private void HideLprLayers()
        {
            // Mirrors ShowLprMode: windows marked StayInLiveMode are skipped.
            foreach (VmsWindowViewModel window in Windows)
            {
                if (!window.StayInLiveMode)
                {
                    window.LPRModeGridLayers.HideAllLayer();
                }
            }
        }

        private void HideArchiveLayers()
        {
            // Mirrors ShowArchiveMode: windows marked StayInLiveMode are skipped.
            foreach (VmsWindowViewModel window in Windows)
            {
                if (!window.StayInLiveMode)
                {
                    window.ArchiveModeGridLayers.HideAllLayer();
                }
            }
        }

        private void HideSurveillanceLayers()
        {
            // Mirrors ShowSurveillanceMode: windows marked StayInLiveMode are skipped.
            foreach (VmsWindowViewModel window in Windows)
            {
                if (!window.StayInLiveMode)
                {
                    window.SurveillenceModeGridLayers.HideAllLayer();
                }
            }
        }

        /// <summary>
        /// Configuration requires the core service and a matching installation version. The user
        /// must be an admin or hold at least one admin right.
        /// </summary>
        private static bool IsConfigurationModeAvailable(Guid installationID1)
        {
            InstallationFacade installation1 = InstallationManager.GetInstance().GetInstallation(installationID1);
            bool result1 = installation1.IsMainCoreServiceAvailable;
            bool admin1 = installation1.AuthAgent.CurrentUserIsAdmin;
            // Only rights valid for the current user are checked against the list of admin right
            // types.
            List<SolneDor.BusinessLogic.HeavyweightEntities.Right> rightsForCurrentUser1 = installation1.AuthAgent.GetAllValidRightsForCurrentUser();
            List<RightType> availableAdminRights1 = RightTypeExtensions.AdminRights;
            return result1 && !installation1.InstallationIsNewerThanClient &&
                   !installation1.InstallationIsOlderThanClient &&
                   (admin1 ||
                    rightsForCurrentUser1.Exists(
                        r => availableAdminRights1.Contains(r.Type)));
        }

        /// <summary>
        /// A user in branch 0 also qualifies through the VIEW_REPORT right on any archive branch.
        /// </summary>
        private static bool IsReportModeAvailable(Guid installationID1)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID1);
            // The user's branch is read from the user entity itself, which the entity agent looks
            // up by the current user ID.
            long userBranchId = installation.EntityAgent.GetLightweightEntity(installation.AuthAgent.CurrentUserID).GetBranchID();

            // The first check needs both a reachable core service and the report right in the
            // user's own branch.
            bool result = installation.IsMainCoreServiceAvailable &&
                   RightsCheck.CurrentUserHasRight(installationID1, userBranchId, RightType.VIEW_REPORT);
            if (userBranchId == 0)
            {
                foreach (var branch in installation.EntityAgent.GetLightweightEntitiesByType(EntityType.BRANCH_ARCHIVE))
                {
                    result = result || RightsCheck.CurrentUserHasRight(installationID1, branch.ID, RightType.VIEW_REPORT);
                }
            }
            return result;
        }

        /// <summary>
        /// Live and archive modes are announced to every installation. The other modes go only to
        /// the installation chosen for them. CLIENTCONFIGURATION uses the first installation ID.
        /// </summary>
        private void AnnounceModeChangeEvent(DisplayMode newMode, DisplayMode oldMode, string userComment)
        {
            // Each installation in the list gets its own event object, built from that
            // installation's next ID, core service ID and current user.
            var ids = new List<Guid>();

            switch (newMode)
            {
                case DisplayMode.SURVEILLANCE:
                case DisplayMode.ARCHIVE:
                    ids.AddRange(InstallationManager.GetInstance().GetInstallationIDs());
                    break;
                case DisplayMode.REPORT:
                    ids.Add(ReportModeInstallationID);
                    break;
                case DisplayMode.CONFIGURATION:
                    ids.Add(ConfigModeInstallationID);
                    break;
                case DisplayMode.CLIENTCONFIGURATION:
                    // Indexing the first element requires at least one installation. The client
                    // configuration event goes to that installation only.
                    ids.Add(InstallationManager.GetInstance().GetInstallationIDs()[0]);
                    break;
                case DisplayMode.LPR:
                    ids.Add(LPRModeInstallationID);
                    break;
                // Any other mode announces nothing to the installations, but the windows below
                // still receive the new mode.
                default:
                    break;
            }

            foreach (var id in ids)
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(id);
                if (installation != null)
                {
                    var statusChanged = new ClientModeChanged(installation.EntityAgent.NextId,
                                                              installation.EntityAgent.CoreServiceID,
                                                              installation.AuthAgent.CurrentUserID,
                                                              DateTime.Now)
                        {
                            InstallationID = id,
                            ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName,
                            UserComment = userComment,
                            ModeFrom = oldMode,
                            ModeTo = newMode
                        };

                    installation.EventAgent.Announce(statusChanged);
                }
                else
                {
                    // A missing installation is only logged. No retry is made.
                    Log.Info("AnnounceModeChangeEvent", "Cannot send ClientModeChangedArgs.");
                }
            }
            // Every window on screen gets the new mode, including those marked StayInLiveMode.
            // Invisible windows get the current mode when AddWindow() or GetWindowViewModel
            // revives them.
            foreach (VmsWindowViewModel window in Windows)
            {
                window.SetCurrentDisplayMode(newMode);
            }

            MainWindow.SetCurrentDisplayMode(newMode);
        }

        /// <summary>
        /// These view callbacks are assigned from outside. Of them, this class only invokes
        /// CloseDeviceFinderView.
        /// </summary>
        public Action<long, HardwareCategory> ShowNewHardwareView { get; set; }
        public Func<Alarm, Alarm> ShowNewAlarmWizardView { get; set; }

        public Action<long> ShowDeviceFinderView { get; set; }

        /// <summary>
        /// The getter is private, so outside code can set this callback but never read it.
        /// </summary>
        public Action CloseDeviceFinderView { private get; set; }
        public Func<Alarm, CopyAlarmInfo> ShowCopyAlarmWizardView { get; set; }
        public Func<CopyAlarmInfo, List<string>> ShowCopyAlarmWizardWaitView { get; set; }
        public Action<List<string>> ShowCopyAlarmWizardReportView { get; set; }
        public Action<VideoServerEntity, string> ShowCopyHardwareWizardView { get; set; }
        public Func<DeviceEntity, string, Error> CopyDevice { get; set; }

        public Func<LightweightEntity, ConfigLayerViewModel> GetConfigLayerViewModel { get; set; }

        /// <summary>
        /// InitializeSip reads this to give the audio panel the archive controller's grid object
        /// manager, but only if a controller is already set.
        /// </summary>
        public IArchiveController ArchiveController { get; set; }

        public IArchiveController LPRController { get; set; }

        /// <summary>
        /// Set once in the constructor. It decides whether toast popups are created and whether the
        /// singletons get a dispatcher.
        /// </summary>
        private bool IsService { get; set; }

        /// <summary>
        /// Kept from Init(bool) so that Init(Configuration) can keep the display agent off in
        /// offline mode.
        /// </summary>
        private bool _offlineMode;
        /// <summary>
        /// A non-null value marks SIP as initialized, as read by IsSipInitialized.
        /// </summary>
        public ArchiveAudioPanel AudioArchiveControl;
        /// <summary>
        /// Written when configuration mode is left and compared when it is entered again, so that
        /// the same installation reselects its last branch.
        /// </summary>
        private Guid _lastConfigModeInstallationID = Guid.Empty;
        /// <summary>
        /// -1 means no branch had been selected when configuration mode was last left.
        /// </summary>
        private long _lastConfigModeBranchID = -1;
        private bool _isFailoverModeActiveProperty;

        /// <summary>
        /// The keys are localized resource texts, so SetConfigModeTypeName must receive exactly one
        /// of these texts for an admin mode to be found. If two resources share the same text, the
        /// initializer throws ArgumentException when the instance is created.
        /// </summary>
        readonly Dictionary<string, AdminMode> _adminModeDictionary = new Dictionary<string, AdminMode>
        {
            {Resource1.ControlAdministrationCameras, AdminMode.ADMIN_CAMERA},
            {Resource1.ControlAdministrationHardware, AdminMode.ADMIN_HARDWARE},
            {Resource1.ControlAdministrationUsers, AdminMode.ADMIN_USER},
            {Resource1.ControlAdministrationGroups, AdminMode.ADMIN_GROUP},
            {Resource1.ControlAdministrationProfiles, AdminMode.ADMIN_PROFILE},
            {Resource1.ControlAdministrationTimeranges, AdminMode.ADMIN_TIMERANGE},
            {Resource1.ControlAdministrationCompanyCalendars, AdminMode.ADMIN_CALENDAR},
            {Resource1.ControlAdministrationAlarms, AdminMode.ADMIN_ALARM},
            {Resource1.ControlAdministrationLayers, AdminMode.ADMIN_LAYER},
            {Resource1.ControlAdministrationMaps, AdminMode.ADMIN_MAP},
            {Resource1.ControlAdministrationButtons, AdminMode.ADMIN_BUTTON},
            {Resource1.ControlAdministrationWebpages, AdminMode.ADMIN_WEBPAGE},
            {Resource1.ControlAdministrationPatrols, AdminMode.ADMIN_PATROL},
            {Resource1.ControlAdministrationSequences, AdminMode.ADMIN_SEQUENCE},
            {Resource1.ControlAdministrationVideowalls, AdminMode.ADMIN_VIDEOWALL},
            {Resource1.ControlAdministrationLicensePlateGroups, AdminMode.ADMIN_LICENSE_PLATE_GROUP},
            {Resource1.ControlAdministrationServers, AdminMode.ADMIN_SERVER},
            {Resource1.ControlAdministrationSystem, AdminMode.ADMIN_SYSTEM},
            {Resource1.ControlAdministrationEventInterfaces, AdminMode.ADMIN_EVENTINTERFACE},
        };

        /// <summary>
        /// Holds the event ID of the tracked alarm, and -1 when none is tracked. OnAlarmActivated
        /// and OnAlarmDeactivated use it as their guard.
        /// </summary>
        private long _activeAlarmID = -1;
        /// <summary>
        /// The scenario of the tracked alarm. The alarm window callbacks pass it back to
        /// OnAlarmDeactivated when the manager no longer has an active alarm.
        /// </summary>
        private long _activeAlarmScenarioID = -1;
        /// <summary>
        /// All layer lookups during alarm restore use this installation. It is cleared only at the
        /// very end of OnAlarmDeactivated.
        /// </summary>
        private Guid _activeAlarmInstallationID = Guid.Empty;
        /// <summary>
        /// Maps a window index to the ID of the layer the alarm took out of that window.
        /// OnAlarmDeactivated moves the layer back into that window.
        /// </summary>
        private readonly Dictionary<int, long> _gridLayerViewModelsMoved = new Dictionary<int, long>();
        /// <summary>
        /// Maps a videowall display module ID to the layer it showed before the alarm. Deactivation
        /// sends these layers back to their walls.
        /// </summary>
        private readonly Dictionary<long, GridLayerEntity> _videowallGridLayerEntitysBeforeAlarm = new Dictionary<long, GridLayerEntity>(); 
        /// <summary>
        /// Maps a window index to its fullscreen flag from before the alarm, and only for windows
        /// whose fullscreen flag the alarm set.
        /// </summary>
        private readonly Dictionary<int, bool> _fullScreenStates = new Dictionary<int, bool>(); 
        /// <summary>
        /// Indices of windows that the alarm created or revived. Deactivation closes them again.
        /// </summary>
        private readonly List<int> _windowsOpened = new List<int>();
        /// <summary>
        /// IDs of layers built for the alarm. These are removed and disposed on deactivation, while
        /// reused layers are moved back instead.
        /// </summary>
        private readonly List<long> _layersOpened = new List<long>();
        /// <summary>
        /// Maps a window index to the layer that was in front before the alarm. Deactivation brings
        /// it to the front again if the window still holds it.
        /// </summary>
        private readonly Dictionary<int, EntityIdentifier> _visibleLayers = new Dictionary<int, EntityIdentifier>();
        private readonly HelpHandling _helpHandler = new HelpHandling();

        private Guid _lprModeInstallationIDProperty;
        private Guid _reportModeInstallationIDProperty;
        private Guid _configModeInstallationIDProperty;
        private long _configModeBranchIDProperty;
        private bool _showHelpIconsProperty;
        private readonly IDispatcherWrapper _dispatcherWrapper;
        private DisplayAgentListener _displayAgentListener;
        private bool _isDisplayAgentModeProperty;
        private bool _isVideowallDispatcherModeProperty;
        private ControlMode _currentControlModeProperty;
        private ControlALARMMode _currentListControlModeProperty;
        private DisplayMode _currentDisplayModeProperty;
        private StylingMode _currentStylingModeProperty;
        private readonly IButtonHelper _buttonHelperInstance;
        private readonly GridLayerHandling _gridLayerHandler;
        private readonly JoystickButtonSequenceHandler _joystickButtonSequenceHandler;
        private AlarmPopup _systemMessagePopUpView;
        public SystemMessageToastMessageViewModel SystemMessagesToastMessageViewModel;
        private AlarmPopup _alarmPopUpView;
        private AlarmToastMessageViewModel _alarmPopUpViewModel;
        private AlarmUserInteractionViewModel _alarmWindowModel;
        private AlarmUserInteractionView _alarmWindow;
        /// <summary>
        /// Created in Init(Configuration). Until then it is null, which is why OnProfileChanged
        /// calls it through the null-conditional operator.
        /// </summary>
        private VmsMainWindowViewModelPropertiesUpdateHandler _mainWindowUpdateHandler;

        private void OnSystemEventsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private bool _isLprEnabled;
        /// <summary>
        /// Set after the first LPR trigger has built the edit dialog view model, so the view model
        /// is never built twice.
        /// </summary>
        private bool _isLprEditDialogInitialized;
        private LPRMasterDataEditItemWindowViewModel _lprEditDialogViewModel;
        private LPRMasterDataEditItemWindow _lprEditDialogView;
        /// <summary>
        /// Set by SetConfigModeTypeName. It drives both the type label and CurrentAdminMode.
        /// </summary>
        private string _configModeTypeName;

        public static bool IsWinDebugRunning()
        {
            // Process.GetProcessesByName matches the process name without its extension on the
            // local machine. Any match counts.
            Process[] processes = Process.GetProcessesByName("windbg");
            return (processes.Length > 0);
        }

        private void CheckForWinDebug()
        {
            // Checked only when SIP is enabled on the command line. The result is only logged and
            // startup continues.
            if (CommandLineArguments.Current.EnableSip && IsWinDebugRunning())
            {
                Log.Error("CheckForWinDebug", "WinDebug is running. VoipSDK will exit the application.");
                Log.Error("CheckForWinDebug", "Either close WinDebug or use the nosip command line argument.");
            }
        }

        private void OnAuthorizationChanged(Guid installationID)
        {
            // The handler moves to the UI thread before touching any window or layer.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid>(OnAuthorizationChanged), installationID);
                return;
            }
            // The installation ID is not used for filtering: rights are rechecked in every window,
            // and profile layers are shown again for every installation.
            if (ProductInfo.CurrentProduct == Product.SOLNEDOR_CLIENT)
            {
                // Removal runs first, so layers the user has lost rights to are gone before the
                // profile layers are shown again.
                CheckRightsAndRemoveLayers();
                foreach (Guid guid in InstallationManager.GetInstance().GetInstallationIDs())
                {
                    AddGridLayers(guid);
                }
            }
        }

        /// <summary>
        /// Both profile arguments are ignored. The ShowGridLayer overloads call this with null to
        /// recheck locking after every layer they show.
        /// </summary>
        private void OnProfileChanged(Profile arg1, Profile arg2)
        {
            CheckForUserInterfaceLocking();
            _mainWindowUpdateHandler?.Update();
        }

        private void CheckForUserInterfaceLocking()
        {
            // The main window comes in through AllWindows, and hidden windows are checked too, so
            // they are already correct when they are revived.
            AllWindows.ForEach(i => i.CheckForUserInterfaceLocking());
            InvisibleWindows.ForEach(i => i.CheckForUserInterfaceLocking());
        }

        private void CheckForLayerLocking()
        {
            AllWindows.ForEach(i => i.CheckForLayerLocking());
            InvisibleWindows.ForEach(i => i.CheckForLayerLocking());
        }

        /// <summary>
        /// Unsubscribes from the singleton managers so they no longer hold this instance, and frees
        /// any branch lock this user holds.
        /// </summary>
        public void Dispose()
        {
            // The LPR edit window is closed before anything else, and the field is cleared so
            // nothing reaches a closed window.
            _lprEditDialogView?.Close();
            _lprEditDialogView = null;

            // The listener may be null if Init never ran, hence the null-conditional call.
            _displayAgentListener?.Dispose();
            // ReleaseBranchLock uses ConfigModeInstallationID. Outside configuration mode that ID
            // is Guid.Empty, no installation is found, and the call does nothing.
            ReleaseBranchLock();
            MainWindow?.Dispose();

            var installationManager = InstallationManager.GetInstance();
            installationManager.AlarmManager.AlarmEvent -= AlarmManager_OnAlarmEvent;
            installationManager.ConnectionStateChanged -= OnConnectionStateChanged;
            installationManager.HeavyweightEventReceived -= OnHeavyweightEventReceived;
            installationManager.ProfileChanged -= OnProfileChanged;
            installationManager.AuthorizationChanged -= OnAuthorizationChanged;

            var joystickManager = JoystickManagerFactory.GetInstance();

            if (joystickManager != null)
            {
                ClearJoystickListener();
                // Only the concrete PTZ manager type has a joystick handler to clear. Any other
                // implementation is left alone.
                var joystickHandler = PTZManagerFactory.GetInstance() as PTZManagerImpl;
                if (joystickHandler != null)
                {
                    joystickHandler.ClearJoystickHandler();
                }

                JoystickManagerFactory.GetInstance().ButtonAction -= OnJoystickButtonAction;
                // Matches the assignment in Init, so the joystick manager no longer calls into the
                // sequence handler.
                JoystickManagerFactory.GetInstance().VirtualSequenceTriggered = null;

                joystickManager.Dispose();
                GC.Collect();
            }

            // Same teardown as in OnAudioDeadTimerExecution: stop, unhook, dispose, then null the
            // field.
            if (_audioOutDeadTimer != null)
            {
                _audioOutDeadTimer.Stop();
                _audioOutDeadTimer.Elapsed -= OnAudioDeadTimerExecution;
                _audioOutDeadTimer.Dispose();
                _audioOutDeadTimer = null;
            }

            // The toast view models exist only in the interactive client. In the service they are
            // null.
            _alarmPopUpViewModel?.Dispose();

            SystemMessagesToastMessageViewModel?.Dispose();
            UpdateAndPatchTracker.Stop();
        }

        /// <summary>
        /// Only one popup exists at a time. Opening again while it is shown does nothing.
        /// </summary>
        private void OpenAlarmPopUpView()
        {
            try
            {
                // The popup window is created and shown only when none is open at the moment.
                if (_alarmPopUpView != null) return;
                _alarmPopUpView = new AlarmPopup { DataContext = _alarmPopUpViewModel };
                _alarmPopUpView.UpdateLayout();
                _alarmPopUpView.WindowStartupLocation = WindowStartupLocation.Manual;
                _alarmPopUpView.Topmost = true;
                _alarmPopUpView.Show();
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so a failing popup does not interrupt
                // the toast view model that asked for it.
                Log.Info("OpenAlarmPopUpView", "Exception: " + e);
            }
        }

        private void CloseAlarmPopUpView()
        {
            // The field is cleared after closing, so the next open builds a new window.
            _alarmPopUpView?.Close();
            _alarmPopUpView = null;
        }

        private void OpenSystemMessagePopUpView()
        {
            // Same single-instance rule as the alarm popup, but without exception handling. It
            // reuses the AlarmPopup window type with the system message view model as data
            // context.
            if (_systemMessagePopUpView != null) return;
            _systemMessagePopUpView = new AlarmPopup { DataContext = SystemMessagesToastMessageViewModel };
            _systemMessagePopUpView.UpdateLayout();
            _systemMessagePopUpView.WindowStartupLocation = WindowStartupLocation.Manual;
            _systemMessagePopUpView.Topmost = true;
            _systemMessagePopUpView.Show();
        }

        private void CloseSystemMessagePopUpView()
        {
            _systemMessagePopUpView?.Close();
            _systemMessagePopUpView = null;
        }

        /// <summary>
        /// TryChangeMode can block on config layer saves and dialogs, so it runs on a task. The
        /// callback then returns to the UI thread.
        /// </summary>
        private void AlarmPopUpAlarmEdit(TriggeredAlarm alarm)
        {
            // The task calls through the static ViewModel rather than this instance, and always
            // targets surveillance mode.
            Task<bool> task = new Task<bool>(() => ViewModel.TryChangeMode(DisplayMode.SURVEILLANCE));
            // The continuation runs whether the task succeeded or faulted. The callback sorts out
            // the two cases.
            task.ContinueWith(t => AlarmPopUpAlarmEditCallback(t, alarm));
            task.Start();
        }

        private void AlarmPopUpAlarmEditCallback(Task<bool> task, TriggeredAlarm alarm)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Task<bool>, TriggeredAlarm>(AlarmPopUpAlarmEditCallback), task, alarm);
                return;
            }

            // A faulted or refused mode change leaves the alarm untouched. Reading Result on a
            // faulted task would throw.
            if (task.Exception != null) return;
            if (!task.Result) return;

            // The alarm manager is told that the user took the alarm from the popup. Any error is
            // shown and stops here.
            Error returnCode = AlarmManager.GetInstance().AlarmActivated((ITriggeredAlarm)alarm);
            if (returnCode != Error.OK)
            {
                VmsDialogs.ShowError(string.Empty, null, returnCode);
                return;
            }

            // Any interaction window still open is replaced by the window for this alarm.
            if (_alarmWindow != null)
            {
                if (_alarmWindow != null) _alarmWindow.Close();
                _alarmWindow = null;
                _alarmWindowModel = null;
            }

            // A low priority alarm is activated without an interaction window.
            if (alarm.Alarm.IsLowPriorityAlarm) return;

            // Same construction as in ShowAlarmWindow. The three callbacks send confirm, defer and
            // reject to the matching handlers below.
            _alarmWindowModel = new AlarmUserInteractionViewModel(alarm);
            _alarmWindow = new AlarmUserInteractionView
            {
                DataContext = _alarmWindowModel
            };
            _alarmWindowModel.ConfirmAlarmCallback = AlarmWindowModel_ConfirmAlarmEvent;
            _alarmWindowModel.DeferAlarmCallback = AlarmWindowModel_DeferAlarmEvent;
            _alarmWindowModel.RejectAlarmCallback = AlarmWindowModel_RejectAlarmEvent;
            _alarmWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            _alarmWindow.Topmost = true;
            _alarmWindow.Show();
        }

        private void OnAlarmCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions restore the window, only when the configuration asks for it, and only
            // from the minimized state.
            if (e.Action == NotifyCollectionChangedAction.Add && ConfigurationManager.Conf.RestoreClientOnAlarm)
            {
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
            }
            // The alarm window is refreshed on every kind of collection change, including
            // removals.
            UpdateAlarmWindow();
        }

        private void UpdateAlarmWindow()
        {
            // The alarm window view model may be visible or hidden, since FindAlarmWindowViewModel
            // searches both lists. The list passed to it is a copy of the main alarm list.
            VmsAlarmWindowViewModel alarmWindowViewModel = FindAlarmWindowViewModel();
            if (alarmWindowViewModel != null)
            {
                alarmWindowViewModel.UpdateAlarmCameras(new ObservableCollection<AlarmViewModel>(MainWindow.AlarmList.Elements));
            }
        }

        /// <summary>
        /// Events are filtered before the UI-thread hop, so unrelated events never queue work on
        /// the dispatcher.
        /// </summary>
        private void OnHeavyweightEventReceived(HeavyweightEvent heavyEvent)
        {
            if (heavyEvent.Type != EventType.LPR_TRIGGER_EVENT &&
                heavyEvent.Type != EventType.CLIENT_PROFILE_CHANGED)
                return;

            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<HeavyweightEvent>(OnHeavyweightEventReceived), heavyEvent);
                return;
            }

            // Events from an installation that is no longer known are dropped.
            var installation = InstallationManager.GetInstance().GetInstallation(heavyEvent.InstallationID);

            if (installation == null)
                return;

            switch (heavyEvent.Type)
            {
                case EventType.LPR_TRIGGER_EVENT:

                    // LPR triggers are handled only in surveillance mode and only by the client
                    // product.
                    if (CurrentDisplayMode != DisplayMode.SURVEILLANCE || ProductInfo.CurrentProduct != Product.SOLNEDOR_CLIENT)
                        return;

                    // An event of the LPR trigger type that is not a TriggerLpr object is ignored.
                    var lprTriggerArgs = heavyEvent as TriggerLpr;
                    if (lprTriggerArgs != null)
                    {
                        // The edit dialog view model is built once, on the first LPR trigger.
                        // Later triggers reuse it even if initialization failed.
                        if (!_isLprEditDialogInitialized)
                        {
                            // The view model is built for the installation of the first trigger.
                            // Later entries pass their own installation ID through
                            // AddUnknownLprMasterData and AddLprMasterData.
                            _lprEditDialogViewModel = new LPRMasterDataEditItemWindowViewModel(
                                InstallationManager.GetInstance(), heavyEvent.InstallationID, null, LPRMasterDataEditMode.ADD);

                            _lprEditDialogViewModel.Init();

                            if (!_lprEditDialogViewModel.IsInitialized)
                            {
                                VmsDialogs.ShowError(Resource1.General_ServerProblem_PleaseEnterManually_Msg,
                                    Resource1.General_ServerProblem_PleaseEnterManually_Desc, null);
                            }

                            _isLprEditDialogInitialized = true;
                            // Marked closed until InitLprEditDialogView creates the window and
                            // clears the flag.
                            _lprEditDialogViewModel.IsViewClosed = true;
                        }

                        // The checks below call the server, so they run off the UI thread.
                        // ShowLprEditDialog returns to the UI thread itself.
                        Task.Factory.StartNew(() => LprAlarmHandlingAsync(lprTriggerArgs));
                    }

                    break;

                case EventType.CLIENT_PROFILE_CHANGED:

                    var currentProfile = installation.EventAgent.GetCurrentUserProfile();
                    // Only a change to the current user's own profile triggers the refresh.
                    // Changes to other profiles are ignored.
                    if (heavyEvent.SourceID == currentProfile.ID)
                    {
                        CheckForProfileChanges();
                    }

                    break;
            }
        }

        private void CheckForProfileChanges()
        {
            // UI locks and layer locks are rechecked before the profile's layers are shown again.
            CheckForUserInterfaceLocking();
            CheckForLayerLocking();
            AddProfileLayers();
        }

        /// <summary>
        /// Failover state is refreshed only on settled connect and disconnect states. Intermediate
        /// states leave it as it is.
        /// </summary>
        private void OnConnectionStateChanged(Guid installationID, ConnectionState state)
        {
            // Moves to the UI thread first, because every branch below touches windows or bound
            // properties.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, ConnectionState>(OnConnectionStateChanged), installationID, state);
                return;
            }

            if (state == ConnectionState.CONNECTED_OFFLINE || state == ConnectionState.CONNECTED_ONLINE
                || state == ConnectionState.DISCONNECTED || state == ConnectionState.DISCONNECTED_WITHOUT_ML
                || state == ConnectionState.DISCONNECTED_WITHOUT_ADAPTER)
            {
                IsFailoverModeActive = InstallationManager.GetInstance().IsFailoverStateActive;
            }

            switch (state)
            {
                // On a live connection, SIP may start for this installation and its profile layers
                // are shown.
                case ConnectionState.CONNECTED_ONLINE:
                    CheckSip(installationID);
                    AddGridLayers(installationID);
                    break;

                case ConnectionState.DISCONNECTED:
                    // On disconnect, this installation's layers are removed from every window.
                    // Other states change only the failover flag and the locking.
                    RemoveGridLayers(installationID);

                    // The alarm window of an installation that dropped its connection is closed,
                    // because its alarm can no longer be handled.
                    if (_alarmWindow != null && _alarmWindowModel != null)
                    {
                        if (_alarmWindowModel.InstallationID.Equals(installationID))
                        {
                            _alarmWindow.Close();
                            _alarmWindow = null;
                            _alarmWindowModel = null;
                        }
                    }
                    break;
            }

            // Runs for every state, settled or not.
            CheckForUserInterfaceLocking();
        }

        private void ShowHelp(object parameter)
        {
            // The command parameter's text is the help anchor. A null parameter becomes an empty
            // anchor.
            var anchor = parameter != null ? parameter.ToString() : string.Empty;

            string fullPath;
            if (_helpHandler.TryGetHelpFileForAnchor(anchor, out fullPath))
            {
                // An outdated help file only triggers a notice, and OEM builds skip even that. The
                // help still opens afterwards.
                if (!_helpHandler.IsVersionUptodate() && !OemResources.IsOemVersion)
                {
                    VmsDialogs.ShowInfo(Resource1.HelpOutdatedMsg, Resource1.HelpOutdatedDesc);
                }

                // When the browser cannot be started, the user is told and nothing else happens.
                if (!EnvironmentUtils.OpenWebBrowserApplication(ConfigurationManager.Conf.WebBrowser, fullPath))
                {
                    VmsDialogs.ShowInfo(Resource1.WebBrowserErrorMessage, Resource1.WebBrowserErrorDescription);
                    return;
                }
            }
            else
            {
                VmsDialogs.ShowInfo(Resource1.NoHelpAvailableMessage, Resource1.NoHelpAvailableDescription);
            }
        }

        private void OnJoystickButtonAction(long joystickID, JoystickButtonAction action)
        {
            // Only button-down actions move to the UI thread. The button-up branch below runs on
            // the thread that raised the event.
            if (action.ButtonDown)
            {
                if (!DelegateUtils.CheckAccess())
                {
                    DelegateUtils.Invoke(new Action<long, JoystickButtonAction>(OnJoystickButtonAction), joystickID,
                        action);
                    return;
                }
                
                if (action.Type == JoystickButtonActionType.SHOW_SPECIFIC_CAMERA ||
                    action.Type == JoystickButtonActionType.SHOW_SPECIFIC_FORM ||
                    action.Type == JoystickButtonActionType.SHOW_SPECIFIC_MAP ||
                    action.Type == JoystickButtonActionType.SHOW_SPECIFIC_LAYER)
                {
                    // Joystick targets always resolve against the first installation.
                    var installationID = InstallationManager.GetInstance().GetInstallationIDs()[0];

                    // These action types are expected to be ShowEntityAction objects. The entity
                    // ID is used as the camera, form, map or layer to show.
                    var cameraID = ((ShowEntityAction)action).EntityID;
                    var windowIndex = ((ShowEntityAction)action).FormIndex;

                    if (cameraID >= 0 && windowIndex >= 0)
                    {
                        // GetWindowViewModel creates or revives the window, so the result is never
                        // null.
                        var window = GetWindowViewModel(windowIndex);
                        // Both indices must be 0 or more. The window is created or made visible
                        // first, and its own display mode decides which layer set is used.
                        ViewModel.ShowGridLayer(installationID, cameraID, window.CurrentDisplayMode, windowIndex);

                        try
                        {
                            window.GetGridLayersViewModel(window.CurrentDisplayMode).SelectedGridLayerViewModel
                                ?.LayerSelect(cameraID);
                        }
                        catch (Exception e)
                        {
                            // Only the exception type name is logged. The layer stays shown even
                            // when selecting the entity fails.
                            Log.Info("OnJoystickButtonAction", "Cannot select layer: " + e.GetType().Name);
                        }  
                    }
                }
                else if (action.Type == JoystickButtonActionType.SET_WINDOW_IN_FOREGROUND)
                {
                    var formIndex = ((GridObjectSelectFormAction)action).FormIndex;

                    // Only windows on screen are searched. A hidden window with that index is left
                    // alone.
                    var window = AllWindows.FirstOrDefault((p => p.WindowIndex == formIndex));
                    if (window == null) return;

                    // The action only restores a minimized window to normal. A window in any other
                    // state is left as it is.
                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }
                }
                else if (action.Type == JoystickButtonActionType.SET_MICROPHONE_ENABLED)
                {
                    if (MainWindow?.GlobalAudioSettings != null)
                    {
                        // The microphone is on while the joystick button is held. The button-up
                        // branch below turns it off.
                        MainWindow.GlobalAudioSettings.MicrophoneEnabled = true;
                    }
                }
                else if (action is ChangeModeAction)
                {
                    // The mode change may block on dialogs, so it is started on a task rather than
                    // in the joystick callback.
                    Task.Factory.StartNew(() => ViewModel.TryChangeMode(((ChangeModeAction)action).DisplayMode));
                }
            }
            else
            {
                // Release is handled only for the microphone action. Every other button-up is
                // ignored.
                if (action.Type == JoystickButtonActionType.SET_MICROPHONE_ENABLED)
                {
                    if (MainWindow?.GlobalAudioSettings != null)
                    {
                        MainWindow.GlobalAudioSettings.MicrophoneEnabled = false;
                    }
                }
            }
        }

        private void AlarmManager_OnAlarmEvent(HeavyweightEvent obj)
        {
            // Only start and finish events are acted on. Any other type is ignored.
            if (obj == null) return;
            switch (obj.Type)
            {
                case EventType.ALARM_STARTED_EVENT:
                    // SourceID carries the alarm scenario ID and EventID the triggered event.
                    OnAlarmActivated(obj.InstallationID, obj.SourceID, obj.EventID);
                    break;
                case EventType.ALARM_FINISHED_EVENT:
                    OnAlarmDeactivated(obj.InstallationID, obj.SourceID);
                    break;
            }
        }

        private void InitLprEditDialogView()
        {
            if (_lprEditDialogView == null)
            {
                // The window is created once and then reused. If the view model does not exist
                // yet, the window is created without a data context.
                _lprEditDialogView = new LPRMasterDataEditItemWindow();

                if (_lprEditDialogViewModel != null)
                {
                    _lprEditDialogViewModel.IsViewClosed = false;
                    // The view model gets delegates to close and hide the window, so it can end
                    // its own dialog.
                    _lprEditDialogViewModel.CloseView = _lprEditDialogView.Close;
                    _lprEditDialogViewModel.HideView = _lprEditDialogView.Hide;
                    _lprEditDialogView.DataContext = _lprEditDialogViewModel;
                }
            }
        }

        private void LprAlarmHandlingAsync(TriggerLpr lprTriggerArgs)
        {
            // Runs on a worker task. Entity and recognition agents of the trigger's installation
            // are fetched from the installation manager.
            IEntityAgent entityAgent = InstallationManager.GetInstance().GetInstallation(lprTriggerArgs.InstallationID).EntityAgent;
            IRecognitionAgent recognitionAgent = InstallationManager.GetInstance().GetInstallation(lprTriggerArgs.InstallationID).RecognitionAgent;

            LprCheck lprCheck = new LprCheck();
            CameraFinder cameraFinder = new CameraFinder(entityAgent, recognitionAgent);

            // LprCheck decides from the camera and plate whether the trigger is relevant at all.
            // If not, nothing is offered.
            var shouldHandle = lprCheck.ShouldHandle(entityAgent, cameraFinder, lprTriggerArgs);

            if (!shouldHandle)
            {
                return;
            }
            var enableAdHockMode = recognitionAgent.GetEnableAdHockMode();
            bool enableAdHock = false;
            // When the server call fails, ad-hoc mode counts as off.
            if (enableAdHockMode.Result == Error.OK)
            {
                enableAdHock = enableAdHockMode.ReturnValue;
            } 

            // A negative GroupID marks a plate with no group. It is offered for entry only when
            // ad-hoc mode is on.
            if (_isLprEnabled && enableAdHock && lprTriggerArgs.GroupID < 0)
            {
                // An unknown plate is added as a new entry, and the dialog is shown or stays open.
                _lprEditDialogViewModel.AddUnknownLprMasterData(lprTriggerArgs.LicensePlate, lprTriggerArgs.InstallationID);
                ShowLprEditDialog();
            }

            var enableOutdatedAdHockMode = recognitionAgent.GetEnableOutdatedAdHockMode();
            bool enableOutdatedAdHock = false;
            if (enableOutdatedAdHockMode.Result == Error.OK)
            {
                enableOutdatedAdHock = enableOutdatedAdHockMode.ReturnValue;
            } 

            // Both checks can fire for one trigger. Each adds its entry to the same dialog view
            // model and shows the dialog.
            if (_isLprEnabled && enableOutdatedAdHock)
            {
                // The plate's group is looked up by ID. When no group entity is found, nothing is
                // offered.
                var group = entityAgent.GetLightweightEntity(lprTriggerArgs.GroupID);

                // Either of the two group rights allows the renewal offer.
                if (group != null && (group.CurrentUserHasRight(RightType.SEE_REMOVE_AND_EDIT_LICENSETOGROUP) || group.CurrentUserHasRight(RightType.SEE_AND_EDIT_LICENSETOGROUP)))
                {
                    var lprMasterDataResult = recognitionAgent.GetLPRMasterData(lprTriggerArgs.LicensePlate);
                    LPRMasterData lprMaster = lprMasterDataResult.ReturnValue;

                    // Only expired plates that are not always valid are offered for renewal. If a
                    // call fails, its ad-hoc flag is read as false.
                    if (lprMasterDataResult.Result == Error.OK && lprMaster != null
                        && !lprMaster.AlwaysValid && lprMaster.ValidTill < DateTime.Now)
                    {
                        // The entry is added with its existing data, and the flag passed as true,
                        // for renewal.
                        _lprEditDialogViewModel.AddLprMasterData(lprMaster, true, lprTriggerArgs.InstallationID);
                        ShowLprEditDialog();
                    }
                }
            }
        }

        private void ShowLprEditDialog()
        {
            // Moves to the UI thread, which lets LprAlarmHandlingAsync call this from its worker
            // task.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action(ShowLprEditDialog));
                return;
            }

            // The window is created on the first show only. Later calls reuse it.
            InitLprEditDialogView();

            // A dialog already on screen is not shown again. New entries simply appear in it.
            if (!_lprEditDialogView.IsVisible)
            {
                VmsDialogs.Show(_lprEditDialogView);
            }
        }

        private void ShowAlarmWindow(Guid installationID, long eventID)
        {
            // Both alarm start and the popup path reach this, so it moves to the UI thread itself.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, long>(ShowAlarmWindow), installationID, eventID);
                return;
            }

            // Only one interaction window exists at a time. An open one is closed and replaced.
            if (_alarmWindow != null)
            {
                if (_alarmWindow != null) _alarmWindow.Close();
                _alarmWindow = null;
                _alarmWindowModel = null;
            }

            // The triggered alarm is looked up by installation and event ID, not by scenario ID.
            TriggeredAlarm triggeredAlarm =
                InstallationManager.GetInstance().AlarmManager.GetTriggeredAlarm(installationID, eventID);
            _alarmWindowModel = new AlarmUserInteractionViewModel(triggeredAlarm);
            _alarmWindow = new AlarmUserInteractionView
            {
                DataContext = _alarmWindowModel
            };
            _alarmWindowModel.ConfirmAlarmCallback = AlarmWindowModel_ConfirmAlarmEvent;
            _alarmWindowModel.DeferAlarmCallback = AlarmWindowModel_DeferAlarmEvent;
            _alarmWindowModel.RejectAlarmCallback = AlarmWindowModel_RejectAlarmEvent;
            _alarmWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            _alarmWindow.Topmost = true;
            _alarmWindow.Show();
        }

        private void SaveVisibleLayerStateBeforeAlarm(Alarm alarm)
        {
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // Every window is told about the alarm, whether or not its front layer is
                // recorded.
                windowViewModel.AlarmActivated();

                // The front layer is recorded only when the alarm has layer actions and the window
                // has a selected surveillance layer. A later call overwrites the record for the
                // same window index.
                if (alarm.ClientLayerActions.Count > 0 &&
                    windowViewModel.SurveillenceModeGridLayers.SelectedGridLayerViewModel != null)
                {
                    HeavyweightEntity entity = windowViewModel.SurveillenceModeGridLayers.SelectedGridLayerViewModel.Entity;
                    _visibleLayers[windowViewModel.WindowIndex] = new EntityIdentifier(entity.InstallationID, entity.ID);
                }
            }
        }

        /// <summary>
        /// Only the first layer seen per display is saved, so later alarm updates cannot overwrite
        /// the layout that deactivation restores.
        /// </summary>
        private void SaveVideowallLayerBeforeAlarm(long myDisplayModuleID, Guid installationID)
        {
            if (IsVideowallDispatcherMode && !_videowallGridLayerEntitysBeforeAlarm.ContainsKey(myDisplayModuleID))
            {
                VideoWallInterface myVideowallInterface =
                    VideoWallInterface.GetInstanceByModuleID(installationID, myDisplayModuleID);

                if (myVideowallInterface != null)
                {
                    var layerEntity = myVideowallInterface.GetLayerFromVideowall();
                    // The value may be null. SendLayerToVideoWall clears the wall when it later
                    // receives null.
                    _videowallGridLayerEntitysBeforeAlarm[myDisplayModuleID] = layerEntity;
                }
            }
        }

        /// <summary>
        /// In dispatcher mode, an explicit mapping for the popup display wins over the profile's
        /// default mapping. A default with a module ID of 0 or less counts as no mapping, and the
        /// local window is used.
        /// </summary>
        private bool TryGetVideowallDisplayID(int localWindowIndex, Guid installationID, out long videowallDisplayID)
        {
            if (IsVideowallDispatcherMode)
            {
                var currentProfile = InstallationManager.GetInstance().GetInstallation(installationID).EventAgent.GetCurrentUserProfile();
                // Mappings are tried in list order, and the first one for the window index wins.
                // Example: mappings popup 2 to module 7, default module 9: window 2 gives 7,
                // window 3 gives 9, and with a default module of 0 window 3 returns false.
                foreach (DisplayMapping mapping in currentProfile.DisplayMappings.Where(mapping => mapping.PopUpDisplay == localWindowIndex))
                {
                    videowallDisplayID = mapping.DisplayModuleID;
                    return true;
                }
                if (currentProfile.DefaultDisplayMapping.DisplayModuleID > 0)
                {
                    videowallDisplayID = currentProfile.DefaultDisplayMapping.DisplayModuleID;
                    return true;
                }
            }

            videowallDisplayID = -1;
            return false;
        }

        /// <summary>
        /// Collects the still-empty alarm tiles (element ID of 0 or less) on every mapped videowall
        /// display, in mapping order, followed by the default display.
        /// </summary>
        private List<Tuple<long, GridElement>> GetAlarmTilesFromMappedVideowallDisplays(Guid installationID)
        {
            List<Tuple<long, GridElement>> alarmTilesWithDisplayIDs = new List<Tuple<long, GridElement>>();

            var currentProfile = InstallationManager.GetInstance().GetInstallation(installationID).EventAgent.GetCurrentUserProfile();
            // The mapped display IDs are taken in the profile's mapping order. The default display
            // is added at the end only if its ID is positive.
            List<long> displayIDs =
                currentProfile.DisplayMappings.ConvertAll<long>(m => m.DisplayModuleID);

            if (currentProfile.DefaultDisplayMapping.DisplayModuleID > 0)
            {
                displayIDs.Add(currentProfile.DefaultDisplayMapping.DisplayModuleID);
            }

            foreach (var displayID in displayIDs)
            {
                // Each display's current layer is fetched from the wall. Only its alarm tiles with
                // element ID 0 or less are collected, paired with the display ID.
                foreach (var alarmTileGridElement in VideoWallInterface.GetInstanceByModuleID(installationID, displayID).GetLayerFromVideowall().AlarmTileGridElements.Where(a => a.ID <= 0))
                {
                    alarmTilesWithDisplayIDs.Add(new Tuple<long, GridElement>(displayID, alarmTileGridElement));
                }
            }

            return alarmTilesWithDisplayIDs;
        }

        /// <summary>
        /// Looks for a layer that already shows the alarm's camera or layer, so it can be reused
        /// instead of building a new one. A reused layer in a window other than the target display
        /// is removed from that window, and the window index is recorded in
        /// _gridLayerViewModelsMoved so deactivation can put the layer back.
        /// </summary>
        private GridLayerViewModel FindExistingLayerForAlarm(ClientLayerAction action)
        {
            GridLayerViewModel layerForAlarm = null;
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // Detailed alarm views always get a freshly built layer, so nothing existing is
                // reused for them.
                if (!action.DetailedAlarmView)
                {
                    if (windowViewModel.ContainsGridLayer(_activeAlarmInstallationID, action.CameraID, DisplayMode.SURVEILLANCE))
                    {
                        foreach (var gridLayerViewModel in windowViewModel.GetAllGridLayerViewModels(_activeAlarmInstallationID, action.CameraID, DisplayMode.SURVEILLANCE))
                        {
                            layerForAlarm = gridLayerViewModel;
                            // Only single-tile layers qualify. A layer with several tiles is
                            // returned as the candidate only if it is the last one enumerated and
                            // no single-tile layer ends the loop first.
                            if (gridLayerViewModel.GridObjects.Count == 1)
                            {
                                GridObjectViewModel existingGridObject = gridLayerViewModel.GridObjects[0];
                                CameraGridObjectViewModel existingCamera = null;
                                try
                                {
                                    // A hard cast inside try. For a grid object that is not a
                                    // camera the exception is logged, existingCamera stays null,
                                    // and the layer is accepted.
                                    existingCamera = (CameraGridObjectViewModel)existingGridObject;
                                }
                                catch (InvalidCastException e)
                                {
                                    Log.Info("Found layer by camera ID, but there is no camera.", "Exception: " + e);
                                }

                                // A non-PTZ camera needs the requested digital preset to be on
                                // screen already. If it is not, the layer is rejected and the
                                // search continues.
                                if (existingCamera != null && !existingCamera.CameraGridObject.PTZEnabled &&
                                    action.DigitalPresetID >= 0 && !existingCamera.PresetPositionIs(action.DigitalPresetID))
                                {
                                    layerForAlarm = null;
                                    continue;
                                }

                                if (windowViewModel.WindowIndex != action.PopupDisplay)
                                {
                                    // Keyed by window index, so a second layer moved out of the
                                    // same window overwrites the first record.
                                    _gridLayerViewModelsMoved[windowViewModel.WindowIndex] = gridLayerViewModel.Entity.ID;
                                    windowViewModel.RemoveGridLayerViewModel(_activeAlarmInstallationID, action.CameraID, DisplayMode.SURVEILLANCE);
                                }

                                break;
                            }
                        }
                    }
                    else if (windowViewModel.ContainsGridLayer(_activeAlarmInstallationID, action.LayerID, DisplayMode.SURVEILLANCE))
                    {
                        // Unlike the camera branch, a layer match is always removed from its
                        // window and recorded, whatever the window index. ShowGridLayer later puts
                        // it into the alarm's display.
                        layerForAlarm = windowViewModel.GetGridLayerViewModel(_activeAlarmInstallationID, action.LayerID, DisplayMode.SURVEILLANCE);
                        _gridLayerViewModelsMoved[windowViewModel.WindowIndex] = layerForAlarm.Entity.ID;
                        windowViewModel.RemoveGridLayerViewModel(_activeAlarmInstallationID, action.LayerID, DisplayMode.SURVEILLANCE);
                    }
                }
            }
            return layerForAlarm;
        }

        private void CreateWindowForAlarmIfNeeded(int windowIndex)
        {
            // Moves to the UI thread, because window creation touches the Windows collection.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<int>(CreateWindowForAlarmIfNeeded), windowIndex);
                return;
            }
            // Only windows on screen are checked. AddWindow(index) can revive a hidden one, and it
            // is then recorded as opened by the alarm too.
            if (AllWindows.All(a => a.WindowIndex != windowIndex))
            {
                AddWindow(windowIndex);
                _windowsOpened.Add(windowIndex);
            }
        }

        /// <summary>
        /// Builds the layer to show for one alarm action. It falls back to an empty grid layer when
        /// the user lacks rights, the entity is missing, or loading fails, so it never returns
        /// null.
        /// </summary>
        private GridLayerEntity CreateGridLayerEntityFromAlarm(ClientLayerAction action, Alarm alarm, long eventID)
        {
            GridLayerEntity layer = null;
            long entityID = -1;
            MethodResult<bool> authorized = new MethodResult<bool>(Error.Unknown);
            // CameraID takes precedence over LayerID. When neither is positive, entityID stays -1
            // and authorized stays Error.Unknown, which leads to the empty layer.
            if (action.CameraID > 0)
            {
                entityID = action.CameraID;
                // For a camera the current user needs the view-camera right on it. The boolean is
                // wrapped as a result that counts as loaded.
                authorized = new MethodResult<bool>(Error.OK, InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).AuthAgent.IsUserAuthorizedForAny(InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).AuthAgent.CurrentUserID, action.CameraID, RightType.VIEW_CAMERA));
            }
            else if (action.LayerID > 0)
            {
                // For a layer the current user needs the view-layer right on it.
                authorized = new MethodResult<bool>(Error.OK, InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).AuthAgent.IsUserAuthorizedForAny(InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).AuthAgent.CurrentUserID, action.LayerID, RightType.VIEW_LAYER));
                entityID = action.LayerID;
            }
            var entity = InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent.GetLightweightEntity(entityID);

            if (authorized.Result == Error.OK && entity != null)
            {
                // An unauthorized entity is only logged. The empty layer fallback at the end takes
                // over.
                if (!authorized.ReturnValue)
                {
                    Log.Warn("CreateGridLayerEntityFromAlarm", " User not authorized for Entity specified in Alarm:" + entity.Name + " ID:" + entity.ID);
                }
                else if (entity.IsEqualOrSubtypeOf(EntityType.CAMERA))
                {
                    if (action.DetailedAlarmView)
                    {
                        layer = GridLayerEntity.CreateAlarmGridLayer(entity, alarm, eventID);
                        // A preset of -1 leaves the preset of the alarm layer elements unchanged.
                        // The 1x1 branch below copies the value, -1 included, every time.
                        if (action.DigitalPresetID > -1)
                        {
                            foreach (var gridElement in layer.GridElements)
                            {
                                gridElement.DigitalPresetID = action.DigitalPresetID;
                            }
                        }
                    }
                    else
                    {
                        // A camera without a detailed view gets a single-tile layer carrying the
                        // action's preset.
                        layer = GridLayerEntity.Create1X1Layer(entity);
                        layer.GridElements[0].DigitalPresetID = action.DigitalPresetID;
                    }
                }
                else if (entity.IsEqualOrSubtypeOf(EntityType.GRIDLAYER))
                {
                    MethodResult<GridLayerEntity> loadGridLayerResult = InstallationManager.GetInstance().GetInstallation(alarm.InstallationID).EntityAgent.GetHeavyweightEntityByID<GridLayerEntity>(entity.ID);

                    // A layer that fails to load is logged, and the empty layer fallback is used.
                    if (loadGridLayerResult.Result != Error.OK)
                    {
                        Log.Error("CreateGridLayerEntityFromAlarm", "Error Loading Specified Entity in alarmStarted (" + entity.Name + " ID:" + entity.ID + ") " + loadGridLayerResult.Result);
                    }
                    else
                    {
                        layer = loadGridLayerResult.ReturnValue;
                    }
                }
            }

            if (layer == null)
            {
                layer = GridLayerDefinitions.CreateEmptyGridLayer();
            }
            return layer;
        }

        private void OnAlarmActivated(Guid installationID, long alarmScenarioID, long eventID)
        {
            // An embedded configuration ignores alarms completely.
            if (ConfigurationManager.Conf.IsEmbedded) return;
            // The scenario is loaded by its ID. Its layer actions, marked cameras and flags drive
            // everything below.
            Alarm alarm =
                InstallationManager.GetInstance().GetInstallation(installationID).AlarmAgent.GetAlarmScenario(alarmScenarioID);

            // Only one alarm is tracked at a time. A start event that arrives while another alarm
            // is still active first runs the full deactivation, which restores the UI, before the
            // new alarm takes over.
            if (_activeAlarmID > 0)
            {
                Log.Warn("OnAlarmActivated", " Old alarm not deactivated! [ " + _activeAlarmID + " ]");
                OnAlarmDeactivated(_activeAlarmInstallationID, _activeAlarmScenarioID);
            }

            _activeAlarmInstallationID = installationID;
            // _activeAlarmID stores the event ID, not the scenario ID. The deactivation handlers
            // pass _activeAlarmScenarioID as the scenario argument when the manager has no active
            // alarm any more.
            _activeAlarmID = eventID;
            _activeAlarmScenarioID = alarmScenarioID;

            // Patrols are told first, so they can pause before the layout changes.
            MainWindow.Patrols.AlarmActivated();

            // Low priority alarms change the layout but get no interaction window.
            if (!alarm.IsLowPriorityAlarm)
            {
                ShowAlarmWindow(installationID, eventID);
            }

            // This must run before any layers are shown for the alarm, so that the layer recorded
            // per window is the one the user had in front.
            SaveVisibleLayerStateBeforeAlarm(alarm);

            // Both maps are keyed by popup display index and filled only for actions shown in
            // local windows.
            Dictionary<int, GridLayerViewModel> entityViewModels = new Dictionary<int, GridLayerViewModel>();
            Dictionary<int, bool> fullScreenStates = new Dictionary<int, bool>();
            foreach (ClientLayerAction action in alarm.ClientLayerActions)
            {
                long displayID;
                // A popup display that maps to a videowall display is skipped here and handled in
                // the videowall block below. Only the other displays get local windows and layers.
                if (!TryGetVideowallDisplayID(action.PopupDisplay, alarm.InstallationID, out displayID))
                {
                    // The lookup must come before the window is created, because
                    // FindExistingLayerForAlarm walks AllWindows and may take a layer out of
                    // another window.
                    GridLayerViewModel layerForAlarm = FindExistingLayerForAlarm(action);
                    CreateWindowForAlarmIfNeeded(action.PopupDisplay);

                    if (layerForAlarm == null)
                    {
                        // A new layer is built from the alarm action.
                        // CreateGridLayerEntityFromAlarm never returns null, so a layer is always
                        // created.
                        layerForAlarm = GridLayerViewModel.CreateGridLayer(CreateGridLayerEntityFromAlarm(action, alarm, eventID), null, false, false);
                        // Only layers created for the alarm are recorded. Deactivation removes and
                        // disposes exactly these layers, while layers that already existed are
                        // moved back instead.
                        _layersOpened.Add(layerForAlarm.GridLayerEntity.ID);
                    }
                    entityViewModels[action.PopupDisplay] = layerForAlarm;
                    // When several actions target the same popup display, the last one wins for
                    // both the layer and the fullscreen flag.
                    fullScreenStates[action.PopupDisplay] = action.Fullscreen;
                }
            }

            // Marked cameras are taken in ClientActions order. The videowall loop consumes them
            // from the front, and ShowAlarmCamerasInAlarmTiles gets whatever is left.
            List<long> alarmCameras = alarm.ClientActions.FindAll(x => x.Mark).Select(x => x.Cam).ToList();

            if (IsVideowallDispatcherMode)
            {
                var actionsSortedDescending = new List<ClientLayerAction>(alarm.ClientLayerActions);
                // The list is sorted by PopupDisplay in ascending order, whatever its name says.
                // Alarm cameras are therefore handed out to alarm tiles from the lowest popup
                // display upward.
                actionsSortedDescending.Sort((a, b) => (a.PopupDisplay.CompareTo(b.PopupDisplay)));
                foreach (var clientLayerAction in actionsSortedDescending)
                {
                    long displayID;
                    if (TryGetVideowallDisplayID(clientLayerAction.PopupDisplay, alarm.InstallationID, out displayID))
                    {
                        // CreateGridLayerEntityFromAlarm falls back to an empty layer, so the
                        // error branch below is not expected to run.
                        GridLayerEntity myGridLayerEntity = CreateGridLayerEntityFromAlarm(clientLayerAction, alarm, eventID);
                        if (myGridLayerEntity != null)
                        {
                            if (alarmCameras.Any())
                            {
                                foreach (var alarmTileGridElement in myGridLayerEntity.AlarmTileGridElements)
                                {
                                    if (!alarmCameras.Any()) break;
                                    // Each alarm tile is matched to the layer grid element at the
                                    // same row and column. The front of alarmCameras is consumed
                                    // once per tile, so cameras are shared out in tile order
                                    // across displays. Example: with cameras [11, 12, 13] and two
                                    // tiles on the first display, 11 and 12 go there and 13 is
                                    // left for later.
                                    var matchingLayerGridElement = myGridLayerEntity.GridElements.Find(g =>
                                            g.ColumIndex == alarmTileGridElement.ColumIndex &&
                                            g.RowIndex == alarmTileGridElement.RowIndex);
                                    if (matchingLayerGridElement == null) continue;
                                    matchingLayerGridElement.InstallationID = alarm.InstallationID;
                                    // Tiles beyond the number of marked cameras are left as they
                                    // are.
                                    matchingLayerGridElement.ID = alarmCameras.First();
                                    alarmCameras.RemoveAt(0);
                                }
                            }
                            // The wall's previous layer is saved before the alarm layer replaces
                            // it.
                            SaveVideowallLayerBeforeAlarm(displayID, alarm.InstallationID);
                            SendLayerToVideoWall(myGridLayerEntity, alarm.InstallationID, alarm.ID, displayID);
                        }
                        else
                        {
                            Log.Error("OnAlarmActivated", "Could not create GridlayerEntity for alarm Action");
                        }
                    }
                }
            }

            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // The alarm window keeps its own layout and is never given alarm layers or
                // fullscreen changes.
                if (windowViewModel is VmsAlarmWindowViewModel)
                {
                    continue;
                }
                if (fullScreenStates.ContainsKey(windowViewModel.WindowIndex))
                {
                    // The previous fullscreen state is saved before it is changed, so that
                    // deactivation can restore it.
                    _fullScreenStates[windowViewModel.WindowIndex] = windowViewModel.FullScreenMode;
                    if (fullScreenStates[windowViewModel.WindowIndex])
                    {
                        windowViewModel.SetFullScreenMode();
                    }
                }

                if (entityViewModels.ContainsKey(windowViewModel.WindowIndex))
                {
                    // Goes through the public ShowGridLayer, which also rechecks locking after
                    // each layer.
                    ShowGridLayer(entityViewModels[windowViewModel.WindowIndex], DisplayMode.SURVEILLANCE, windowViewModel.WindowIndex);
                }
            }

            // alarmCameras may already be shortened by the videowall loop above. Only the cameras
            // left over reach the alarm tiles here.
            ShowAlarmCamerasInAlarmTiles(alarmCameras, alarm);

            // The external program runs on a worker task so that a slow command cannot block the
            // UI thread that is showing the alarm.
            Task t = new Task(() => ExecuteExternalProgram(alarm));
            t.Start();

            // DoNotRestoreUI keeps the alarm layout after the alarm ends. Clearing every record
            // here means deactivation has nothing left to undo.
            if (alarm.DoNotRestoreUI)
            {
                _layersOpened.Clear();
                _gridLayerViewModelsMoved.Clear();
                _windowsOpened.Clear();
                _videowallGridLayerEntitysBeforeAlarm.Clear();
                _visibleLayers.Clear();
                _fullScreenStates.Clear();
            }
        }

        private void ShowAlarmCamerasInAlarmTiles(List<long> alarmCameras, Alarm alarm)
        {
            // In dispatcher mode the cameras go to alarm tiles on the mapped videowall displays,
            // otherwise to alarm tiles in the local windows.
            if (IsVideowallDispatcherMode)
            {
                ShowAlarmCamerasInAlarmTilesForVideowallDisplays(alarmCameras, alarm);
            }
            else
            {
                var gridElementsWithAlarmTiles = GetGridElementsWithAlarmTiles();
                // Tile i gets camera i, up to the shorter list. Example: three tiles and two
                // cameras fill tiles 0 and 1 and leave tile 2 as it is.
                for (int i = 0; i < gridElementsWithAlarmTiles.Count && i < alarmCameras.Count; i++)
                {
                    gridElementsWithAlarmTiles[i].Item1.SendEntityToAlarmTile(alarm.InstallationID, alarmCameras[i],
                        gridElementsWithAlarmTiles[i].Item2, alarm.DoNotRestoreUI);
                }
            }
        }

        /// <summary>
        /// Pairs tile i with camera i up to the shorter list. The layer is fetched from the wall
        /// again on each pass, so earlier changes to the same display are kept.
        /// </summary>
        private void ShowAlarmCamerasInAlarmTilesForVideowallDisplays(List<long> alarmCameras, Alarm alarm)
        {
            var alarmTilesFromMappedVideowallDisplays =
                GetAlarmTilesFromMappedVideowallDisplays(alarm.InstallationID);
            // Example: with tiles [t0 on display 7, t1 on display 9] and one camera left, only t0
            // on display 7 is set and sent.
            for (int i = 0; i < Math.Min(alarmTilesFromMappedVideowallDisplays.Count, alarmCameras.Count); i++)
            {
                VideoWallInterface videoWallInterface = VideoWallInterface.GetInstanceByModuleID(alarm.InstallationID,
                    alarmTilesFromMappedVideowallDisplays[i].Item1);

                var gridLayerEntity = videoWallInterface.GetLayerFromVideowall();
                var alarmTileGridElement = alarmTilesFromMappedVideowallDisplays[i].Item2;
                // The camera is written both into the alarm tile list and into the matching grid
                // element. The wall shows GridElements, while the tile list is what later
                // empty-tile searches read.
                SetAlarmCameraOnTile(gridLayerEntity.AlarmTileGridElements, alarmTileGridElement, alarmCameras[i],
                    alarm.InstallationID);
                SetAlarmCameraOnTile(gridLayerEntity.GridElements, alarmTileGridElement, alarmCameras[i], 
                    alarm.InstallationID);

                // The wall's layer is saved before it is changed. Only the first save per display
                // is kept.
                SaveVideowallLayerBeforeAlarm(alarmTilesFromMappedVideowallDisplays[i].Item1, alarm.InstallationID);
                videoWallInterface.SendLayerToVideowall(gridLayerEntity, alarm.InstallationID, alarm.ID);
            }
        }

        private static void SetAlarmCameraOnTile(List<GridElement> gridElements, GridElement alarmTileGridElement,
            long alarmCameraId, Guid installationId)
        {
            // The grid element is matched by row and column. If none matches, the list is left
            // unchanged.
            var matchingLayerGridElement =
                gridElements.Find(e => e.RowIndex == alarmTileGridElement.RowIndex 
                                       && e.ColumIndex == alarmTileGridElement.ColumIndex);
            if (matchingLayerGridElement != null)
            {
                matchingLayerGridElement.ID = alarmCameraId;
                matchingLayerGridElement.InstallationID = installationId;
            }
        }

        private List<Tuple<IGridLayerViewModel, GridElement>> GetGridElementsWithAlarmTiles()
        {
            // Windows are visited in AllWindows order, main window first, which fixes the tile
            // order used for pairing.
            var result = new List<Tuple<IGridLayerViewModel, GridElement>>();
            foreach (var window in AllWindows)
            {
                result.AddRange(window.GetGridElementsWithAlarmTiles());
            }
            return result;
        }
        /// <summary>
        /// A null layer clears the wall. Deactivation relies on this when no layer was saved for a
        /// display.
        /// </summary>
        protected internal void SendLayerToVideoWall(GridLayerEntity myGridLayerEntity, Guid installationID, long alarmID, long videowallScreenModuleID)
        {
            // Only a display module with a known interface is touched. For an unknown module
            // nothing happens.
            VideoWallInterface myVideowallInterface = VideoWallInterface.GetInstanceByModuleID(installationID, videowallScreenModuleID);

            if (myVideowallInterface != null)
            {
                if (myGridLayerEntity != null)
                {
                    myVideowallInterface.SendLayerToVideowall(myGridLayerEntity, installationID, alarmID);
                }
                else
                {
                    myVideowallInterface.ClearVideowall();
                }
            }
        }

        private void OnAlarmDeactivated(Guid installationID, long alarmScenarioID)
        {
            // Moves to the UI thread, since the alarm window callbacks and the alarm manager can
            // call from elsewhere.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid, long>(OnAlarmDeactivated), installationID, alarmScenarioID);
                return;
            }
            // Matches the guard in OnAlarmActivated: embedded configurations never track alarms.
            if (ConfigurationManager.Conf.IsEmbedded) return;

            // This guard makes deactivation idempotent. A second finish event, or a confirm after
            // a finish, returns here because _activeAlarmID is already -1.
            if (_activeAlarmID < 0)
            {
                return;
            }

            // The ID is reset first so that a re-entrant call, such as one coming from closing the
            // alarm window, stops at the guard above.
            _activeAlarmID = -1;

            if (_alarmWindow != null)
            {
                if (_alarmWindow != null) _alarmWindow.Close();
                _alarmWindow = null;
                _alarmWindowModel = null;
            }

            // The scenario is read again, so its flags and marked cameras decide what is restored.
            Alarm alarm =
                InstallationManager.GetInstance().GetInstallation(installationID).AlarmAgent.GetAlarmScenario(alarmScenarioID);

            // Tiles are reset only while both lists still have entries, so at most as many tiles
            // as there are marked cameras.
            if (!alarm.DoNotRestoreUI)
            {
                // The same marked camera list as at activation, so the same number of tiles is
                // reset, in the same order.
                List<long> alarmCameras = alarm.ClientActions.FindAll(x => x.Mark).Select(x => x.Cam).ToList();

                var gridElementsWithAlarmTiles = GetGridElementsWithAlarmTiles();
                for (int i = 0; i < gridElementsWithAlarmTiles.Count && i < alarmCameras.Count; i++)
                {
                    gridElementsWithAlarmTiles[i].Item1.ResetAlarmTile(installationID,
                        gridElementsWithAlarmTiles[i].Item2);
                }
            }

            // Windows to close are only collected inside the loops and closed after them.
            var windowViewModelsToClose = new List<VmsWindowViewModel>();
            var windowsToClose = new List<VmsWindowViewModel>();
            // Pass one removes layers the alarm created, collects windows the alarm opened, and
            // moves displaced layers back into their original windows.
            AllWindows.ForEach(windowViewModel =>
            {
                // _layersOpened is not changed inside this loop. Removal goes through the window,
                // so enumerating the list stays valid.
                foreach (var id in _layersOpened.Where(id => windowViewModel.ContainsGridLayer(_activeAlarmInstallationID, id, DisplayMode.SURVEILLANCE)))
                {
                    RemoveGridLayerViewModel(windowViewModel, id);
                }

                if (_windowsOpened.Contains(windowViewModel.WindowIndex))
                {
                    // A window the alarm opened is collected here and closed once the loops are
                    // done.
                    windowViewModelsToClose.Add(windowViewModel);
                }

                if (_gridLayerViewModelsMoved.ContainsKey(windowViewModel.WindowIndex))
                {
                    // The layer displaced from this window is moved back into it.
                    MoveGridLayerViewModel(windowViewModel);
                }
            });

            // Pass two runs after all moves are done, so the saved front layer can be found again
            // in its original window.
            AllWindows.ForEach(windowViewModel =>
            {
                if (_visibleLayers.ContainsKey(windowViewModel.WindowIndex))
                {
                    var savedLayer = _visibleLayers[windowViewModel.WindowIndex];
                    if (windowViewModel.ContainsGridLayer(savedLayer.InstallationID, savedLayer.EntityID, DisplayMode.SURVEILLANCE))
                    {
                        // The recorded front layer is brought forward only if the window still
                        // holds it.
                        windowViewModel.BringToFrontGridLayer(savedLayer.InstallationID, savedLayer.EntityID, DisplayMode.SURVEILLANCE);
                    }
                }

                // Windows with a saved flag get their earlier fullscreen state back, on or off.
                bool fullScreenState;
                if (_fullScreenStates.TryGetValue(windowViewModel.WindowIndex, out fullScreenState))
                {
                    if (fullScreenState)
                    {
                        windowViewModel.SetFullScreenMode();
                    }
                    else
                    {
                        windowViewModel.ClearFullScreenMode();
                    }
                }

                if (IsVideowallDispatcherMode)
                {
                    // This sits inside the per-window loop, so the saved videowall layers are sent
                    // once for every window.
                    foreach (var videowallID in _videowallGridLayerEntitysBeforeAlarm.Keys)
                    {
                        GridLayerEntity gridLayerEntityBeforeAlarm = _videowallGridLayerEntitysBeforeAlarm[videowallID];
                        SendLayerToVideoWall(gridLayerEntityBeforeAlarm, installationID, -1,
                            videowallID);
                    }
                }

                windowViewModel.AlarmDeactivated();
            });

            // The main window (index 0) is excluded. A window the alarm opened is closed only if
            // its archive layers are empty.
            AllWindows.Where(w => w.WindowIndex > 0).ForEach(windowViewModel =>
            {
                windowViewModel.AlarmDeactivated();
                // A window the alarm opened is closed only if its archive layers exist and are
                // empty.
                if (_windowsOpened.Contains(windowViewModel.WindowIndex) &&
                    windowViewModel.ArchiveModeGridLayers != null &&
                    windowViewModel.ArchiveModeGridLayers.GridLayerViewModels.Count == 0)
                {
                    windowsToClose.Add(windowViewModel);
                }
            });

            // Windows are closed only after all the loops have finished. Closing raises
            // OnWindowClosing, which changes Windows while AllWindows is being copied.
            windowViewModelsToClose.ForEach(CloseWindowForViewModel);
            windowsToClose.ForEach(CloseWindowForViewModel);

            foreach (VmsWindowViewModel windowViewModel in Windows)
            {
                if (windowViewModel.WindowIndex != 0)
                    windowViewModel.AlarmDeactivated();
            }

            // Patrols resume only after the layout has been restored.
            MainWindow.Patrols.AlarmDeactivated();

            // All records are cleared, so the next alarm starts from a clean state.
            _layersOpened.Clear();
            _gridLayerViewModelsMoved.Clear();
            _windowsOpened.Clear();
            _visibleLayers.Clear();
            _fullScreenStates.Clear();
            _videowallGridLayerEntitysBeforeAlarm.Clear();
            // The installation ID is cleared last because MoveGridLayerViewModel and
            // RemoveGridLayerViewModel above still look up layers with it.
            _activeAlarmInstallationID = Guid.Empty;
        }

        /// <summary>
        /// Moves the layer recorded for this window back into it, taking it from whichever window
        /// now holds it. If no window holds it, nothing happens.
        /// </summary>
        private void MoveGridLayerViewModel(VmsWindowViewModel targetViewModel)
        {
            // Callers must check ContainsKey first. The indexer throws KeyNotFoundException when
            // the window has no record.
            var layerID = _gridLayerViewModelsMoved[targetViewModel.WindowIndex];
            var containingWindow = AllWindows.FirstOrDefault(window => window.ContainsGridLayer(_activeAlarmInstallationID, layerID, DisplayMode.SURVEILLANCE));
            if (containingWindow != null)
            {
                // The layer is taken from its current window and added to the target in
                // surveillance mode.
                var layerViewModel = containingWindow.GetGridLayerViewModel(_activeAlarmInstallationID, layerID, DisplayMode.SURVEILLANCE);
                containingWindow.RemoveGridLayerViewModel(_activeAlarmInstallationID, layerID, DisplayMode.SURVEILLANCE);
                targetViewModel.AddGridLayerViewModel(layerViewModel, DisplayMode.SURVEILLANCE);
            }
        }

        private void RemoveGridLayerViewModel(VmsWindowViewModel windowViewModel, long id)
        {
            // The layer is looked up under the alarm's installation, which must still be set at
            // this point.
            GridLayerViewModel toRemove = windowViewModel.GetGridLayerViewModel(_activeAlarmInstallationID, id, DisplayMode.SURVEILLANCE);
            if (IsVideowallDispatcherMode)
            {
                // The wall is cleared before the view model is disposed, while the layer entity
                // can still be read.
                RemoveLayerFromVideoWall(toRemove);
            }
            windowViewModel.RemoveAndDisposeGridLayerViewModel(toRemove, DisplayMode.SURVEILLANCE);
        }

        /// <summary>
        /// Only layers bound to a videowall screen module (ID above 0) clear a wall.
        /// </summary>
        private static void RemoveLayerFromVideoWall(GridLayerViewModel layer)
        {
            GridLayerEntity gridLayerEntity = layer.Entity as GridLayerEntity;
            if (gridLayerEntity != null && gridLayerEntity.VideowallScreenModuleID > 0)
            {
                VideoWallInterface alarmVideowallInterface = VideoWallInterface.GetInstanceByModuleID(gridLayerEntity.VideowallScreenModuleInstallationID, gridLayerEntity.VideowallScreenModuleID);
                if (alarmVideowallInterface != null)
                {
                    alarmVideowallInterface.ClearVideowall();
                }
                else
                {
                    Log.Warn("RemoveLayerFromVideoWall", "Could not find VideoWallInterface Instance to Remove Alarm Layer");
                }
            }
        }

        private void CloseWindowForViewModel(VmsWindowViewModel viewModel)
        {
            // A null view model or a view model without a window is ignored.
            viewModel?.Window?.Close();
        }

        private void ExecuteExternalProgram(Alarm alarm)
        {
            // Runs on a worker task. A null alarm is logged and skipped.
            if (alarm == null)
            {
                Log.Warn("ExecuteExternalProgram", " alarm == null");
                return;
            }

            // The command runs only when the scenario asks for it. Command and arguments come from
            // the scenario.
            if (alarm.ExternalProgram.DoExecute)
            {
                EnvironmentUtils.ExecuteCommand(alarm.ExternalProgram.Cmd, alarm.ExternalProgram.Args);
            }
        }

        /// <summary>
        /// If the manager no longer has an active alarm, the alarm already ended elsewhere. The
        /// local UI is torn down instead of sending a confirm with no target.
        /// </summary>
        private void AlarmWindowModel_ConfirmAlarmEvent()
        {
            // Without an open interaction window there is nothing to confirm.
            if (_alarmWindow == null)
                return;

            // The comment typed in the interaction window goes with the confirmation.
            AlarmUserInteractionViewModel viewModel = _alarmWindow.DataContext as AlarmUserInteractionViewModel;
            if (viewModel != null)
            {
                string alarmComment = viewModel.Comment;

                if (InstallationManager.GetInstance().AlarmManager.ActiveAlarm == null)
                {
                    OnAlarmDeactivated(_activeAlarmInstallationID, _activeAlarmScenarioID);
                    return;
                }

                // The manager's current active alarm is confirmed, not the one the window was
                // opened for.
                InstallationManager.GetInstance()
                    .AlarmManager.AlarmConfirmed(InstallationManager.GetInstance().AlarmManager.ActiveAlarm, alarmComment);
            }
        }

        private void AlarmWindowModel_DeferAlarmEvent()
        {
            // Same rule as confirm: if the manager has no active alarm, the local UI is restored;
            // otherwise the deferral is reported with the comment.
            if (_alarmWindow == null)
                return;

            AlarmUserInteractionViewModel viewModel = _alarmWindow.DataContext as AlarmUserInteractionViewModel;
            if (viewModel != null)
            {
                string alarmComment = viewModel.Comment;

                if (InstallationManager.GetInstance().AlarmManager.ActiveAlarm == null)
                {
                    OnAlarmDeactivated(_activeAlarmInstallationID, _activeAlarmScenarioID);
                    return;
                }

                InstallationManager.GetInstance()
                    .AlarmManager.AlarmDeferred(InstallationManager.GetInstance().AlarmManager.ActiveAlarm, alarmComment);
            }
        }

        private void AlarmWindowModel_RejectAlarmEvent()
        {
            // Same rule as confirm: if the manager has no active alarm, the local UI is restored;
            // otherwise the rejection is reported with the comment.
            if (_alarmWindow == null)
                return;

            AlarmUserInteractionViewModel viewModel = _alarmWindow.DataContext as AlarmUserInteractionViewModel;
            if (viewModel != null)
            {
                string alarmComment = viewModel.Comment;

                if (InstallationManager.GetInstance().AlarmManager.ActiveAlarm == null)
                {
                    OnAlarmDeactivated(_activeAlarmInstallationID, _activeAlarmScenarioID);
                    return;
                }

                InstallationManager.GetInstance()
                    .AlarmManager.AlarmRejected(InstallationManager.GetInstance().AlarmManager.ActiveAlarm, alarmComment);
            }
        }

        private void StartDisplayAgentMode()
        {
            // When called from OnDisplayAgentModeChanged the property already holds true, so this
            // assignment changes nothing and triggers no handler.
            IsDisplayAgentMode = true;
            _displayAgentListener.StartDisplayAgent();
        }
        private void StopDisplayAgentMode()
        {
            // Same as the start path: the assignment is a no-op when the setter already holds
            // false.
            IsDisplayAgentMode = false;
            _displayAgentListener.StopDisplayAgent();
        }

        private void StartVideowallDispatcherMode()
        {
            // Sets the flag through the property, then starts the dispatcher. The setter ignores
            // the value when it is already true.
            IsVideowallDispatcherMode = true;
            VideowallDispatcherViewModel.StartVideowallDispatcher();
        }

        private void StopVideowallDispatcherMode()
        {
            // Clears the flag through the property, then stops the dispatcher.
            IsVideowallDispatcherMode = false;
            VideowallDispatcherViewModel.StopVideowallDispatcher();
        }

        /// <summary>
        /// Clears the lock only when it carries the current user's name. A lock taken over by
        /// someone else is left in place.
        /// </summary>
        private void ReleaseBranchLock()
        {
            // Outside configuration mode the installation ID is Guid.Empty, no installation is
            // found, and nothing is released.
            var configurationInstallation = InstallationManager.GetInstance().GetInstallation(ConfigModeInstallationID);
            if (configurationInstallation == null) return;
            var entityAgent = configurationInstallation.EntityAgent;
            var authAgent = configurationInstallation.AuthAgent;

            string lockName;
            string lockDate;
            string lockHost;
            // Only the lock holder's name is compared. Date and host are read but not used here.
            entityAgent.GetBranchLockName(ConfigModeBranchID, out lockName, out lockDate, out lockHost);
            // An exact string comparison. A lock with a differently cased name is left in place.
            if (authAgent != null && string.Equals(lockName, authAgent.GetCurrentUserName()))
            {
                entityAgent.ClearBranchLockName(ConfigModeBranchID);
            }
        }

        /// <summary>
        /// Takes the branch only when the current user already holds it or it is free. A branch
        /// locked by someone else is never forced here, unlike in SelectBranch.
        /// </summary>
        private void SelectBranchWhenNotLocked(long id, out bool lockAquired)
        {
            lockAquired = false;
            var configurationInstallation = InstallationManager.GetInstance().GetInstallation(ConfigModeInstallationID);
            if (configurationInstallation == null) return;
            var entityAgent = configurationInstallation.EntityAgent;
            
            // The lock record is created if missing, before its holder is queried.
            entityAgent.EnsureBranchLockExists(id);
            if (entityAgent.IsBranchLockedByCurrentUser(id))
            {
                // ReleaseBranchLock acts on ConfigModeBranchID, the branch selected before this
                // call. It must run before SetConfigModeBranchID switches to the new one.
                ReleaseBranchLock();
                SetConfigModeBranchID(id);
                lockAquired = true;
            }
            else
            {
                if (!entityAgent.IsBranchLocked(id))
                {
                    ReleaseBranchLock();
                    // A free branch is first locked in the current user's name and then selected.
                    entityAgent.SetBranchLockName(id);
                    SetConfigModeBranchID(id);
                    lockAquired = true;
                }
            }
        }

        public void SelectBranch(long id)
        {
            var configurationInstallation = InstallationManager.GetInstance().GetInstallation(ConfigModeInstallationID);
            if (configurationInstallation == null) return;
            var entityAgent = configurationInstallation.EntityAgent;

            // Open configuration layers must exit first. A veto leaves the current branch
            // selected.
            if (!CheckChangeConfigBranch()) return;
            entityAgent.EnsureBranchLockExists(id);
            // The branch's folders are made sure to exist before the branch can be selected.
            entityAgent.EnsureBranchFoldersExist(id);

            if (entityAgent.IsBranchLockedByCurrentUser(id))
            {
                // Reselecting the branch already held keeps its lock. Releasing it would drop the
                // lock the user is still working under.
                if (ConfigModeBranchID != id) ReleaseBranchLock();
                SetConfigModeBranchID(id);
            }
            else if (!entityAgent.IsBranchLocked(id))
            {
                ReleaseBranchLock();
                entityAgent.SetBranchLockName(id);
                SetConfigModeBranchID(id);
            }
            else
            {
                string lockName;
                string lockDate;
                string lockHost;
                // The lock holder's name is read for the takeover question.
                entityAgent.GetBranchLockName(id, out lockName, out lockDate, out lockHost);
                var entity = entityAgent.GetLightweightEntity(id);
                var message = string.Format(Resource1.ConfigurationBranchLockedMessage, entity.Name, lockName);
                string desc = Resource1.ConfigurationBranchLockedDescription;
                // Any answer other than Yes keeps the current branch and leaves the foreign lock
                // in place.
                if (VmsDialogs.ShowQuestion(message, desc, false) != VmsDialogResult.Yes)
                {
                    return;
                }
                // On Yes the current branch is released and the foreign lock is overwritten in the
                // current user's name.
                ReleaseBranchLock();
                entityAgent.SetBranchLockName(id);
                SetConfigModeBranchID(id);
            }
        }

        /// <summary>
        /// Clears the locks on every other branch, whoever holds them, and then selects this one.
        /// SelectBranch may still ask before taking it over.
        /// </summary>
        public void ReleaseAllBranchLocksExcept(long id)
        {
            var configurationInstallation = InstallationManager.GetInstance().GetInstallation(ConfigModeInstallationID);
            if (configurationInstallation == null) return;
            var entityAgent = configurationInstallation.EntityAgent;

            var branches = entityAgent.GetLightweightEntitiesByType(EntityType.BRANCH_ARCHIVE);
            // The target branch is left out, so its own lock, whoever holds it, is handled by
            // SelectBranch.
            branches.RemoveAll(e => e.ID == id);
            entityAgent.ClearBranchLockNames(branches.ConvertAll(e => e.ID));
            SelectBranch(id);
        }

        /// <summary>
        /// Locks every branch except the current one. Branches already held are skipped. Branches
        /// held by others are taken over after one confirmation: a named prompt for one branch, a
        /// counted prompt for several. Returns false if the user declines.
        /// </summary>
        public bool SelectAllBranches()
        {
            var configurationInstallation = InstallationManager.GetInstance().GetInstallation(ConfigModeInstallationID);
            if (configurationInstallation == null) return false;
            var entityAgent = configurationInstallation.EntityAgent;
            
            // A deferred query that is enumerated once by the loop below. The current branch is
            // left out.
            var branchIDs = entityAgent.GetLightweightEntitiesByType(EntityType.BRANCH_ARCHIVE).Select(branch => branch.ID).Where(id => id != ConfigModeBranchID);

            var aquiredLocks = new List<long>();
            var lockIDs = new List<long>();
            foreach (var id in branchIDs)
            {
                entityAgent.EnsureBranchLockExists(id);
                if (entityAgent.IsBranchLockedByCurrentUser(id)) continue;
                // A branch locked by someone else is counted for the question and still added to
                // the lock list. Example: current branch 1, branch 2 free, branch 3 held by
                // another user: lockIDs is [2, 3], aquiredLocks is [3], and a named prompt asks
                // about 3.
                if (entityAgent.IsBranchLocked(id)) { aquiredLocks.Add(id); }
                lockIDs.Add(id);
            }
            // With no foreign locks there is no question, and the result stays Yes.
            var result = VmsDialogResult.Yes;
            if (aquiredLocks.Count == 1)
            {
                string lockName;
                string lockDate;
                string lockHost;
                var id = aquiredLocks[0];
                entityAgent.GetBranchLockName(id, out lockName, out lockDate, out lockHost);
                var entity = entityAgent.GetLightweightEntity(id);
                var message = string.Format(Resource1.ConfigurationBranchLockedMessage, entity.Name, lockName);
                string desc = Resource1.ConfigurationBranchLockedDescription;
                result = VmsDialogs.ShowQuestion(message, desc, false);
            }
            else if (aquiredLocks.Count > 1)
            {
                var message = string.Format(Resource1.ConfigurationBranchLockedMessageMulti, aquiredLocks.Count);
                string desc = Resource1.ConfigurationBranchLockedDescription;
                result = VmsDialogs.ShowQuestion(message, desc, false);
            }
            if (result != VmsDialogResult.Yes)
            {
                return false;
            }
            // Locks are written only after confirmation, all in one call.
            entityAgent.SetBranchLockNames(lockIDs);
            return true;
        }

        /// <summary>
        /// May be called from any thread. The mode type label is shown only while a branch is
        /// selected, that is, when the ID is 0 or more.
        /// </summary>
        public void SetConfigModeBranchID(long id)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<long>(SetConfigModeBranchID), id);
                return;
            }
            // Assigned first, because the label check and the tree below read the new value.
            ConfigModeBranchID = id;
            if (MainWindow != null)
            {
                MainWindow.ConfigurationTree.SetBranchID(id);
                CheckConfigBranchAndSetConfigModeTypeName();
                // The branch label shows the entity's localized name, or is empty when no entity
                // is found, for example for -1.
                var branch = InstallationManager.GetLightweightEntity(ConfigModeInstallationID, id);
                MainWindow.DisplayConfigurationBranch = (branch != null) ? branch.LocalizedName : string.Empty;
                ViewModel.MainWindow.ConfigurationTree.CheckedChanged();
            }
        }

        public void SetConfigModeTypeName(string name)
        {
            // Stores the name that drives both the type label and CurrentAdminMode. MainWindow is
            // used without a null check, so Init must have run.
            _configModeTypeName = name;
            CheckConfigBranchAndSetConfigModeTypeName();
        }

        private void CheckConfigBranchAndSetConfigModeTypeName()
        {
            // Example: with branch -1 the type label is empty. With branch 5 it shows the stored
            // type name.
            MainWindow.DisplayConfigurationType = ConfigModeBranchID < 0 ? string.Empty : _configModeTypeName;
        }

        public void AddConfigLayerViewModel(ConfigLayerViewModel viewModel)
        {
            // Index -1 places a new layer in the main window and brings an existing one to the
            // front wherever it is.
            ShowConfigLayer(viewModel, -1);
        }

        public IEnumerable<VmsWindowViewModel> AllWindows
        {
            // A new list is built on every read, so callers can change Windows while enumerating.
            get
            {
                // Before Init, MainWindow is null and the list holds a null first entry.
                List<VmsWindowViewModel> windows = new List<VmsWindowViewModel> { MainWindow };
                windows.AddRange(Windows);
                return windows;
            }
        }

        public GridLayerViewModel GetContainingGridLayerForVideoSource(Guid installationID, long entityID,
            DisplayMode mode)
        {
            return _gridLayerHandler.GetContainingGridLayerForVideoSource(installationID, entityID, mode);
        }

        /// <summary>
        /// Index 0 is the main window. Any other index is taken back from the invisible windows or
        /// created, so this never returns null.
        /// </summary>
        public VmsWindowViewModel GetWindowViewModel(int index)
        {
            if (index == 0)
            {
                return MainWindow;
            }

            // Windows on screen are searched first, then hidden ones.
            VmsWindowViewModel windowViewModel = FindWindowViewModel(index);
            if (windowViewModel != null)
            {
                // A hidden window is moved back into Windows and marked visible.
                if (!windowViewModel.Visible)
                {
                    InvisibleWindows.Remove(windowViewModel);
                    windowViewModel.Visible = true;
                    Windows.Add(windowViewModel);
                }
            }
            else
            {
                // A new window for an unknown index is created and added at once.
                windowViewModel = new VmsWindowViewModel(index);
                Windows.Add(windowViewModel);
            }

            // Windows marked StayInLiveMode always remain in surveillance mode.
            windowViewModel.CurrentDisplayMode = windowViewModel.StayInLiveMode ? DisplayMode.SURVEILLANCE : ViewModel.CurrentDisplayMode;

            return windowViewModel;
        }

        public VmsWindowViewModel GetContainingWindowForConfigLayer(IConfigLayerViewModel configLayerViewModel)
        {
            return AllWindows.FirstOrDefault(windowViewModel => windowViewModel.ContainsConfigLayer(configLayerViewModel));
        }

        public VmsWindowViewModel GetContainingWindowForConfigLayer(long id)
        {
            return AllWindows.FirstOrDefault(windowViewModel => windowViewModel.ContainsConfigLayer(id));
        }

        public void ShowConfigLayer(ConfigLayerViewModel configLayerViewModel, int windowIndex)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<ConfigLayerViewModel, int>(ShowConfigLayer), configLayerViewModel, windowIndex);
                return;
            }
            VmsWindowViewModel containingWindowViewModel = GetContainingWindowForConfigLayer(configLayerViewModel);
            if (containingWindowViewModel == null)
            {
                // Indices 0 and below place a new layer in the main window.
                if (windowIndex <= 0)
                {
                    MainWindow.AddConfigLayerViewModel(configLayerViewModel);
                }
                else
                {
                    GetWindowViewModel(windowIndex).AddConfigLayerViewModel(configLayerViewModel);
                }
            }
            else
            {
                // Example: a layer already in window 2 is brought to the front for index -1 or 2.
                // For index 0 it is moved to the main window.
                if (windowIndex < 0 || containingWindowViewModel.WindowIndex == windowIndex)
                {
                    containingWindowViewModel.BringToFrontConfigLayer(configLayerViewModel);
                }
                else
                {
                    containingWindowViewModel.RemoveConfigLayerViewModel(configLayerViewModel);
                    GetWindowViewModel(windowIndex).AddConfigLayerViewModel(configLayerViewModel);
                }
            }
        }
        public VmsWindowViewModel GetContainingWindowForGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            if (!DelegateUtils.CheckAccess())
            {
                // Invoked synchronously on the UI thread. The result is cast back to the window
                // view model.
                return
                    DelegateUtils.Invoke(new Func<Guid, long, DisplayMode, VmsWindowViewModel>(GetContainingWindowForGridLayer),
                        installationID, entityID, mode) as VmsWindowViewModel;
            }
            return AllWindows.FirstOrDefault(windowViewModel => windowViewModel.ContainsGridLayer(installationID, entityID, mode));
        }
        public VmsWindowViewModel GetContainingWindowForGridLayer(IGridLayerViewModel gridLayerViewModel, DisplayMode mode)
        {
            // A null layer gives null. Otherwise the lookup goes to the grid layer handler with
            // the layer's installation and entity IDs.
            if (gridLayerViewModel != null)
            {
                return _gridLayerHandler.GetContainingWindowForGridLayer(gridLayerViewModel.InstallationID,
                    gridLayerViewModel.EntityID, mode);
            }
            return null;
        }

        public void ShowGridLayer(List<LightweightEntity> entities, DisplayMode mode, int windowIndex)
        {
            // Each ShowGridLayer overload that ends with OnProfileChanged rechecks the user
            // interface locking after the layer is shown.
            _gridLayerHandler.ShowGridLayer(entities, mode, windowIndex);
            OnProfileChanged(null, null);
        }

        public void ShowGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex, DigitalPresetPosition digitalZoomPosition)
        {
            ShowGridLayer(installationID, entityID, mode, windowIndex, false, digitalZoomPosition);
        }

        public void ShowDigitalPreset(Guid installationID, long entityID, long digitalPresetID, DisplayMode mode, int windowIndex)
        {
            // Passes the preset ID and no zoom info. Unlike the ShowGridLayer overloads, no
            // locking recheck follows.
            _gridLayerHandler.ShowGridLayer(installationID, entityID, mode, windowIndex, false, digitalPresetID, null);
        }

        public void ShowGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex = -1, bool suppressLayerSelectionChange = false)
        {
            // The default window index of -1 is left to the handler to resolve.
            ShowGridLayer(installationID, entityID, mode, windowIndex, suppressLayerSelectionChange, null);
        }

        public void ShowGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex, bool suppressLayerSelectionChange, DigitalPresetPosition digitalZoomInfo)
        {
            // A preset ID of -1 is passed, so only zoom info can set a position through this path.
            _gridLayerHandler.ShowGridLayer(installationID, entityID, mode, windowIndex, suppressLayerSelectionChange, -1, digitalZoomInfo);
            OnProfileChanged(null, null);
        }
        public void ShowGridLayer(GridLayerViewModel gridLayerViewModel, DisplayMode mode, int windowIndex = -1)
        {
            _gridLayerHandler.ShowGridLayer(gridLayerViewModel, mode, windowIndex);
            OnProfileChanged(null, null);
        }
        public void RemoveAndDisposeGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            // Removes and disposes the layer. RemoveGridLayer below returns it instead, so the
            // caller can reuse it.
            _gridLayerHandler.RemoveAndDisposeGridLayer(installationID, entityID, mode);
        }
        public GridLayerViewModel RemoveGridLayer(Guid installationID, long entityID, DisplayMode mode)
        {
            return _gridLayerHandler.RemoveGridLayer(installationID, entityID, mode);
        }

        public GridLayerViewModel GetVideowallGridLayer(int windowIndex, Guid videowallInstallationID, long videowallScreenModuleID, DisplayMode mode)
        {
            // This overload also passes the window index. The one below leaves it to the handler.
            return _gridLayerHandler.GetVideowallGridLayer(videowallInstallationID, videowallScreenModuleID, mode, windowIndex);
        }

        public GridLayerViewModel GetVideowallGridLayer(Guid videowallInstallationID, long videowallScreenModuleID, DisplayMode mode)
        {
            return _gridLayerHandler.GetVideowallGridLayer(videowallInstallationID, videowallScreenModuleID, mode);
        }
        public void BringToFrontGridLayer(Guid installationID, long entityID, DisplayMode mode, int windowIndex)
        {
            // All four arguments go straight to the grid layer handler.
            _gridLayerHandler.BringToFrontGridLayer(installationID, entityID, mode, windowIndex);
        }
        /// <summary>
        /// Picks the lowest free index from 1 up, either reviving an invisible window or creating a
        /// new one. The bound is count+2, which guarantees one free index.
        /// </summary>
        public void AddWindow()
        {
            var windows = AllWindows.ToList();
            // Example: main window plus windows 1 and 2 gives a count of 3, so i runs from 1 to 4.
            // Indices 1 and 2 are in use and on screen, so 3 is created.
            for (int i = 1; i < windows.Count + 2; i++)
            {
                VmsWindowViewModel windowViewModel = FindWindowViewModel(i);

                if ((windowViewModel) == null)
                {
                    windowViewModel = new VmsWindowViewModel(i);
                    // A new window is initialized from the shared configuration before it becomes
                    // visible.
                    windowViewModel.Init(ConfigurationManager.Conf);
                    windowViewModel.Visible = true;
                    Windows.Add(windowViewModel);
                    break;
                }

                if (!windowViewModel.Visible)
                {
                    InvisibleWindows.Remove(windowViewModel);
                    // A revived window gets the current mode and a locking check before it is
                    // shown.
                    windowViewModel.SetCurrentDisplayMode(ViewModel.CurrentDisplayMode);
                    windowViewModel.CheckForUserInterfaceLocking();
                    windowViewModel.Visible = true;
                    Windows.Add(windowViewModel);
                    break;
                }
            }
        }

        /// <summary>
        /// Reuses a known window for the index. Otherwise it creates the alarm window type for
        /// AlarmWindowIndex and a normal window for any other index.
        /// </summary>
        private void AddWindow(int index)
        {
            VmsWindowViewModel windowViewModel = FindWindowViewModel(index);

            if (windowViewModel == null)
            {
                if (index == AlarmWindowIndex)
                {
                    // The alarm window's grid size comes from the configured maximum rows and
                    // columns.
                    windowViewModel = new VmsAlarmWindowViewModel(ConfigurationManager.Conf.MaxAlarmWindowRows, ConfigurationManager.Conf.MaxAlarmWindowColumns);
                }
                else
                {
                    windowViewModel = new VmsWindowViewModel(index);
                }

                windowViewModel.Init(ConfigurationManager.Conf);
                windowViewModel.Visible = true;
                Windows.Add(windowViewModel);
            }
            else
            {
                // A revived window is not given a display mode here, unlike in AddWindow().
                InvisibleWindows.Remove(windowViewModel);
                windowViewModel.Visible = true;

                if (!Windows.Contains(windowViewModel))
                {
                    Windows.Add(windowViewModel);
                }
            }
        }

        public void AddAlarmWindow()
        {
            AddWindow(AlarmWindowIndex);
            VmsAlarmWindowViewModel alarmWindowViewModel = FindAlarmWindowViewModel();
            if (alarmWindowViewModel != null)
            {
                // The alarm window gets its special grid layer once. Later calls keep the layer it
                // already has.
                if (alarmWindowViewModel.SurveillenceModeGridLayers.GridLayerViewModels.Count == 0)
                {
                    GridLayerViewModel layerViewModel = GridLayerViewModel.CreateAlarmWindowGridLayer();
                    alarmWindowViewModel.AddGridLayerViewModel(layerViewModel, DisplayMode.SURVEILLANCE);
                }
                alarmWindowViewModel.UpdateAlarmCameras(new ObservableCollection<AlarmViewModel>(MainWindow.AlarmList.Elements));
                // Alarm events are registered and the window is shown each time this is called.
                alarmWindowViewModel.RegisterAlarmEvents();
                alarmWindowViewModel.Window.Show();
            }
        }

        private VmsAlarmWindowViewModel FindAlarmWindowViewModel()
        {
            // Exact type comparison, so only VmsAlarmWindowViewModel itself matches, not a
            // subclass.
            var windowViewModel = (VmsAlarmWindowViewModel)Windows.Find(vm => vm.GetType() == typeof(VmsAlarmWindowViewModel));
            if (windowViewModel == null)
            {
                windowViewModel = (VmsAlarmWindowViewModel)InvisibleWindows.Find(vm => vm.GetType() == typeof(VmsAlarmWindowViewModel));
            }
            return windowViewModel;
        }

        private VmsWindowViewModel FindWindowViewModel(int index)
        {
            // Windows on screen win over hidden ones with the same index.
            return Windows.Find((vm => vm.WindowIndex == index)) ?? InvisibleWindows.Find((vm => vm.WindowIndex == index));
        }

        /// <summary>
        /// Closed windows are hidden rather than discarded, so their layers and settings survive
        /// reopening.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs args)
        {
            var window = sender as Window;
            if (window != null)
            {
                var viewModel = window.DataContext as VmsWindowViewModel;
                if (viewModel != null)
                {
                    // The view model moves from Windows to InvisibleWindows and is marked hidden.
                    // The close itself is not cancelled.
                    Windows.Remove(viewModel);
                    viewModel.Visible = false;
                    InvisibleWindows.Add(viewModel);
                }
            }
        }

        public void Init(Base.Configuration.Configuration configuration)
        {
            // Must follow Init(bool), because MainWindow and the window lists are used directly.
            ShowHelpIcons = configuration.ShowHelpIcons;
            MainWindow.Init(configuration);

            // The handler gets a delegate rather than a value, so it always reads the current
            // configuration installation.
            _mainWindowUpdateHandler = new VmsMainWindowViewModelPropertiesUpdateHandler(new DefaultDispatcherWrapper(),
                new DefaultDialogService(), InstallationManager.GetInstance(),
                LicenseChangeNotification.GetInstance(), MainWindow, () => ConfigModeInstallationID);
            _mainWindowUpdateHandler.Update();

            // Index 0 is the main window, which is configured above, so it is skipped here.
            foreach (VmsWindow window in configuration.Windows)
            {
                if (window.Index != 0)
                {
                    // The alarm window's size comes from ConfigurationManager.Conf, not from the
                    // configuration passed in.
                    var windowViewModel = window.Index == AlarmWindowIndex ? new VmsAlarmWindowViewModel(ConfigurationManager.Conf.MaxAlarmWindowRows, ConfigurationManager.Conf.MaxAlarmWindowColumns) : new VmsWindowViewModel(window.Index);
                    windowViewModel.Init(configuration);

                    // Each window's own Init decides its visibility, which puts it into Windows or
                    // InvisibleWindows.
                    if (windowViewModel.Visible)
                    {
                        Windows.Add(windowViewModel);
                    }
                    else
                    {
                        InvisibleWindows.Add(windowViewModel);
                    }
                }
            }

            // The mode setters trigger start and stop of the dispatcher and display agent. The
            // display agent is never started offline.
            CurrentStylingMode = IntToStylingMode(configuration.StylingMode);
            // Setting these properties starts or stops the dispatcher and the display agent
            // through their change handlers.
            IsVideowallDispatcherMode = configuration.VideowallDispatcherMode;
            IsDisplayAgentMode = configuration.VideowallDisplayAgentMode && !_offlineMode;
            CurrentControlMode = (ControlMode)configuration.SelectedSurveillenceModeControl;
        }

        public void ReleaseAllPTZLocks()
        {
            // Only windows on screen are searched, across all their mode layer sets.
            foreach (VmsWindowViewModel window in AllWindows)
            {
                foreach (GridLayersViewModel gridLayersViewModel in window.GetGridLayersViewModels())
                {
                    foreach (GridLayerViewModel gridLayerViewModel in gridLayersViewModel.GridLayerViewModels)
                    {
                        foreach (GridObjectViewModel gridObject in gridLayerViewModel.GridObjects)
                        {
                            CameraGridObjectViewModel camera = gridObject as CameraGridObjectViewModel;
                            if (camera != null && camera.IsPTZCamera)
                            {
                                // Only locks held by this client are released. Locks held
                                // elsewhere are left alone.
                                if(camera.PTZLockStatus == PTZLockStatus.LockedByThisClient || camera.PTZLockStatus == PTZLockStatus.LockedByThisClientViewModel)
                                {
                                    camera.ReleasePTZLock();
                                }
                            }
                        }
                    }
                }
            }
        }

        public void UpdateConfiguration(Base.Configuration.Configuration configuration)
        {
            // Everything is written back into the configuration object passed in.
            configuration.ShowHelpIcons = ShowHelpIcons;
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                windowViewModel.UpdateConfiguration(configuration);
            }

            // Hidden windows are saved too, so their settings survive a restart.
            foreach (VmsWindowViewModel windowViewModel in InvisibleWindows)
            {
                windowViewModel.UpdateConfiguration(configuration);
            }

            configuration.StylingMode = StylingModeToInt(CurrentStylingMode);
            configuration.VideowallDispatcherMode = IsVideowallDispatcherMode;
            configuration.VideowallDisplayAgentMode = IsDisplayAgentMode;
            configuration.SelectedSurveillenceModeControl = (int)CurrentControlMode;
        }

        /// <summary>
        /// The stored integers are 0 Day, 1 Night and 2 OEM. Any other value reads back as Day.
        /// </summary>
        private int StylingModeToInt(StylingMode mode)
        {
            int result = 0;
            switch (mode)
            {
                case StylingMode.Night:
                    result = 1;
                    break;
                case StylingMode.OEM:
                    result = 2;
                    break;
            }

            return result;
        }

        private StylingMode IntToStylingMode(int mode)
        {
            StylingMode result = StylingMode.Day;
            // Example: 1 gives Night, 2 gives OEM, and 0 or 7 both give Day.
            switch (mode)
            {
                case 1:
                    result = StylingMode.Night;
                    break;
                case 2:
                    result = StylingMode.OEM;
                    break;
            }

            return result;
        }

        public void AddStoredLayers(Base.Configuration.Configuration configuration)
        {
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // Only windows on screen get their stored layers. Hidden windows do not.
                windowViewModel.AddStoredLayers(configuration);
            }
        }

        private void CheckRightsAndRemoveLayers()
        {
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // Each window on screen drops layers the user may no longer view.
                windowViewModel.CheckRightsAndRemoveLayers();
            }
        }

        public void AddProfileLayers()
        {
            // Profile layers are shown again for every installation.
            foreach (var installationID in InstallationManager.GetInstance().GetInstallationIDs())
            {
                AddGridLayers(installationID);
            }
        }

        /// <summary>
        /// Every profile layer except the last one is shown without changing the selection. The
        /// last layer therefore ends up selected.
        /// </summary>
        private void AddGridLayers(Guid installationID)
        {
            var installation = InstallationManager.GetInstance().GetInstallation(installationID);
            // An unknown installation is skipped.
            if (installation == null) return;

            var profile = installation.EventAgent.GetCurrentUserProfile();

            long lastLayer = -1;

            // Example: LayerIDs [5, 8, 9] shows 5 and 8 without changing the selection, and 9 with
            // it. With [9, 5, 9], both occurrences of 9 change the selection.
            if (profile.LayerIDs.Count > 0)
                lastLayer = (long)profile.LayerIDs[profile.LayerIDs.Count - 1];

            foreach (long layer in profile.LayerIDs)
            {
                ShowGridLayer(installationID, layer, DisplayMode.SURVEILLANCE, -1, layer != lastLayer);
            }
        }

        private void RemoveGridLayers(Guid installationID)
        {
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // Each window on screen removes the layers of that installation.
                windowViewModel.RemoveGridLayers(installationID);
            }
        }

        public void RemoveVideowallGridLayers()
        {
            foreach (VmsWindowViewModel windowViewModel in AllWindows)
            {
                // Each window on screen removes its videowall layers.
                windowViewModel.RemoveVideowallGridLayers();
            }
        }

        /// <summary>
        /// A window with no selected layer in any mode is hidden. The main window is included.
        /// </summary>
        public void CloseEmptyWindows()
        {
            List<VmsWindowViewModel> windowsToClose = new List<VmsWindowViewModel>();
            foreach (var windowViewModel in AllWindows)
            {
                // A window without any layer set also passes this check, because All over an empty
                // sequence is true.
                if (windowViewModel.GetGridLayersViewModels().All(gridlayersvm => gridlayersvm.SelectedGridLayerViewModel == null))
                {
                    windowsToClose.Add(windowViewModel);
                }
            }

            // Windows are moved to the hidden list only after the loop that reads AllWindows has
            // finished.
            foreach (VmsWindowViewModel windowViewModel in windowsToClose)
            {
                Windows.Remove(windowViewModel);
                windowViewModel.Visible = false;
                InvisibleWindows.Add(windowViewModel);
            }
        }

        private void OnDisplayAgentModeChanged()
        {
            // Reads the static instance, which is expected to be this one.
            if (ViewModel.IsDisplayAgentMode)
            {
                ViewModel.StartDisplayAgentMode();
            }
            else
            {
                ViewModel.StopDisplayAgentMode();
            }
        }

        private void OnVideowallDispatcherModeChanged()
        {
            // Reads the static instance, which is expected to be this one.
            if (ViewModel.IsVideowallDispatcherMode)
            {
                ViewModel.StartVideowallDispatcherMode();
            }
            else
            {
                ViewModel.StopVideowallDispatcherMode();
            }
        }

        /// <summary>
        /// Deselects every layer except the one selected, including the archive audio panel.
        /// </summary>
        public void OnLayerSelected(ILayer selectedLayer)
        {
            foreach (VmsWindowViewModel window in AllWindows)
            {
                foreach (GridLayersViewModel gridLayersViewModel in window.GetGridLayersViewModels())
                {
                    foreach (GridLayerViewModel gridLayerViewModel in gridLayersViewModel.GridLayerViewModels)
                    {
                        // Every grid layer except the selected one is deselected, across all
                        // windows on screen and all modes.
                        if (gridLayerViewModel != selectedLayer)
                        {
                            gridLayerViewModel.LayerDeselect();
                        }
                    }
                }
            }

            // The audio panel is deselected too, unless it is the layer being selected.
            if (selectedLayer != ArchiveAudioPanel.GetInstance(false))
            {
                ArchiveAudioPanel.GetInstance(false).LayerDeselect();
            }
        }

        public Screen GetCurrentScreenOfMainWindow()
        {
            // The main window is passed to the general method.
            return GetCurrentScreenOfWindow(MainWindow);
        }

        /// <summary>
        /// Returns the screen that holds the window centre, or null if the centre is off every
        /// screen.
        /// </summary>
        public Screen GetCurrentScreenOfWindow(VmsWindowViewModel window)
        {
            // The centre is computed from the window's position and size and truncated to whole
            // pixels.
            var centerPoint = new Point((int)(window.Left + window.Width / 2), (int)(window.Top + window.Height / 2));
            return Screen.AllScreens.FirstOrDefault(s => s.Bounds.Contains(centerPoint));
        }

        /// <summary>
        /// Auto-repeat is ignored, so a held key fires its action once. Button hotkeys need an
        /// exact match on both modifiers.
        /// </summary>
        public void OnKeyPressDown(object sender, KeyEventArgs args)
        {
            // Only the first key-down of a held key runs anything below.
            if (args.IsRepeat)
            {
                return;
            }

            var key = KeyboardHelper.GetKey(args);
            var controlDown = KeyboardHelper.IsControlKeyDown();
            var altDown = KeyboardHelper.IsAltKeyDown();

            // Every button with a matching hotkey fires, not just the first.
            foreach (ButtonViewModel buttonViewModel in MainWindow.ButtonList.Elements)
            {
                var button = buttonViewModel.ButtonEntity;
                if (button != null && button.HotKey != Key.None
                    && button.HotKey == key && button.HotKeyModifierAlt == altDown && button.HotKeyModifierControl == controlDown
                    )
                {
                    _buttonHelperInstance.DoButtonAction(button);
                }
            }

            // F1 opens help whatever the modifiers are.
            if (key == Key.F1)
            {
                ShowHelpCommand.Execute(null);
            }

            // Ctrl+1 through Ctrl+5 select modes. Ctrl+Y toggles statistics on the first layer
            // that has a selected object.
            if (controlDown && !altDown)
            {
                // Any key without a case leaves newMode unchanged, so no task is started for it.
                DisplayMode newMode = CurrentDisplayMode;
                switch (key)
                {
                    case Key.D1:
                        newMode = DisplayMode.SURVEILLANCE;
                        break;
                    case Key.D2:
                        newMode = DisplayMode.ARCHIVE;
                        break;
                    case Key.D3:
                        newMode = DisplayMode.REPORT;
                        break;
                    case Key.D4:
                        newMode = DisplayMode.CONFIGURATION;
                        break;
                    case Key.D5:
                        newMode = DisplayMode.LPR;
                        break;
                }

                if (newMode != CurrentDisplayMode)
                {
                    // The mode change runs on a task because it can block on saves and dialogs.
                    Task.Factory.StartNew(() =>
                    {
                        return ViewModel.TryChangeMode(newMode);
                    });
                }

                if (key == Key.Y)
                {
                    foreach (var layerViewModel in GetAllOpenGridLayers())
                    {
                        if (layerViewModel.SelectedGridObject != null)
                        {
                            layerViewModel.SelectedGridObject.StatisticalDataShow = !layerViewModel.SelectedGridObject.StatisticalDataShow;
                            break;
                        }
                    }
                }
            }

            // A locked UI still allows buttons, F1 and mode keys, but blocks configurable
            // shortcuts. Only the first matching shortcut is run.
            if (MainWindow.LockUserInterface)
            {
                return;
            }
            foreach (KeyboardShortcut shortcut in ConfigurationManager.Conf.KeyboardShortcuts)
            {
                // A shortcut needs an exact key and modifier match and must be enabled.
                if (shortcut.HotKey != Key.None
                    && shortcut.HotKey == key && shortcut.HotKeyModifierAlt == altDown && shortcut.HotKeyModifierControl == controlDown
                    && shortcut.Enabled)
                {
                    SetMainWindowOverView(sender, shortcut);
                    return;
                }
            }
        }

        /// <summary>
        /// Switch actions apply only outside main-window fullscreen. Toggle actions need the sender
        /// to be a window view model.
        /// </summary>
        private void SetMainWindowOverView(object sender, KeyboardShortcut shortcut)
        {
            // A shortcut with no action is ignored.
            if (shortcut.Action == KeyboardShortcutAction.NONE) return;

            // The order is switch actions first, then toggle actions, exit and push-to-talk. Each
            // one that is handled ends the method.
            bool switchActionDone = IsSwitchActionDone(shortcut);
            if (switchActionDone)
            {
                return;
            }

            bool toggleActionDone = IsToggleActionDone(sender, shortcut);
            if (toggleActionDone)
            {
                return;
            }

            if (shortcut.Action == KeyboardShortcutAction.EXIT_ACTION)
            {
                // The exit action only raises the escape event. What happens next is up to its
                // subscribers.
                TryPressEscape();
                return;
            }

            if (shortcut.Action == KeyboardShortcutAction.MIC_ON_OR_OFF)
            {
                if (CurrentDisplayMode == DisplayMode.SURVEILLANCE)
                {
                    // Push-to-talk works only in surveillance mode.
                    InitAudioOutDeadTimer();
                }
            }
        }

        private void TryPressEscape()
        {
            // Raised only when a subscriber is attached.
            if (OnEscapeKeyPressed != null)
            {
                OnEscapeKeyPressed();
            }
        }

        private bool IsToggleActionDone(object sender, KeyboardShortcut shortcut)
        {
            if (sender != null)
            {
                // Toggle actions need the sender to be a window view model. A view or a null
                // sender does nothing here.
                VmsWindowViewModel vmsWindowViewModel = sender as VmsWindowViewModel;
                if (vmsWindowViewModel != null)
                {
                    return HandleFullscreenKeyboardAction(shortcut.Action, vmsWindowViewModel)
                           || HandleClick2TrackKeyboardAction(shortcut.Action, vmsWindowViewModel);
                }
            }
            return false;
        }

        private bool IsSwitchActionDone(KeyboardShortcut shortcut)
        {
            // While the main window is in fullscreen, switch actions are ignored and the method
            // returns false.
            return !MainWindow.FullScreenMode && HandleControlKeyboardAction(shortcut.Action);
        }

        private static bool HandleClick2TrackKeyboardAction(KeyboardShortcutAction shortcutAction, VmsWindowViewModel vmsWindowViewModel)
        {
            if (shortcutAction == KeyboardShortcutAction.CLICK_TO_TRACK)
            {
                vmsWindowViewModel.ToggleClick2Track();
                return true;
            }
            return false;
        }

        private static bool HandleFullscreenKeyboardAction(KeyboardShortcutAction shortcutAction, VmsWindowViewModel vmsWindowViewModel)
        {
            if (shortcutAction == KeyboardShortcutAction.FULLSCREEN)
            {
                vmsWindowViewModel.ToggleFullScreenMode();
                return true;
            }
            return false;
        }

        private bool HandleControlKeyboardAction(KeyboardShortcutAction shortcutAction)
        {
            // Returns true when the action is one of the four switch actions, whether or not the
            // current mode changes anything.
            switch (shortcutAction)
            {
                case KeyboardShortcutAction.SWITCH_VIS_HIDE:
                    SwitchModeVisibilityHide();
                    return true;
                case KeyboardShortcutAction.SWITCH_DATA_EXPAND_COLLAPSE:
                    SwitchModeDataExpandCollapse();
                    return true;
                case KeyboardShortcutAction.SWITCH_OVERVIEW_EXPAND_COLLAPSE:
                    SwitchModeOverviewExpandCollapse();
                    return true;
                case KeyboardShortcutAction.SWITCH_QUERY_EXPAND_COLLAPSE:
                    SwitchModeQueryExpandCollapse();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Turns the microphone on for push-to-talk. A 1 s timer then checks whether the shortcut
        /// is still held, in case the key-up event is missed.
        /// </summary>
        private void InitAudioOutDeadTimer()
        {
            _pushToTalkActive = true;
            MainWindow.GlobalAudioSettings.MicrophoneEnabled = true;

            // Only one timer exists. A later call while the timer runs only turns the microphone
            // on again.
            if (_audioOutDeadTimer == null)
            {
                // Ticks every second. AutoReset is true, but the handler disposes of the timer
                // after its first check that does not return early.
                _audioOutDeadTimer = new Timer(1000) { AutoReset = true };
                _audioOutDeadTimer.Elapsed += OnAudioDeadTimerExecution;
                _audioOutDeadTimer.Start();
            }
        }

        private void SwitchModeQueryExpandCollapse()
        {
            // Each mode toggles its own query panel. Other modes change nothing.
            switch (CurrentDisplayMode)
            {
                case DisplayMode.SURVEILLANCE:
                    MainWindow.SurveillenceControlCollapsed = !MainWindow.SurveillenceControlCollapsed;
                    break;
                case DisplayMode.ARCHIVE:
                    MainWindow.ArchiveQueryCollapsed = !MainWindow.ArchiveQueryCollapsed;
                    break;
                case DisplayMode.LPR:
                    MainWindow.LPRQueryCollapsed = !MainWindow.LPRQueryCollapsed;
                    break;
            }
        }

        private void SwitchModeOverviewExpandCollapse()
        {
            // Each mode toggles its own overview panel. Other modes change nothing.
            switch (CurrentDisplayMode)
            {
                case DisplayMode.SURVEILLANCE:
                    MainWindow.SurveillenceOverviewCollapsed = !MainWindow.SurveillenceOverviewCollapsed;
                    break;
                case DisplayMode.ARCHIVE:
                    MainWindow.ArchiveOverviewCollapsed = !MainWindow.ArchiveOverviewCollapsed;
                    break;
                case DisplayMode.LPR:
                    MainWindow.LPROverviewCollapsed = !MainWindow.LPROverviewCollapsed;
                    break;
            }
        }

        private void SwitchModeDataExpandCollapse()
        {
            // Each mode toggles its own data panel. Other modes change nothing.
            switch (CurrentDisplayMode)
            {
                case DisplayMode.SURVEILLANCE:
                    MainWindow.SurveillenceListCollapsed = !MainWindow.SurveillenceListCollapsed;
                    break;
                case DisplayMode.ARCHIVE:
                    MainWindow.ArchivePlayerCollapsed = !MainWindow.ArchivePlayerCollapsed;
                    break;
                case DisplayMode.LPR:
                    MainWindow.LPRDataCollapsed = !MainWindow.LPRDataCollapsed;
                    break;
            }
        }

        private void SwitchModeVisibilityHide()
        {
            // Each mode toggles its own hide flag. Other modes change nothing.
            switch (CurrentDisplayMode)
            {
                case DisplayMode.SURVEILLANCE:
                    MainWindow.SurveillenceControlHide = !MainWindow.SurveillenceControlHide;
                    break;
                case DisplayMode.ARCHIVE:
                    MainWindow.ArchiveOverviewHide = !MainWindow.ArchiveOverviewHide;
                    break;
                case DisplayMode.LPR:
                    MainWindow.LPROverviewHide = !MainWindow.LPROverviewHide;
                    break;
            }
        }

        public void OnKeyPressUp(KeyEventArgs args)
        {
            var key = KeyboardHelper.GetKey(args);
            var controlDown = KeyboardHelper.IsControlKeyDown();
            var altDown = KeyboardHelper.IsAltKeyDown();

            // Every button with a matching hotkey gets its release action.
            foreach (ButtonViewModel buttonViewModel in MainWindow.ButtonList.Elements)
            {
                var button = buttonViewModel.ButtonEntity;
                if (button != null && button.HotKey != Key.None
                    && button.HotKey == key && button.HotKeyModifierAlt == altDown && button.HotKeyModifierControl == controlDown
                    )
                {
                    MouseUpOnButton(button);
                }
            }

            // While push-to-talk is active, the microphone stays on as long as the shortcut is
            // still held.
            if (_pushToTalkActive)
            {
                // If the push-to-talk shortcut is still down, the microphone stays on.
                if (IsAudioOutKeyboardShortcutPressed())
                {
                    return;
                }
                MainWindow.GlobalAudioSettings.MicrophoneEnabled = false;
                _pushToTalkActive = false;
            }
        }

        /// <summary>
        /// With UseSecondAction, mouse down runs the first action and mouse up runs the second.
        /// Both are blocked in configuration mode.
        /// </summary>
        public void MouseDownOnButton(SolneDor.BusinessLogic.HeavyweightEntities.Button button)
        {
            // Set before the availability check, so LostFocusOnButton can still send the release
            // action.
            _mouseDown = true;

            if (!ButtonAvailable(button)) return;

            if (button.ButtonType == ButtonType.PUSH_BUTTON && button.UseSecondAction && button.Action != null)
            {
                _buttonHelperInstance.DoAction(button.InstallationID, button.Action.ActionID);
            }
        }

        public void MouseUpOnButton(SolneDor.BusinessLogic.HeavyweightEntities.Button button)
        {
            // Cleared before the availability check, so a lost focus does not send the release
            // action twice.
            _mouseDown = false;

            if (!ButtonAvailable(button)) return;

            if (button.ButtonType == ButtonType.PUSH_BUTTON && button.UseSecondAction && button.SecondAction != null)
            {
                _buttonHelperInstance.DoAction(button.InstallationID, button.SecondAction.ActionID);
            }
        }

        private bool ButtonAvailable(SolneDor.BusinessLogic.HeavyweightEntities.Button button)
        {
            if (button == null)
            {
                Log.Warn("ButtonAvailable", " No Entity set");
                return false;
            }
            // Buttons are blocked only in configuration mode.
            return !ConfigMode;
        }

        /// <summary>
        /// The joystick button action runs the button action and then the press action on down, and
        /// the release action on up. Buttons are read from the first installation.
        /// </summary>
        private void OnJoystickEvent(long joystickId, JoystickButtonAction action)
        {
            if (action.Type == JoystickButtonActionType.INVOKE_SOLNEDOR_BUTTON_ACTION)
            {
                // Goes through the dispatcher directly rather than through the helper used
                // elsewhere. The effect is the same synchronous hop.
                if (!DelegateUtils.Dispatcher.CheckAccess())
                {
                    DelegateUtils.Dispatcher.Invoke(new Action<long, JoystickButtonAction>(OnJoystickEvent), joystickId, action);
                    return;
                }
                var buttonID = ((SolneDorButtonAction)action).EntityID;
                // The button is looked up in the first installation only, so at least one
                // installation is required.
                var coreInstallationID = InstallationManager.GetInstance().GetInstallationIDs()[0];
                var result = InstallationManager.GetInstance().GetInstallation(coreInstallationID).EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.Button>(buttonID);

                // A failed or empty lookup is ignored.
                if (result.Result == Error.OK && result.ReturnValue != null)
                {
                    if (action.ButtonDown)
                    {
                        _buttonHelperInstance.DoButtonAction(result.ReturnValue);
                        MouseDownOnButton(result.ReturnValue);
                    }
                    else
                    {
                        MouseUpOnButton(result.ReturnValue);
                    }
                }
            }
        }

        private void SetupJoystickListener()
        {
            // Subscribes with += only. ClearJoystickListener removes the handler again.
            JoystickManagerFactory.GetInstance().ButtonAction += OnJoystickEvent;
        }

        private void ClearJoystickListener()
        {
            // Called from Dispose while the joystick manager still exists.
            JoystickManagerFactory.GetInstance().ButtonAction -= OnJoystickEvent;
        }

        /// <summary>
        /// A button that loses focus while pressed still gets its release action.
        /// </summary>
        public void LostFocusOnButton(SolneDor.BusinessLogic.HeavyweightEntities.Button button)
        {
            // Only a button that is still pressed gets its release action.
            if (_mouseDown)
            {
                MouseUpOnButton(button);
            }
        }

        /// <summary>
        /// Assumes a MIC_ON_OR_OFF shortcut is configured. Find returns null when there is none.
        /// </summary>
        private bool IsAudioOutKeyboardShortcutPressed()
        {
            var controlDown = KeyboardHelper.IsControlKeyDown();
            var altDown = KeyboardHelper.IsAltKeyDown();
            var shortcut =
                ConfigurationManager.Conf.KeyboardShortcuts.Find(
                    a => a.Action == KeyboardShortcutAction.MIC_ON_OR_OFF);

            // The key state is read from the keyboard now, not from an event, and both modifiers
            // must match.
            return Keyboard.IsKeyDown(shortcut.HotKey) &&
                   shortcut.HotKeyModifierAlt == altDown && shortcut.HotKeyModifierControl == controlDown &&
                   shortcut.Enabled;
        }

        #region Fields
        private bool _mouseDown;
        public int SplitterWidth
        {
            // Reads and writes the shared configuration directly, without a change notification.
            get { return ConfigurationManager.Conf.SplitterWidth; }
            set { ConfigurationManager.Conf.SplitterWidth = value; }
        }

        public double SplitterHeight
        {
            // Same direct link to the configuration as SplitterWidth.
            get { return ConfigurationManager.Conf.SplitterHeight; }
            set { ConfigurationManager.Conf.SplitterHeight = value; }
        }

        #endregion

        #region Events
        public delegate void EscapeKeyPressed();
        /// <summary>
        /// Raised by the exit keyboard shortcut through TryPressEscape.
        /// </summary>
        public event EscapeKeyPressed OnEscapeKeyPressed;
        /// <summary>
        /// Created by InitAudioOutDeadTimer and disposed either by its own handler or by Dispose.
        /// </summary>
        private Timer _audioOutDeadTimer = null;
        /// <summary>
        /// Timer ticks arrive on a pool thread and are marshalled to the UI thread. The timer
        /// disposes of itself after its first real check, whether or not push-to-talk ended.
        /// </summary>
        private void OnAudioDeadTimerExecution(object sender, ElapsedEventArgs e)
        {
            // If push-to-talk has already ended, the handler only disposes of the timer.
            if (_pushToTalkActive)
            {
                if (!DelegateUtils.CheckAccess())
                {
                    DelegateUtils.Invoke(new Action<object, ElapsedEventArgs>(OnAudioDeadTimerExecution), sender, e);
                    return;
                }
                if (IsAudioOutKeyboardShortcutPressed())
                {
                    return;
                }
                // Goes through the key-up path, which checks the shortcut again and turns the
                // microphone off.
                OnKeyPressUp(null);
            }
            if (_audioOutDeadTimer != null)
            {
                _audioOutDeadTimer.Stop();
                _audioOutDeadTimer.Elapsed -= OnAudioDeadTimerExecution;
                _audioOutDeadTimer.Dispose();
                _audioOutDeadTimer = null;
            }
        }
        #endregion
    }
}
