/*
 * Main-window view model: it holds the collapsed and hidden state of each display mode's panels,
 * feature-availability flags, mode tooltips and the child view models for trees, lists, PTZ,
 * patrols, report mode and search. The constructor builds the child view models first, then
 * subscribes to installation events, then loads panel state from ConfigurationManager.Conf; from
 * then on each panel setter writes every change straight back to that configuration. Init and
 * UpdateConfiguration pass a configuration object on to the children that need it, and Dispose
 * unsubscribes and tears those children down. Installation events can raise a storage warning
 * dialog on the UI thread, or open an archive layer in offline mode, and changes to the alarm and
 * system-event lists keep a combined counter up to date.
 */
using System;
using System.Collections.Specialized;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanratra.Media.Contract;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.ViewerCore;
using SolneDor.Controls.SIP;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.LPR;
using SolneDor.Controls.ViewModels.Patrol;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.Controls.ViewModels.SurveillanceMode;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System.Windows;
using SolneDor.BusinessLogic.Sound;
using SolneDor.TextResources;
using System.Linq.Expressions;

using SolneDor.Base.Statistics;

namespace SolneDor.Controls.ViewModels
{
	public class VmsMainWindowViewModel : VmsWindowViewModel, IVmsMainWindowViewModelProperties
	{
		/// <summary>
		/// Shared by all instances; used only to log a swallowed exception in Dispose and a
		/// suppressed warning in HandleMDBZoneAlmostFullEvent.
		/// </summary>
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VmsMainWindowViewModel));
		/// <summary>
		/// Set just before the storage warning dialog opens and cleared after it returns, so
		/// further MdsZoneAlmostFull events are ignored while the dialog is up.
		/// </summary>
		private bool _mdsZoneAlmostFullWarningAlreadyShown;
		/// <summary>
		/// Replaced by CreateTreeViewModels, which disposes any earlier instance before creating a
		/// new one.
		/// </summary>
		private UserEntityTreeEventHandler _userEntityTreeEventHandler;
		/// <summary>
		/// Kept in a field so Dispose can release it after the system event list has been built on
		/// top of it.
		/// </summary>
		private SystemEventHandlerInformationProvider _systemEventHandlerInformationProvider;
		private SystemEventHandler _systemEventHandler;

		/// <summary>
		/// Fixed once by the constructor; the getters of four of the five mode-availability flags,
		/// the command's CanExecute and the event handlers all read it.
		/// </summary>
		public bool IsOfflineMode { get; }
		public bool IsOnlineMode => !IsOfflineMode;
		public ICommand LoadedCommand => new SolneDor.Base.RelayCommand((param) => { });
		public ICommand AddOfflineCameraCommand { get; }
		public System.Windows.Window View { get; set; }
		public IArchivePlayerUI ArchivePanel { get; set; }

		private bool _accessControlDataEditorAvailable;
		/// <summary>
		/// Plain notifying property; unlike the panel flags further down, it is not written to the
		/// configuration.
		/// </summary>
		public bool AccessControlDataEditorAvailable {
			get => _accessControlDataEditorAvailable;
			set => Set(ref _accessControlDataEditorAvailable, value);
		}

		private ConfigModeCategories _currentSelectedEntityCategory;
		/// <summary>
		/// Starts as Hardware, which InitPropertyBackingFields assigns directly to the field.
		/// </summary>
		public ConfigModeCategories CurrentSelectedEntityCategory {
			get => _currentSelectedEntityCategory;
			set => Set(ref _currentSelectedEntityCategory, value);
		}

		private bool _rendererKeepAspectRatio;
		public bool RendererKeepAspectRatio
		{
			get => _rendererKeepAspectRatio;
			// Acts only when Set returns true and the new value also differs from the stored
			// configuration value. Then the value is saved and pushed to every open grid layer.
			// When SetPropertiesFromConfiguration assigns the configuration value at startup, the
			// second test fails, so no layer is touched.
			set
			{
				if (Set(ref _rendererKeepAspectRatio, value) &&
					RendererKeepAspectRatio != ConfigurationManager.Conf.GridElementKeepAspectRatio)
				{
					ConfigurationManager.Conf.GridElementKeepAspectRatio = RendererKeepAspectRatio;

					foreach (var layerViewModel in ApplicationViewModel.ViewModel.GetAllOpenGridLayers())
					{
						layerViewModel.KeepAspectRatio = RendererKeepAspectRatio;
					}
				}
			}
		}

		private bool _borderlessDisplay;
		/// <summary>
		/// Stored inverted in the configuration: SetPropertiesFromConfiguration reads it as the
		/// negation of GridElementBorderAlwaysVisible, and UpdateConfiguration writes it back the
		/// same way.
		/// </summary>
		public bool BorderlessDisplay
		{
			get => _borderlessDisplay;
			set => Set(ref _borderlessDisplay, value);
		}

		// Surveillance
		private bool _surveillenceOverviewCollapsed;
		/// <summary>
		/// Each panel flag in this region and the ones below follows one pattern: the configuration
		/// is written only when Set returns true, so assigning the current value again causes no
		/// write.
		/// </summary>
		public bool SurveillenceOverviewCollapsed
		{
			get => _surveillenceOverviewCollapsed;
			set
			{
				if (Set(ref _surveillenceOverviewCollapsed, value))
				{
					ConfigurationManager.Conf.SurveillenceOverviewCollapsed = SurveillenceOverviewCollapsed;
				}
			}
		}

		private bool _surveillenceControlCollapsed;
		public bool SurveillenceControlCollapsed
		{
			get => _surveillenceControlCollapsed;
			set
			{
				if (Set(ref _surveillenceControlCollapsed, value))
				{
					ConfigurationManager.Conf.SurveillenceControlCollapsed = SurveillenceControlCollapsed;
				}
			}
		}

		private bool _surveillenceControlHide;
		public bool SurveillenceControlHide
		{
			get => _surveillenceControlHide;
			set
			{
				if (Set(ref _surveillenceControlHide, value))
				{
					ConfigurationManager.Conf.SurveillenceControlHide = SurveillenceControlHide;
				}
			}
		}

		private bool _surveillenceListCollapsed;
		public bool SurveillenceListCollapsed
		{
			get => _surveillenceListCollapsed;
			set
			{
				if (Set(ref _surveillenceListCollapsed, value))
				{
					ConfigurationManager.Conf.SurveillenceListCollapsed = SurveillenceListCollapsed;
				}
			}
		}


		// Archivemode
		private bool _archiveOverviewCollapsed;
		/// <summary>
		/// Archive mode panels, saved under configuration keys of the same names.
		/// </summary>
		public bool ArchiveOverviewCollapsed
		{
			get => _archiveOverviewCollapsed;
			set
			{
				if (Set(ref _archiveOverviewCollapsed, value))
				{
					ConfigurationManager.Conf.ArchiveOverviewCollapsed = ArchiveOverviewCollapsed;
				}
			}
		}

		private bool _archiveOverviewHide;
		public bool ArchiveOverviewHide
		{
			get => _archiveOverviewHide;
			set
			{
				if (Set(ref _archiveOverviewHide, value))
				{
					ConfigurationManager.Conf.ArchiveOverviewHide = ArchiveOverviewHide;
				}
			}
		}

		private bool _archiveQueryCollapsed;
		public bool ArchiveQueryCollapsed
		{
			get => _archiveQueryCollapsed;
			set
			{
				if (Set(ref _archiveQueryCollapsed, value))
				{
					ConfigurationManager.Conf.ArchiveQueryCollapsed = ArchiveQueryCollapsed;
				}
			}
		}

		private bool _archivePlayerCollapsed;
		public bool ArchivePlayerCollapsed
		{
			get => _archivePlayerCollapsed;
			set
			{
				if (Set(ref _archivePlayerCollapsed, value))
				{
					ConfigurationManager.Conf.ArchivePlayerCollapsed = ArchivePlayerCollapsed;
				}
			}
		}


		// LPRmode
		private bool _lprOverviewCollapsed;
		/// <summary>
		/// LPR mode panels; LPRDataCollapsed is the fifth panel that the archive group does not
		/// have.
		/// </summary>
		public bool LPROverviewCollapsed
		{
			get => _lprOverviewCollapsed;
			set
			{
				if (Set(ref _lprOverviewCollapsed, value))
				{
					ConfigurationManager.Conf.LPROverviewCollapsed = LPROverviewCollapsed;
				}
			}
		}

		private bool _lprOverviewHide;
		public bool LPROverviewHide
		{
			get => _lprOverviewHide;
			set
			{
				if (Set(ref _lprOverviewHide, value))
				{
					ConfigurationManager.Conf.LPROverviewHide = LPROverviewHide;
				}
			}
		}

		private bool _lprQueryCollapsed;
		public bool LPRQueryCollapsed
		{
			get => _lprQueryCollapsed;
			set
			{
				if (Set(ref _lprQueryCollapsed, value))
				{
					ConfigurationManager.Conf.LPRQueryCollapsed = LPRQueryCollapsed;
				}
			}
		}

		private bool _lprPlayerCollapsed;
		public bool LPRPlayerCollapsed
		{
			get => _lprPlayerCollapsed;
			set
			{
				if (Set(ref _lprPlayerCollapsed, value))
				{
					ConfigurationManager.Conf.LPRPlayerCollapsed = LPRPlayerCollapsed;
				}
			}
		}

		private bool _lprDataCollapsed;
		public bool LPRDataCollapsed
		{
			get => _lprDataCollapsed;
			set
			{
				if (Set(ref _lprDataCollapsed, value))
				{
					ConfigurationManager.Conf.LPRDataCollapsed = LPRDataCollapsed;
				}
			}
		}


		// Pattern View
		private bool _reportQueryCollapsed;
		public bool ReportQueryCollapsed
		{
			get => _reportQueryCollapsed;
			set
			{
				if (Set(ref _reportQueryCollapsed, value))
				{
					ConfigurationManager.Conf.ReportQueryCollapsed = ReportQueryCollapsed;
				}
			}
		}


		// Configuration View
		private bool _configurationBranchesCollapsed;
		/// <summary>
		/// Configuration mode panels. SetPropertiesFromConfiguration loads all of them except
		/// ConfigurationDetailHide.
		/// </summary>
		public bool ConfigurationBranchesCollapsed
		{
			get => _configurationBranchesCollapsed;
			set
			{
				if (Set(ref _configurationBranchesCollapsed, value))
				{
					ConfigurationManager.Conf.ConfigurationBranchesCollapsed = ConfigurationBranchesCollapsed;
				}
			}
		}

		private bool _configurationBranchesHide;
		public bool ConfigurationBranchesHide
		{
			get => _configurationBranchesHide;
			set
			{
				if (Set(ref _configurationBranchesHide, value))
				{
					ConfigurationManager.Conf.ConfigurationBranchesHide = ConfigurationBranchesHide;
				}
			}
		}

		private bool _configurationSelectionCollapsed;
		public bool ConfigurationSelectionCollapsed
		{
			get => _configurationSelectionCollapsed;
			set
			{
				if (Set(ref _configurationSelectionCollapsed, value))
				{
					ConfigurationManager.Conf.ConfigurationSelectionCollapsed = ConfigurationSelectionCollapsed;
				}
			}
		}

		private bool _configurationDetailCollapsed;
		public bool ConfigurationDetailCollapsed
		{
			get => _configurationDetailCollapsed;
			set
			{
				if (Set(ref _configurationDetailCollapsed, value))
				{
					ConfigurationManager.Conf.ConfigurationDetailCollapsed = ConfigurationDetailCollapsed;
				}
			}
		}

		private bool _configurationDetailHide;
		public bool ConfigurationDetailHide
		{
			get => _configurationDetailHide;
			set
			{
				Set(ref _configurationDetailHide, value);
			}
		}

		private bool _configurationSearchCollapsed;
		public bool ConfigurationSearchCollapsed
		{
			get => _configurationSearchCollapsed;
			set
			{
				if (Set(ref _configurationSearchCollapsed, value))
				{
					ConfigurationManager.Conf.ConfigurationSearchCollapsed = ConfigurationSearchCollapsed;
				}
			}
		}

		// Hint: TreeViews
		public UserLiveTreeViewModel SurveillenceTree { get; set; }
		public UserArchiveTreeViewModel ArchiveTree { get; set; }
		public UserArchiveTreeViewModel LPRTree { get; set; }
		public ConfigurationTreeViewModel ConfigurationTree { get; set; }
		public LprViewModel LprViewModel { get; set; }
		public ConfigModeSearchViewModel ConfigurationSearch { get; set; }
		public ButtonListViewModel ButtonList { get; set; }
		public PatrolListViewModel Patrols { get; set; }
		public SystemEventListViewModel SystemEventList { get; set; }
		public AlarmListViewModel AlarmList { get; set; }
		public MergedAlarmSystemEventListViewModel MergedAlarmSystemList { get; set; }

		/// <summary>
		/// Starts true, while MergedListSelected starts false but is then loaded from the
		/// configuration in CreateSystemAndAlarmList.
		/// </summary>
		private bool _alarmListSelected = true;
		public bool AlarmListSelected
		{
			get { return _alarmListSelected; }
			set { Set(ref _alarmListSelected, value); }
		}

		private Visibility _alarmCountVisible = Visibility.Collapsed;
		/// <summary>
		/// Steuert Sichtbarkeit des neuen AlarmCounter
		/// </summary>
		public Visibility AlarmCountVisible
		{
			get { return _alarmCountVisible; }
			set
			{
				Set(ref _alarmCountVisible, value);
			}
		}

		private int _alarmCount;
		/// <summary>
		/// Anzahl der Alarme bzw. SystemEvents
		/// </summary>
		public int AlarmCount
		{
			get { return _alarmCount; }
			set
			{
				Set(ref _alarmCount, value);
			}
		}

		private bool _mergedListSelected;
		public bool MergedListSelected
		{
			get { return _mergedListSelected; }
			set { Set(ref _mergedListSelected, value); }
		}

		public ExportStatusListViewModel ExportStatusList { get; set; }
		public PTZViewModel PTZ { get; set; }
		public PhoneViewModel Phone { get; set; }
		public VideowallDispatcherViewModel VideoWallDispatcher { get; set; }

		private bool _showExportReportMenu = true;
		/// <summary>
		/// On the SSI version the getter always returns false and the setter stores false whatever
		/// it is given. CreateViewModels sets it to false in every case.
		/// </summary>
		public bool ShowExportReportMenu
		{
			get { return !OemResources.IsOnSSIVersion && _showExportReportMenu; }
			set
			{
				if (OemResources.IsOnSSIVersion)
				{
					Set(ref _showExportReportMenu, false);
				}
				else
				{
					Set(ref _showExportReportMenu, value);
				}
			}
		}
		public ReportModeWindowViewModel ReportMode { get; set; }
		public BranchesTreeViewModel Branches { get; set; }

		public IArchivePlayerViewModel ArchivePlayerViewModel { get; set; }
		public IArchivePlayerViewModel LPRPlayerViewModel { get; set; }
		public ArchiveAlarmControlViewModel ArchiveAlarmControl { get; set; }

		private bool _surveillanceModeAvailable = true;
		/// <summary>
		/// Offline mode always forces this to false, whatever was assigned. The report, config and
		/// LPR flags below work the same way, while ArchiveModeAvailable stays usable offline.
		/// </summary>
		public bool SurveillanceModeAvailable
		{
			get
			{
				return _surveillanceModeAvailable && !IsOfflineMode;
			}
			set
			{
				Set(ref _surveillanceModeAvailable, value);
			}
		}

		private string _surveillanceModeToolTip;
		public string SurveillanceModeToolTip
		{
			get { return _surveillanceModeToolTip; }
			set { Set(ref _surveillanceModeToolTip, value); }
		}

		private bool _archiveModeAvailable = true;
		public bool ArchiveModeAvailable
		{
			get { return _archiveModeAvailable; }
			set
			{
				Set(ref _archiveModeAvailable, value);
			}
		}

		private string _archiveModeToolTip;
		public string ArchiveModeToolTip
		{
			get { return _archiveModeToolTip; }
			set { Set(ref _archiveModeToolTip, value); }
		}

		private bool _reportModeAvailable = true;
		public bool ReportModeAvailable
		{
			get
			{
				return _reportModeAvailable && !IsOfflineMode;
			}
			set
			{
				Set(ref _reportModeAvailable, value);
			}
		}

		private string _reportModeToolTip;
		public string ReportModeToolTip
		{
			get { return _reportModeToolTip; }
			set { Set(ref _reportModeToolTip, value); }
		}

		private bool _configModeAvailable = true;
		public bool ConfigModeAvailable
		{
			get
			{
				return _configModeAvailable && !IsOfflineMode;
			}
			set
			{
				Set(ref _configModeAvailable, value);
			}
		}

		private string _configModeToolTip = string.Empty;
		public string ConfigModeToolTip
		{
			get { return _configModeToolTip; }
			set { Set(ref _configModeToolTip, value); }
		}

		private bool _lprModeAvailable = true;
		public bool LPRModeAvailable
		{
			get
			{
				return _lprModeAvailable && !IsOfflineMode;
			}
			set
			{
				Set(ref _lprModeAvailable, value);
			}
		}

		private string _lprModeToolTip = string.Empty;
		public string LPRModeToolTip
		{
			get { return _lprModeToolTip; }
			set { Set(ref _lprModeToolTip, value); }
		}

		/// <summary>
		/// Built in the constructor from an adapter that reads CurrentDisplayMode and asks the
		/// application view model to switch modes.
		/// </summary>
		public ModeButtonsProperties ModeButtonsProperties { get; }

		private bool _getProductIDAvailable = true;
		/// <summary>
		/// On the SSI version this reads true whatever was assigned; the upload and activate
		/// license flags below behave the same way.
		/// </summary>
		public bool GetProductIDAvailable
		{
			get
			{
				return OemResources.IsOnSSIVersion || _getProductIDAvailable;
			}
			set
			{
				Set(ref _getProductIDAvailable, value);
			}
		}

		private bool _uploadLicenseAvailable = true;
		public bool UploadLicenseAvailable
		{
			get
			{
				return OemResources.IsOnSSIVersion || _uploadLicenseAvailable;
			}
			set
			{
				Set(ref _uploadLicenseAvailable, value);
			}
		}

		private bool _activateLicenseAvailable = true;
		public bool ActivateLicenseAvailable
		{
			get
			{
				return OemResources.IsOnSSIVersion || _activateLicenseAvailable;
			}
			set
			{
				Set(ref _activateLicenseAvailable, value);
			}
		}

		private bool _multiInstallationLoginAvailable = true;
		public bool MultiInstallationLoginAvailable
		{
			get
			{
				return _multiInstallationLoginAvailable;
			}
			set
			{
				Set(ref _multiInstallationLoginAvailable, value);
			}
		}

		private bool _sequentialAlarmWindowAvailable = true;
		public bool SequentialAlarmWindowAvailable
		{
			get
			{
				return _sequentialAlarmWindowAvailable;
			}
			set
			{
				Set(ref _sequentialAlarmWindowAvailable, value);
			}
		}

		private bool _clientConfigurationAvailable = true;
		public bool ClientConfigurationAvailable
		{
			get
			{
				return _clientConfigurationAvailable;
			}
			set
			{
				Set(ref _clientConfigurationAvailable, value);
			}
		}

		private bool _customFontColorsAvailable = true;
		public bool CustomFontColorsAvailable
		{
			get
			{
				return _customFontColorsAvailable;
			}
			set
			{
				Set(ref _customFontColorsAvailable, value);
			}
		}

		private bool _changePasswordAvailable = true;
		public bool ChangePasswordAvailable
		{
			get
			{
				return _changePasswordAvailable;
			}
			set
			{
				Set(ref _changePasswordAvailable, value);
			}
		}

		private bool _cameraSharingAvailable = true;
		public bool CameraSharingAvailable
		{
			get
			{
				return _cameraSharingAvailable;
			}
			set
			{
				Set(ref _cameraSharingAvailable, value);
			}
		}

		/// <summary>
		/// The only availability flag here that starts false.
		/// </summary>
		private bool _multiExportAvailable;
		public bool MultiExportAvailable
		{
			get
			{
				return _multiExportAvailable;
			}
			set
			{
				Set(ref _multiExportAvailable, value);
			}
		}

		private bool _showWriteProtectionAvailable = true;
		public bool ShowWriteProtectionAvailable
		{
			get
			{
				return _showWriteProtectionAvailable;
			}
			set
			{
				Set(ref _showWriteProtectionAvailable, value);
			}
		}

		private bool _lprMasterDataEditingModeAvailable = true;
		public bool LPRMasterDataEditingModeAvailable
		{
			get
			{
				return _lprMasterDataEditingModeAvailable;
			}
			set
			{
				Set(ref _lprMasterDataEditingModeAvailable, value);
			}
		}

		private string _displayUserName = string.Empty;
		public string DisplayUserName
		{
			get { return _displayUserName; }
			set { Set(ref _displayUserName, value); }
		}

		private string _displayServerIP = string.Empty;
		public string DisplayServerIP
		{
			get { return _displayServerIP; }
			set { Set(ref _displayServerIP, value); }
		}

		private string _displayConfigurationType = string.Empty;
		public string DisplayConfigurationType
		{
			get { return _displayConfigurationType; }
			set { Set(ref _displayConfigurationType, value); }
		}

		private string _displayConfigurationBranch = string.Empty;
		public string DisplayConfigurationBranch
		{
			get { return _displayConfigurationBranch; }
			set { Set(ref _displayConfigurationBranch, value); }
		}

		public AudioSettingsViewModel GlobalAudioSettings { get; set; }
		/// <summary>
		/// Its backing field _systemListSelected is declared further down, after ISearch.
		/// </summary>
		public bool SystemListSelected
		{
			get { return _systemListSelected; }
			set { Set(ref _systemListSelected, value); }
		}

		private ISearchViewModel _iSearchProperty;
		/// <summary>
		/// Replaced through SwitchISearch; CreateISearch builds the first instance with iSearch
		/// turned off.
		/// </summary>
		public ISearchViewModel ISearch
		{
			get { return _iSearchProperty; }
			set
			{
				Set(ref _iSearchProperty, value);
			}
		}

		private bool _systemListSelected;

		/// <summary>
		/// The order matters: the child view models must exist before Patrols.StartPatrol is handed
		/// to the button helper. Panel state is loaded last, so its setters run on a fully built
		/// object; they write the same values back to the configuration.
		/// </summary>
		public VmsMainWindowViewModel(IDispatcherWrapper dispatcherWrapper, IButtonHelper buttonHelper, bool offlineMode)
			: base(0)
		{
			IsOfflineMode = offlineMode;
			_offlineCameraHandler = new OfflineCameraHandler();
			// The command can execute only in offline mode, which matches the offline-only call in
			// OnArchiveDisplayed.
			AddOfflineCameraCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(AddOfflineCamera, ()=>IsOfflineMode);

			// The adapter holds lambdas, not values, so it always reads the current display mode
			// at the moment it is asked.
			var displayModeManager = new DisplayModeManagerAdapter(() => CurrentDisplayMode, ApplicationViewModel.ViewModel.TryChangeMode);
			ModeButtonsProperties = new ModeButtonsProperties(displayModeManager);

			InitPropertyBackingFields();
			CreateViewModels(dispatcherWrapper, offlineMode);

			ExportStatusList = new ExportStatusListViewModel();

			StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel lists");

			buttonHelper.StartPatrol = Patrols.StartPatrol;

			RegisterInstallationCallbacks();
			SetPropertiesFromConfiguration();
		}

		/// <summary>
		/// Writes the fields directly instead of going through the setters, so no notifying setter
		/// runs and nothing is written to the configuration during construction.
		/// </summary>
		private void InitPropertyBackingFields()
		{
			_currentSelectedEntityCategory = ConfigModeCategories.Hardware;
			_alarmCountVisible = Visibility.Collapsed;
			_displayConfigurationBranch = string.Empty;
			_displayConfigurationType = string.Empty;
			_displayUserName = string.Empty;
			_displayServerIP = string.Empty;
			_lprMasterDataEditingModeAvailable = true;
			_showWriteProtectionAvailable = true;
			_changePasswordAvailable = true;
			_cameraSharingAvailable = true;
			_customFontColorsAvailable = true;
			_clientConfigurationAvailable = true;
			_sequentialAlarmWindowAvailable = true;
			_multiInstallationLoginAvailable = true;
			_configModeToolTip = string.Empty;
			_reportModeToolTip = string.Empty;
			_archiveModeToolTip = string.Empty;
			_surveillanceModeToolTip = string.Empty;
			_lprModeToolTip = string.Empty;
			_getProductIDAvailable = true;
			_uploadLicenseAvailable = true;
			_activateLicenseAvailable = true;
		}

		/// <summary>
		/// ReportMode is created only for a non-embedded client, so every later use of it has to
		/// allow for null.
		/// </summary>
		private void CreateViewModels(IDispatcherWrapper dispatcherWrapper, bool offlineMode)
		{
			CreateTreeViewModels(offlineMode);

			ConfigurationSearch = new ConfigModeSearchViewModel();
			ButtonList = new ButtonListViewModel(dispatcherWrapper);

			CreateSystemAndAlarmList();

			PTZ = new PTZViewModel();

			if (!ConfigurationManager.Conf.IsEmbedded)
			{
				ReportMode = new ReportModeWindowViewModel();
			}
			ShowExportReportMenu = false;

			VideoWallDispatcher = VideowallDispatcherViewModel.GetInstance();

			CreatePatrolListViewModel();

			Branches = new BranchesTreeViewModel();
			ArchiveAlarmControl = new ArchiveAlarmControlViewModel(offlineMode);
			LprViewModel = new LprViewModel();
			GlobalAudioSettings = new AudioSettingsViewModel();

			CreateISearch();
		}

		/// <summary>
		/// Dispose removes this subscription again, so each constructed instance must be disposed
		/// to stop receiving events.
		/// </summary>
		private void RegisterInstallationCallbacks()
		{
			InstallationManager.GetInstance().HeavyweightEventReceived += HeavyweightEventReceived;
		}

		/// <summary>
		/// Assigning through the ISearch property runs its notifying setter, and iSearch is
		/// switched off straight after creation.
		/// </summary>
		private void CreateISearch()
		{
			StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel isearch");
			ISearch = new ISearchViewModel();
			ISearch.IsISearchEnabled = false;
			StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel isearch");
		}

		/// <summary>
		/// Builds the chain from focus tiles through the application adapter to the patrol step
		/// handler. The local function is passed as a delegate, so dispatcher mode is read each
		/// time the handler asks, not once here.
		/// </summary>
		private void CreatePatrolListViewModel()
		{
			bool IsDispatcherModeActive() => ApplicationViewModel.ViewModel.IsVideowallDispatcherMode;

			StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel patrols");

			var focusTileRepository = new FocusTileRepository(ApplicationViewModel.ViewModel);
			var focusTileHandler = new FocusTileHandler(new DefaultDispatcherWrapper(), focusTileRepository, IsDispatcherModeActive);
			var applicationViewModelAdapter = new ApplicationViewModelAdapter(ApplicationViewModel.ViewModel, focusTileHandler);

			var patrolStepHandler = new PatrolStepHandler(InstallationManager.GetInstance(), new TaskAsynchronizer(), applicationViewModelAdapter);

			Patrols = new PatrolListViewModel(patrolStepHandler);

			StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel patrols");
		}

		/// <summary>
		/// The event handler from any earlier call is disposed first, so only one handler updates
		/// the three trees. The LPR tree always gets false for offline mode, while the archive tree
		/// gets the constructor's flag.
		/// </summary>
		private void CreateTreeViewModels(bool offlineMode)
		{
			StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel trees");

			SurveillenceTree = new UserLiveTreeViewModel();
			ArchiveTree = new UserArchiveTreeViewModel(offlineMode);
			LPRTree = new UserArchiveTreeViewModel(false);
			ConfigurationTree = new ConfigurationTreeViewModel();

			_userEntityTreeEventHandler?.Dispose();
			_userEntityTreeEventHandler = new UserEntityTreeEventHandler(InstallationManager.GetInstance(),
				new IUpdateableTreeViewModel[] { SurveillenceTree, ArchiveTree, LPRTree });

			StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel trees");
		}

		/// <summary>
		/// A single notification sound player is shared by the alarm, system-event and merged
		/// lists. Both element collections feed one count handler, which is called once by hand
		/// here so the counter is right before any change arrives. It ignores its event arguments,
		/// so the null is fine.
		/// </summary>
		private void CreateSystemAndAlarmList()
		{
			StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel lists");

			var notificationSoundPlayer = NotificationSoundPlayer.GetInstance(SoundPlaybackFacade.GetInstance(), InstallationManager.GetInstance(), new FileSystem());

			AlarmList = new AlarmListViewModel(notificationSoundPlayer);

			_systemEventHandlerInformationProvider = new SystemEventHandlerInformationProviderImpl();
			_systemEventHandler = new SystemEventHandler(_systemEventHandlerInformationProvider);
			SystemEventList = new SystemEventListViewModel(_systemEventHandler, notificationSoundPlayer);

			MergedAlarmSystemList = new MergedAlarmSystemEventListViewModel(SystemEventList, AlarmList, notificationSoundPlayer);
			ExportStatusList = new ExportStatusListViewModel();

			AlarmList.Elements.CollectionChanged += OnAlarmOrSystemEventsCollectionChanged;
			SystemEventList.Elements.CollectionChanged += OnAlarmOrSystemEventsCollectionChanged;

			MergedListSelected = ConfigurationManager.Conf.MergedAlarmAndSystemListSelected;
			// The list control mode is set to the merged list whatever MergedListSelected was just
			// loaded as.
			ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.MergedAlarmSystemList;

			OnAlarmOrSystemEventsCollectionChanged(this, null);

			StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel lists");
		}

		/// <summary>
		/// Each assignment goes through the setter, so a value that differs from the field's
		/// default is written straight back to the same configuration key.
		/// </summary>
		private void SetPropertiesFromConfiguration()
		{
			SurveillenceControlCollapsed = ConfigurationManager.Conf.SurveillenceControlCollapsed;
			SurveillenceControlHide = ConfigurationManager.Conf.SurveillenceControlHide;
			SurveillenceOverviewCollapsed = ConfigurationManager.Conf.SurveillenceOverviewCollapsed;
			SurveillenceListCollapsed = ConfigurationManager.Conf.SurveillenceListCollapsed;

			ArchiveOverviewCollapsed = ConfigurationManager.Conf.ArchiveOverviewCollapsed;
			ArchiveOverviewHide = ConfigurationManager.Conf.ArchiveOverviewHide;
			ArchiveQueryCollapsed = ConfigurationManager.Conf.ArchiveQueryCollapsed;
			ArchivePlayerCollapsed = ConfigurationManager.Conf.ArchivePlayerCollapsed;

			LPROverviewCollapsed = ConfigurationManager.Conf.LPROverviewCollapsed;
			LPROverviewHide = ConfigurationManager.Conf.LPROverviewHide;
			LPRQueryCollapsed = ConfigurationManager.Conf.LPRQueryCollapsed;
			LPRPlayerCollapsed = ConfigurationManager.Conf.LPRPlayerCollapsed;
			LPRDataCollapsed = ConfigurationManager.Conf.LPRDataCollapsed;

			ReportQueryCollapsed = ConfigurationManager.Conf.ReportQueryCollapsed;

			ConfigurationBranchesCollapsed = ConfigurationManager.Conf.ConfigurationBranchesCollapsed;
			ConfigurationBranchesHide = ConfigurationManager.Conf.ConfigurationBranchesHide;
			ConfigurationSelectionCollapsed = ConfigurationManager.Conf.ConfigurationSelectionCollapsed;
			ConfigurationDetailCollapsed = ConfigurationManager.Conf.ConfigurationDetailCollapsed;
			ConfigurationSearchCollapsed = ConfigurationManager.Conf.ConfigurationSearchCollapsed;

			RendererKeepAspectRatio = ConfigurationManager.Conf.GridElementKeepAspectRatio;
			BorderlessDisplay = !ConfigurationManager.Conf.GridElementBorderAlwaysVisible;
		}

		/// <summary>
		/// ReportMode is null on an embedded client, hence the null-conditional call; the merged
		/// list and archive alarm control always exist after construction.
		/// </summary>
		public override void Init(SolneDor.Base.Configuration.Configuration configuration)
		{
			base.Init(configuration);
			MergedAlarmSystemList.Init(configuration);
			ReportMode?.Init(configuration);
			ArchiveAlarmControl.Init(configuration);
		}

		/// <summary>
		/// The event subscription is removed first so no handler runs during teardown. The
		/// system-event information provider is cast to IDisposable, and the null-conditional call
		/// skips it if the field was never set.
		/// </summary>
		public override void Dispose()
		{
			InstallationManager.GetInstance().HeavyweightEventReceived -= HeavyweightEventReceived;
			((IDisposable)_systemEventHandlerInformationProvider)?.Dispose();
			_systemEventHandler?.Dispose();
			// A FileNotFoundException from audio or phone teardown is only logged, so the disposal
			// steps after it still run. If GlobalAudioSettings throws, Phone.Uninitialize is
			// skipped.
			try
			{
				GlobalAudioSettings?.Dispose();
				Phone?.Uninitialize();
			}
			catch (System.IO.FileNotFoundException e)
			{
				Log.Info(nameof(Dispose), e.GetType().Name + " at " + e.Source + ": " + e.Message);
			}

			ReportMode?.Dispose();
			ButtonList?.Dispose();
			SystemEventList?.Dispose();
			AlarmList?.Dispose();
			LprViewModel?.Dispose();
		}


		/// <summary>
		/// The button list hears about the selection before the base class does; deselection below
		/// keeps the same order.
		/// </summary>
		public override void OnGridObjectSelected(HeavyweightEntity ent)
		{
			ButtonList?.GridObjectSelected(ent);
			base.OnGridObjectSelected(ent);
		}

		public override void OnGridObjectDeselected(HeavyweightEntity ent)
		{
			ButtonList?.GridObjectDeselected(ent);
			base.OnGridObjectDeselected(ent);
		}

		/// <summary>
		/// A new switcher is created on every call and handed this view model together with the
		/// replacement.
		/// </summary>
		public void SwitchISearch(ISearchViewModel newISearchViewModel)
		{
			var iSearchSwitcher = new ISearchSwitcher();
			iSearchSwitcher.Switch(this, newISearchViewModel);
		}

		/// <summary>
		/// Only BorderlessDisplay, stored inverted, and MergedListSelected are written here
		/// directly. The panel flags were already saved to ConfigurationManager.Conf by their
		/// setters when they changed.
		/// </summary>
		public override void UpdateConfiguration(SolneDor.Base.Configuration.Configuration configuration)
		{
			base.UpdateConfiguration(configuration);

			configuration.GridElementBorderAlwaysVisible = !BorderlessDisplay;

			MergedAlarmSystemList.UpdateConfiguration(configuration);

			ReportMode?.UpdateConfiguration(configuration);

			ArchiveAlarmControl.UpdateConfiguration(configuration);

			configuration.MergedAlarmAndSystemListSelected = MergedListSelected;
		}

		/// <summary>
		/// Runs on whichever thread raises installation events. The storage warning is started as a
		/// task so this callback returns without waiting for the dialog.
		/// </summary>
		private void HeavyweightEventReceived(HeavyweightEvent obj)
		{
			if (obj.Type == EventType.MdsZoneAlmostFull)
			{
				Task.Factory.StartNew(() => HandleMDBZoneAlmostFullEvent(obj));
			}

			// A 1x1 archive layer is opened only when all four conditions hold. For example, with
			// two offline sequences loaded, or an archive layer already open, nothing happens.
			if (IsOfflineMode)
			{
				//Wenn eine Sequenz geöffnet wird, dann öffne direkt ein 1x1 screen
				if (obj.EventID == 1 && obj.Type == EventType.ExportFixCoreSourceEntities && ArchiveModeGridLayers.GridLayerViewModels.Count == 0 && MultiSequence.OfflineSequences.Count == 1)
				{
					// The layer shows the exported entity of the one offline sequence and is
					// displayed in Archive mode.
					var gridLayerViewModel = GridLayerViewModel.CreateGridLayer(GridLayerEntity.Create1X1Layer(MultiSequence.OfflineSequences.First().Value.ExportedEntity), ApplicationViewModel.ViewModel.ArchiveController.GetGridObjectManager());
					ApplicationViewModel.ViewModel.ShowGridLayer(gridLayerViewModel, DisplayMode.Archive);
				}
			}
		}

		/// <summary>
		/// The checks run in order: embedded client, dialog already open, warning suppressed by the
		/// user. On a non-UI thread the method calls itself again through DelegateUtils.Invoke with
		/// the same event and returns, and the second call repeats all of these checks.
		/// </summary>
		private void HandleMDBZoneAlmostFullEvent(HeavyweightEvent obj)
		{
			// dont show warning when client is embedded
			if (ConfigurationManager.Conf.IsEmbedded)
			{
				return;
			}
			//There is already a warning window is shown
			if (_mdsZoneAlmostFullWarningAlreadyShown)
			{
				return;
			}
			//User does not want to see any more of this warnings
			if (ConfigurationManager.Conf.SuppressMdsZoneAlmostFullWarning)
			{
				Log.Info(nameof(HandleMDBZoneAlmostFullEvent), "Warning is suppressed");
				return;
			}

			if (!DelegateUtils.CheckAccess())
			{
				DelegateUtils.Invoke(new Action<HeavyweightEvent>(HandleMDBZoneAlmostFullEvent), obj);
				return;
			}

			// If the source name is null or whitespace, the header is just the resource text;
			// otherwise it becomes "name: text".
			string installationName = Controls.ViewModels.SurveillanceMode.SystemEventListViewModel.GetEventSourceName(obj.InstallationID, obj.SourceID);
			string headerText = String.IsNullOrWhiteSpace(installationName) ?
				Resource1.SystemNotification_EventType_713 :
				installationName + ": " + Resource1.SystemNotification_EventType_713;
			string messageText = Resource1.Warning_MdsZoneAlmostFull_Desc;
			string checkBoxText = Resource1.Common_HideDialog;
			bool userDontShowAgain = false;

			// The flag stays true only while ShowWarning is running. The checkbox result comes
			// back through the ref argument and becomes the suppress setting, so once it is ticked
			// no later event shows the dialog.
			_mdsZoneAlmostFullWarningAlreadyShown = true;
			VmsDialogs.ShowWarning(headerText, messageText, null, checkBoxText, ref userDontShowAgain);
			_mdsZoneAlmostFullWarningAlreadyShown = false;
			ConfigurationManager.Conf.SuppressMdsZoneAlmostFullWarning = userDontShowAgain;
		}

		/// <summary>
		/// Liste der Alarme oder der SystemEvents hat sich geändert
		/// </summary>
		private void OnAlarmOrSystemEventsCollectionChanged(
			object sender,
			NotifyCollectionChangedEventArgs e)
		{
			// The counter covers both lists together. For example, 2 alarms and 3 system events
			// give 5 and make the counter visible, while 0 collapses it.
			AlarmCount = AlarmList.Elements.Count + SystemEventList.Elements.Count;
			switch (AlarmCount)
			{
				case 0:
					AlarmCountVisible = Visibility.Collapsed;
					break;
				default:
					AlarmCountVisible = Visibility.Visible;
					break;
			}
		}

		/// <summary>
		/// In offline mode the camera is added on the UI thread through a pool task, so the caller
		/// does not wait for it; in online mode nothing happens.
		/// </summary>
		public void OnArchiveDisplayed()
		{
			if (IsOfflineMode)
			{
				Task.Run(()=>
				{
					DelegateUtils.Invoke(new Action(AddOfflineCamera));
				});
			}
		}

		/// <summary>
		/// Created once in the constructor and used only by AddOfflineCamera.
		/// </summary>
		private readonly OfflineCameraHandler _offlineCameraHandler;

		/// <summary>
		/// Needs View to be set and ArchiveTree to have at least one root, because First throws on
		/// an empty sequence. The camera is added under the first root.
		/// </summary>
		private void AddOfflineCamera()
		{
			_offlineCameraHandler.Add(View, ArchiveTree.Roots.First());
		}
	}
}
