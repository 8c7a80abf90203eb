/*
 * Picks and builds the WPF UserControl that displays a given configuration page view model, using
 * one static method that tests the view model's runtime type against a long if/else-if chain.
 * Control runs top to bottom and stops at the first branch whose type test succeeds. That branch
 * creates the matching view and sets its DataContext. Two video-settings branches also set the
 * DataContext of child controls. A null argument fails every `is` test, as does a view model with
 * no branch, so both fall through to the final else and return null, and callers must be ready for
 * null. Nothing is stored between calls.
 */
using System.Windows.Controls;
using SolneDor.ConfigurationUI.GridLayerConfig;
using SolneDor.ConfigurationUI.ViewModels;
using SolneDor.ConfigurationUI.ViewModels.Audio;
using SolneDor.ConfigurationUI.ViewModels.Map;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.ConfigurationUI.ViewModels.Video;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ConfigurationUI.ViewModels.Patrol;
using SolneDor.ConfigurationUI.ViewModels.Sequence;
using SolneDor.ConfigurationUI.ViewModels.Server;
using SolneDor.ConfigurationUI.ViewModels.User;
using SolneDor.ConfigurationUI.ViewModels.Group;
using SolneDor.ConfigurationUI.ViewModels.LPR;
using SolneDor.ConfigurationUI.ViewModels.CustomMedia;
using SolneDor.ConfigurationUI.ViewModels.GND;
using SolneDor.ConfigurationUI.ViewModels.SPS;
using SolneDor.ConfigurationUI.ViewModels.GridLayerConfig;
using SolneDor.ConfigurationUI.ViewModels.System;
using SolneDor.ConfigurationUI.ViewModels.EventInterface;
using SolneDor.ConfigurationUI.Group;
using SolneDor.ConfigurationUI.ViewModels.AccessControl;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Maps each settings page view model to the WPF screen that displays it. The class holds no
    /// state, and every call builds a fresh view, so two requests for the same view model give two
    /// separate controls bound to the same data. Views are never cached or reused here, and the
    /// caller owns the returned control. Because the views are WPF controls, this must be called on
    /// the UI thread, which is an STA thread.
    /// </summary>
    public class ConfigPageFactory
    {
        /// <summary>
        /// Because `is` also succeeds for derived types, branch order matters. A view model whose
        /// type derives from a type tested earlier would get that earlier view. A branch for a
        /// derived type must therefore sit above its base type's branch. Five entity-numbers view
        /// models (layers, video sources, clients, maps, webpages) share
        /// EntityNumbersConfigPageView, so one view must serve all of them, while the tiles view
        /// model gets TileNumbersConfigPageView. A new page view model type needs its own branch
        /// here, or this method returns null for it.
        /// </summary>
        public static UserControl CreateConfigPage(IConfigPageViewModel viewModel)
        {
            // Most branches only set the page's DataContext. The two video-settings branches also
            // bind child controls of the view. The base profile view sets its AlarmRecording and
            // StandardRecording children to the matching sub view models. The additional profile
            // view sets its Videoprofile child to AdditionalVideoProfile. These nested
            // initializers assign properties on child elements that the view already created in
            // its constructor. They do not replace those children. If the view did not create a
            // child, setting that child's DataContext fails at run time. Each child keeps its own
            // DataContext, so the page-level DataContext does not flow down to it. Bindings inside
            // those children therefore resolve against the sub view model, not the page view
            // model. The pattern variables are used only to reach those sub view models. Both
            // variables refer to the same object as viewModel.
            if (viewModel is ArchiveGeneralConfigPageViewModel)
                return new ArchiveGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is VSGeneralConfigPageViewModel)
                return new VSGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is VSCameraPhysicsConfigPageViewModel)
                return new VSCameraPhysicsConfigPageView { DataContext = viewModel };

            else if (viewModel is VSDatabaseConfigPageViewModel)
                return new VSDatabaseConfigPageView { DataContext = viewModel };

            else if (viewModel is VSEdgeStorageConfigPageViewModel)
                return new VSEdgeStorageConfigPageView { DataContext = viewModel };

            else if (viewModel is VSExportConfigPageViewModel)
                return new VSExportConfigPageView { DataContext = viewModel };

            else if (viewModel is VSrvGeneralConfigPageViewModel)
                return new VSrvGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is VSrvDigitalInputConfigPageViewModel)
                return new VSrvDigitalInputConfigPageView { DataContext = viewModel };

            else if (viewModel is VSrvDigitalOutputConfigPageViewModel)
                return new VSrvDigitalOutputConfigPageView { DataContext = viewModel };

            else if (viewModel is VSrvAudioAssignmentConfigViewModel)
                return new VSrvAudioAssignmentConfig { DataContext = viewModel };

            else if (viewModel is VSVideostreamsConfigPageViewModel)
                return new VSVideostreamsConfigPageView { DataContext = viewModel };

            else if (viewModel is VSVideoSettingsConfigPageViewModel vsVideoSettingsConfigPageViewModel)
                return new VSVideoSettingsBaseProfileView { DataContext = viewModel, AlarmRecording = { DataContext = vsVideoSettingsConfigPageViewModel.AlarmRecording }, StandardRecording = { DataContext = vsVideoSettingsConfigPageViewModel.StandardRecording } };

            else if (viewModel is VcaServerSideOperationsConfigPageViewModel)
                return new VcaServerSideOperationsConfigPage { DataContext = viewModel };

            else if (viewModel is VSVideoSettingsAdditionalProfileConfigPageViewModel vsVideoSettingsAdditionalProfileConfigPageViewModel)
                return new VSVideoSettingsAdditionalProfileView { DataContext = viewModel, Videoprofile = { DataContext = vsVideoSettingsAdditionalProfileConfigPageViewModel.AdditionalVideoProfile } };

            else if (viewModel is VSPreSetConfigPageViewModel)
                return new VSPreSetConfigPageView { DataContext = viewModel };

            else if (viewModel is VcaServerBasedMotionDetectionConfigPageViewModel)
                return new VcaServerBasedMotionDetectionConfigPageView { DataContext = viewModel };

            else if (viewModel is VSHDMotionDetectionViewModel)
                return new VSMotionDetectionView { DataContext = viewModel };

            else if (viewModel is VSManipulationConfigPageViewModel)
                return new VSTamperingConfigPageView { DataContext = viewModel };

            else if (viewModel is VcaServerBasedTamperingConfigPageViewModel)
                return new VcaServerBasedTamperingConfigPageView { DataContext = viewModel };

            else if (viewModel is VSVCamConfigPageViewModel)
                return new VSVCamConfigPageView { DataContext = viewModel };

            else if (viewModel is VSPrivacyMaskingConfigPageViewModel)
                return new VSPrivacyMaskingConfigPageView { DataContext = viewModel };

            else if (viewModel is VideowallScreenConfigPageViewModel)
                return new VideowallScreenConfigPageView { DataContext = viewModel };

            else if (viewModel is AudioGeneralConfigPageViewModel)
                return new AudioGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is AudioRecordingConfigPageViewModel)
                return new AudioRecordingConfigPageView { DataContext = viewModel };

            else if (viewModel is SPCGeneralConfigPageViewModel)
                return new SPCGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is SPCAreasConfigPageViewModel)
                return new SPCAreasConfigPageView { DataContext = viewModel };

            else if (viewModel is SPCRulesConfigPageViewModel)
                return new SPCRulesConfigPageView { DataContext = viewModel };

            else if (viewModel is SPCOutputsConfigPageViewModel)
                return new SPCOutputConfigPageView { DataContext = viewModel };

            else if (viewModel is ATSGeneralConfigPageViewModel)
                return new ATSGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is ATSRulesConfigPageViewModel)
                return new ATSRulesConfigPageView { DataContext = viewModel };

            else if (viewModel is SiPassDoorsConfigPageViewModel)
                return new SiPassDoorsConfigPageView { DataContext = viewModel };

            else if (viewModel is TDSIGeneralConfigPageViewModel)
                return new TDSIGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is TDSIEventGroupsConfigPageViewModel)
                return new TDSIEventGroupsConfigPageView { DataContext = viewModel };

            else if (viewModel is TDSITriggerConfigPageViewModel)
                return new TDSITriggerConfigPageView { DataContext = viewModel };

            else if (viewModel is ICXGeneralConfigPageViewModel)
                return new ICXGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is ICXRulesConfigPageViewModel)
                return new ICXRulesConfigPageView { DataContext = viewModel };

            else if (viewModel is GNDGeneralConfigPageViewModel)
                return new GNDGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is GNDInputsConfigPageViewModel)
                return new GNDInputsConfigPageView { DataContext = viewModel };

            else if (viewModel is CustomIconConfigPageViewModel)
                return new CustomIconConfigPageView { DataContext = viewModel };

            else if (viewModel is CustomSoundConfigPageViewModel)
                return new CustomSoundConfigPageView { DataContext = viewModel };

            else if (viewModel is GNDOutputsConfigPageViewModel)
                return new GNDOutputsConfigPageView { DataContext = viewModel };

            else if (viewModel is SPSGeneralConfigPageViewModel)
                return new SPSGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is SPSInputsConfigPageViewModel)
                return new SPSInputsConfigPageView { DataContext = viewModel };

            else if (viewModel is SPSOutputsConfigPageViewModel)
                return new SPSOutputsConfigPageView { DataContext = viewModel };

            else if (viewModel is TimeRangeGeneralConfigPageViewModel)
                return new TimeRangeGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is GroupGeneralConfigPageViewModel)
                return new GroupGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is GroupRightOptionsConfigPageViewModel)
                return new GroupRightOptionsConfigPageView { DataContext = viewModel };

            else if (viewModel is GroupUserRightsConfigPageViewModel)
                return new GroupUserRightsConfigPageView { DataContext = viewModel };

            else if (viewModel is GroupAdminRightsConfigPageViewModel)
                return new GroupAdminRightsConfigPageView { DataContext = viewModel };

            else if (viewModel is UserGeneralConfigPageViewModel)
                return new UserGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is UserPasswordConfigPageViewModel)
                return new UserPasswordConfigPageView { DataContext = viewModel };

            else if (viewModel is UserRightOptionsConfigPageViewModel)
                return new UserRightOptionsConfigPageView { DataContext = viewModel };

            else if (viewModel is UserUserRightsConfigPageViewModel)
                return new UserUserRightsConfigPageView { DataContext = viewModel };

            else if (viewModel is UserAdminRightsConfigPageViewModel)
                return new UserAdminRightsConfigPageView { DataContext = viewModel };

            else if (viewModel is ProfileGeneralConfigPageViewModel)
                return new ProfileGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is ProfileImageSettingsConfigPageViewModel)
                return new ProfileImageSettingsConfigPageView { DataContext = viewModel };

            else if (viewModel is ProfileVideoWallModuleMappingConfigPageViewModel)
                return new ProfileVideoWallModuleMappingConfigPageView { DataContext = viewModel };

            else if (viewModel is LPRLaneConfigPageViewModel)
                return new LprLaneConfigPageView { DataContext = viewModel };

            else if (viewModel is LPRVcaGeneralConfigPageViewModel)
                return new LprVcaGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is LPRVcaLaneConfigPageViewModel)
                return new LprVcaLaneConfigPageView { DataContext = viewModel };

            else if (viewModel is LPRLaneConfigPageListViewModel)
                return new LprLaneConfigPageListView { DataContext = viewModel };

            else if (viewModel is LPRGlobalSettingsConfigPageViewModel)
                return new LPRGlobalSettingsConfigPageView { DataContext = viewModel };

            else if (viewModel is LPRGroupConfigPageViewModel)
                return new LprGroupConfigPageView { DataContext = viewModel };

            else if (viewModel is LPRModuleConfigPageViewModel)
                return new LprModuleConfigePageView { DataContext = viewModel };

            else if (viewModel is GenericDVRConfigPageViewModel)
                return new GenericDVRConfigPageView { DataContext = viewModel };

            else if (viewModel is VcaConfigPageViewModel)
                return new VcaConfigPageView { DataContext = viewModel };

            else if (viewModel is MapGeneralConfigPageViewModel)
                return new MapGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is VideowallMapGeneralConfigPageViewModel)
                return new VideowallMapGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is GridLayerGeneralConfigPageViewModel)
                return new GridLayerGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is ButtonGeneralConfigPageViewModel)
                return new ButtonGeneralConfigPageView { DataContext = viewModel };

            else if (viewModel is ButtonActionConfigPageViewModel)
                return new ButtonActionConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmGeneralConfigPageViewModel)
                return new AlarmGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmStartConfigPageViewModel)
                return new AlarmStartConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmEndConfigPageViewModel)
                return new AlarmEndConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmVisualizationConfigPageViewModel)
                return new AlarmVisualizationConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmPersonsConfigPageViewModel)
                return new AlarmPersonsConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmServerConfigPageViewModel)
                return new AlarmServerConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmEMailFTPConfigPageViewModel)
                return new AlarmEMailFTPConfigPageView { DataContext = viewModel };
            else if (viewModel is PatrolGeneralConfigPageViewModel)
                return new PatrolGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is PatrolPersonsConfigPageViewModel)
                return new PatrolPersonsConfigPageView { DataContext = viewModel };
            else if (viewModel is PatrolEndConfigPageViewModel)
                return new PatrolEndConfigPageView { DataContext = viewModel };
            else if (viewModel is PatrolStartConfigPageViewModel)
                return new PatrolStartConfigPageView { DataContext = viewModel };
            else if (viewModel is SequenceGeneralConfigPageViewModel)
                return new SequenceGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is SequenceActionConfigPageViewModel)
                return new SequenceActionConfigPageView { DataContext = viewModel };
            else if (viewModel is VideoClassificationsGeneralConfigPageViewModel)
                return new VideoClassificationsGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is VideoClassificationsBandwidthOptimizationConfigPageViewModel)
                return new VideoClassificationsBandwidthOptimizationConfigPageView { DataContext = viewModel };
            else if (viewModel is CalendarConfigPageGeneralViewModel)
                return new CalendarConfigPageGeneralView { DataContext = viewModel };
            else if (viewModel is EMailSmtpGeneralConfigPageViewModel)
                return new EMailSMTPGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is EMailListGeneralConfigPageViewModel)
                return new EMailListGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is EMailListAddressListConfigPageViewModel)
                return new EMailListAddressListConfigPageView { DataContext = viewModel };
            else if (viewModel is SNMPGeneralConfigPageViewModel)
                return new SNMPGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is NATListGeneralConfigPageViewModel)
                return new NATListGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is EventManagerGeneralConfigPageViewModel)
                return new EventManagerGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is EventManagerSystemEventsConfigPageViewModel)
                return new EventManagerSystemEventsConfigPageView { DataContext = viewModel };
            else if (viewModel is EntityNumbersLayersConfigPageViewModel)
                return new EntityNumbersConfigPageView { DataContext = viewModel };
            else if (viewModel is EntityNumbersVideoSourcesConfigPageViewModel)
                return new EntityNumbersConfigPageView { DataContext = viewModel };
            else if (viewModel is EntityNumbersClientsConfigPageViewModel)
                return new EntityNumbersConfigPageView { DataContext = viewModel };
            else if (viewModel is EntityNumbersTilesConfigPageViewModel)
                return new TileNumbersConfigPageView { DataContext = viewModel };
            else if (viewModel is EntityNumbersMapsConfigPageViewModel)
                return new EntityNumbersConfigPageView { DataContext = viewModel };
            else if (viewModel is EntityNumbersWebpagesConfigPageViewModel)
                return new EntityNumbersConfigPageView { DataContext = viewModel };
            else if (viewModel is DeviceManagementGeneralConfigPageViewModel)
                return new DeviceManagementGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is DeviceManagementOptionsConfigPageViewModel)
                return new DeviceManagementOptionsConfigPageView { DataContext = viewModel };
            else if (viewModel is DeviceManagementImageDataExportConfigPageViewModel)
                return new DeviceManagementImageDataExportConfigPageView { DataContext = viewModel };
            else if (viewModel is OPCManagerGeneralConfigPageViewModel)
                return new OPCManagerGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is CoreServiceGeneralConfigPageViewModel)
                return new CoreServiceGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is CoreServiceFlatFileLoggingConfigPageViewModel)
                return new CoreServiceFlatFileLoggingConfigPageView { DataContext = viewModel };
            else if (viewModel is VcaRuleConfigPageViewModel)
                return new VcaRuleConfigPageView { DataContext = viewModel };
            else if (viewModel is BackupGeneralConfigPageViewModel)
                return new BackupConfigPageGeneralView { DataContext = viewModel };
            else if (viewModel is GatewayServiceConfigPageViewModel)
                return new GatewayServiceConfigPageView { DataContext = viewModel };
            else if (viewModel is TranscodingEngineConfigPageViewModel)
                return new TranscodingEngineConfigPageView { DataContext = viewModel };
            else if (viewModel is WebpageConfigPageViewModel)
                return new WebpageView { DataContext = viewModel };
            else if (viewModel is VcaApiModuleConfigPageViewModel)
                return new VcaApiModuleConfigPageView { DataContext = viewModel };
            else if (viewModel is VcaModuleConfigPageViewModel)
                return new VcaModuleConfigPageView { DataContext = viewModel };
            else if (viewModel is VcaUnavailableRulesConfigPageViewModel)
                return new VcaUnavailableRulesConfigPageView { DataContext = viewModel };
            else if (viewModel is VcaApiChannelConfigPageViewModel)
                return new VcaApiChannelConfigPageView { DataContext = viewModel };
            else if (viewModel is AlarmWatchDogGeneralConfigPageViewModel)
                return new AlarmWatchDogGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is VcaApiRuleConfigPageViewModel)
                return new VcaApiRuleConfigPageView { DataContext = viewModel };
            else if (viewModel is VcaAutoRefImageCompareConfigPageViewModel)
                return new VcaAutoRefImageCompareConfigPageView { DataContext = viewModel };
            else if (viewModel is RuntimeEventInterfaceGeneralConfigPageViewModel)
                return new RuntimeEventInterfaceGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is EventInterfaceDeviceItemsConfigPageViewModel)
                return new EventInterfaceDeviceItemsConfigPageView { DataContext = viewModel };
            else if (viewModel is EventInterfaceDeviceUnavailableItemsConfigPageViewModel)
                return new EventInterfaceDeviceUnavailableItemsConfigPageView { DataContext = viewModel };
            else if (viewModel is RuntimeGenericAccessControlGeneralConfigPageViewModel)
                return new RuntimeGenericAccessControlGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is AccessControlDeviceGeneralConfigPageViewModel)
                return new AccessControlDeviceGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is AccessControlDeviceEventsConfigPageViewModel)
                return new AccessControlDeviceEventsConfigPageView { DataContext = viewModel };
            else if (viewModel is AccessControlAccessPointGeneralConfigPageViewModel)
                return new AccessControlAccessPointGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is AccessControlAccessPointEventsConfigPageViewModel)
                return new AccessControlAccessPointEventConfigPageView { DataContext = viewModel };
            else if (viewModel is EventInterfaceDeviceGeneralConfigPageViewModel)
                return new EventInterfaceDeviceGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is VSGenericEventTriggersConfigPageViewModel)
                return new Video.VSEventTriggersConfigPageView { DataContext = viewModel };
            else if (viewModel is VSRecordOnMotionConfigPageViewModel)
                return new Video.VSRecordOnMotionConfigPageView { DataContext = viewModel };
            else if (viewModel is AnalyticsServer3DDeviceConfigPageViewModel)
                return new Analytics.AnalyticsServer3DDeviceConfigPageView { DataContext = viewModel };
            else if (viewModel is AnalyticsServerModuleConfigPageViewModel)
                return new Analytics.AnalyticsServerModuleConfigPageView { DataContext = viewModel };
            else if (viewModel is SiPassGeneralConfigPageViewModel)
                return new SiPassGeneralConfigPageView { DataContext = viewModel };
            else if (viewModel is SiPassEventGroupsConfigPageViewModel)
                return new SiPassEventGroupsConfigPageView { DataContext = viewModel };
            else if (viewModel is SiPassTriggerConfigPageViewModel)
                return new SiPassTriggerConfigPageView { DataContext = viewModel };

            else
                return null;
        }
    }
}
