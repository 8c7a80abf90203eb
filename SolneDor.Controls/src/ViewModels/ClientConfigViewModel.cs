/*
 * Backs the client settings dialog. The constructor copies values from the shared
 * ConfigurationManager.Conf object and from installation and license state into dependency
 * properties and child view models. The bound UI edits them, and OnOk validates them, writes them
 * back to the same object, saves it once and sets DialogResult. OnCancel only sets DialogResult.
 * Preview size is the exception: after construction, each change to PreviewSizeSelIndex writes and
 * saves the configuration at once. Bandwidth limits are a separate list built by FillBandwidthList
 * and changed through EditBandWidthLimitEntry; OnOk copies that list into the configuration only
 * after an accepted edit, and warns once if any change needs a restart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.DataAccess;
using SolneDor.TextResources;
using VMS = SolneDor.Base;
using System.Windows.Forms;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// This class contains all data connected to the UserssettingView
    /// </summary>
    public class ClientConfigViewModel : DependencyObject
    {
        #region Consturctor
        /// <summary>
        /// Encapsulates client settings
        /// </summary>
        public ClientConfigViewModel()
        {
            // Counted first so the display-agent section further down can be hidden when more than
            // one installation is connected.
            bool multiInstallaation = InstallationManager.GetInstance().GetInstallationIDs().Count > 1;
            // The child view models and both dialog commands are created before the early return
            // below, so they exist even when no installation is connected.
            this.SipConfigViewModel = new SIPConfigurationViewModel();
            this.JoystickConfigViewModel = new JoystickControlViewModel();
            this.KeyboardShortcutsViewModel = new KeyboardShortcutsViewModel();
            this.ColorViewModel = new ClientConfigColorViewModel();
            this.ButtonOkCommand = new RelayCommand((param) => { this.OnOk(); });
            this.ButtonCancelCommand = new RelayCommand((param) => { this.OnCancel(); });
            // Created empty here and filled by FillBandwidthList only when at least one
            // installation exists.
            this.BandWidthRestrictionListItems = new ObservableCollection<ClientConfigBandWidthRestriction>();

            SolneDor.Base.Configuration.Configuration conf = ConfigurationManager.Conf;
            // The installation list is read again for the empty check and for the first
            // installation's ID.
            List<Guid> instIds = InstallationManager.GetInstance().GetInstallationIDs();
            // With no installation there is no license or entity data to read, so construction
            // stops here. Everything below then keeps its registered default, and
            // AnalyticsViewModel, GridObjectTitlebarFontSize, ControlsPanelCondensedWidth and
            // WebBrowserSelect stay null. OnOk checks the first three for null.
            if (instIds.Count <= 0)
            {
                return;
            }

            // Needs at least one installation, because it queries each installation's entity agent
            // and reads the saved limits.
            this.FillBandwidthList();

            // Only the first installation's license decides whether SIP is offered.
            ILicenseAgent licAgent = InstallationManager.GetInstance().GetInstallation(instIds[0]).LicenseAgent;

            // SipEnabled ends up true only when the build is not the SSI variant and the license
            // enables VOIP; every other combination leaves it false.
            if (!OemResources.IsOnSSIVersion)
            {
                this.SipEnabled = false;

                if (licAgent.CurrentLicense.EnableVOIP)
                    this.SipEnabled = true;
            }
            else
                this.SipEnabled = false;

            // The configuration stores the timeout in milliseconds, but the dialog edits whole
            // seconds, so integer division drops any remainder. For example, 30500 ms shows as 30,
            // and OnOk then writes 30000 back and flags a restart because 30000 differs from
            // 30500.
            this.Timeout = conf.Timeout / 1000;
            // Going through the TCPEnabled setter also sets UDPEnabled to the opposite value, so
            // exactly one protocol option is selected after this branch.
            if (conf.StreamingProtocol == StreamingProtocolType.TCP)
                this.TCPEnabled = true;
            else
                this.TCPEnabled = false;

            // The same port value is used whichever protocol is selected; OnOk rejects values of
            // zero or below.
            this.UDPPort = conf.StreamingPort;
            this.SuppressServerAsyncWarning = conf.SuppressServerAsyncWarning;
            this.DisableAlarmToastMessage = conf.DisableAlarmToastMessage;
            this.DisableSystemNotificationToastMessage = conf.DisableSystemMessageToastMessage;


            // DeleteExpert is the inverse of AskDelete, so true means deletes are not confirmed;
            // OnOk inverts it back.
            this.DeleteExpert = !conf.AskDelete;
            this.WebBrowser = conf.WebBrowser;
            // The command is created after the early return, so it is null when no installation
            // exists.
            this.WebBrowserSelect = new RelayCommand((obj) => this.DoWebBrowserSelect());
            this.SuppressMdsZoneAlmostFullWarning = conf.SuppressMdsZoneAlmostFullWarning;

            // The display-agent login section is hidden with several installations or on the SSI
            // variant. With one installation it is shown outside display-agent mode, and in that
            // mode only when the current user is an admin.
            if (multiInstallaation || OemResources.IsOnSSIVersion)
            {
                this.DisplayAgentLoginVisible = false;
            }
            else
            {
                // Reached only with exactly one installation, because zero installations returned
                // earlier and more than one took the other branch.
                if (ApplicationViewModel.ViewModel.IsDisplayAgentMode)
                {
                    // Reads the first installation again through the manager; with a single
                    // installation, this is the same one whose license was read above.
                    InstallationFacade inst = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]);
                    this.DisplayAgentLoginVisible = inst.AuthAgent.CurrentUserIsAdmin;
                }
                else
                {
                    this.DisplayAgentLoginVisible = true;
                }
            }
            // These values are loaded whether or not the section is visible, so OnOk writes them
            // back as they stand even when the section is hidden.
            this.EnableDisplayAgentLogin = conf.EnableDisplayAgentLogin;
            this.DisplayAgentLoginUser = conf.DisplayAgentUser;
            this.DisplayAgentLoginPassword = conf.DisplayAgentPass;


            // RecordingSettings is the inverse of AskDifferentRecordingSettings and is inverted
            // again in OnOk.
            this.RecordingSettings = !conf.AskDifferentRecordingSettings;
            this.MaxAlarmsInArchive = conf.MaxAlarmsInArchive;
            this.MaxEventsInReport = conf.MaxEventsInReport;
            this.MaxAlarmWindowRows = conf.MaxAlarmWindowRows;
            this.MaxAlarmWindowColumns = conf.MaxAlarmWindowColumns;
            this.StartOlderAlarmsFirst = conf.StartOlderAlarmsFirst;
            this.RestoreClientOnAlarm = conf.RestoreClientOnAlarm;
            this.EnablePreviewCamMap = conf.EnablePreviewCameraGridObjectsInMaps;
            this.EnableScalePreviewWindow = conf.EnableScalePreviewWindow;
            this.EnablePreviewCamTree = conf.EnablePreviewCameraGridObjectsInTree;
            this.EndLowPriorityAlarmsWhenNewAlarmIsStarted = conf.EndLowPriorityAlarmsWhenNewAlarmIsStarted;
            this.SuppressLowScreenResolutionWarningWarning = conf.SuppressLowScreenResolutionWarning;
            this.PTZClickToCenterMode = conf.PTZClickToCenterMode;

            // The flag stops the change callback from saving, since this assignment only mirrors
            // the stored index. If the stored index is 0, the same as the registered default, no
            // change callback fires at all.
            this._blockSaveAtInitTime = true;
            this.PreviewSizeSelIndex = conf.PreviewWindowSizeIndex;
            // Cleared right away so that later changes from the UI save immediately.
            this._blockSaveAtInitTime = false;

            this.ShowFilteredSearchResultsOnly = conf.ShowFilteredSearchResultsOnly;

            // Created only after the early return. Its values are copied in here, and OnOk
            // compares its four display flags with the configuration to decide on a restart.
            this.AnalyticsViewModel = new ClientConfigAnalyticsViewModel();
            this.AnalyticsViewModel.ShowClassification = conf.AnalyticsShowClassification;
            this.AnalyticsViewModel.ShowObjectPath = conf.AnalyticsShowObjectPath;
            this.AnalyticsViewModel.ShowObjects = conf.AnalyticsShowObjects;
            this.AnalyticsViewModel.ShowRules = conf.AnalyticsShowRules;
            this.AnalyticsViewModel.ShowDataInAllTiles = conf.AnalyticsShowDataInAllTiles;
            this.AnalyticsViewModel.MaxEventsInLpr = conf.MaxEventsInLpr;
            this.DisableServiceInfoDialogForDeviceFinder = conf.DeviceFinderHideServiceDialog;

            this.ShowCameraMediaTimeWithMilliseconds = conf.GridElementShowMillisecondsInTitle;
            // The stored font size is shown through GetEffectiveGridObjectTitlebarFontSize, with
            // minimum, maximum and default taken from GuiConstants; the tooltip text embeds the
            // default.
            this.GridObjectTitlebarFontSize = new IntegerViewModel(GuiConstants.GetEffectiveGridObjectTitlebarFontSize(conf.GridElementTitlebarFontSize),
                                                                   GuiConstants.MinimumGridObjectTitlebarFontSize,
                                                                   GuiConstants.MaximumGridObjectTitlebarFontSize,
                                                                   Resource1.GridObjectTitlebarFontSize,
                                                                   String.Format(Resource1.ColorConfigDialog_TitleBarFontSize_Tooltip, GuiConstants.DefaultGridObjectTitlebarFontSize));

            // Unlike the font size, the condensed width is shown as stored, and OnOk compares it
            // directly with the configuration.
            this.ControlsPanelCondensedWidth = new IntegerViewModel(conf.ControlsPanelCondensedWidth,
                                                                   GuiConstants.MinimumControlsPanelCondensedWidth,
                                                                   GuiConstants.MaximumControlsPanelCondensedWidth,
                                                                   Resource1.ControlPanelWidthTitle,
                                                                   String.Format(Resource1.ControlPanelWidthTooltip, GuiConstants.DefaultControlsPanelCondensedWidth));
        }

        #endregion

        #region Dependency Properties
        /// <summary>
        /// Registered defaults stay in effect only when the constructor returns early; otherwise
        /// each value is overwritten from the configuration.
        /// </summary>
        public static readonly DependencyProperty SipEnabledProperty = DependencyProperty.Register("SipEnabled", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register("Timeout", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(30));
        /// <summary>
        /// No metadata is given, so the value starts as null. OnOk sets true only after a
        /// successful save, and OnCancel sets false.
        /// </summary>
        public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool?), typeof(ClientConfigViewModel));

        public static readonly DependencyProperty SuppressLowScreenResolutionWarningProperty = DependencyProperty.Register("SuppressLowScreenResolutionWarning", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty SuppressServerAsyncWarningProperty = DependencyProperty.Register("SuppressServerAsyncWarning", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty RecordingSettingsProperty = DependencyProperty.Register("RecordingSettings", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty SuppressMdsZoneAlmostFullWarningProperty = DependencyProperty.Register("SuppressMdsZoneAlmostFullWarning", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty DisableAlarmToastMessageProperty = DependencyProperty.Register("DisableAlarmToastMessage", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty DisableSystemNotificationToastMessageProperty = DependencyProperty.Register("DisableSystemNotificationToastMessage", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));


        public static readonly DependencyProperty DeleteExpertProperty = DependencyProperty.Register("DeleteExpert", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty TCPEnabledProperty = DependencyProperty.Register("TCPEnabled", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// UDPEnabled starts true while TCPEnabled starts false, which matches the opposite pairing
        /// that the two CLR setters keep.
        /// </summary>
        public static readonly DependencyProperty UDPEnabledProperty = DependencyProperty.Register("UDPEnabled", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty WebBrowserProperty = DependencyProperty.Register("WebBrowser", typeof(string), typeof(ClientConfigViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DisplayAgentLoginVisibleProperty = DependencyProperty.Register("DisplayAgentLoginVisible", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EnableDisplayAgentLoginProperty = DependencyProperty.Register("EnableDisplayAgentLogin", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty DisplayAgentLoginUserProperty = DependencyProperty.Register("DisplayAgentLoginUser", typeof(string), typeof(ClientConfigViewModel), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty DisplayAgentLoginPasswordProperty = DependencyProperty.Register("DisplayAgentLoginPassword", typeof(string), typeof(ClientConfigViewModel), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty UDPPortProperty = DependencyProperty.Register("UDPPort", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(30));
        public static readonly DependencyProperty ConnectToBackupServerOnErrorProperty = DependencyProperty.Register("ConnectToBackupServerOnError", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// The four limits default to 60000 and are replaced from the configuration in the
        /// constructor; OnOk copies them back as entered.
        /// </summary>
        public static readonly DependencyProperty MaxAlarmsInArchiveProperty = DependencyProperty.Register("MaxAlarmsInArchive", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(60000));
        public static readonly DependencyProperty MaxAlarmWindowRowsProperty = DependencyProperty.Register("MaxAlarmWindowRows", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(60000));
        public static readonly DependencyProperty MaxAlarmWindowColumnsProperty = DependencyProperty.Register("MaxAlarmWindowColumns", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(60000));
        public static readonly DependencyProperty MaxEventsInReportProperty = DependencyProperty.Register("MaxEventsInReport", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(60000));
        public static readonly DependencyProperty StartOlderAlarmsFirstProperty = DependencyProperty.Register("StartOlderAlarmsFirst", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EndLowPriorityAlarmsWhenNewAlarmIsStartedProperty = DependencyProperty.Register("EndLowPriorityAlarmsWhenNewAlarmIsStarted", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty RestoreClientOnAlarmProperty = DependencyProperty.Register("RestoreClientOnAlarm", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));

        // Logics for the new preview window
        public static readonly DependencyProperty EnablePreviewCamTreeProperty = DependencyProperty.Register("PreviewCamTree", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// The only preview flag that defaults to true.
        /// </summary>
        public static readonly DependencyProperty EnableScalePreviewWindowProperty = DependencyProperty.Register("EnableScalePreviewWindow", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(true));
        public static readonly DependencyProperty EnablePreviewCamMapProperty = DependencyProperty.Register("PreviewCamMap", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        /// <summary>
        /// The change callback ties this property to an immediate configuration save, separate from
        /// OnOk and OnCancel.
        /// </summary>
        public static readonly DependencyProperty PreviewSizeSelIndexProperty = DependencyProperty.Register("PreviewSizeSelIndex", typeof(int), typeof(ClientConfigViewModel), new UIPropertyMetadata(0, OnPreviewSizeSelIndexChange));

        public static readonly DependencyProperty ShowFilteredSearchResultsOnlyProperty = DependencyProperty.Register("ShowFilteredSearchResultsOnly", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty PTZClickToCenterModeProperty =
            DependencyProperty.Register("PTZClickToCenterMode", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ShowCameraMediaTimeWithMillisecondsProperty
            = DependencyProperty.Register("ShowCameraMediaTimeWithMilliseconds", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty DisableServiceInfoDialogForDeviceFinderProperty
            = DependencyProperty.Register("DisableServiceInfoDialogForDeviceFinder", typeof(bool), typeof(ClientConfigViewModel), new UIPropertyMetadata(false));
        #endregion

        /// <summary>
        /// Set by the constructor only around the initial PreviewSizeSelIndex assignment, so the
        /// static change callback skips the save during construction.
        /// </summary>
        private bool _blockSaveAtInitTime = false;
        /// <summary>
        /// Set by EditBandWidthLimitEntry after an accepted, modified edit. OnOk rewrites the saved
        /// bandwidth limits only when this is true, and nothing here resets it.
        /// </summary>
        private bool _bandWidthLimitsModified = false;

        /// <summary>
        /// Dependency property handler for PreviewSizeSelIndex
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="e">event cod</param>
        private static void OnPreviewSizeSelIndexChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Runs for every change of PreviewSizeSelIndex, including the one from the constructor
            // and the one raised when the instance handler writes the property back.
            if (e.NewValue != e.OldValue)
            {
                // The callback is static and shared by all instances, so the source is cast back
                // to reach its init flag and its overridable handler.
                ClientConfigViewModel t = source as ClientConfigViewModel;
                if (t != null)
                {
                    int i = (int)e.NewValue;

                    // Only save client config if init already done (otherwise pointless operation during init)
                    if (!t._blockSaveAtInitTime)
                        t.OnPreviewSizeSelIndexChange(i);
                }
            }
        }

        /// <summary>
        /// Property change handler for PreviewSizeSelIndex
        /// </summary>
        /// <param name="index">index</param>
        protected virtual void OnPreviewSizeSelIndexChange(int index)
        {
            // Only indexes 0, 1 and 2 are stored; any other index leaves the saved value
            // unchanged. With 1 saved and index 5 set, the configuration keeps 1 and the next step
            // sets the property back to 1. That raises the callback again with 1, which saves,
            // before this call saves as well.
            switch (index)
            {
                case 0:
                    ConfigurationManager.Conf.PreviewWindowSizeIndex = 0;
                    break;
                case 1:
                    ConfigurationManager.Conf.PreviewWindowSizeIndex = 1;
                    break;
                case 2:
                    ConfigurationManager.Conf.PreviewWindowSizeIndex = 2;
                    break;
            }
            // Writing the stored value back keeps the property on an index the configuration
            // accepted; when it already equals that value, no new callback is raised.
            this.PreviewSizeSelIndex = ConfigurationManager.Conf.PreviewWindowSizeIndex;
            // Saves the whole shared configuration object, so any other values already changed on
            // it are saved too. Edits held only in this view model are not saved, because they
            // reach the configuration only in OnOk.
            ConfigurationManager.Save(ConfigurationManager.Conf);
        }

        #region Commands


        /// <summary>
        /// Return the Commands
        /// </summary>
        public ICommand ButtonOkCommand
        {
            // Set once in the constructor to a RelayCommand that calls OnOk and ignores the
            // command parameter.
            get;
        }

        /// <summary>
        /// Return the Commands
        /// </summary>
        public ICommand ButtonCancelCommand
        {
            // Set once in the constructor to a RelayCommand that calls OnCancel and ignores the
            // command parameter.
            get;
        }

        /// <summary>
        /// Gets or sets the sip enabled
        /// </summary>
        public bool SipEnabled
        {
            get { return (bool)this.GetValue(SipEnabledProperty); }
            set { this.SetValue(SipEnabledProperty, value); }
        }
        /// <summary>
        /// Gets or sets the timeout
        /// </summary>
        public int Timeout
        {
            get { return (int)this.GetValue(TimeoutProperty); }
            set { this.SetValue(TimeoutProperty, value); }
        }

        /// <summary>
        /// Gets or sets the dialog result
        /// </summary>
        public bool? DialogResult
        {
            get { return (bool?)this.GetValue(DialogResultProperty); }
            set { this.SetValue(DialogResultProperty, value); }
        }

        /// <summary>
        /// Gets or sets the suppress low screen resolution warning 
        /// </summary>
        public bool SuppressLowScreenResolutionWarningWarning
        {
            // Backed by the property registered as SuppressLowScreenResolutionWarning; the
            // constructor and OnOk use this CLR name.
            get { return (bool)this.GetValue(SuppressLowScreenResolutionWarningProperty); }
            set { this.SetValue(SuppressLowScreenResolutionWarningProperty, value); }
        }

        /// <summary>
        /// Gets or sets the suppress server async warning 
        /// </summary>
        public bool SuppressServerAsyncWarning
        {
            get { return (bool)this.GetValue(SuppressServerAsyncWarningProperty); }
            set { this.SetValue(SuppressServerAsyncWarningProperty, value); }
        }

        /// <summary>
        /// Gets or sets the recordings settings
        /// </summary>
        public bool RecordingSettings
        {
            get { return (bool)this.GetValue(RecordingSettingsProperty); }
            set { this.SetValue(RecordingSettingsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the suppress MdsZoneAlmostFull warning 
        /// </summary>
        public bool SuppressMdsZoneAlmostFullWarning
        {
            get { return (bool)this.GetValue(SuppressMdsZoneAlmostFullWarningProperty); }
            set { this.SetValue(SuppressMdsZoneAlmostFullWarningProperty, value); }
        }

        /// <summary>
        /// Gets or sets the client will show no Toast Message for new alarms
        /// </summary>
        public bool DisableAlarmToastMessage
        {
            get { return (bool)this.GetValue(DisableAlarmToastMessageProperty); }
            set { this.SetValue(DisableAlarmToastMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the client will show no toast message for new system notifications
        /// </summary>
        public bool DisableSystemNotificationToastMessage
        {
            get { return (bool)this.GetValue(DisableSystemNotificationToastMessageProperty); }
            set { this.SetValue(DisableSystemNotificationToastMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the client will delete without confirmation
        /// </summary>
        public bool DeleteExpert
        {
            get { return (bool)this.GetValue(DeleteExpertProperty); }
            set { this.SetValue(DeleteExpertProperty, value); }
        }

        /// <summary>
        /// Gets or sets the web browser path
        /// </summary>
        public string WebBrowser
        {
            get { return (string)this.GetValue(WebBrowserProperty); }
            set { this.SetValue(WebBrowserProperty, value); }
        }

        /// <summary>
        /// Opens a FileDialog, so that the user can choose the web-browser executable
        /// </summary>
        public RelayCommand WebBrowserSelect
        {
            // Created in the constructor after the early return, so it stays null when no
            // installation exists.
            get;
        }

        /// <summary>
        /// Start browse dialog
        /// </summary>
        private void DoWebBrowserSelect()
        {
            // Uses the Windows Forms file dialog; closing it with any result other than OK keeps
            // the current path.
            OpenFileDialog of = new OpenFileDialog();
            if (of.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the chosen path is stored; OnOk copies it into the configuration as is.
                this.WebBrowser = of.FileName;
            }
        }

        /// <summary>
        /// Gets / sets wether display-agent-login section is visible
        /// </summary>
        public bool DisplayAgentLoginVisible
        {
            get
            {
                // On the SSI variant the section reads as hidden whatever value was stored, so the
                // stored value matters only for other variants.
                return OemResources.IsOnSSIVersion ? false : (bool)this.GetValue(DisplayAgentLoginVisibleProperty);
            }
            set
            {
                this.SetValue(DisplayAgentLoginVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value which determines whether a user will login as Display Agent or not
        /// </summary>
        public bool EnableDisplayAgentLogin
        {
            get
            {
                return (bool)this.GetValue(EnableDisplayAgentLoginProperty);
            }

            set
            {
                this.SetValue(EnableDisplayAgentLoginProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets display agent login
        /// </summary>
        public string DisplayAgentLoginUser
        {
            get
            {
                return (string)this.GetValue(DisplayAgentLoginUserProperty);
            }
            set
            {
                this.SetValue(DisplayAgentLoginUserProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets display agent password
        /// </summary>
        public string DisplayAgentLoginPassword
        {
            get
            {
                return (string)this.GetValue(DisplayAgentLoginPasswordProperty);
            }
            set
            {
                this.SetValue(DisplayAgentLoginPasswordProperty, value);
            }
        }


        /// <summary>
        /// Gets / sets  TCP-Support
        /// </summary>
        public bool TCPEnabled
        {
            get
            {
                return (bool)this.GetValue(TCPEnabledProperty);
            }
            set
            {
                // Setting TCP also sets UDP to the opposite value, so the two flags differ
                // whenever they change through these setters. A binding that writes the dependency
                // property directly does not run this code.
                this.SetValue(TCPEnabledProperty, value);
                this.SetValue(UDPEnabledProperty, !value);
            }
        }

        /// <summary>
        /// Gets / sets  UDP-Support
        /// </summary>
        public bool UDPEnabled
        {
            get
            {
                return (bool)this.GetValue(UDPEnabledProperty);
            }
            set
            {
                // Mirrors the TCPEnabled setter; OnOk reads only TCPEnabled to choose the
                // protocol.
                this.SetValue(UDPEnabledProperty, value);
                this.SetValue(TCPEnabledProperty, !value);
            }
        }

        /// <summary>
        /// Gets or sets udp-port
        /// </summary>
        public int UDPPort
        {
            // The registered default of 30 applies only without installations; OnOk rejects zero
            // or negative ports.
            get { return (int)this.GetValue(UDPPortProperty); }
            set { this.SetValue(UDPPortProperty, value); }
        }

        /// <summary>
        /// Gets or sets the max number of alarms in archive
        /// </summary>
        public int MaxAlarmsInArchive
        {
            get { return (int)this.GetValue(MaxAlarmsInArchiveProperty); }
            set { this.SetValue(MaxAlarmsInArchiveProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum number of alarms window rows
        /// </summary>
        public int MaxAlarmWindowRows
        {
            get { return (int)this.GetValue(MaxAlarmWindowRowsProperty); }
            set { this.SetValue(MaxAlarmWindowRowsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum number of alarms window columns
        /// </summary>
        public int MaxAlarmWindowColumns
        {
            get { return (int)this.GetValue(MaxAlarmWindowColumnsProperty); }
            set { this.SetValue(MaxAlarmWindowColumnsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the max number of events in reports
        /// </summary>
        public int MaxEventsInReport
        {
            get { return (int)this.GetValue(MaxEventsInReportProperty); }
            set { this.SetValue(MaxEventsInReportProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter that indicates whether older alarms
        /// will be started before newer (=true)
        /// </summary>
        public bool StartOlderAlarmsFirst
        {
            get { return (bool)this.GetValue(StartOlderAlarmsFirstProperty); }
            set { this.SetValue(StartOlderAlarmsFirstProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter that indicates whether low priority alarms
        /// will be ended when a new alarm is started.
        /// </summary>
        public bool EndLowPriorityAlarmsWhenNewAlarmIsStarted
        {
            get { return (bool)this.GetValue(EndLowPriorityAlarmsWhenNewAlarmIsStartedProperty); }
            set { this.SetValue(EndLowPriorityAlarmsWhenNewAlarmIsStartedProperty, value); }
        }

        /// <summary>
        /// Gets or sets restore client on alarm property
        /// </summary>
        public bool RestoreClientOnAlarm
        {
            get { return (bool)this.GetValue(RestoreClientOnAlarmProperty); }
            set { this.SetValue(RestoreClientOnAlarmProperty, value); }
        }

        /// <summary>
        /// Gets or sets gets or sets the value which determines whether the
        /// camera tree will be shown in the newly designed preview.
        /// </summary>
        public bool EnablePreviewCamTree
        {
            get { return (bool)this.GetValue(EnablePreviewCamTreeProperty); }
            set { this.SetValue(EnablePreviewCamTreeProperty, value); }
        }
        /// <summary>
        /// Gets or sets gets or sets the value which determines whether the
        /// camera map will be shown in the newly designed preview.
        /// </summary>
        public bool EnablePreviewCamMap
        {
            get { return (bool)this.GetValue(EnablePreviewCamMapProperty); }
            set { this.SetValue(EnablePreviewCamMapProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value which determines whether the
        /// scale symbol of preview window size should be shown.
        /// </summary>
        public bool EnableScalePreviewWindow
        {
            get { return (bool)this.GetValue(EnableScalePreviewWindowProperty); }
            set { this.SetValue(EnableScalePreviewWindowProperty, value); }
        }

        /// <summary>
        /// Gets or sets the currently selected index of preview size list.
        /// </summary>
        public int PreviewSizeSelIndex
        {
            get { return (int)this.GetValue(PreviewSizeSelIndexProperty); }
            set { this.SetValue(PreviewSizeSelIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets client search mode
        /// </summary>
        public bool ShowFilteredSearchResultsOnly
        {
            get { return (bool)this.GetValue(ShowFilteredSearchResultsOnlyProperty); }
            set { this.SetValue(ShowFilteredSearchResultsOnlyProperty, value); }
        }

        /// <summary>
        /// Gets or sets disable show service info dialog for device searcher (SiPass)
        /// </summary>
        public bool DisableServiceInfoDialogForDeviceFinder
        {
            get { return (bool)this.GetValue(DisableServiceInfoDialogForDeviceFinderProperty); }
            set { this.SetValue(DisableServiceInfoDialogForDeviceFinderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PTZ Click-to-Mode setting
        /// </summary>
        public bool PTZClickToCenterMode
        {
            get { return (bool)this.GetValue(PTZClickToCenterModeProperty); }
            set { this.SetValue(PTZClickToCenterModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets if milliseconds should be shown for videos of cameras
        /// </summary>
        public bool ShowCameraMediaTimeWithMilliseconds
        {
            get { return (bool)this.GetValue(ShowCameraMediaTimeWithMillisecondsProperty); }
            set { this.SetValue(ShowCameraMediaTimeWithMillisecondsProperty, value); }
        }

        /// <summary>
        /// Created in the constructor after the early return, so it is null when no installation
        /// exists; OnOk then falls back to the stored size.
        /// </summary>
        public IntegerViewModel GridObjectTitlebarFontSize { get; }

        /// <summary>
        /// Null in the same case; OnOk then skips the width comparison.
        /// </summary>
        public IntegerViewModel ControlsPanelCondensedWidth { get; }

        #endregion

        /// <summary>
        /// Gets or sets bandwidth restrictions
        /// </summary>
        public ObservableCollection<ClientConfigBandWidthRestriction> BandWidthRestrictionListItems{ get; private set; }

        /// <summary>
        /// Gets the sip configuration view model instance
        /// </summary>
        public SIPConfigurationViewModel SipConfigViewModel { get; private set; }

        /// <summary>
        /// Gets the joystick control view model instance
        /// </summary>
        public JoystickControlViewModel JoystickConfigViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the analytics view model
        /// </summary>
        public ClientConfigAnalyticsViewModel AnalyticsViewModel { get; private set; }

        /// <summary>
        /// Gets the keyboard shortcut view model instance
        /// </summary>
        public KeyboardShortcutsViewModel KeyboardShortcutsViewModel { get; private set; }

        /// <summary>
        /// Gets the color view model instance
        /// </summary>
        public ClientConfigColorViewModel ColorViewModel { get; private set; }

        /// <summary>
        /// When ok is pressed, all configs are saved
        /// </summary>
        public void OnOk()
        {
            // Collects whether any changed setting needs a client restart. It is only ever set to
            // true, and one warning is shown at the end.
            bool restart = false;
            // Edits go straight into the shared configuration object and are written with a single
            // Save near the end.
            SolneDor.Base.Configuration.Configuration conf = ConfigurationManager.Conf;

            // Validation runs before anything is written. A non-positive timeout stops OnOk with a
            // warning and leaves the configuration and DialogResult untouched, so the user can
            // correct the value.
            if (this.Timeout <= 0)
            {
                VmsDialogs.ShowWarning(Resource1.ClientConfigSRPCTimeout + " " + Resource1.ClientConfigNegative);
                return;
            }

            // The same rule applies to the streaming port. Because both checks come first, no
            // setting is partly applied when either one fails.
            if (this.UDPPort <= 0)
            {
                VmsDialogs.ShowWarning(Resource1.ClientConfigVideoPort + " " + Resource1.ClientConfigNegative);
                return;
            }

            // Compared in milliseconds, so a stored value that is not a whole number of seconds
            // always counts as changed; 30500 stored against 30000 written is one example.
            if (this.Timeout * 1000 != conf.Timeout)
            {
                restart = true;
            }

            // Written only after the comparison above, which needs the old stored value.
            conf.Timeout = this.Timeout * 1000;

            // UDP is chosen whenever TCPEnabled is false.
            StreamingProtocolType prtcl;
            if (this.TCPEnabled)
                prtcl = StreamingProtocolType.TCP;
            else
                prtcl = StreamingProtocolType.UDP;

            // Protocol and port changes each need a restart, so each is compared before being
            // overwritten.
            if (prtcl != conf.StreamingProtocol)
                restart = true;

            conf.StreamingProtocol = prtcl;

            if (conf.StreamingPort != this.UDPPort)
                restart = true;

            conf.StreamingPort = this.UDPPort;

            //Let configuration know, whether the application did not ask any more
            conf.SuppressServerAsyncWarning = this.SuppressServerAsyncWarning;

            //Let configuration know, whether the client will show a toast message on new alarms
            conf.DisableAlarmToastMessage = this.DisableAlarmToastMessage;

            //Let configuration know, whether the client will show a toast message on new system notifications
            conf.DisableSystemMessageToastMessage = this.DisableSystemNotificationToastMessage;

            //Let configuration know, whether the user has to confirm delete actions
            conf.AskDelete = !this.DeleteExpert;

            //Let configuration know, which webbrowser will be used
            conf.WebBrowser = this.WebBrowser;

            // Let configuration know, whether the application should not ask for warnings concerning the MdsZonesAlmostFull alarm
            conf.SuppressMdsZoneAlmostFullWarning = this.SuppressMdsZoneAlmostFullWarning;

            // Display-agent settings are saved even when the section is hidden.
            conf.EnableDisplayAgentLogin = this.EnableDisplayAgentLogin;
            conf.DisplayAgentUser = this.DisplayAgentLoginUser;
            conf.DisplayAgentPass = this.DisplayAgentLoginPassword;

            //Let configuration know, whether the application should ask for recording setting when recording from liveview
            conf.AskDifferentRecordingSettings = !this.RecordingSettings;

            //Let configuration know, the max number of alarms in archive
            conf.MaxAlarmsInArchive = this.MaxAlarmsInArchive;

            //Let configuration know, the max number of events in Report
            conf.MaxEventsInReport = this.MaxEventsInReport;

            //Let configuration know, whether older alarms should be started before newer ones.
            conf.StartOlderAlarmsFirst = this.StartOlderAlarmsFirst;

            //Let configuration know, whether lower priority alarms will be ended when a new alarm is started.
            conf.EndLowPriorityAlarmsWhenNewAlarmIsStarted = this.EndLowPriorityAlarmsWhenNewAlarmIsStarted;

            // if the GUI is scaled down, restore it if an alarm is started:
            conf.RestoreClientOnAlarm = this.RestoreClientOnAlarm;

            // Save the low screen resolution warning
            conf.SuppressLowScreenResolutionWarning = this.SuppressLowScreenResolutionWarningWarning;

            conf.PTZClickToCenterMode = this.PTZClickToCenterMode;

            // for the newly designed preview window.
            conf.EnablePreviewCameraGridObjectsInMaps = this.EnablePreviewCamMap;
            conf.EnablePreviewCameraGridObjectsInTree = this.EnablePreviewCamTree;
            conf.EnableScalePreviewWindow = this.EnableScalePreviewWindow;

            // The alarm window grid needs a restart when either dimension changes; the comparison
            // comes before the new values are written.
            if (conf.MaxAlarmWindowRows != this.MaxAlarmWindowRows || conf.MaxAlarmWindowColumns != this.MaxAlarmWindowColumns)
                restart = true;

            conf.MaxAlarmWindowRows = this.MaxAlarmWindowRows;
            conf.MaxAlarmWindowColumns = this.MaxAlarmWindowColumns;

            // The trees are told only when the mode actually changed, and only after the new value
            // is in the configuration object.
            if (conf.ShowFilteredSearchResultsOnly != this.ShowFilteredSearchResultsOnly)
            {
                conf.ShowFilteredSearchResultsOnly = this.ShowFilteredSearchResultsOnly;

                // Inform trees
                VmsMainWindowViewModel mainWindow = ApplicationViewModel.ViewModel.MainWindow;
                // All three tree search view models are notified, so each must exist on the main
                // window view model at this point.
                mainWindow.SurveillenceTree.SearchViewModel.SearchModeChanged();
                mainWindow.ArchiveTree.SearchViewModel.SearchModeChanged();
                mainWindow.LPRTree.SearchViewModel.SearchModeChanged();
            }

            // Each child view model saves its own settings here, before the configuration is
            // saved. SIP reports a needed restart through its return value, and the color view
            // model reports it through NeedsRestart.
            bool sipUpdated = this.SipConfigViewModel.OnOk();

            // Save keyboard shortcut settings
            this.KeyboardShortcutsViewModel.OnOk();

            // Save joystick settings
            this.JoystickConfigViewModel.OnOk();

            // Save color settings 
            this.ColorViewModel.OnOk();
            if (this.ColorViewModel.NeedsRestart)
                restart = true;

            // AnalyticsViewModel is null when the constructor returned early, in which case no
            // analytics settings are written.
            if (this.AnalyticsViewModel != null)
            {
                // Each of the four display flags is written only when it changed and then requires
                // a restart; the two values after them are always written and never affect
                // restart.
                if (conf.AnalyticsShowClassification != this.AnalyticsViewModel.ShowClassification)
                {
                    conf.AnalyticsShowClassification = this.AnalyticsViewModel.ShowClassification;
                    restart = true;
                }

                if (conf.AnalyticsShowObjectPath != this.AnalyticsViewModel.ShowObjectPath)
                {
                    conf.AnalyticsShowObjectPath = this.AnalyticsViewModel.ShowObjectPath;
                    restart = true;
                }

                if (conf.AnalyticsShowObjects != this.AnalyticsViewModel.ShowObjects)
                {
                    conf.AnalyticsShowObjects = this.AnalyticsViewModel.ShowObjects;
                    restart = true;
                }

                if (conf.AnalyticsShowRules != this.AnalyticsViewModel.ShowRules)
                {
                    conf.AnalyticsShowRules = this.AnalyticsViewModel.ShowRules;
                    restart = true;
                }

                conf.AnalyticsShowDataInAllTiles = this.AnalyticsViewModel.ShowDataInAllTiles;
                conf.MaxEventsInLpr = this.AnalyticsViewModel.MaxEventsInLpr;
            }

            conf.DeviceFinderHideServiceDialog = this.DisableServiceInfoDialogForDeviceFinder;

            // Written directly, with no restart needed.
            conf.GridElementShowMillisecondsInTitle = ShowCameraMediaTimeWithMilliseconds;

            // Save Bandwidth limits
            if (this._bandWidthLimitsModified)
            {
                // The saved list is replaced entirely from the view model list, which holds every
                // video channel of every installation. Channels without a limit carry -1 and are
                // saved with that value.
                conf.REBandwidthLimits.Clear();

                foreach (ClientConfigBandWidthRestriction bwr in this.BandWidthRestrictionListItems)
                {
                    conf.REBandwidthLimits.Add(new AbsolutBandwidthLimit(bwr.EntID, bwr.Bandwidth));
                }

                // Any accepted bandwidth edit requires a restart, even when the values end up the
                // same.
                restart = true;
            }

            // Both sides go through GetEffectiveGridObjectTitlebarFontSize, so the comparison and
            // the stored value use effective sizes. When the font size view model is null, the
            // stored size is used for both sides and nothing changes.
            int oldConfigValueGridObjectTitlebarFontSize = GuiConstants.GetEffectiveGridObjectTitlebarFontSize(conf.GridElementTitlebarFontSize);
            int newConfigValueGridObjectTitlebarFontSize = GuiConstants.GetEffectiveGridObjectTitlebarFontSize(GridObjectTitlebarFontSize?.Value ?? conf.GridElementTitlebarFontSize);
            if (newConfigValueGridObjectTitlebarFontSize != oldConfigValueGridObjectTitlebarFontSize)
            {
                conf.GridElementTitlebarFontSize = newConfigValueGridObjectTitlebarFontSize;
                restart = true;
            }

            // Compared as stored, without the mapping used for the font size.
            if (ControlsPanelCondensedWidth != null && conf.ControlsPanelCondensedWidth != ControlsPanelCondensedWidth.Value)
            {
                conf.ControlsPanelCondensedWidth = ControlsPanelCondensedWidth.Value;
                restart = true;
            }

            // Save
            ConfigurationManager.Save(conf);

            // The non-short-circuit OR only combines two flags that are already computed; a single
            // warning covers all restart-relevant changes.
            if (restart | sipUpdated)
            {
                VmsDialogs.ShowWarning(Resource1.ClientConfigNeedRestartDesc + " " + Resource1.ClientConfigSettingsChanged);
            }

            // Reached only when validation passed; setting true tells whatever binds DialogResult
            // that the save succeeded.
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancels all changes
        /// </summary>
        public void OnCancel()
        {
            // Only the result is set, and the child view models' OnOk methods are not called.
            // Values edited here never reach the configuration, but a preview size change has
            // already been saved by its change callback.
            this.DialogResult = false;
        }

        /// <summary>
        /// Fill bandwidth list
        /// </summary>
        public void FillBandwidthList()
        {
            // Rebuilt from scratch on every call, so repeated calls do not duplicate entries, and
            // edits made through EditBandWidthLimitEntry are replaced by the saved values.
            this.BandWidthRestrictionListItems.Clear();

            // Adds one entry per video channel of every connected installation, in installation
            // order and then entity order.
            foreach (Guid instId in InstallationManager.GetInstance().GetInstallationIDs())
            {
                IEntityAgent agEnt = InstallationManager.GetInstance().GetInstallation(instId).EntityAgent;

                List<LightweightEntity> entities = agEnt.GetLightweightEntitiesByType(EntityType.VIDEOCHANNEL);
                // The root entity name prefixes every label so that channels of different
                // installations can be told apart.
                string servRootName = agEnt.GetRootEntity().Name;

                foreach (LightweightEntity ent in entities)
                {
                    // -1 is kept when the configuration holds no limit for this channel's ID.
                    int bwval = -1;

                    // Matches saved limits by entity ID. Exists and Find each scan the list, and
                    // Find returns the first match if several limits share an ID.
                    Predicate<AbsolutBandwidthLimit> absolutBandwidthLimitFinder = (abl =>
                    {
                        return abl.EntityID == ent.ID;
                    });

                    if (ConfigurationManager.Conf.REBandwidthLimits.Exists(absolutBandwidthLimitFinder))
                    {
                        bwval = ConfigurationManager.Conf.REBandwidthLimits.Find(absolutBandwidthLimitFinder).Limit;
                    }

                    // One service lookup per channel, with the default timeout, to find the host
                    // shown in the label.
                    MethodResult<LocateServiceResult> lsres = agEnt.LocateService(ent.ID, VmsTimeout.Default);

                    ClientConfigBandWidthRestriction bwRestriction = new ClientConfigBandWidthRestriction();
                    bwRestriction.CameraManagment = servRootName + " / " + ent.Name;
                    // The host is appended only on success. Root Main, channel Cam 1 and host
                    // srv01 give "Main / Cam 1 (srv01)"; on failure the label is just "Main / Cam
                    // 1".
                    if (lsres.Result == Error.OK)
                    {
                        bwRestriction.CameraManagment += " (" + lsres.ReturnValue.ServiceHost + ")";
                    }
                    bwRestriction.EntID = ent.ID;
                    bwRestriction.Bandwidth = bwval;
                    this.BandWidthRestrictionListItems.Add(bwRestriction);
                }
            }
        }

        /// <summary>
        /// Show edit Handler for absolute bandwitdth limit dialog
        /// </summary>
        /// <param name="item">bandwidth restriction item</param>
        public void EditBandWidthLimitEntry(ClientConfigBandWidthRestriction item)
        {
            // A fresh dialog and view model are made for each edit, and the view model is given
            // the selected item.
            ClientConfigBandwidthLimitEditDialogView dlg = new ClientConfigBandwidthLimitEditDialogView();
            ClientConfigBandwidthLimitEditDialogViewModel vm = new ClientConfigBandwidthLimitEditDialogViewModel(item);
            dlg.DataContext = vm;

            bool? res = dlg.ShowDialog();
            // Only an OK result with a reported modification changes the list; a null or false
            // result, or an OK without changes, does nothing.
            if (res.HasValue && res.Value == true && vm.IsModified)
            {
                // The list entry is looked up again by entity ID rather than by the instance that
                // was passed in.
                ClientConfigBandWidthRestriction itemfound = this.BandWidthRestrictionListItems.Find(
                    bri =>
                    {
                        return bri.EntID == item.EntID;
                    });
                // The old entry is removed and the edited restriction is appended, so the edited
                // channel moves to the end of the list.
                this.BandWidthRestrictionListItems.Remove(itemfound);

                this.BandWidthRestrictionListItems.Add(vm.BandWidthRestriction);

                // Marks the whole list for saving in OnOk; nothing here clears the flag again.
                this._bandWidthLimitsModified = true;
            }
        }


    }
}
