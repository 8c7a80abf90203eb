/*
 * Maps each listed EntityType value to the .NET Type of the heavyweight entity class that
 * represents it, so a caller holding only an entity type can find which class to use. The static
 * constructor fills one private dictionary once, and TryGetType only reads it afterwards. No call
 * order is needed beyond the runtime's own rule that the static constructor runs first. Several
 * keys share one class; for example, UserGroup and Role both map to Profile. A type with no entry
 * is not an error here, and TryGetType reports it by returning false.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// This class implements the mapping configuration from ESM entity types to heavyweight entity types.
  /// </summary>
  internal static class HeavyweightEntityTypeMapping
  {
    /// <summary>
    /// Keyed by EntityType, so each entity type maps to at most one class, while one class may
    /// appear under many keys. It is filled only in the static constructor and never changed after
    /// that, so concurrent callers can read it without locking, since Dictionary supports many
    /// readers while nothing writes.
    /// </summary>
    private static readonly Dictionary<EntityType, Type> TypeMap;

    /// <summary>
    /// The runtime runs this once, before the first use of the class. Add throws on a key that is
    /// already present, so listing an EntityType twice below would make this constructor fail.
    /// Every later call to TryGetType would then throw TypeInitializationException instead of
    /// looking anything up.
    /// </summary>
    static HeavyweightEntityTypeMapping()
    {
      TypeMap = new Dictionary<EntityType, Type>();

      #region Mappings

      // NoType maps to the base HeavyweightEntity class rather than being left out, so a lookup
      // for it succeeds instead of returning false.
      TypeMap.Add(EntityType.NoType, typeof(HeavyweightEntity));

      // SolneDor specific

      TypeMap.Add(EntityType.MDB                        , typeof(SolneDor.BusinessLogic.HeavyweightEntities.MultimediaDatabase));

      // RUNTIME specific

      TypeMap.Add(EntityType.RuntimeStreamer2                        , typeof(SolneDor.BusinessLogic.HeavyweightEntities.CameraManagement));
      TypeMap.Add(EntityType.RuntimeAnalyticsServer                  , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeAnalyticsServer));
      TypeMap.Add(EntityType.RuntimeCCR                              , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeCCR));
      TypeMap.Add(EntityType.RuntimeTranscondingGateway              , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeTranscondingGateway));
      TypeMap.Add(EntityType.RuntimeLPR                              , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeLPR));
      TypeMap.Add(EntityType.RuntimeVcaPipeline                      , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeVcaPipeline));
      TypeMap.Add(EntityType.RuntimeVcaApi                           , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeVcaApi));
      TypeMap.Add(EntityType.RuntimeBviServer                        , typeof(SolneDor.BusinessLogic.HeavyweightEntities.BviServerConfig));
      TypeMap.Add(EntityType.RuntimeGatewayServer                    , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeGatewayService));
      TypeMap.Add(EntityType.RuntimeEventInterface                   , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeEventInterface));
      TypeMap.Add(EntityType.EventInterfaceDevice                    , typeof(SolneDor.BusinessLogic.HeavyweightEntities.EventInterfaceDeviceEntity));
      // EventInterfaceStateItem and the EventInterfaceEventItem entry below both resolve to
      // EventInterfaceItem, so the returned Type alone does not tell these two entity types apart.
      TypeMap.Add(EntityType.EventInterfaceStateItem                 , typeof(SolneDor.BusinessLogic.HeavyweightEntities.EventInterfaceItem));
      TypeMap.Add(EntityType.EventInterfaceEventItem                 , typeof(SolneDor.BusinessLogic.HeavyweightEntities.EventInterfaceItem));
      TypeMap.Add(EntityType.RuntimeGenericAccessControl             , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeGenericAccessControl));
      TypeMap.Add(EntityType.GenericAccessControl                    , typeof(SolneDor.BusinessLogic.HeavyweightEntities.GenericAccessControl));
      TypeMap.Add(EntityType.GenericAccessControlPoint               , typeof(SolneDor.BusinessLogic.HeavyweightEntities.GenericAccessPoint));
      TypeMap.Add(EntityType.RuntimeMetadataConnector                , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeMetadataManager));
      TypeMap.Add(EntityType.RuntimeWebPlayerStreamer                , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeWebPlayerStreamer));
      TypeMap.Add(EntityType.RuntimeWebApi                           , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeWebApi));
      TypeMap.Add(EntityType.RuntimeAxisBodyCamConnector             , typeof(SolneDor.BusinessLogic.HeavyweightEntities.RuntimeAxisBodyCamConnector));

      // SERVER specific

      TypeMap.Add(EntityType.VideoServer      , typeof(VideoServerEntity));
      TypeMap.Add(EntityType.MainCoreService  , typeof(MainCoreService));
      TypeMap.Add(EntityType.SubCoreService   , typeof(SubCoreService));
      // TransferServerService reuses SubCoreService, the same class as the SubCoreService entry
      // above, so both keys return an identical Type.
      TypeMap.Add(EntityType.TransferServerService , typeof(SubCoreService));

      // The blank lines and group headings around these calls only arrange the source; each Add is
      // independent, and the order of the calls has no effect on lookups.
      TypeMap.Add(EntityType.EventManager             , typeof(EventManager));
      TypeMap.Add(EntityType.AuthorizationMgr         , typeof(AuthorizationManager));
      TypeMap.Add(EntityType.CITMgr                   , typeof(CITManager));
      TypeMap.Add(EntityType.GlobalOcrSettings        , typeof(GlobalOcrSettings));
      TypeMap.Add(EntityType.RuntimeAvExport          , typeof(RuntimeAvExport));

      TypeMap.Add(EntityType.VideoInput               , typeof(VideoSourceEntity));
      TypeMap.Add(EntityType.SPS                      , typeof(SPS));
      TypeMap.Add(EntityType.GND                      , typeof(GNDEntity));
      TypeMap.Add(EntityType.TDSI                     , typeof(TDSIDevice));
      TypeMap.Add(EntityType.SchneiderIntercom        , typeof(SchneiderDevice));
      TypeMap.Add(EntityType.SPC                      , typeof(SPCDevice));
      TypeMap.Add(EntityType.EventInterfaceAts        , typeof(ATSDevice));
      TypeMap.Add(EntityType.AudioServer              , typeof(AudioServerEntity));
      TypeMap.Add(EntityType.AudioInput               , typeof(AudioSourceEntity));
      TypeMap.Add(EntityType.LPRLane                  , typeof(LPRLane));
      TypeMap.Add(EntityType.LicensePlateGroup        , typeof(LicensePlateGroup));

      TypeMap.Add(EntityType.RuntimeAnalyticsServer2D    , typeof(AnalyticsServer2DDevice));
      TypeMap.Add(EntityType.RuntimeAnalyticsServer3D    , typeof(AnalyticsServer3DDevice));
      TypeMap.Add(EntityType.RuntimeVcaApiChannel        , typeof(VcaApiChannelEntity));
      TypeMap.Add(EntityType.RuntimeVcaPipelineLPR       , typeof(LprVcaChannel));
      TypeMap.Add(EntityType.RuntimeVcaPipelineLPRLane   , typeof(LprVcaLane));
      // This second gateway key resolves to the same RuntimeTranscondingGateway class as the
      // runtime entry near the top, named here through the HeavyweightEntities namespace, so both
      // keys return an identical Type.
      TypeMap.Add(EntityType.RuntimeTranscondingGateway1 , typeof(HeavyweightEntities.RuntimeTranscondingGateway));

      TypeMap.Add(EntityType.RuntimeTranscondingGateway1Channel , typeof(TransCodingGatewayChannelSolneDorEntity));
      TypeMap.Add(EntityType.RuntimeVmd                         , typeof(VideoAnalysisMotionDetectionChannel));

      // Security
      TypeMap.Add(EntityType.User             , typeof(User));
      TypeMap.Add(EntityType.Group            , typeof(Group));
      // UserGroup and Role both map to Profile, so a lookup for either returns typeof(Profile).
      TypeMap.Add(EntityType.UserGroup        , typeof(Profile));
      TypeMap.Add(EntityType.Role             , typeof(Profile));
      TypeMap.Add(EntityType.Button           , typeof(Button));

      // Additional security
      TypeMap.Add(EntityType.VideoClassifications, typeof(VideoClassifications));
      TypeMap.Add(EntityType.AlarmClassifications, typeof(AlarmClassifications));

      // PTX configurations
      TypeMap.Add(EntityType.CameraPreset             , typeof(PresetPositionEntity));
      TypeMap.Add(EntityType.DigitalPreset            , typeof(DigitalPresetPositionEntity));

      // Temporal
      TypeMap.Add(EntityType.Calendar         , typeof(Calendar));
      TypeMap.Add(EntityType.DayTimeRange     , typeof(OperatingDaysEntity));
      TypeMap.Add(EntityType.WeeklyTimeRange  , typeof(WeeklyTimeRange));

      // Map
      TypeMap.Add(EntityType.GridLayer        , typeof(GridLayerEntity));     
      // MapLayer shares GridLayerEntity with the GridLayer entry above.
      TypeMap.Add(EntityType.MapLayer         , typeof(GridLayerEntity));
      // VideowallModule and VideowallScreenModule look alike but map to different classes; the
      // latter is listed in the server group further down.
      TypeMap.Add(EntityType.VideowallModule  , typeof(VideowallScreenModuleEntity));

      // Comps
      TypeMap.Add(EntityType.Alarm            , typeof(Alarm));
      TypeMap.Add(EntityType.Patrol           , typeof(Patrol));
      TypeMap.Add(EntityType.WebPage          , typeof(WebPage));
      TypeMap.Add(EntityType.GeographicMap    , typeof(MapEntity));
      TypeMap.Add(EntityType.VideowallLayout  , typeof(VideowallScreenLayoutEntity));
      TypeMap.Add(EntityType.AdvancedMap      , typeof(AdvancedMapEntity));
      TypeMap.Add(EntityType.AMElements       , typeof(AdvancedMapElementList));

      // Server
      TypeMap.Add(EntityType.ServerInfo               , typeof(ServerInfo));
      // EMailServerSettings resolves to EMailList, while per-user lists use the separate
      // UserEMailList entry that follows.
      TypeMap.Add(EntityType.EMailServerSettings      , typeof(EMailList));
      TypeMap.Add(EntityType.UserEMailList            , typeof(UserEMailList));
      TypeMap.Add(EntityType.SNMPServerSettings       , typeof(SNMPServerInfo));
      TypeMap.Add(EntityType.NAT                      , typeof(NatList));
      TypeMap.Add(EntityType.EbuesServerSettings      , typeof(EbuesServerInfo));
      // ArchiveLayer and the Archive entry under Additional types both map to ArchiveLayerEntity.
      TypeMap.Add(EntityType.ArchiveLayer             , typeof(ArchiveLayerEntity));

      TypeMap.Add(EntityType.Videowall                , typeof(VideowallScreenEntity));
      TypeMap.Add(EntityType.VideowallScreenModule    , typeof(BarcoScreenScrapingEntity));
      TypeMap.Add(EntityType.Backup                   , typeof(Backup));
      TypeMap.Add(EntityType.Tour                     , typeof(Tour));
      TypeMap.Add(EntityType.AlarmWatchdogSettings    , typeof(AlarmWatchdogServerInfo));
      TypeMap.Add(EntityType.CustomMedia              , typeof(CustomMediaInfo));
      TypeMap.Add(EntityType.SecuritySetting          , typeof(SecuritySettings));

      // Miscellaneous
      TypeMap.Add(EntityType.Labels                   , typeof(EntityLabels));

      // Triggers
      TypeMap.Add(EntityType.Trigger                  , typeof(TriggerEntity));
      TypeMap.Add(EntityType.DigitalInputHigh         , typeof(DigitalInputHigh));
      TypeMap.Add(EntityType.DigitalInputLow          , typeof(DigitalInputLow));
      TypeMap.Add(EntityType.TcpEvent                 , typeof(TCPInput));
      TypeMap.Add(EntityType.SPSInputOn               , typeof(SPSInputOn));
      TypeMap.Add(EntityType.SPSInputOff              , typeof(SPSInputOff));
      TypeMap.Add(EntityType.GNDInput                 , typeof(GNDInput));
      TypeMap.Add(EntityType.MotionDetection          , typeof(MotionDetectionInput));
      TypeMap.Add(EntityType.HWMotionDetection        , typeof(HWMotionDetectionInput));
      TypeMap.Add(EntityType.GenericEventTrigger      , typeof(GenericEventTriggerInput));
      TypeMap.Add(EntityType.TdsiTrigger              , typeof(TDSITrigger));
      TypeMap.Add(EntityType.SchneiderIntercomTrigger , typeof(SchneiderIntercomTrigger));
      TypeMap.Add(EntityType.Tampering                , typeof(Tampering));
      TypeMap.Add(EntityType.VideoLoss                , typeof(VideoLoss));
      TypeMap.Add(EntityType.SPCAreaActive            , typeof(SPCAreaActiveTrigger));
      TypeMap.Add(EntityType.SPCAreaInactive          , typeof(SPCAreaInactiveTrigger));
      TypeMap.Add(EntityType.SpcEventTrigger          , typeof(SPCEventTrigger));
      TypeMap.Add(EntityType.AtsEventTrigger          , typeof(ATSEventTrigger));
      TypeMap.Add(EntityType.EventInterfaceStateTrigger , typeof(EventInterfaceStateTrigger));
      TypeMap.Add(EntityType.EventInterfaceEventTrigger , typeof(EventInterfaceEventTrigger));
      TypeMap.Add(EntityType.EventInterfaceRuleTrigger  , typeof(EventInterfaceRuleTrigger));

      // Actions
      TypeMap.Add(EntityType.Action           , typeof(ActionEntity));
      TypeMap.Add(EntityType.DigitalOutputHigh, typeof(DigitalOutputHigh));
      TypeMap.Add(EntityType.DigitalOutputLow , typeof(DigitalOutputLow));
      TypeMap.Add(EntityType.SerialOutput     , typeof(SerialOutput));
      // AudioOutput and AudioOutputOff map to SPSOutputOn and SPSOutputOff, whose names do not
      // follow the key names, so search by key rather than by class name when changing these
      // entries.
      TypeMap.Add(EntityType.AudioOutput      , typeof(SPSOutputOn));
      TypeMap.Add(EntityType.AudioOutputOff   , typeof(SPSOutputOff));
      TypeMap.Add(EntityType.Email            , typeof(Email));
      TypeMap.Add(EntityType.GNDOutput        , typeof(GNDOutput));
      TypeMap.Add(EntityType.EventInterfaceAction , typeof(EventInterfaceAction));

      // Additional types
      TypeMap.Add(EntityType.Archive          , typeof(ArchiveLayerEntity));

      // GENERIC specific
      TypeMap.Add(EntityType.BlobEntityRelation, typeof(BlobEntityRelation));
      TypeMap.Add(EntityType.MobileCamStatus  , typeof(MobileCamStatusEntity));
      TypeMap.Add(EntityType.EntityNumbers    , typeof(EntityNumbers));
      TypeMap.Add(EntityType.ReportModeTemplates, typeof(ReportModeTemplates));
      // To support a new EntityType, add one Add call with a key not yet used anywhere in this
      // constructor; without such a call, TryGetType returns false for that type.
      TypeMap.Add(EntityType.ExportPreparation  , typeof(ExportPreparation));

      #endregion

    }

    /// <summary>
    /// Looks up the class for entityType in the table built by the static constructor. It returns
    /// true with systemType set when an entry exists; for example, EntityType.Role gives true and
    /// typeof(Profile). For an unlisted value it returns false and systemType is null, so callers
    /// must check the result before using the Type.
    /// </summary>
    internal static bool TryGetType(EntityType entityType, out Type systemType)
    {
      // TryGetValue does a single hash lookup and cannot throw for a null key here, because the
      // key is an enum value.
      return TypeMap.TryGetValue(entityType, out systemType);
    }
  }
}
