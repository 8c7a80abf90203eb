using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.TextResources;
using SiPass.Exception;
using System.Linq;

namespace SolneDor.Controls
    {
    /// <summary>
    /// This is the main window view model. It owns the sub view models for all modes and derives
    /// from every connected installation which modes and functions are available. It also keeps the
    /// alarm badge and mirrors panel collapse flags into the client configuration. Its dependency
    /// properties are written on the dispatcher thread, which the event handlers ensure by
    /// marshalling.
    /// </summary>
    public class VmsMainWindowViewModel : VmsWindowViewModel
    {
        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        #region Dependency properties

        /// <summary>
        /// Backing store for the SystemListSelected dependency property
        /// </summary>
        public static readonly DependencyProperty SystemListSelectedProperty =
            DependencyProperty.Register("SystemListSelected", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the AlarmListSelected dependency property
        /// </summary>
        public static readonly DependencyProperty AlarmListSelectedProperty =
            DependencyProperty.Register("AlarmListSelected", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the MergedListSelected dependency property
        /// </summary>
        public static readonly DependencyProperty MergedListSelectedProperty =
            DependencyProperty.Register("MergedListSelected", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the DisplayUserName property
        /// </summary>
        public static readonly DependencyProperty DisplayUserNameProperty =
            DependencyProperty.Register("DisplayUserName", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the DisplayServerIP property
        /// </summary>
        public static readonly DependencyProperty DisplayServerIPProperty =
            DependencyProperty.Register("DisplayServerIP", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the DisplayConfigurationBranch property
        /// </summary>
        public static readonly DependencyProperty DisplayConfigurationBranchProperty =
            DependencyProperty.Register("DisplayConfigurationBranch", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the DisplayConfigurationType property
        /// </summary>
        public static readonly DependencyProperty DisplayConfigurationTypeProperty =
            DependencyProperty.Register("DisplayConfigurationType", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the ShowISearchControls property
        /// </summary>
        public static readonly DependencyProperty ShowISearchControlsProperty =
            DependencyProperty.Register("ShowISearchControls", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the SurveillanceModeAvailable property
        /// </summary>
        public static readonly DependencyProperty SurveillanceModeAvailableProperty =
            DependencyProperty.Register("SurveillanceModeAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the SurveillanceModeTooltip property
        /// </summary>
        public static readonly DependencyProperty SurveillanceModeToolTipProperty =
            DependencyProperty.Register("SurveillanceModeToolTip", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the ArchiveModeAvailable property
        /// </summary>
        public static readonly DependencyProperty ArchiveModeAvailableProperty =
            DependencyProperty.Register("ArchiveModeAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ArchiveModeTooltip property
        /// </summary>
        public static readonly DependencyProperty ArchiveModeToolTipProperty =
            DependencyProperty.Register("ArchiveModeToolTip", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the ReportModeAvailable property
        /// </summary>
        public static readonly DependencyProperty ReportModeAvailableProperty =
            DependencyProperty.Register("ReportModeAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ReportModeTooltip property
        /// </summary>
        public static readonly DependencyProperty ReportModeToolTipProperty =
            DependencyProperty.Register("ReportModeToolTip", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );

        /// <summary>
        /// Backing store for the ConfigurationModeAvailable property
        /// </summary>
        public static readonly DependencyProperty ConfigModeAvailableProperty =
            DependencyProperty.Register("ConfigModeAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ConfigurationModeTooltip property
        /// </summary>
        public static readonly DependencyProperty ConfigModeToolTipProperty =
            DependencyProperty.Register("ConfigModeToolTip", typeof( string ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( string.Empty ) );
        
        /// <summary>
        /// Backing store for the LPRModeAvailable property
        /// </summary>
        public static readonly DependencyProperty LPRModeAvailableProperty =
            DependencyProperty.Register("LPRModeAvailable", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Backing store for the LPRModeTooltip property
        /// </summary>
        public static readonly DependencyProperty LPRModeToolTipProperty =
            DependencyProperty.Register("LPRModeToolTip", typeof(string), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Backing store for the GetProductIDAvailable property
        /// </summary>
        public static readonly DependencyProperty GetProductIDAvailableProperty =
            DependencyProperty.Register("GetProductIDAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the UploadLicenseAvailable property
        /// </summary>
        public static readonly DependencyProperty UploadLicenseAvailableProperty =
            DependencyProperty.Register("UploadLicenseAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ActivateLicenseAvailable property
        /// </summary>
        public static readonly DependencyProperty ActivateLicenseAvailableProperty =
            DependencyProperty.Register("ActivateLicenseAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the MultiInstallationLoginAvailable property
        /// </summary>
        public static readonly DependencyProperty MultiInstallationLoginAvailableProperty =
            DependencyProperty.Register("MultiInstallationLoginAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ClientConfigurationAvailable property
        /// </summary>
        public static readonly DependencyProperty ClientConfigurationAvailableProperty =
            DependencyProperty.Register("ClientConfigurationAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the CustomFontColorsAvailable property
        /// </summary>
        public static readonly DependencyProperty CustomFontColorsAvailableProperty =
            DependencyProperty.Register("CustomFontColorsAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ChangePasswordAvailable property
        /// </summary>
        public static readonly DependencyProperty ChangePasswordAvailableProperty =
            DependencyProperty.Register("ChangePasswordAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the MultiExportAvailable property
        /// </summary>
        public static readonly DependencyProperty MultiExportAvailableProperty =
            DependencyProperty.Register("MultiExportAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the ShowWriteProtectionAvailable property
        /// </summary>
        public static readonly DependencyProperty ShowWriteProtectionAvailableProperty =
            DependencyProperty.Register("ShowWriteProtectionAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the CountingModeAvailable property
        /// </summary>
        public static readonly DependencyProperty CountingModeAvailableProperty =
            DependencyProperty.Register("CountingModeAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the LPRMasterDataEditingModeAvailable property
        /// </summary>
        public static readonly DependencyProperty LPRMasterDataEditingModeAvailableProperty =
            DependencyProperty.Register("LPRMasterDataEditingModeAvailable", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(true));

        /// <summary>
        /// Backing store for the RendererKeepAspectRatio property
        /// </summary>
        public static readonly DependencyProperty RendererKeepAspectRatioProperty =
            DependencyProperty.Register( "RendererKeepAspectRatio", typeof( bool ), typeof( VmsMainWindowViewModel ) );

        /// <summary>
        /// Backing store for the BorderlessDisplay property
        /// </summary>
        public static readonly DependencyProperty BorderlessDisplayProperty =
            DependencyProperty.Register( "BorderlessDisplay", typeof( bool ), typeof( VmsMainWindowViewModel ) );

        /// <summary>
        /// Backing store for the AlarmCountVisible property
        /// </summary>
        public static readonly DependencyProperty AlarmCountVisibleProperty =
            DependencyProperty.Register( "AlarmCountVisible", typeof( Visibility ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( Visibility.Collapsed ) );

        /// <summary>
        /// Backing store for the AlarmCount property
        /// </summary>
        public static readonly DependencyProperty AlarmCountProperty =
            DependencyProperty.Register( "AlarmCount", typeof( int ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( 0 ) );

        /// <summary>
        /// Backing store for the ShowExportReportMenu property
        /// </summary>
        public static readonly DependencyProperty ShowExportReportMenuProperty =
            DependencyProperty.Register( "ShowExportReportMenu", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the SequentialAlarmWindowAvailable property
        /// </summary>
        public static readonly DependencyProperty SequentialAlarmWindowAvailableProperty =
            DependencyProperty.Register( "SequentialAlarmWindowAvailable", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( true ) );

        /// <summary>
        /// Backing store for the AccessControlDataEditorAvailable property
        /// </summary>
        public static readonly DependencyProperty AccessControlDataEditorAvailableProperty =
            DependencyProperty.Register("AccessControlDataEditorAvailable", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Backing store for the SurveillenceOverviewCollapsed property
        /// </summary>
        public static readonly DependencyProperty SurveillenceOverviewCollapsedProperty =
            DependencyProperty.Register( "SurveillenceOverviewCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the SurveillenceControlCollapsed property
        /// </summary>
        public static readonly DependencyProperty SurveillenceControlCollapsedProperty =
            DependencyProperty.Register( "SurveillenceControlCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the SurveillenceControlHide property
        /// </summary>
        public static readonly DependencyProperty SurveillenceControlHideProperty =
            DependencyProperty.Register( "SurveillenceControlHide", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the SurveillenceListCollapsed property
        /// </summary>
        public static readonly DependencyProperty SurveillenceListCollapsedProperty =
            DependencyProperty.Register( "SurveillenceListCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ArchiveOverviewCollapsed property
        /// </summary>
        public static readonly DependencyProperty ArchiveOverviewCollapsedProperty =
            DependencyProperty.Register( "ArchiveOverviewCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ArchiveOverviewHide property
        /// </summary>
        public static readonly DependencyProperty ArchiveOverviewHideProperty =
            DependencyProperty.Register( "ArchiveOverviewHide", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ArchiveQueryCollapsed property
        /// </summary>
        public static readonly DependencyProperty ArchiveQueryCollapsedProperty =
            DependencyProperty.Register( "ArchiveQueryCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ArchivePlayerCollapsed property
        /// </summary>
        public static readonly DependencyProperty ArchivePlayerCollapsedProperty =
            DependencyProperty.Register( "ArchivePlayerCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the LPROverviewCollapsed property
        /// </summary>
        public static readonly DependencyProperty LPROverviewCollapsedProperty =
            DependencyProperty.Register("LPROverviewCollapsed", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Backing store for the LPROverviewHide property
        /// </summary>
        public static readonly DependencyProperty LPROverviewHideProperty =
            DependencyProperty.Register("LPROverviewHide", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Backing store for the LPRQueryCollapsed property
        /// </summary>
        public static readonly DependencyProperty LPRQueryCollapsedProperty =
            DependencyProperty.Register("LPRQueryCollapsed", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Backing store for the LPRPlayerCollapsed property
        /// </summary>
        public static readonly DependencyProperty LPRPlayerCollapsedProperty =
            DependencyProperty.Register("LPRPlayerCollapsed", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Backing store for the LPRDataCollapsed property
        /// </summary>
        public static readonly DependencyProperty LPRDataCollapsedProperty =
            DependencyProperty.Register("LPRDataCollapsed", typeof(bool), typeof(VmsMainWindowViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// Backing store for the ReportQueryCollapsed property
        /// </summary>
        public static readonly DependencyProperty ReportQueryCollapsedProperty =
            DependencyProperty.Register( "ReportQueryCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the CurrentSelectedEntityCategory property
        /// </summary>
        public static readonly DependencyProperty CurrentSelectedEntityCategoryProperty =
            DependencyProperty.Register( "CurrentSelectedEntityCategory", typeof( ConfigModeCategories ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( ConfigModeCategories.Surveillance ) );

        /// <summary>
        /// Backing store for the ConfigBranchesCollapsed property
        /// </summary>
        public static readonly DependencyProperty ConfigurationBranchesCollapsedProperty =
            DependencyProperty.Register( "ConfigurationBranchesCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ConfigBranchesHide property
        /// </summary>
        public static readonly DependencyProperty ConfigurationBranchesHideProperty =
            DependencyProperty.Register( "ConfigurationBranchesHide", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ConfigurationSelectionCollapsed property
        /// </summary>
        public static readonly DependencyProperty ConfigurationSelectionCollapsedProperty =
            DependencyProperty.Register( "ConfigurationSelectionCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ConfigurationDetailCollapsed property
        /// </summary>
        public static readonly DependencyProperty ConfigurationDetailCollapsedProperty =
            DependencyProperty.Register( "ConfigurationDetailCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ConfigurationDetailHide property
        /// </summary>
        public static readonly DependencyProperty ConfigurationDetailHideProperty =
            DependencyProperty.Register( "ConfigurationDetailHide", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        /// <summary>
        /// Backing store for the ConfigurationSearchCollapsed property
        /// </summary>
        public static readonly DependencyProperty ConfigurationSearchCollapsedProperty =
            DependencyProperty.Register( "ConfigurationSearchCollapsed", typeof( bool ), typeof( VmsMainWindowViewModel ), new UIPropertyMetadata( false ) );

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor builds all sub view models, wires alarm and installation events, and
        /// loads panel flags from ConfigurationManager.Conf. Mode availability is computed later in
        /// Init and on installation events, and until then the mode flags keep their registered
        /// defaults.
        /// </summary>
        public VmsMainWindowViewModel()
            : base( 0 )
        {
            // Each Start and Stop pair shares category and label, so startup timing is grouped per
            // block of view models.
            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel trees");
            SurveillenceTree = new UserLiveTreeViewModel();
            ArchiveTree = new UserArchiveTreeViewModel();
            LPRTree = new UserArchiveTreeViewModel();
            ConfigurationTree = new ConfigurationTreeViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel trees");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel lists");
            ConfigurationSearch = new ConfigModeSearchViewModel();
            ButtonList = new ButtonListViewModel();
            AlarmList = new AlarmListViewModel();
            SystemEventList = new SystemEventListViewModel();
            // Both collections feed the alarm badge. The handlers are attached before the initial
            // count at the end of this block.
            AlarmList.Elements.CollectionChanged += OnAlarmOrSystemEventsCollectionChanged;
            SystemEventList.Elements.CollectionChanged += OnAlarmOrSystemEventsCollectionChanged;
            // This is built from the two list view models created just above, so it must stay
            // after them.
            MergedAlarmSystemList = new MergedAlarmSystemEventListViewModel(SystemEventList, AlarmList);

            // Only with the merged list enabled is the saved selection restored and the
            // application-wide list mode switched to the merged list.
            if (ConfigurationManager.Conf.ShowMergedAlarmAndSystemList)
            {
                MergedListSelected = ConfigurationManager.Conf.MergedAlarmAndSystemListSelected;
                ApplicationViewModel.ViewModel.CurrentListControlMode = ControlALARMMode.MergedList;
            }
            // This sets the initial badge count. The handler ignores its arguments, so null event
            // args are accepted.
            OnAlarmOrSystemEventsCollectionChanged(this, null);
            ExportStatusList = new ExportStatusListViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel lists");

            PTZ = new PTZViewModel();

            // Embedded clients get no report mode view model, so ReportMode stays null there.
            if ( !ConfigurationManager.Conf.IsEmbedded )
            {
                ReportMode = new ReportModeWindowViewModel();
            }

            // This overrides the registered default of true. Under OemResources.IsOnSSIVersion the
            // setter stores false in any case.
            ShowExportReportMenu = false;

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel dispatcher");
            VideoWallDispatcher = VideowallDispatcherViewModel.GetInstance();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel dispatcher");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel patrols");
            Patrols = new PatrolListViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel patrols");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel branches");
            Branches = new BranchesTreeViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel branches");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel alarm");
            ArchiveAlarmControl = new ArchiveAlarmControlViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel alarm");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel lpr");
            LprViewModel = new LprViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel lpr");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel GlobalAudioSettings");
            GlobalAudioSettings = new AudioSettingsViewModel();
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel GlobalAudioSettings");

            StaticStopwatch.Start(StaticStopwatch.CategoryStartup, "ViewModel isearch");
            ISearch = new ISearchViewModel();
            // ISearch starts disabled, and from here on it is expected to be non-null, which
            // SwitchISearch relies on.
            ISearch.IsISearchEnabled = false;
            StaticStopwatch.Stop(StaticStopwatch.CategoryStartup, "ViewModel isearch");

            ArchiveModeGridLayers.SelectedIndexChanged += ArchiveModeGridLayers_SelectedIndexChanged;

            // Init username and server IP at startup
            UpdateUserNameAndServerIP();

            // This needs Patrols, created above, before the button helper can start patrols.
            ButtonHelper.StartPatrol = Patrols.StartPatrol;
            ButtonHelper.SetupJoystickListener();
            // The handlers for these events marshal to the UI thread themselves, so the events may
            // be raised on any thread.
            InstallationManager.GetInstance().ConnectionStateChanged += OnConnectionStateChanged;
            InstallationManager.GetInstance().AuthorizationChanged += InstallationChanged;
            InstallationManager.GetInstance().HeavyweightEventReceived += HeavyweightEventReceived;
            LicenseChangeNotification.GetInstance().LicenseChanged += InstallationChanged;

            // Surveillance window collapsed properties
            SurveillenceControlCollapsed = ConfigurationManager.Conf.SurveillenceControlCollapsed;
            SurveillenceControlHide = ConfigurationManager.Conf.SurveillenceControlHide;
            SurveillenceOverviewCollapsed = ConfigurationManager.Conf.SurveillenceOverviewCollapsed;
            SurveillenceListCollapsed = ConfigurationManager.Conf.SurveillenceListCollapsed;

            // Archive window collapsed properties
            ArchiveOverviewCollapsed = ConfigurationManager.Conf.ArchiveOverviewCollapsed;
            ArchiveOverviewHide = ConfigurationManager.Conf.ArchiveOverviewHide;
            ArchiveQueryCollapsed = ConfigurationManager.Conf.ArchiveQueryCollapsed;
            ArchivePlayerCollapsed = ConfigurationManager.Conf.ArchivePlayerCollapsed;

            // LPR window collapsed properties
            LPROverviewCollapsed = ConfigurationManager.Conf.LPROverviewCollapsed;
            LPROverviewHide = ConfigurationManager.Conf.LPROverviewHide;
            LPRQueryCollapsed = ConfigurationManager.Conf.LPRQueryCollapsed;
            LPRPlayerCollapsed = ConfigurationManager.Conf.LPRPlayerCollapsed;
            LPRDataCollapsed = ConfigurationManager.Conf.LPRDataCollapsed;

            // Report window collapsed properties
            ReportQueryCollapsed = ConfigurationManager.Conf.ReportQueryCollapsed;

            // Config window collapsed properties
            ConfigurationBranchesCollapsed = ConfigurationManager.Conf.ConfigurationBranchesCollapsed;
            ConfigurationBranchesHide = ConfigurationManager.Conf.ConfigurationBranchesHide;
            ConfigurationSelectionCollapsed = ConfigurationManager.Conf.ConfigurationSelectionCollapsed;
            ConfigurationDetailCollapsed = ConfigurationManager.Conf.ConfigurationDetailCollapsed;
            ConfigurationSearchCollapsed = ConfigurationManager.Conf.ConfigurationSearchCollapsed;

            // The handlers are attached only after every flag was loaded from the configuration.
            // OnCollapsedChanged writes all flags back at once, so attaching it earlier would let
            // the first load overwrite not-yet-loaded entries with their false defaults. For
            // example, setting SurveillenceControlCollapsed would store
            // ConfigurationSearchCollapsed as false before its saved value had been read.
            AddPropertyChangedHandler( RendererKeepAspectRatioProperty, typeof( VmsMainWindowViewModel ), this, this.OnRendererKeepAspectRatioChanged );
            AddPropertyChangedHandler( SurveillenceOverviewCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( SurveillenceControlCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( SurveillenceControlHideProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( SurveillenceListCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ArchiveOverviewCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ArchiveOverviewHideProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ArchiveQueryCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ArchivePlayerCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( LPROverviewCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( LPROverviewHideProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( LPRQueryCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( LPRPlayerCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( LPRDataCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ReportQueryCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ConfigurationBranchesCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ConfigurationBranchesHideProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ConfigurationSelectionCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ConfigurationDetailCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ConfigurationDetailHideProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );
            AddPropertyChangedHandler( ConfigurationSearchCollapsedProperty, typeof( VmsMainWindowViewModel ), this, this.OnCollapsedChanged );

            // This is set after its handler is attached. The handler compares against the same
            // configuration value, so this initial assignment writes nothing back and touches no
            // grid layer.
            RendererKeepAspectRatio = ConfigurationManager.Conf.GridElementKeepAspectRatio;
            // The value is stored inverted: GridElementBorderAlwaysVisible true means
            // BorderlessDisplay false.
            BorderlessDisplay = !ConfigurationManager.Conf.GridElementBorderAlwaysVisible;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Surveillence tree within the left dock
        /// </summary>
        public UserLiveTreeViewModel SurveillenceTree { get; set; }

        /// <summary>
        /// Archive tree
        /// </summary>
        public UserArchiveTreeViewModel ArchiveTree { get; set; }

        /// <summary>
        /// LPR tree
        /// </summary>
        public UserArchiveTreeViewModel LPRTree { get; set; }

        /// <summary>
        /// Configuration tree. Lists all selectable nodes in config mode.
        /// </summary>
        public ConfigurationTreeViewModel ConfigurationTree { get; set; }

        public LprViewModel LprViewModel { get; set; }

        /// <summary>
        /// Search viewmodel controlling the search within config mode
        /// </summary>
        public ConfigModeSearchViewModel ConfigurationSearch { get; set; }

        /// <summary>
        /// Control button list.
        /// </summary>
        public ButtonListViewModel ButtonList { get; set; }

        /// <summary>
        /// Viewmodel for the patrol list shown in the right dock
        /// </summary>
        public PatrolListViewModel Patrols { get; set; }

        /// <summary>
        /// Viewmodel for the event list shown in the right dock
        /// </summary>
        public SystemEventListViewModel SystemEventList { get; set; }

        /// <summary>
        /// Viewmodel for the alarm list shown in the right dock
        /// </summary>
        public AlarmListViewModel AlarmList { get; set; }

        /// <summary>
        /// Viewmodel for the merged alarm and system event list
        /// </summary>
        public MergedAlarmSystemEventListViewModel MergedAlarmSystemList { get; set; }

        /// <summary>
        /// Indicates whether or not AlarmCount should be shown as
        /// flyout
        /// </summary>
        public Visibility AlarmCountVisible
        {
            // This is maintained by OnAlarmOrSystemEventsCollectionChanged and is Visible exactly
            // when AlarmCount is above 0.
            get { return ( Visibility )GetValue( AlarmCountVisibleProperty ); }
            set { SetValue( AlarmCountVisibleProperty, value ); }
        }

        /// <summary>
        /// Displayed along with AlarmIconFlyout to inform the user
        /// of an alarm subsumed by the flyout
        /// </summary>
        public int AlarmCount
        {
            // The count holds alarms plus system events, not alarms alone.
            get { return ( int )GetValue( AlarmCountProperty ); }
            set { SetValue( AlarmCountProperty, value ); }
        }

        /// <summary>
        /// Viewmodel for the export status list shown in the right dock
        /// </summary>
        public ExportStatusListViewModel ExportStatusList { get; set; }

        /// <summary>
        /// Viewmodel for the PTZ functions window
        /// </summary>
        public PTZViewModel PTZ { get; set; }

        /// <summary>
        /// Viewmodel for the phone functions window
        /// </summary>
        public PhoneViewModel Phone { get; set; }

        /// <summary>
        /// Viewmodel for the videowall dispatcher window
        /// </summary>
        public VideowallDispatcherViewModel VideoWallDispatcher { get; set; }

        /// <summary>
        /// Viewmodel for the report mode window
        /// </summary>
        public ReportModeWindowViewModel ReportMode { get; set; }

        /// <summary>
        /// Viewmodel for the branches tree
        /// </summary>
        public BranchesTreeViewModel Branches { get; set; }

        /// <summary>
        /// Viewmodel of the archive player panel
        /// </summary>
        public ArchivePlayerViewModel ArchivePlayerViewModel { get; set; }

        /// <summary>
        /// Viewmodel of the LPR data panel
        /// </summary>
        public ArchivePlayerViewModel LPRPlayerViewModel { get; set; }

        /// <summary>
        /// Viewmodel of the last alarm link description window in
        /// archive mode
        /// </summary>
        public ArchiveAlarmControlViewModel ArchiveAlarmControl { get; set; }

        /// <summary>
        /// True: Surveillance mode may be entered.
        /// False: Surveillance mode isn't available
        /// </summary>
        public bool SurveillanceModeAvailable
        {
            // The registered default is true. UpdateAvailabilityAndToolTips sets it false when no
            // installation is connected.
            get { return ( bool )GetValue( SurveillanceModeAvailableProperty ); }
            set { SetValue( SurveillanceModeAvailableProperty, value ); }
        }

        /// <summary>
        /// Description why Surveillance mode can't be entered (n/a).
        /// </summary>
        public string SurveillanceModeToolTip
        {
            get { return ( string )GetValue( SurveillanceModeToolTipProperty ); }
            set { SetValue( SurveillanceModeToolTipProperty, value ); }
        }

        /// <summary>
        /// True: Archive mode may be entered.
        /// False: Archive mode isn't available
        /// </summary>
        public bool ArchiveModeAvailable
        {
            get { return ( bool )GetValue( ArchiveModeAvailableProperty ); }
            set { SetValue( ArchiveModeAvailableProperty, value ); }
        }

        /// <summary>
        /// Description why Archive mode can't be entered (n/a).
        /// </summary>
        public string ArchiveModeToolTip
        {
            get { return ( string )GetValue( ArchiveModeToolTipProperty ); }
            set { SetValue( ArchiveModeToolTipProperty, value ); }
        }

        /// <summary>
        /// True: Report mode may be entered.
        /// False: Report mode isn't available
        /// </summary>
        public bool ReportModeAvailable
        {
            get { return ( bool )GetValue( ReportModeAvailableProperty ); }
            set { SetValue( ReportModeAvailableProperty, value ); }
        }

        /// <summary>
        /// Description why Report mode can't be entered (n/a).
        /// </summary>
        public string ReportModeToolTip
        {
            get { return ( string )GetValue( ReportModeToolTipProperty ); }
            set { SetValue( ReportModeToolTipProperty, value ); }
        }

        /// <summary>
        /// True: Configuration mode may be entered.
        /// False: Configuration mode isn't available
        /// </summary>
        public bool ConfigModeAvailable
        {
            get { return ( bool )GetValue( ConfigModeAvailableProperty ); }
            set { SetValue( ConfigModeAvailableProperty, value ); }
        }

        /// <summary>
        /// Description why Config mode can't be entered (n/a).
        /// </summary>
        public string ConfigModeToolTip
        {
            get { return ( string )GetValue( ConfigModeToolTipProperty ); }
            set { SetValue( ConfigModeToolTipProperty, value ); }
        }

        /// <summary>
        /// True: LPR mode may be entered.
        /// False: LPR mode isn't available
        /// </summary>
        public bool LPRModeAvailable
        {
            get { return (bool)GetValue(LPRModeAvailableProperty); }
            set { SetValue(LPRModeAvailableProperty, value); }
        }

        /// <summary>
        /// Description why LPR mode can't be entered (n/a).
        /// </summary>
        public string LPRModeToolTip
        {
            get { return (string)GetValue(LPRModeToolTipProperty); }
            set { SetValue(LPRModeToolTipProperty, value); }
        }

        /// <summary>
        /// True: Product ID may be retrieved.
        /// False: Product ID can't be retrieved.
        /// </summary>
        public bool GetProductIDAvailable
        {
            get
            {
                // This override applies only to reads through this CLR property. Bindings to
                // GetProductIDAvailableProperty see the stored value.
                if( OemResources.IsOnSSIVersion )
                    return true;
                else
                    return ( bool )GetValue( GetProductIDAvailableProperty );
            }
            set { SetValue( GetProductIDAvailableProperty, value ); }
        }

        /// <summary>
        /// True: A license may be uploaded.
        /// False: A license may not be uploaded.
        /// </summary>
        public bool UploadLicenseAvailable
        {
            get
            {
                if( OemResources.IsOnSSIVersion )
                    return true;
                else
                    return ( bool )GetValue( UploadLicenseAvailableProperty );
            }
            set { SetValue( UploadLicenseAvailableProperty, value ); }
        }

        /// <summary>
        /// True: A license may be activated.
        /// False: A license may not be activated.
        /// </summary>
        public bool ActivateLicenseAvailable
        {
            get
            {
                if( OemResources.IsOnSSIVersion )
                    return true;
                else
                    return ( bool )GetValue( ActivateLicenseAvailableProperty );
            }
            set { SetValue( ActivateLicenseAvailableProperty, value ); }
        }

        /// <summary>
        /// True: Multiinstallation login may be used.
        /// False: Multiinstallation login is unavailable
        /// </summary>
        public bool MultiInstallationLoginAvailable
        {
            get { return ( bool )GetValue( MultiInstallationLoginAvailableProperty ); }
            set { SetValue( MultiInstallationLoginAvailableProperty, value ); }
        }

        /// <summary>
        /// True: The user has the right to change the client configuration
        /// False: User can't change client configuration
        /// </summary>
        public bool ClientConfigurationAvailable
        {
            get { return ( bool )GetValue( ClientConfigurationAvailableProperty ); }
            set { SetValue( ClientConfigurationAvailableProperty, value ); }
        }

        /// <summary>
        /// True: The user has the right to customize the font colors
        /// False: User is not allowed to customize the font colors
        /// </summary>
        public bool CustomFontColorsAvailable
        {
            get { return ( bool )GetValue( CustomFontColorsAvailableProperty ); }
            set { SetValue( CustomFontColorsAvailableProperty, value ); }
        }

        /// <summary>
        /// True: The user has the right to change his password
        /// False: User is not allowed to change his password
        /// </summary>
        public bool ChangePasswordAvailable
        {
            get { return ( bool )GetValue( ChangePasswordAvailableProperty ); }
            set { SetValue( ChangePasswordAvailableProperty, value ); }
        }

        /// <summary>
        /// True: The user has the right to export multiple sources at once
        /// False: He may not
        /// </summary>
        public bool MultiExportAvailable
        {
            get { return ( bool )GetValue( MultiExportAvailableProperty ); }
            set { SetValue( MultiExportAvailableProperty, value ); }
        }

        /// <summary>
        /// True: The user has the right to use the write protection
        /// False: He may not
        /// </summary>
        public bool ShowWriteProtectionAvailable
        {
            get { return ( bool )GetValue( ShowWriteProtectionAvailableProperty ); }
            set { SetValue( ShowWriteProtectionAvailableProperty, value ); }
        }

        /// <summary>
        /// True: The user has the right to use the counting mode within the LPR mode
        /// False: He may not
        /// </summary>
        public bool CountingModeAvailable
        {
            get { return ( bool )GetValue( CountingModeAvailableProperty ); }
            set { SetValue( CountingModeAvailableProperty, value ); }
        }

        /// <summary>
        /// This is set from UpdateAvailabilityAndToolTips and needs the LPR mode license plus
        /// either a readable LPR unit or admin rights.
        /// </summary>
        public bool LPRMasterDataEditingModeAvailable
        {
            get { return (bool)GetValue(LPRMasterDataEditingModeAvailableProperty); }
            set { SetValue(LPRMasterDataEditingModeAvailableProperty, value); }
        }

        /// <summary>
        /// Displayed Username, or string defining status
        /// </summary>
        public string DisplayUserName
        {
            get { return ( string )GetValue( DisplayUserNameProperty ); }
            set { SetValue( DisplayUserNameProperty, value ); }
        }

        /// <summary>
        /// Displayed Server IP or string defining status
        /// </summary>
        public string DisplayServerIP
        {
            get { return ( string )GetValue( DisplayServerIPProperty ); }
            set { SetValue( DisplayServerIPProperty, value ); }
        }

        /// <summary>
        /// Displays "All" if no branch / installation is selected or the
        /// branch that has been selected
        /// </summary>
        public string DisplayConfigurationBranch
        {
            get { return ( string )GetValue( DisplayConfigurationBranchProperty ); }
            set { SetValue( DisplayConfigurationBranchProperty, value ); }
        }

        /// <summary>
        /// Displays "Surveillance" or "Archive", depending on which mode
        /// has been enabled
        /// </summary>
        public string DisplayConfigurationType
        {
            get { return ( string )GetValue( DisplayConfigurationTypeProperty ); }
            set { SetValue( DisplayConfigurationTypeProperty, value ); }
        }

        /// <summary>
        /// ViewModel for layers of global audio settings, i.e. settings which do not
        /// correspond to a specific device
        /// </summary>
        public AudioSettingsViewModel GlobalAudioSettings { get; set; }

        /// <summary>
        /// True if alarm list should be shown, false if event list is selected
        /// </summary>
        public bool AlarmListSelected
        {
            get { return ( bool )GetValue( AlarmListSelectedProperty ); }
            set { SetValue( AlarmListSelectedProperty, value ); }
        }

        /// <summary>  
        /// True if merged list should be shown
        /// </summary>
        public bool MergedListSelected
        {
            get { return ( bool )GetValue( MergedListSelectedProperty ); }
            set { SetValue( MergedListSelectedProperty, value ); }
        }
        
        /// <summary>
        /// Indicates whether or not the export/report menu should be visible
        /// or not
        /// </summary>
        public bool ShowExportReportMenu
        {
            get
            {
                if( OemResources.IsOnSSIVersion )
                    return false;
                else
                    return ( bool )GetValue( ShowExportReportMenuProperty );
            }
            set
            {
                // Under OemResources.IsOnSSIVersion the setter stores false as well. That way
                // bindings reading the dependency property directly agree with the getter.
                if( OemResources.IsOnSSIVersion )
                    SetValue( ShowExportReportMenuProperty, false );
                else
                    SetValue( ShowExportReportMenuProperty, value );
            }
        }

        /// <summary>
        /// True if event list should be shown, false if alarm list is selected
        /// </summary>
        public bool SystemListSelected
        {
            get { return ( bool )GetValue( SystemListSelectedProperty ); }
            set { SetValue( SystemListSelectedProperty, value ); }
        }

        /// <summary>
        /// This is a plain field rather than a dependency property, and its changes are announced
        /// through RaisePropertyChanged in ISearch.
        /// </summary>
        private ISearchViewModel ISearchProperty;

        /// <summary>
        /// True if the sequential alarm window is available
        /// </summary>
        public bool SequentialAlarmWindowAvailable
        {
            get { return ( bool )GetValue( SequentialAlarmWindowAvailableProperty ); }
            set { SetValue( SequentialAlarmWindowAvailableProperty, value ); }
        }

        /// <summary>
        /// True if available rights give access to the access control resource editor
        /// </summary>
        public bool AccessControlDataEditorAvailable
        {
            get
            {
                // Under OemResources.IsOnSSIVersion reads always yield false, and
                // UpdateAvailabilityAndToolTips also stores false in that case.
                if (OemResources.IsOnSSIVersion)
                    return false;
                else
                    return (bool)GetValue(AccessControlDataEditorAvailableProperty);
            }
            set { SetValue(AccessControlDataEditorAvailableProperty, value); }
        }

        /// <summary>
        /// Current item selected in the entity tree
        /// </summary>
        public ConfigModeCategories CurrentSelectedEntityCategory
        {
            get { return ( ConfigModeCategories )GetValue( CurrentSelectedEntityCategoryProperty ); }
            set { SetValue( CurrentSelectedEntityCategoryProperty, value ); }
        }

        /// <summary>
        /// This is written only from within this class. The registered default is false until the
        /// constructor loads GridElementKeepAspectRatio.
        /// </summary>
        public bool RendererKeepAspectRatio
        {
            get { return ( bool )GetValue( RendererKeepAspectRatioProperty ); }
            private set { SetValue( RendererKeepAspectRatioProperty, value ); }
        }

        /// <summary>
        /// This is the inverse of GridElementBorderAlwaysVisible, read in the constructor and
        /// written back in UpdateConfiguration.
        /// </summary>
        public bool BorderlessDisplay
        {
            get { return ( bool )GetValue( BorderlessDisplayProperty ); }
            set { SetValue( BorderlessDisplayProperty, value ); }
        }

        /// <summary>
        /// Convenience method for accessing ISearchViewModel depending object
        /// throug basic VmsMainWindowViewModel
        /// </summary>
        public ISearchViewModel ISearch
        {
            get { return ISearchProperty; }
            set
            {
                // Only a different instance raises the notification, and assigning the same
                // instance stays silent.
                if( ISearchProperty != value )
                {
                    ISearchProperty = value;

                    RaisePropertyChanged( "ISearch" );
                }
            }
        }

        /// <summary>
        /// True if the surveillance list is collapsed
        /// </summary>
        public bool SurveillenceOverviewCollapsed
        {
            get { return ( bool )GetValue( SurveillenceOverviewCollapsedProperty ); }
            set { SetValue( SurveillenceOverviewCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the surveillance button control is collapsed
        /// </summary>
        public bool SurveillenceControlCollapsed
        {
            get { return ( bool )GetValue( SurveillenceControlCollapsedProperty ); }
            set { SetValue( SurveillenceControlCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the surveillance button control is hidden
        /// </summary>
        public bool SurveillenceControlHide
        {
            get { return ( bool )GetValue( SurveillenceControlHideProperty ); }
            set { SetValue( SurveillenceControlHideProperty, value ); }
        }

        /// <summary>
        /// True if the surveillance list is collapsed
        /// </summary>
        public bool SurveillenceListCollapsed
        {
            get { return ( bool )GetValue( SurveillenceListCollapsedProperty ); }
            set { SetValue( SurveillenceListCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the archive list is collapsed
        /// </summary>
        public bool ArchiveOverviewCollapsed
        {
            get { return ( bool )GetValue( ArchiveOverviewCollapsedProperty ); }
            set { SetValue( ArchiveOverviewCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the archive button control is hidden
        /// </summary>
        public bool ArchiveOverviewHide
        {
            get { return ( bool )GetValue( ArchiveOverviewHideProperty ); }
            set { SetValue( ArchiveOverviewHideProperty, value ); }
        }

        /// <summary>
        /// True if the archive search is collapsed
        /// </summary>
        public bool ArchiveQueryCollapsed
        {
            get { return ( bool )GetValue( ArchiveQueryCollapsedProperty ); }
            set { SetValue( ArchiveQueryCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the archive player is collapsed
        /// </summary>
        public bool ArchivePlayerCollapsed
        {
            get { return ( bool )GetValue( ArchivePlayerCollapsedProperty ); }
            set { SetValue( ArchivePlayerCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the LPR list is collapsed
        /// </summary>
        public bool LPROverviewCollapsed
        {
            get { return (bool)GetValue(LPROverviewCollapsedProperty); }
            set { SetValue(LPROverviewCollapsedProperty, value); }
        }

        /// <summary>
        /// True if the LPR button control is hidden
        /// </summary>
        public bool LPROverviewHide
        {
            get { return (bool)GetValue(LPROverviewHideProperty); }
            set { SetValue(LPROverviewHideProperty, value); }
        }

        /// <summary>
        /// True if the LPR search is collapsed
        /// </summary>
        public bool LPRQueryCollapsed
        {
            get { return (bool)GetValue(LPRQueryCollapsedProperty); }
            set { SetValue(LPRQueryCollapsedProperty, value); }
        }

        /// <summary>
        /// True if the LPR player is collapsed
        /// </summary>
        public bool LPRPlayerCollapsed
        {
            get { return (bool)GetValue(LPRPlayerCollapsedProperty); }
            set { SetValue(LPRPlayerCollapsedProperty, value); }
        }

        /// <summary>
        /// True if the LPR data details are collapsed
        /// </summary>
        public bool LPRDataCollapsed
        {
            get { return (bool)GetValue(LPRDataCollapsedProperty); }
            set { SetValue(LPRDataCollapsedProperty, value); }
        }

        /// <summary>
        /// True if the report search is collapsed
        /// </summary>
        public bool ReportQueryCollapsed
        {
            get { return ( bool )GetValue( ReportQueryCollapsedProperty ); }
            set { SetValue( ReportQueryCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the config branch is collapsed
        /// </summary>
        public bool ConfigurationBranchesCollapsed
        {
            get { return ( bool )GetValue( ConfigurationBranchesCollapsedProperty ); }
            set { SetValue( ConfigurationBranchesCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the config branch is hidden
        /// </summary>
        public bool ConfigurationBranchesHide
        {
            get { return ( bool )GetValue( ConfigurationBranchesHideProperty ); }
            set { SetValue( ConfigurationBranchesHideProperty, value ); }
        }

        /// <summary>
        /// True if the config selection is collapsed
        /// </summary>
        public bool ConfigurationSelectionCollapsed
        {
            get { return ( bool )GetValue( ConfigurationSelectionCollapsedProperty ); }
            set { SetValue( ConfigurationSelectionCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the config details is collapsed
        /// </summary>
        public bool ConfigurationDetailCollapsed
        {
            get { return ( bool )GetValue( ConfigurationDetailCollapsedProperty ); }
            set { SetValue( ConfigurationDetailCollapsedProperty, value ); }
        }

        /// <summary>
        /// True if the config detail is hidden
        /// </summary>
        public bool ConfigurationDetailHide
        {
            get { return ( bool )GetValue( ConfigurationDetailHideProperty ); }
            set { SetValue( ConfigurationDetailHideProperty, value ); }
        }

        /// <summary>
        /// True if the config search is collapsed
        /// </summary>
        public bool ConfigurationSearchCollapsed
        {
            get { return ( bool )GetValue( ConfigurationSearchCollapsedProperty ); }
            set { SetValue( ConfigurationSearchCollapsedProperty, value ); }
        }


        #endregion
        #region Methods

        /// <summary>
        /// Do a full init of the main viewmodel. This will recursively initialize all (sub-)viewmodels
        /// the main viewmodel depends on. This call must be performed before the UI can work on the
        /// viewmodel data. Callers, however, may call 'init' arbitrarily often after their local state
        /// relevant for the remote server side changed (as all data on the remote server will be retrieved
        /// only once with this call).
        /// </summary>
        /// <param name="configuration">SettingsConfiguration, which was read from the client settings XML</param>
        public override void Init( Base.Configuration.Configuration configuration )
        {
            base.Init( configuration );

            AlarmList.Init( configuration );
            SystemEventList.Init( configuration );
            MergedAlarmSystemList.Init( configuration );

            // This runs after the lists are initialised. It reads installation state only, so
            // repeated Init calls simply recompute every flag.
            UpdateAvailabilityAndToolTips();
        }

        /// <summary>
        /// Determines if header controls should be shown for the surveillance mode. May update at any time, has UI thread dispatch
        /// code encapsulated.
        /// </summary>
        public override void OnGridObjectSelected( HeavyweightEntity ent )
        {
            // ButtonList has a public setter, so it is null-checked here. The base call runs
            // either way.
            if( ButtonList != null )
                ButtonList.GridObjectSelected( ent );
            base.OnGridObjectSelected( ent );
        }

        /// <summary>
        /// Determines if header controls should be shown for the surveillance mode. May update at any time, has UI thread dispatch
        /// code encapsulated.
        /// </summary>
        public override void OnGridObjectDeselected( HeavyweightEntity ent )
        {
            // This has the same null guard as selection, and the base call runs either way.
            if( ButtonList != null )
                ButtonList.GridObjectDeselected( ent );
            base.OnGridObjectDeselected( ent );
        }

        /// <summary>
        /// Exchanges the current viewmodel with another one. Leaving will be performed
        /// for the old one, and the altered viewmodel will be announced.
        /// </summary>
        /// <param name="newISearchViewModel">The new viewmodel</param>
        public void SwitchISearch( ISearchViewModel newISearchViewModel )
        {
            // The previous view model is dereferenced below. This relies on ISearch never being
            // null, which the constructor and the null fallback in this method keep.
            ISearchViewModel oldViewModel = this.ISearch;

            // A null argument becomes a fresh ISearchViewModel, so the next switch still has a
            // previous instance to clean up.
            this.ISearch = newISearchViewModel ?? new ISearchViewModel();

            // The old results are handled only after the replacement is assigned, so bindings
            // already point at the new view model when the old results are asked about and
            // deleted.
            oldViewModel.Results.AskAndDeleteResults();
        }

        /// <summary>
        /// Update main view model configuration after e.g. drag and drop operation
        /// </summary>
        /// <param name="configuration">Configuration that was updated</param>
        public override void UpdateConfiguration( Base.Configuration.Configuration configuration )
        {
            base.UpdateConfiguration( configuration );

            // This is the inverse of the constructor's read: BorderlessDisplay true is stored as
            // GridElementBorderAlwaysVisible false.
            configuration.GridElementBorderAlwaysVisible = !BorderlessDisplay;

            AlarmList.UpdateConfiguration( configuration );
            SystemEventList.UpdateConfiguration( configuration );
            MergedAlarmSystemList.UpdateConfiguration(configuration);
            // The merged list selection is persisted only when the merged list feature is on,
            // mirroring the constructor. The check reads the global ConfigurationManager.Conf, not
            // the configuration passed in.
            if (ConfigurationManager.Conf.ShowMergedAlarmAndSystemList)
            {
                configuration.MergedAlarmAndSystemListSelected = MergedListSelected;
            }
        }
        #endregion

        public ArchivePlayerUI ArchivePanel { get; set; }

        /// <summary>
        /// This is the most important method of all: It has to determine which of the "Main" modes
        /// are even allowed to be entered (Config,Surv,..). Since something like this can occur every time new
        /// data from the core service(s) arrive, this method can be called multiple times. DO NOT do antything
        /// else here! It will always cause a full refresh.
        /// </summary>
        internal void UpdateAvailabilityAndToolTips()
        {
            // ALWAYS call this with UI thread!
            if( !Dispatcher.CheckAccess() )
            {
                // Dispatcher.Invoke is synchronous, so a background caller waits until the full
                // refresh has run on the UI thread. All dependency property writes below must
                // happen on that thread.
                Dispatcher.Invoke( new Action( UpdateAvailabilityAndToolTips ) );
                return;
            }
            // Availability switches
            bool coreServiceMasterAvailable = false;
            bool versionCompatible = false;
            bool reportModeAvailable = false;
            bool configurationModeAvailable = false;
            bool surveillanceModeAvailable = false;
            bool multiInstallationLoginAvailable = false;
            bool sequentialAlarmWindowAvailable = false;
            bool clientConfigurationAvailable = false;
            bool archiveModeAvailable = false;
            bool lprModeAvailable = false;
            bool countingModeAvailable = false;
            bool lprMasterDataEditingModeAvailable = false;
            bool getProductIDAvailable = false;
            bool uploadLicenseAvailable = false;
            bool activateLicenseAvailable = false;
            bool blockUIChanges = false;
            bool changePasswordAvailable = false;
            bool showWriteProtectionAvailable = false;
            bool multiExportAvailable = false;
            bool accessControlDataEditorAvailable = false;

            // Any right whose type is in this list counts as admin-like for configuration mode and
            // client configuration, even without CurrentUserIsAdmin.
            List<RightType> availableAdminRights = RightTypeExtensions.AdminRights;

            // Check availability in all installations
            foreach( Guid installationID in InstallationManager.GetInstance().GetInstallationIDs() )
            {
                InstallationFacade currentInstallation = InstallationManager.GetInstance().GetInstallation( installationID );

                // The user's branch ID feeds every branch-scoped rights check below.
                long branchID = currentInstallation.EntityAgent.GetLightweightEntity( currentInstallation.AuthAgent.CurrentUserID ).GetBranchID();

                bool isCSMAvailable = currentInstallation.IsCoreServiceMasterAvailable;
                BusinessLogic.License license = currentInstallation.LicenseAgent.CurrentLicense;

                User currentUser = currentInstallation.AuthAgent.GetUser( currentInstallation.AuthAgent.CurrentUserID );
                Profile currentUserProfile = currentInstallation.EventAgent.GetCurrentUserProfile();

                // Rights that concern the current installation only
                bool currentUserHasAdminRights = currentInstallation.AuthAgent.CurrentUserIsAdmin;
                bool isAD = !String.IsNullOrWhiteSpace( currentInstallation.AuthAgent.CurrentUserActiveDirectoryName );

                var allValidCurrentUserRights = currentInstallation.AuthAgent.GetAllValidRightsForCurrentUser();

                // Version check of the installation against the client
                versionCompatible = !currentInstallation.InstallationIsNewerThanClient && !currentInstallation.InstallationIsOlderThanClient;

                // Everything that has be available in all installations
                coreServiceMasterAvailable |= isCSMAvailable;
                // This is set only inside the loop, so surveillance mode becomes available as soon
                // as one installation is connected and stays unavailable when none is.
                surveillanceModeAvailable = true;
                // Any Read right among the user's valid rights, on any entity, enables archive
                // mode. Because of |= one installation is enough.
                archiveModeAvailable |= currentUserHasAdminRights || allValidCurrentUserRights.Exists( ( r ) => { return r.Type.Equals( RightType.Read ); } );
                reportModeAvailable |= currentUserHasAdminRights ||
                    RightsCheck.CurrentUserHasRight(installationID, branchID, RightType.ReportCreate);

                // For branch ID 0 the ReportCreate right is also checked against every branch
                // entity of the installation. A right on any single branch is then enough to
                // enable report mode.
                if (branchID == 0)
                {
                    List<LightweightEntity> availableBranchEntities = currentInstallation.EntityAgent.GetLightweightEntitiesByType( EntityType.Branch );

                    foreach( LightweightEntity entity in availableBranchEntities )
                     reportModeAvailable = reportModeAvailable || RightsCheck.CurrentUserHasRight(installationID, entity.ID, RightType.ReportCreate);
                }

                // versionCompatible is reassigned for each installation rather than accumulated,
                // and this line ANDs it with the running value. An incompatible installation
                // therefore clears configuration mode even when an earlier installation enabled
                // it. A later compatible installation can turn it back on only through its own
                // rights, so the outcome follows the order returned by GetInstallationIDs.
                configurationModeAvailable = versionCompatible &&
                                              ( configurationModeAvailable || currentUserHasAdminRights || allValidCurrentUserRights.Exists( r => availableAdminRights.Contains( r.Type ) ) );

                // LicenseCheck is keyed by installation, and one licensed installation enables LPR
                // mode.
                lprModeAvailable |= LicenseCheck.IsLicensed(installationID, l => l.EnableLPRMode);

                // Under OemResources.IsOnSSIVersion multi-installation login is enabled as soon as
                // one installation exists, with no license check.
                if (OemResources.IsOnSSIVersion)
                    multiInstallationLoginAvailable = true;
                else
                    multiInstallationLoginAvailable |= LicenseCheck.IsLicensed(installationID, (l) => { return l.EnableMultiInstallationLogin; });

                // This follows the same admin-like rule as configuration mode, but without the
                // version check.
                clientConfigurationAvailable |= currentUserHasAdminRights || allValidCurrentUserRights.Exists( ( r ) => { return availableAdminRights.Contains( r.Type ); } );
                // Product ID retrieval and license upload are offered when the user is admin in at
                // least one installation.
                getProductIDAvailable |= currentUserHasAdminRights;
                uploadLicenseAvailable |= currentUserHasAdminRights;
                // Activation is offered for the null license, a license with an expiration date
                // above zero, a trial or emergency mode. The two checks below then limit it to
                // admins.
                activateLicenseAvailable |= license.IsNullLicense == true ||
                                            license.ExpirationDate > 0 ||
                                            license.IsTrialPeriodEnabled == true ||
                                            license.IsEmergencyMode == true;

                // Enable license availabilty only for the admin user for now
                if( !currentUserHasAdminRights )
                {
                    // This reset runs inside the loop, so an installation where the user is not
                    // admin clears the flag again even if an earlier installation set it. Only
                    // installations after the last non-admin one decide the final value.
                    activateLicenseAvailable = false;
                }

                // This runs after the non-admin reset. The two conditions exclude each other, so
                // their order does not matter within one installation.
                if( currentUserHasAdminRights && OemResources.IsOnSSIVersion )
                    activateLicenseAvailable = true;

                // A non-empty Active Directory name blocks the password change even for admins.
                // Otherwise admin rights or the user's AllowPasswordChange flag allow it.
                bool accountChangeAllowed = ( currentUserHasAdminRights || currentUser.AllowPasswordChange ) && !isAD;
                changePasswordAvailable |= accountChangeAllowed;
                // Multi-export needs admin rights or a MultiExportRead right in at least one
                // installation.
                multiExportAvailable |= currentUserHasAdminRights || allValidCurrentUserRights.Exists( ( r ) => { return r.Type.Equals( RightType.MultiExportRead ); } );
                // Write protection needs admin rights or an OverwriteRemoveWriteProtection right
                // in at least one installation.
                showWriteProtectionAvailable |= currentUserHasAdminRights || allValidCurrentUserRights.Exists( ( r ) => { return r.Type.Equals( RightType.OverwriteRemoveWriteProtection ); } );
                // The counting mode right is checked on the user's own branch only.
                countingModeAvailable |= RightsCheck.CurrentUserHasRight( installationID, branchID, RightType.LPRCountingMode );

                // This is forced off after the |= in each pass, so with
                // OemResources.IsOnSSIVersion the final value is always false.
                if( OemResources.IsOnSSIVersion )
                    countingModeAvailable = false;

                List<LightweightEntity> lprUnits = currentInstallation.EntityAgent.GetLightweightEntitiesByType( EntityType.LprUnit );
                bool lprUnitAvailable = false;
                foreach ( LightweightEntity unit in lprUnits )
                {
                    // Either LPREventRead or LPREventEdit on any LPR unit is enough, and the loop
                    // stops at the first match.
                    if (unit.CurrentUserHasRight(RightType.LPREventRead) || unit.CurrentUserHasRight(RightType.LPREventEdit))
                    {
                        lprUnitAvailable = true;
                        break;
                    }
                }
                // Operator precedence matters here: | binds tighter than &&, so this reads as
                // licensed && (lprUnitAvailable | currentUserHasAdminRights). The LPR mode license
                // is always required, and then either one LPR unit the user may read or edit, or
                // admin rights, is enough. For example, a licensed admin with no units gives true,
                // and an unlicensed admin gives false.
                lprMasterDataEditingModeAvailable |= LicenseCheck.IsLicensed(installationID, l => l.EnableLPRMode) && lprUnitAvailable | currentUserHasAdminRights;

                sequentialAlarmWindowAvailable |= LicenseCheck.IsLicensed(installationID, l => l.EnableSequentialAlarmWindow);

                // This needs both the access control license and AccessControlDataEdit on the
                // user's own branch. Unlike report mode, other branches are not checked for branch
                // ID 0.
                accessControlDataEditorAvailable |= LicenseCheck.IsLicensed(installationID, l => l.EnableAccessControl) &&
                                                    RightsCheck.CurrentUserHasRight(installationID, branchID, RightType.AccessControlDataEdit);

                // Warn if the CSM of the installation shown in configuration mode is not available
                if( CurrentDisplayMode == DisplayMode.ConfigurationMode )
                {
                    // This warning is raised on every call while the client is in configuration
                    // mode and that installation's IsCoreServiceMasterAvailable is false.
                    // Connection, authorization and license events all lead here, so it can appear
                    // repeatedly.
                    if( installationID.Equals( ApplicationViewModel.ViewModel.ConfigModeInstallationID ) )
                    {
                        if( !currentInstallation.IsCoreServiceMasterAvailable )
                        {
                            VmsDialogs.ShowWarning( Resource1.ConfigurationCSMNotAvailableMessage, Resource1.ConfigurationCSMNotAvailableDescription, null );
                        }
                    }
                }

                blockUIChanges |= currentUserProfile.BlockUIChanges;
            }

            // With zero installations the loop never runs, so every mode ends up unavailable and
            // shows its negative tooltip. CustomFontColorsAvailable is the only flag left true,
            // because blockUIChanges stays false.
            SurveillanceModeAvailable = surveillanceModeAvailable;
            if( !surveillanceModeAvailable )
            {
                SurveillanceModeToolTip = Resource1.TooltipNotAvailable;
            }
            else
            {
                SurveillanceModeToolTip = Resource1.TooltipSurveillenceMode;
            }

            // Archive mode depends on rights only, not on IsCoreServiceMasterAvailable, so its
            // negative tooltip is always TooltipNotAuthorized.
            ArchiveModeAvailable = archiveModeAvailable;
            if( !archiveModeAvailable )
            {
                ArchiveModeToolTip = Resource1.TooltipNotAuthorized;
            }
            else
            {
                ArchiveModeToolTip = Resource1.TooltipArchiveMode;
            }

            // Report mode needs IsCoreServiceMasterAvailable on at least one installation plus
            // ReportCreate or admin rights somewhere. The tooltip tests the service first, so a
            // missing service is reported even when the right is also missing.
            ReportModeAvailable = coreServiceMasterAvailable && reportModeAvailable;
            if( !coreServiceMasterAvailable )
            {
                ReportModeToolTip = Resource1.TooltipCoreServiceMasterNotAvailable;
            }
            else if (!reportModeAvailable)
            {
                ReportModeToolTip = Resource1.TooltipNotAuthorized;
            }
            else
            {
                ReportModeToolTip = Resource1.TooltipReportMode;
            }

            // Configuration mode uses the same rule as report mode. The service check takes
            // precedence over the authorization tooltip, and the version-specific tooltip below
            // can override both.
            ConfigModeAvailable = coreServiceMasterAvailable && configurationModeAvailable;
            if( !coreServiceMasterAvailable )
            {
                ConfigModeToolTip = Resource1.TooltipCoreServiceMasterNotAvailable;
            }
            else if (!configurationModeAvailable)
            {
                ConfigModeToolTip = Resource1.TooltipNotAuthorized;
            }
            else
            {
                ConfigModeToolTip = Resource1.TooltipConfigurationMode;
            }

            // Provide a more detailed explanation in case there is only one installation and it has a version mismatch
            if ( InstallationManager.GetInstance().GetInstallationIDs().Count == 1 && !versionCompatible) {
                // This applies only with exactly one installation. ConfigModeAvailable is already
                // false through versionCompatible, and here the tooltip chosen above is replaced
                // by one that names the direction of the mismatch. An installation older than the
                // client selects the "client newer" text. With several installations the generic
                // tooltip stays.
                if ( InstallationManager.GetInstance().GetInstallation( InstallationManager.GetInstance().GetInstallationIDs()[0] ).InstallationIsOlderThanClient)
                {
                    ConfigModeToolTip = Resource1.VersionMismatchClientNewer_Tooltip;
                }
                else
                {
                    ConfigModeToolTip = Resource1.VersionMismatchClientOlder_Tooltip;
                }
            }

            // LPR mode is gated by license, not by rights, so its negative tooltip is
            // TooltipNotLicensed rather than TooltipNotAuthorized.
            LPRModeAvailable = coreServiceMasterAvailable && lprModeAvailable;
            if (!coreServiceMasterAvailable)
            {
                LPRModeToolTip = Resource1.TooltipCoreServiceMasterNotAvailable;
            }
            else if(!lprModeAvailable)
            {
                LPRModeToolTip = Resource1.TooltipNotLicensed;
            }
            else
            {
                LPRModeToolTip = Resource1.TooltipLPRMode;
            }

            MultiInstallationLoginAvailable = multiInstallationLoginAvailable;
            ClientConfigurationAvailable = clientConfigurationAvailable;
            // Under OemResources.IsOnSSIVersion the getters of these three properties return true
            // whatever is stored here. WPF bindings read the dependency property directly, though,
            // and see the value assigned here.
            GetProductIDAvailable = getProductIDAvailable;
            UploadLicenseAvailable = uploadLicenseAvailable;
            ActivateLicenseAvailable = activateLicenseAvailable;
            ChangePasswordAvailable = changePasswordAvailable;
            CountingModeAvailable = countingModeAvailable;
            LPRMasterDataEditingModeAvailable = lprMasterDataEditingModeAvailable;
            // This is inverted: a single installation profile with BlockUIChanges turns custom
            // font colors off for the whole client.
            CustomFontColorsAvailable = !blockUIChanges;

            // OEM overrides
            if( OemResources.IsOnSSIVersion )
            {
                // With OemResources.IsOnSSIVersion these four are forced off regardless of
                // licenses and rights. This also keeps the stored value in line with the
                // overriding getter of AccessControlDataEditorAvailable.
                SequentialAlarmWindowAvailable = false;
                ShowWriteProtectionAvailable = false;
                MultiExportAvailable = false;
                AccessControlDataEditorAvailable = false;
            }
            else
            {
                SequentialAlarmWindowAvailable = sequentialAlarmWindowAvailable;
                ShowWriteProtectionAvailable = showWriteProtectionAvailable;
                MultiExportAvailable = multiExportAvailable;
                AccessControlDataEditorAvailable = accessControlDataEditorAvailable;
            }
        }

        /// <summary>
        /// Changes in one of the installations - update UI
        /// </summary>
        /// <param name="installationID">Committing installations ID</param>
        protected void InstallationChanged( Guid installationID )
        {
            // Make sure everything is done within the UI thread
            if( !Dispatcher.CheckAccess() )
            {
                // The cast gives Dispatcher.Invoke a concrete delegate type for its Delegate and
                // argument overload. The refresh that follows covers all installations, not just
                // this ID.
                Dispatcher.Invoke( ( Action<Guid> )InstallationChanged, installationID );
                return;
            }

            UpdateAvailabilityAndToolTips();
        }

        #region Private

        /// <summary>
        /// This fills the status texts. Zero installations give the fixed not-connected texts,
        /// exactly one gives its host and user name, and more than one gives the fixed
        /// multi-installation texts.
        /// </summary>
        private void UpdateUserNameAndServerIP()
        {
            // Make sure everything is done within the UI thread
            if( !Dispatcher.CheckAccess() )
            {
                Dispatcher.Invoke( new Action( UpdateUserNameAndServerIP ) );
                return;
            }

            // Get pointer to installations
            InstallationManager installations = InstallationManager.GetInstance();

            // Not connected
            if( installations.GetInstallationIDs().Count == 0 )
            {
                DisplayServerIP = Resource1.DisplayServerIPNotConnected;
                DisplayUserName = Resource1.DisplayUserNameNotConnected;
            }

            // one installation connected - take ip/name from this installation
            else if( installations.GetInstallationIDs().Count == 1  )
            {
                // Indexing [0] is guarded by the count check of exactly one.
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation( InstallationManager.GetInstance().GetInstallationIDs()[0] );
                var installationConfig = SolneDor.Base.Configuration.ConfigurationManager.Conf.GetInstallationSettings( installations.GetInstallationIDs()[0] );

                DisplayServerIP = installation.EntityAgent.CoreServiceAddress.Host;
                // An Active Directory login shows its directory name. Otherwise the name from
                // GetCurrentUserName is shown.
                if(String.IsNullOrEmpty(installation.AuthAgent.CurrentUserActiveDirectoryName))
                {
                    DisplayUserName = installation.AuthAgent.GetCurrentUserName();
                }
                else
                {
                    DisplayUserName = installation.AuthAgent.CurrentUserActiveDirectoryName;
                }
            }

            // More than one installation connected
            else
            {
                DisplayServerIP = Resource1.DisplayServerIPMultiInstallationLogin;
                DisplayUserName = Resource1.DisplayUserNameMultiInstallationLogin;
            }
        }

        /// <summary>
        /// Specific event received - react and update UI
        /// </summary>
        /// <param name="obj">Event to react on</param>
        private void HeavyweightEventReceived( HeavyweightEvent obj )
        {
            if( obj.Type == EventType.MdsZoneAlmostFull )
            {
                // The handler runs on a pool task because it ends in a synchronous
                // Dispatcher.Invoke that lasts as long as the warning takes on the UI thread. The
                // thread raising the installation event does not wait for it.
                Task.Factory.StartNew( () => HandleMDBZoneAlmostFullEvent( obj ) );
            }
        }

        /// <summary>
        /// This method has to be called if an mds zone is almost full
        /// </summary>
        /// <param name="obj">The event that was send from the core service</param>
        private void HandleMDBZoneAlmostFullEvent( HeavyweightEvent obj )
        {
            // Embedded clients never show this warning, and this is checked before anything else.
            if( SolneDor.Base.Configuration.ConfigurationManager.Conf.IsEmbedded )
                return;

            // This is checked on the pool thread before dispatching. While one warning is open,
            // further almost-full events are dropped rather than queued.
            if(MdsZoneAlmostFullWarningAlreadyShown)
            {
                // A warning is already shown (could be initiated from within connect routine). Hence: Do nothing
                return;
            }

            // Once the user ticked the hide box, the choice lives in the configuration and later
            // events only log.
            if( SolneDor.Base.Configuration.ConfigurationManager.Conf.SuppressMdsZoneAlmostFullWarning )
            {
                Log.Info( "HandleMDBZoneAlmostFullEvent", "Warning is supressed" );
                return;
            }

            // Only execute in UI thread
            if( !Dispatcher.CheckAccess() )
            {
                // This is the second entry, now on the UI thread. The embedded, already-shown and
                // suppression checks above run again before the dialog.
                Dispatcher.Invoke( ( Action<HeavyweightEvent> )HandleMDBZoneAlmostFullEvent, obj );
                return;
            }

            // try to obtain the installation name
            string installationName = SystemEventListViewModel.GetEventSourceName(obj.InstallationID, obj.SourceID);

            // build a friendly message for the event
            string message;
            // With no resolvable source name the plain event text is used. Otherwise it is
            // prefixed as "name: text".
            if( String.IsNullOrWhiteSpace( installationName ) )
            {
                message = Resource1.SystemNotification_EventType_713;
            }
            else
            {
                message = String.Format( "{0}: {1}", installationName, Resource1.SystemNotification_EventType_713 );
            }

            string description = Resource1.Warning_MdsZoneAlmostFull_Desc;

            string disableCaption = Resource1.Common_HideDialog;

            bool disableCheckBoxCheckedByUser = false;

            // The flag is set immediately before the dialog and cleared right after it, so it
            // covers exactly the time the warning is being shown.
            MdsZoneAlmostFullWarningAlreadyShown = true;

            VmsDialogs.ShowWarning( message, description, null, disableCaption, ref disableCheckBoxCheckedByUser );

            MdsZoneAlmostFullWarningAlreadyShown = false;

            // This stores the checkbox state. Getting here implies suppression was off, so an
            // unticked box leaves it off and a ticked box silences all later events.
            SolneDor.Base.Configuration.ConfigurationManager.Conf.SuppressMdsZoneAlmostFullWarning = disableCheckBoxCheckedByUser;
        }

        /// <summary>
        /// Attaches an event handler to observe a property's value
        /// </summary>
        /// <param name="property">A dependency property this things asks for</param>
        /// <param name="targetType">The type of the object containing the specified property</param>
        /// <param name="component">The object containing this proerty</param>
        /// <param name="callback">The callback to invoke when the property has changed</param>
        private void AddPropertyChangedHandler( DependencyProperty property, Type targetType, object component, EventHandler callback )
        {
            // FromProperty returns null when the property is not registered for targetType. The
            // handler is then not attached, and no error is raised.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty( property, targetType );

            if( dpd != null )
                dpd.AddValueChanged( component, callback );
        }

        private void ArchiveModeGridLayers_SelectedIndexChanged( GridLayersViewModel obj )
        {
        }

        private void OnAlarmOrSystemEventsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Alarms and system events are counted together, and the badge is hidden at 0. For
            // example, 3 alarms and 2 system events show 5.
            AlarmCount = AlarmList.Elements.Count + SystemEventList.Elements.Count;

            if( AlarmCount == 0 )
                AlarmCountVisible = Visibility.Collapsed;
            else
                AlarmCountVisible = Visibility.Visible;
        }

        private void OnRendererKeepAspectRatioChanged( object sender, EventArgs args )
        {
            // This compares with the configuration first, so only a real change is written back
            // and pushed to every open grid layer.
            if( RendererKeepAspectRatio != ConfigurationManager.Conf.GridElementKeepAspectRatio )
            {
                ConfigurationManager.Conf.GridElementKeepAspectRatio = RendererKeepAspectRatio;

                foreach( GridLayerViewModel grid in ApplicationViewModel.ViewModel.GetAllOpenGridLayers() )
                {
                    grid.KeepAspectRatio = RendererKeepAspectRatio;
                }
            }
        }

        /// <summary>
        /// This is the shared handler for every collapse and hide property. It copies all flags to
        /// the configuration each time, so it need not know which one changed.
        /// </summary>
        private void OnCollapsedChanged( object sender, EventArgs args )
        {
            // Surveillance window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.SurveillenceControlCollapsed = SurveillenceControlCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.SurveillenceControlHide = SurveillenceControlHide;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.SurveillenceOverviewCollapsed = SurveillenceOverviewCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.SurveillenceListCollapsed = SurveillenceListCollapsed;

            // Archive window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ArchivePlayerCollapsed = ArchivePlayerCollapsed;

            // LPR window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.LPRDataCollapsed = LPRDataCollapsed;

            // Config window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigurationSearchCollapsed = ConfigurationSearchCollapsed;

            // Archive window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ArchiveOverviewCollapsed = ArchiveOverviewCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ArchiveOverviewHide = ArchiveOverviewHide;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ArchiveQueryCollapsed = ArchiveQueryCollapsed;

            // LPR window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.LPROverviewCollapsed = LPROverviewCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.LPROverviewHide = LPROverviewHide;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.LPRQueryCollapsed = LPRQueryCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.LPRPlayerCollapsed = LPRPlayerCollapsed;

            // Report window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ReportQueryCollapsed = ReportQueryCollapsed;

            // Config window collapsed properties
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigurationBranchesCollapsed = ConfigurationBranchesCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigurationBranchesHide = ConfigurationBranchesHide;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigurationSelectionCollapsed = ConfigurationSelectionCollapsed;
            SolneDor.Base.Configuration.ConfigurationManager.Conf.ConfigurationDetailCollapsed = ConfigurationDetailCollapsed;
        }

        /// <summary>
        /// Connection state of an installation changed - react and update UI
        /// </summary>
        /// <param name="installationID">ID of the installation</param>
        /// <param name="state">New connection state</param>
        private void OnConnectionStateChanged( Guid installationID, ConnectionState state )
        {
            // Make sure everything is done within the UI thread
            if( !Dispatcher.CheckAccess() )
            {
                Dispatcher.Invoke( ( Action<Guid, ConnectionState> )OnConnectionStateChanged, installationID, state );
                return;
            }

            // Test for connection update
            UpdateUserNameAndServerIP();

            // The name and server texts are updated first, then the full availability refresh.
            // Both dispatch themselves, but here they already run on the UI thread.
            UpdateAvailabilityAndToolTips();
        }
        #endregion

        /// <summary>
        /// This flag is read on the pool thread in HandleMDBZoneAlmostFullEvent and written on the
        /// UI thread around the warning dialog.
        /// </summary>
        bool MdsZoneAlmostFullWarningAlreadyShown = false;
    }
}
