/*
 * Picks the configuration-layer view model that edits a given LightweightEntity by running its
 * type through a fixed chain of tests and returning a new view model from the first test that
 * passes. Most tests go through IsEqualOrSubtypeOf, while Map, CustomMedia and VideoTacticalMap
 * are compared for exact type equality. Several entity types share one view model class, and every
 * branch builds a fresh instance, so callers never share view model state through this factory. An
 * entity that matches no branch yields null, which callers have to handle before binding a view to
 * the result.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.ConfigurationUI.ViewModels.AccessControl;
using SolneDor.ConfigurationUI.ViewModels.Archive;
using SolneDor.ConfigurationUI.ViewModels.Audio;
using SolneDor.ConfigurationUI.ViewModels.Button;
using SolneDor.ConfigurationUI.ViewModels.CustomMedia;
using SolneDor.ConfigurationUI.ViewModels.GridLayerConfig;
using SolneDor.ConfigurationUI.ViewModels.Group;
using SolneDor.ConfigurationUI.ViewModels.Map;
using SolneDor.ConfigurationUI.ViewModels.Patrol;
using SolneDor.ConfigurationUI.ViewModels.Profile;
using SolneDor.ConfigurationUI.ViewModels.SPC;
using SolneDor.ConfigurationUI.ViewModels.SPS;
using SolneDor.ConfigurationUI.ViewModels.ATS;
using SolneDor.ConfigurationUI.ViewModels.LPR;
using SolneDor.ConfigurationUI.ViewModels.Schneider_Intercom_ICX;
using SolneDor.ConfigurationUI.ViewModels.Sequence;
using SolneDor.ConfigurationUI.ViewModels.Server;
using SolneDor.ConfigurationUI.ViewModels.System;
using SolneDor.ConfigurationUI.ViewModels.TDSI;
using SolneDor.ConfigurationUI.ViewModels.TimeRange;
using SolneDor.ConfigurationUI.ViewModels.Videowall;
using SolneDor.ConfigurationUI.ViewModels.Videowalls;
using SolneDor.ConfigurationUI.ViewModels.Webpage;
using SolneDor.ConfigurationUI.ViewModels.GND;
using SolneDor.ConfigurationUI.ViewModels.EventInterface;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Holds no fields and only a static method, so an instance is never needed; callers use
    /// ConfigLayerViewModelFactory.CreateViewModel directly.
    /// </summary>
    public class ConfigLayerViewModelFactory
    {
        /// <summary>
        /// Returns a newly built view model for the entity's type, or null when no branch applies.
        /// Because each branch returns at once, an entity that passes several tests gets the view
        /// model of the earliest one, so reordering branches can change which view model an entity
        /// receives.
        /// </summary>
        public static ConfigLayerViewModel CreateViewModel(LightweightEntity entity)
        {
            // Archive and TransferArchive, the next test, both get ArchiveConfigLayerViewModel, so
            // the two kinds are edited through the same layer.
            if (entity.IsEqualOrSubtypeOf(Base.EntityType.Archive))
            {
                return new ArchiveConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.TransferArchive))
            {
                return new ArchiveConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Video))
            {
                // Video and DiskVideoAccess, the next test, share VideoConfigLayerViewModel.
                return new VideoConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.DiskVideoAccess))
            {
                return new VideoConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Audio))
            {
                return new AudioConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.SPC))
            {
                return new SPCConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.ATS))
            {
                return new ATSConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.SiPassControl))
            {
                return new SiPassConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.TDSI))
            {
                return new TDSIConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Schneider_Intercom_ICX))
            {
                return new ICXConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.SchneiderGND))
            {
                return new GNDConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.ButtonGeneral))
            {
                // ButtonGeneral, ButtonAction, ButtonCall and ButtonPort all map to
                // SPSConfigLayerViewModel. ButtonConfigLayerViewModel is returned only for Task
                // entities further down, so the Button-named view model and the Button entity
                // types do not pair up by name.
                return new SPSConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.ButtonAction))
            {
                return new SPSConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.ButtonCall))
            {
                return new SPSConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.ButtonPort))
            {
                return new SPSConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.TimeRange))
            {
                return new TimeRangeConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.ActiveDirectoryGroup))
            {
                return new GroupConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Profile))
            {
                return new ProfileConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.User))
            {
                return new UserConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.SystemGroup))
            {
                // SystemGroup reuses ProfileConfigLayerViewModel. It is tested after Profile and
                // User, so an entity that also passes either of those earlier tests receives that
                // branch's view model instead.
                return new ProfileConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.LPRVcaChannel))
            {
                // The three LPR branches come before the general VcaChannel test below, so an
                // entity that passes both the LPRVcaChannel test and the VcaChannel test receives
                // LPRVcaConfigLayerViewModel.
                return new LPRVcaConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.LPRLane))
            {
                return new LPRLaneConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.LPRGroup))
            {
                return new LPRGroupConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AnalyticsServerModule))
            {
                return new AnalyticsServerModuleConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AnalyticsServer3DDevice))
            {
                return new AnalyticsServer3DDeviceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VcaChannel))
            {
                return new VcaConfigLayerViewModel();
            }
            else if (entity.Type == Base.EntityType.Map)
            {
                return new MapConfigLayerViewModel();
            }
            else if (entity.Type == Base.EntityType.CustomMedia)
            {
                return new CustomMediaLayerViewModel();
            }
            else if (entity.Type == Base.EntityType.VideoTacticalMap)
            {
                return new VideowallMapConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.GridLayerConfig))
            {
                return new GridLayerConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Task))
            {
                // Task entities get ButtonConfigLayerViewModel.
                return new ButtonConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Alarm))
            {
                return new AlarmConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VideoPatrol))
            {
                return new PatrolConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VideoSequence))
            {
                return new SequenceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VideoClassifications))
            {
                return new VideoClassificationsConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EntityRelations))
            {
                // EntityRelations entities are edited through CalendarConfigLayerViewModel.
                return new CalendarConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EMailSmtpServer))
            {
                return new EMailSmtpConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EMailList))
            {
                return new EMailListConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.SNMPTrapDestination))
            {
                return new SNMPConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.NATListen))
            {
                return new NATListConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EventManagerService))
            {
                return new EventManagerConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EntityNumbers))
            {
                return new EntityNumbersConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Service))
            {
                // Service is tested before OPCManagerService, CoreService, AudioService,
                // HttpDownloadService, GatewayService and the other service types below. Any of
                // those that also passes the Service test receives
                // DeviceManagementConfigLayerViewModel here, and its own branch is never reached.
                return new DeviceManagementConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.OPCManagerService))
            {
                return new OPCManagerConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.CoreService))
            {
                // CoreService, AudioService and HttpDownloadService, the next two tests, all share
                // CoreServiceConfigLayerViewModel.
                return new CoreServiceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AudioService))
            {
                return new CoreServiceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.HttpDownloadService))
            {
                return new CoreServiceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.BackupRestore))
            {
                return new BackupConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.Screen))
            {
                return new VideowallScreenConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VcaModule))
            {
                return new VcaModuleConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VcaApiModule))
            {
                return new VcaApiModuleConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.GatewayService))
            {
                return new GatewayServiceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.OTSPartner))
            {
                // OTSPartner reuses VcaModuleConfigLayerViewModel, the same class returned for
                // VcaModule above.
                return new VcaModuleConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.TranscodingEngine))
            {
                return new TranscodingEngineConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VcaApiChannel))
            {
                return new VcaApiChannelConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.LPRModule))
            {
                return new LPRModuleConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.LPRGlobalSettings))
            {
                return new LPRGlobalSettingsConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.VersatileRuntimeEntity_GenericDVR))
            {
                // Entities that pass the VersatileRuntimeEntity_GenericDVR test get
                // GenericDVRConfigLayerViewModel.
                return new GenericDVRConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.WebPage))
            {
                return new WebpageConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AlarmWatchDog))
            {
                return new AlarmWatchDogConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AccessControlService))
            {
                // AccessControlService is tested before AccessControlAccessPoint and
                // AccessControlDevice. An entity that passes more than one of these tests gets
                // RuntimeGenericAccessControlConfigLayerViewModel from this first branch.
                return new RuntimeGenericAccessControlConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AccessControlAccessPoint))
            {
                return new AccessControlAccessPointConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.AccessControlDevice))
            {
                return new AccessControlDeviceConfigLayerViewModel();
            }
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EventInterfaceService))
            {
                 // EventInterfaceService is tested before EventInterfaceDevice, so an entity that
                 // passes both tests gets RuntimeEventInterfaceConfigLayerViewModel.
                 return new RuntimeEventInterfaceConfigLayerViewModel();               
            } 
            else if (entity.IsEqualOrSubtypeOf(Base.EntityType.EventInterfaceDevice))
            {
                 // This is the only branch that passes a constructor argument. Each call creates
                 // its own Controls.DefaultDialogService and hands it to the device view model, so
                 // no dialog service instance is shared between view models built here.
                 return new EventInterfaceDeviceConfigLayerViewModel(new Controls.DefaultDialogService());
            } 

          // Reached only when no test above passes. The caller receives null instead of an
          // exception, so any new entity type that needs a configuration layer must get its own
          // branch in this chain.
          return null;
        }
    }
}
