/*
 * Holds the client's stored settings and the small types they use. Configuration is shaped for
 * XmlSerializer: public properties and one public field become elements, and members marked
 * XmlIgnore are left out. Most members start from C# defaults or from initializers, so a load that
 * leaves them untouched still yields usable values. GetInstallationSettings and GetClientID look
 * up Installations by Guid. The two maintenance methods change KeyboardShortcuts and
 * JoystickConfigurations in place on an instance already in memory.
 */
namespace SolneDor.Base.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using SolneDor.Base.Joystick;
    using System.Security;
    using System.Xml.Serialization;

    /// <summary>
    /// Pairs two byte arrays in public fields, and both stay null until assigned. As a struct it
    /// copies by value, but a copy still points at the same arrays, so changing an element through
    /// one copy shows in the other.
    /// </summary>
    public struct CryptoSettings
    {
        public byte[] Key;
        public byte[] IV;
    }

    /// <summary>
    /// Which type is the export for the request
    /// </summary>
    public enum ExportType
    {
        /// <summary>
        /// export to server
        /// </summary>
        EXPORT_TO_SERVER = 0,
        /// <summary>
        /// export to client
        /// </summary>
        EXPORT_TO_CLIENT = 1,
        /// <summary>
        /// client based avi
        /// </summary>
        AVI_TO_CLIENT = 2,
        /// <summary>
        /// single jpeg to client
        /// </summary>
        JPEG_TO_CLIENT = 3
    }

    /// <summary>
    /// Implementers expose one password string that can be both read and replaced.
    /// </summary>
    public interface INetworkPassword
    {
        string Password { get; set; }
    }

    /// <summary>
    /// Members take 0, 1 and 2 in declaration order, so inserting one before LARGE renumbers the
    /// later members for anything stored by number.
    /// </summary>
    [global::System.Serializable()]
    public enum TileDimensionType
    {
        SMALL,
        MEDIUM,
        LARGE,
        // Names that callers use beside the ones above: another spelling, or the full size, for which the camera engine asks
        // the large streams, points at that member.
        Full = LARGE,
        /// <summary>
        /// Aliases share their target's value, so ToString on such a value may yield either
        /// spelling, and comparing against Full is the same as comparing against LARGE.
        /// </summary>
        Medium = MEDIUM,
        Small = SMALL,
    }

    public enum KeyboardShortcutAction
    {
        /// <summary>
        /// Undefined is -1 while NONE is 0, so an unset field or default(KeyboardShortcutAction)
        /// reads as NONE, not Undefined.
        /// </summary>
        Undefined = -1,
        ToggleRightControlBar = 1,
        ToggleBottomControlBar = 2,
        ExpandShrinkRightUpperControlBar = 3,
        ExpandShrinkRightBottomControlBar = 4,
        ToggleAllControlBars = 5,
        Fullscreen = 6,
        PushToTalk = 7,
        ToggleClick2Track = 8,
        // Names that callers use beside the ones above. Another spelling, or the handler's name for an action that the default
        // shortcuts bind (Click2Track, push-to-talk), points at that member; the others take values that no member had.
        CLICK_TO_TRACK = ToggleClick2Track,
        /// <summary>
        /// No member has the value 9 or 11, so casting either number gives an unnamed value that
        /// Enum.IsDefined rejects.
        /// </summary>
        EXIT_ACTION = 10,
        /// <summary>
        /// FULLSCREEN and MIC_ON_OR_OFF equal Fullscreen and PushToTalk, so a switch cannot list
        /// both names of a pair as separate cases.
        /// </summary>
        FULLSCREEN = Fullscreen,
        MIC_ON_OR_OFF = PushToTalk,
        NONE = 0,
        SWITCH_DATA_EXPAND_COLLAPSE = 12,
        SWITCH_OVERVIEW_EXPAND_COLLAPSE = 13,
        SWITCH_QUERY_EXPAND_COLLAPSE = 14,
        SWITCH_VIS_HIDE = 15,
    }
    /// <summary>
    /// The client's settings, stored as client.conf.xml by ConfigurationManager. Every member has
    /// a default, so a file that lacks it, or no file at all, still gives a working configuration.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Starts as an empty list, so lookups by installation Guid work even when nothing was
        /// loaded.
        /// </summary>
        public List<InstallationSettings> Installations { get; set; } = new List<InstallationSettings>();

        public List<KeyboardShortcut> KeyboardShortcuts { get; set; } = new List<KeyboardShortcut>();

        /// <summary>
        /// Entries here are what TranslateDirectInputInstanceId rewrites in place.
        /// </summary>
        public List<JoystickConfiguration> JoystickConfigurations { get; set; } = new List<JoystickConfiguration>();

        /// <summary>
        /// The culture the user chose; stored by its name, e.g. "de-DE".
        /// </summary>
        [XmlIgnore]
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// XmlSerializer reads and writes this string under the element name Culture, while the
        /// Culture property itself is skipped.
        /// </summary>
        [XmlElement("Culture")]
        public string CultureName
        {
            // Returns null when no culture is chosen, so XmlSerializer writes no Culture element.
            get { return Culture?.Name; }
            // Null or empty clears Culture; any other text goes to the CultureInfo constructor,
            // which throws CultureNotFoundException for a name it does not know, so one bad
            // Culture element fails the whole load. Example: "de-DE" gives that culture, "" gives
            // null.
            set { Culture = string.IsNullOrEmpty(value) ? null : new CultureInfo(value); }
        }

        /// <summary>
        /// The culture the running client uses; it is not stored.
        /// </summary>
        [XmlIgnore]
        public CultureInfo CurrentCulture { get; set; }

        /// <summary>
        /// The language id (LCID) of Culture, 0 when none is chosen.
        /// </summary>
        [XmlIgnore]
        public int LanguageCodeId
        {
            // Derived on every read from Culture and never stored; for "de-DE" this is 1031, and
            // with Culture null the null-conditional chain falls back to 0.
            get { return Culture?.LCID ?? 0; }
        }

        /// <summary>
        /// Nested settings objects like this one start as fresh instances, so readers get a usable
        /// object when the file lacks the element.
        /// </summary>
        public AuthenticationSettings AccessControlMasterDataEditorAuthenticationSettings { get; set; } = new AuthenticationSettings();
        /// <summary>
        /// Members without an initializer keep the C# default (false, 0 or null) unless the file
        /// supplies a value.
        /// </summary>
        public bool AccessControlMasterDataEditorAutoConnect { get; set; }
        public string AccessControlMasterDataEditorHost { get; set; }
        public WindowBounds AccessControlMasterDataEditorLocation { get; set; } = new WindowBounds();
        public int AccessControlMasterDataEditorPort { get; set; }
        public bool AccessControlMasterDataEditorShowImages { get; set; }
        /// <summary>A System.Windows.WindowState as its number, so that the configuration also loads where WPF is missing.</summary>
        public int AccessControlMasterDataEditorState { get; set; }
        public WindowBounds AccessControlMasterDataItemEditorLocation { get; set; } = new WindowBounds();
        public bool ActivateSequentialAlarmWindowCustomMode { get; set; }
        public WindowBounds AddHardwareViewLocation { get; set; } = new WindowBounds();
        /// <summary>
        /// History lists start empty rather than null, so entries can be appended before any file
        /// has been loaded.
        /// </summary>
        public List<string> AlarmCommentHistory { get; set; } = new List<string>();
        public int AlarmCommentHistoryMaxSize { get; set; }
        /// <summary>
        /// Arrays have no initializer and stay null until loaded or assigned, so code that reads
        /// these column orders and widths must handle null.
        /// </summary>
        public int[] AlarmListColumnOrders { get; set; }
        public int[] AlarmListColumnWidths { get; set; }
        public int[] AlarmSearchResultListColumnWidths { get; set; }
        public WindowBounds AlarmWindowLocation { get; set; } = new WindowBounds();
        public bool AnalyticsShowClassification { get; set; }
        public bool AnalyticsShowDataInAllTiles { get; set; }
        public bool AnalyticsShowObjectPath { get; set; }
        public bool AnalyticsShowObjects { get; set; }
        public bool AnalyticsShowRules { get; set; }
        public WindowBounds ArchiveAlarmSelectionDialogSize { get; set; } = new WindowBounds();
        public bool ArchiveOverviewCollapsed { get; set; }
        public bool ArchiveOverviewHide { get; set; }
        public bool ArchivePlayerCollapsed { get; set; }
        public bool ArchiveQueryCollapsed { get; set; }
        /// <summary>
        /// Defaults to true, so only an explicit false in the file turns this off; the same holds
        /// for the other members initialized to true.
        /// </summary>
        public bool AskDelete { get; set; } = true;
        public bool AskDifferentRecordingSettings { get; set; }
        public AudioSettings AudioConfiguration { get; set; } = new AudioSettings();
        public WindowBounds CameraConverterLocation { get; set; } = new WindowBounds();
        /// <summary>A System.Windows.WindowState as its number, so that the configuration also loads where WPF is missing.</summary>
        public int CameraConverterWindowState { get; set; }
        public bool CameraGridElementHideButtonPanel { get; set; }
        public List<AudioSettings> CameraSpecificAudioSettings { get; set; } = new List<AudioSettings>();
        public bool CheckDeviceSettingsAddHardware { get; set; }
        public bool CheckDeviceSettingsDeviceFinder { get; set; }
        public bool CheckDeviceSettingsHardwareCopyWizard { get; set; }
        /// <summary>
        /// Each numbered color is kept as text in #AARRGGBB form and defaults to opaque white; this
        /// class keeps the text as given and does not parse it.
        /// </summary>
        public string Color1 { get; set; } = "#FFFFFFFF";
        public string Color13 { get; set; } = "#FFFFFFFF";
        public string Color14 { get; set; } = "#FFFFFFFF";
        public string Color15 { get; set; } = "#FFFFFFFF";
        public string Color16 { get; set; } = "#FFFFFFFF";
        public string Color17 { get; set; } = "#FFFFFFFF";
        public string Color18 { get; set; } = "#FFFFFFFF";
        public string Color19 { get; set; } = "#FFFFFFFF";
        public string Color2 { get; set; } = "#FFFFFFFF";
        public string Color3 { get; set; } = "#FFFFFFFF";
        public string Color9 { get; set; } = "#FFFFFFFF";
        public bool ColorDepthMode16Bit { get; set; }
        public WindowBounds ConfigModeEditVideoClassificationBandwidthOptimizationWindowBounds { get; set; } = new WindowBounds();
        public WindowBounds ConfigModeGetNameWindowBounds { get; set; } = new WindowBounds();
        public bool ConfigurationBranchesCollapsed { get; set; }
        public bool ConfigurationBranchesHide { get; set; }
        public bool ConfigurationDetailCollapsed { get; set; }
        public bool ConfigurationSearchCollapsed { get; set; }
        public bool ConfigurationSelectionCollapsed { get; set; }
        public int ControlsPanelCondensedWidth { get; set; }
        public bool DefaultSecondStream { get; set; }
        public bool DeviceFinderHideDevicesNotCheckedDialog { get; set; }
        public bool DeviceFinderHideServiceDialog { get; set; }
        public WindowBounds DeviceFinderLocation { get; set; } = new WindowBounds();
        /// <summary>A System.Windows.WindowState as its number, so that the configuration also loads where WPF is missing.</summary>
        public int DeviceFinderWindowState { get; set; }
        public bool DisableAlarmToastMessage { get; set; }
        public bool DisableSystemMessageToastMessage { get; set; }
        public string DisplayAgentPass { get; set; }
        public string DisplayAgentUser { get; set; }
        public bool DoNotSelect1x1LayerPerDefault { get; set; }
        public bool EnableDisplayAgentLogin { get; set; }
        public bool EnableEyevisSGSSupport { get; set; }
        public bool EnablePreviewCameraGridObjectsInMaps { get; set; }
        public bool EnablePreviewCameraGridObjectsInTree { get; set; }
        public bool EnableScalePreviewWindow { get; set; }
        public bool EndLowPriorityAlarmsWhenNewAlarmIsStarted { get; set; }
        public List<string> ExcludedDomains { get; set; } = new List<string>();
        public int ExportMaxAviExports { get; set; }
        public bool ForceUseWPFRenderer { get; set; }
        public int ForceWPFRendererViewLimit { get; set; }
        public string GridElementBackgroundColorAsHtml { get; set; }
        public bool GridElementBorderAlwaysVisible { get; set; }
        public bool GridElementHideButtonPanel { get; set; }
        public bool GridElementKeepAspectRatio { get; set; }
        public bool GridElementShowMillisecondsInTitle { get; set; }
        public int GridElementTitlebarFontSize { get; set; }
        public int InternalDecoderLogLevel { get; set; }
        public bool InternalDragAndDropEnabled { get; set; } = true;
        public int InternalEncoderLogLevel { get; set; }
        public bool IsAnywhereClient { get; set; }
        public bool IsEmbedded { get; set; }
        public int LastMultiInstallationArchiveBandwidthOptimizationFramerate { get; set; }
        public string LastMultiInstallationArchiveBandwidthOptimizationName { get; set; }
        public int LastMultiInstallationArchiveBandwidthOptimizationQuality { get; set; }
        public int LastMultiInstallationArchiveBandwidthOptimizationResolutionId { get; set; }
        public List<string> LoginCommentHistory { get; set; } = new List<string>();
        public int LoginCommentHistoryMaxSize { get; set; }
        public bool LPRDataCollapsed { get; set; }
        public WindowBounds LprMasterDataItemEditorLocation { get; set; } = new WindowBounds();
        public int LPRModeControlContentState { get; set; }
        public bool LPROverviewCollapsed { get; set; }
        public bool LPROverviewHide { get; set; }
        public bool LPRPlayerCollapsed { get; set; }
        public bool LPRQueryCollapsed { get; set; }
        public WindowBounds ManualAlarmWindowLocation { get; set; } = new WindowBounds();
        public bool ManualReferanceImageComparisonArchiveIsDefault { get; set; }
        public long ManualReferanceImageCpomparisonDateTimeForArchive { get; set; }
        public List<long> ManualReferenceImageComparisonLastCheckedCameras { get; set; } = new List<long>();
        public List<string> ManualReferenceImageComparisonLastExpandedTree { get; set; } = new List<string>();
        public long ManualReferenceImageComparisonLastSelectedCam { get; set; }
        public int MaxAlarmsInArchive { get; set; }
        public int MaxAlarmWindowColumns { get; set; }
        public int MaxAlarmWindowRows { get; set; }
        public int MaxEventsInLpr { get; set; }
        public int MaxEventsInReport { get; set; }
        public long MaxNetworkPacketSizeForArchiveInKilobyte { get; set; }
        public long MDBStatisticsNotificationsTimeRange { get; set; }
        public TimeRange MDBStatisticsTimeRange { get; set; }
        public bool MergedAlarmAndSystemListSelected { get; set; }
        public int[] MergedAlarmSystemListColumnOrder { get; set; }
        public int[] MergedAlarmSystemListColumnWidths { get; set; }
        public PreferredLayer PreferredLayer { get; set; } = new PreferredLayer();
        public bool PreventAutoScanInDeviceFinder { get; set; }
        public int PreviewWindowSizeIndex { get; set; }
        public bool ProhibitMultipleClients { get; set; }
        public int[] ReportModeTableColumnWidths { get; set; }
        public bool PTZClickToCenterMode { get; set; }
        public List<AbsolutBandwidthLimit> REBandwidthLimits { get; set; } = new List<AbsolutBandwidthLimit>();
        public int ReconnectFirstWait { get; set; }
        public int ReconnectFollowingWaits { get; set; }
        public int ReconnectMaxRetries { get; set; }
        public bool ReportQueryCollapsed { get; set; }
        public ResourceChecks ResourceChecks { get; set; } = new ResourceChecks();
        public bool RestoreClientOnAlarm { get; set; }
        public long SelectedPatrolID { get; set; }
        public System.Guid SelectedPatrolInstallationID { get; set; }
        public bool SelectedPatrolLoopEnabled { get; set; }
        public bool SelectedPatrolStateRunning { get; set; }
        public int SelectedSurveillenceModeControl { get; set; }
        public int SequentialAlarmWindowRowMode { get; set; }
        public bool ShowFilteredSearchResultsOnly { get; set; }
        public bool ShowHelpIcons { get; set; }
        public bool ShowMergedAlarmAndSystemList { get; set; }
        public bool SimulateMissingHeaderInRecognitionAgent { get; set; }
        public bool SimulateNetworkLatencyOnKnownLPRsFromRecognitionAgent { get; set; }
        public bool SimulateNetworkLatencyOnRecognitionAgentHeaderRequest { get; set; }
        public string SipInputDevice { get; set; }
        public int SipListenBasePort { get; set; }
        public string SipOutputDevice { get; set; }
        public bool SipPanelSelected { get; set; }
        public int SipRtpBasePort { get; set; }
        public bool SipUseEchoNoiceCancellation { get; set; }
        public bool SipUseMicBoost { get; set; }
        public WindowBounds SitemapBounds { get; set; } = new WindowBounds();
        public bool SkipPrivacyWarmup { get; set; }
        public SolneDorExportSettings SolneDorExportSettings { get; set; } = new SolneDorExportSettings();
        public SolneDorExportSettings SolneDorMultiExportSettings { get; set; } = new SolneDorExportSettings();
        public double SplitterHeight { get; set; }
        public int SplitterWidth { get; set; }
        public bool StartOlderAlarmsFirst { get; set; }
        public List<ShowableObject> StatisticIdsOrder { get; set; } = new List<ShowableObject>();
        public bool StatisticIdsOrderAlreadyUpdatedForDefaultVisibility { get; set; }
        public int StreamingPort { get; set; }
        public StreamingProtocolType StreamingProtocol { get; set; }
        public List<StringCameraMapping> StringCameraMappings { get; set; } = new List<StringCameraMapping>();
        public int StylingMode { get; set; }
        public bool SuppressLowScreenResolutionWarning { get; set; }
        public bool SuppressMdsZoneAlmostFullWarning { get; set; }
        /// <summary>A field, as the login's time warning passes it by reference to its "don't show again" box.</summary>
        public bool SuppressServerAsyncWarning;
        public bool SurveillenceControlCollapsed { get; set; }
        public bool SurveillenceControlHide { get; set; }
        public bool SurveillenceListCollapsed { get; set; }
        public bool SurveillenceOverviewCollapsed { get; set; }
        public int[] SystemListColumnOrder { get; set; }
        public int[] SystemListColumnWidths { get; set; }
        /// <summary>
        /// Initialized to 30000, so a file without a Timeout element keeps that value rather than
        /// 0.
        /// </summary>
        public int Timeout { get; set; } = 30000;
        public WindowBounds TimeViewBounds { get; set; } = new WindowBounds();
        public bool UseDefaultFontColors { get; set; } = true;
        public bool UseDirectXJoystick3Axis { get; set; }
        public bool UseDirectXJoystickControl { get; set; }
        public bool UseDirectXJoystickInAnywhereClient { get; set; }
        public bool UseDirectXJoystickMouseEmulation { get; set; }
        /// <summary>
        /// Also read and written through UseEVRWindowlessRenderer; since that alias is XmlIgnore,
        /// the file holds only this element, and setting either name changes the same value.
        /// </summary>
        public bool UseEVRRenderer { get; set; }
        public bool UsePFrameNavigation { get; set; }
        public bool UsePFrameNavigationAlways { get; set; }
        public bool UseRenderBufferWithWPFRenderer { get; set; }
        public bool UseSameCredentialsForAllInstallations { get; set; }
        /// <summary>
        /// Also read and written through UseVMR7WindowlessRenderer; since that alias is XmlIgnore,
        /// the file holds only this element, and setting either name changes the same value.
        /// </summary>
        public bool UseVMR7Renderer { get; set; }
        public bool UseVMR9WindowlessRenderer { get; set; }
        /// <summary>The VMR7 renderer under the name the export designer saves and restores it by.</summary>
        [XmlIgnore]
        public bool UseVMR7WindowlessRenderer { get => UseVMR7Renderer; set => UseVMR7Renderer = value; }
        /// <summary>The EVR renderer under the name the export designer saves and restores it by.</summary>
        [XmlIgnore]
        public bool UseEVRWindowlessRenderer { get => UseEVRRenderer; set => UseEVRRenderer = value; }
        public bool VideowallDispatcherMode { get; set; }
        public bool VideowallDisplayAgentMode { get; set; }
        public string WebBrowser { get; set; }
        public List<VmsWindow> Windows { get; set; } = new List<VmsWindow>();

        /// <summary>
        /// The stored settings of the installation, or null if there are none.
        /// </summary>
        public InstallationSettings GetInstallationSettings(Guid installationID)
        {
            // List.Find scans in order and returns the first entry whose InstallationID matches,
            // so a duplicate Guid later in the list is never returned; with no match it yields
            // null.
            return Installations.Find(i => i.InstallationID == installationID);
        }

        /// <summary>
        /// The client ID this client has at the installation; the default one if the installation
        /// is not stored.
        /// </summary>
        public long GetClientID(Guid installationID)
        {
            // With no stored entry, a throwaway InstallationSettings supplies its default
            // ClientID; it is not added to Installations, so repeated calls keep returning that
            // default without storing anything.
            return (GetInstallationSettings(installationID) ?? new InstallationSettings()).ClientID;
        }

        /// <summary>
        /// Adds the default shortcut of each action that has none.
        /// </summary>
        public void GenerateDefaultShortcuts()
        {
            // Builds a new generator per call and hands it the live KeyboardShortcuts list, so
            // whatever it adds lands directly in this configuration.
            new DefaultKeyboardShortcutGenerator().GenerateDefaultShortcuts(KeyboardShortcuts);
        }

        /// <summary>
        /// Joysticks that older versions stored by their DirectInput instance and product GUIDs are
        /// given the HID instance identifier that they are found by now.
        /// </summary>
        public void TranslateDirectInputInstanceId()
        {
            // Assigning InstanceID through the loop variable compiles only because
            // JoystickConfiguration is a class, so each change lands in the stored entry. The list
            // itself is not resized, so the foreach stays valid.
            foreach (JoystickConfiguration joystick in JoystickConfigurations)
            {
                // Both ids must parse as GUIDs, and the && chain stops at the first failure.
                // Entries already holding a non-GUID identifier, or with either id missing, are
                // therefore skipped without calling the lookup.
                if (Guid.TryParse(joystick.ProductID, out Guid productGuid) &&
                    Guid.TryParse(joystick.InstanceID, out Guid instanceGuid) &&
                    HidInstanceIdentifier.TryGetFromDirectInputInstanceGuid(productGuid, instanceGuid, out HidInstanceIdentifier hidInstanceId))
                {
                    // Only reached when the lookup succeeds; an unmatched pair keeps its old
                    // InstanceID, and ProductID is never changed.
                    joystick.InstanceID = hidInstanceId.ToString();
                }
            }
        }
    }
}
