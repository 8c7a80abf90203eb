/*
 * Declares the shared enums and small service interfaces that the rest of the program codes
 * against. The enums cover event, frame, stream, right, privacy, tracking and intrusion-panel
 * codes. The interfaces abstract dispatching, logging, timers, tasks, sound, archives,
 * repositories and time. Most enums have a first block of members and then a block of further
 * names. A name initialized from another member shares that member's number, so comparisons, casts
 * and stored values treat the two as one. Because several names share a number, Enum.ToString and
 * Enum.GetName may return any of them, a switch cannot list two of them as separate case labels,
 * and Enum.GetValues yields the number once per name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace SolneDor.Base {
    /// <summary>
    /// Backed by long, so converting to or from int needs an explicit cast, and code that stores
    /// the number keeps a 64-bit value. The hex and decimal literals are plain numbers: 0x64 is
    /// 100, 0x191 is 401, 190 is simply 190.
    /// </summary>
    public enum EventType : long {
        /// <summary>
        /// A zero-initialized field or default(EventType) reads as Unknown (0), never as
        /// NotInitialized. Code that wants to mark a value as not yet set has to assign -1 itself.
        /// </summary>
        NotInitialized = -1L,
        Unknown = 0,
        /// <summary>
        /// The core codes sit at 100 to 104 and interleave with entity codes: CoreMainUnreachable
        /// is 101, EntityChanged 102, CoreSubUnreachable 103, CoreSubReachableAgain 104,
        /// EntityDeleted 105.
        /// </summary>
        CoreStarted = 0x64,
        /// <summary>
        /// The old names share their numbers with the new ones further down. CoreMasterUnreachable
        /// and CoreMainUnreachable are both 101, so a received value compares equal to both. With
        /// no second argument, the attribute only raises a compiler warning where the old name is
        /// used.
        /// </summary>
        [Obsolete("This type is deprecated. Use CoreMainUnreachable instead.")]
        CoreMasterUnreachable = 0x65,
        [Obsolete("This type is deprecated. Use CoreSubUnreachable instead.")]
        CoreSlaveUnreachable = 0x67,
        [Obsolete("This type is deprecated. Use CoreSubReachableAgain instead.")]
        CoreSlaveReachableAgain = 0x68,
        /// <summary>
        /// These repeat the numbers of the obsolete names above. Since ToString may pick any name
        /// for a shared value, a logged 101 can print as CoreMasterUnreachable rather than
        /// CoreMainUnreachable.
        /// </summary>
        CoreMainUnreachable = 0x65,
        CoreSubUnreachable = 0x67,
        CoreSubReachableAgain = 0x68,
        /// <summary>
        /// 0x7a is 122 and 0x7b is 123, so numerically these follow DBLoadWarning (120) and
        /// DBLoadEmergencyShutdown (121), although they are declared far apart.
        /// </summary>
        FlatFileLoggingCannotWriteSummaryFile = 0x7a,
        FlatFileLoggingCannotWriteAlarmFile = 0x7b,
        /// <summary>
        /// Entity, Authorization, Registry, Blob, Alarm, Camera, Client and System take 10000
        /// through 10007, one apart (0x2710 to 0x2717). They lie outside the ranges of the event
        /// codes listed beside them.
        /// </summary>
        Entity = 0x2710L,
        /// <summary>
        /// Members are grouped by topic, not by number. Codes 102 to 116 are spread over several
        /// groups. EntityDeregistered (0x6a, 106) sits between EntityDeleted (105) and EntitySet
        /// (107), and BlobAdded (110) lies between EntityStatusChanged (109) and DefinitionChanged
        /// (112).
        /// </summary>
        EntitySet = 0x6b,
        EntityChanged = 0x66,
        EntityDeleted = 0x69,
        EntityStatusChanged = 0x6d,
        DefinitionChanged = 0x70,
        BulkOperationExecuted = 0x71,
        RearrangeChildren = 0x72,
        StartActiveDirectorySync = 0x73,
        BackupFolderUnusable = 0x74,
        /// <summary>
        /// 190 is written in decimal and the next three in hex, but together they run 190, 191,
        /// 192, 193 without a gap.
        /// </summary>
        EvaluationError = 190L,
        CitConnectionLost = 0xbf,
        LPRMasterDataChanged = 0xc0,
        LPRRecognitionEvent = 0xc1,
        BVIServerModuleError = 0x12d,
        BVIConnectorModuleError = 0x12e,
        BVIInterfaceModuleError = 0x12f,
        Authorization = 0x2711L,
        /// <summary>
        /// Written as 100011, not 10011. The block of further names below continues directly above
        /// it at 100012.
        /// </summary>
        AuthorizationChanged = 100011L,
        PasswordChanged = 0xd1,
        UserConfigured = 0xd8,
        GroupConfigured = 0xd9,
        /// <summary>
        /// Codes 0xc9 (201) through 0xd9 (217) mix these obsolete members with PasswordChanged
        /// (209), UserConfigured (216) and GroupConfigured (217). A value in this span is not by
        /// itself evidence of a retired event.
        /// </summary>
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        RightAdded = 0xc9,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        RightRemoved = 0xcb,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        UserRemoved = 0xcf,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        GroupRemoved = 0xd0,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        UserAdded = 210L,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        UserUpdated = 0xd3,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        GroupAdded = 0xd4,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        GroupUpdated = 0xd5,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        UserAddedToGroup = 0xd6,
        [Obsolete("Marked as obsolete in R7 because it is not used in Cayuga")]
        UserRemovedFromGroup = 0xd7,
        Registry = 0x2712L,
        EntityDeregistered = 0x6a,
        EntityRegistered = 0x6c,
        Blob = 0x2713L,
        BlobAdded = 0x6e,
        BlobRemoved = 0x6f,
        Alarm = 0x2714L,
        /// <summary>
        /// The alarm codes come in separate runs: triggering at 401 to 403, operator handling at
        /// 601 to 604, lifecycle and local actions at 695 to 699. AlarmLocalConfirmed is the
        /// exception at 612.
        /// </summary>
        AlarmTriggered = 0x191L,
        AlarmRetriggered = 0x192L,
        AlarmStopped = 0x193L,
        AlarmConfirmed = 0x259L,
        AlarmRejected = 0x25aL,
        AlarmDeferred = 0x25bL,
        AlarmClassified = 0x25cL,
        AlarmActivated = 0x2b7L,
        AlarmDeactivated = 0x2b8L,
        AlarmEnded = 0x2b9L,
        AlarmLocalDeferred = 0x2baL,
        AlarmLocalRejected = 0x2bbL,
        /// <summary>
        /// 0x264 is 612, which falls between ClientLoggedOff (611) and ClientAlarmRecording (613),
        /// not next to AlarmLocalDeferred (698) and AlarmLocalRejected (699). A range test over 695
        /// to 699 does not match it.
        /// </summary>
        AlarmLocalConfirmed = 0x264L,
        /// <summary>
        /// 50 to 55 are shared between groups: Trigger 50, ThirdParty 51, ThirdPartyStop 52,
        /// TriggerLPR 53, TriggerAlsoForClient 54, and the obsolete Audio 55.
        /// </summary>
        Trigger = 50L,
        TriggerLPR = 0x35,
        TriggerAlsoForClient = 0x36,
        Client = 0x2716L,
        ClientButtonPressed = 0x25dL,
        ClientModeChanged = 606L,
        ClientPatrolStarted = 0x25fL,
        ClientPatrolPaused = 0x260L,
        ClientPatrolStopped = 0x261L,
        ClientLoggedOn = 610L,
        ClientLoggedOff = 0x263L,
        ClientAlarmRecording = 0x265L,
        ImageExportUserSingle = 0x266L,
        /// <summary>
        /// ImageExportUserSequence, ManualExportStarted and the later EVT_CLIENT_EXPORT are all
        /// 0x267 (615), so any of them matches a value received as another.
        /// </summary>
        [Obsolete("Use ManualExportStarted instead.")]
        ImageExportUserSequence = 0x267L,
        ManualExportStarted = 0x267L,
        UserComment = 0x268L,
        /// <summary>
        /// LPRDataChanged is 617, while LPRMasterDataChanged is 192. The two do not compare equal,
        /// so code testing one name does not react to the other's value.
        /// </summary>
        [Obsolete("Unused since QVms 7.5. Use LPRMasterDataChanged instead.")]
        LPRDataChanged = 0x269L,
        ClientPatrolControlPoint = 0x26aL,
        ImagesDeleted = 0x26bL,
        CountingTemplateChanged = 620L,
        [Obsolete("Unimplemented functionality")]
        CountingTrigger = 0x26dL,
        FailedLoginAttempt = 0x26eL,
        UserDeactivatedAfterFailedLoginAttempts = 0x26fL,
        SingleEventDeleted = 0x270L,
        /// <summary>
        /// ArchivePlay (710), ArchiveStop (711) and ArchiveOperation (718) are interleaved with the
        /// storage codes 705 to 723 under System. Numeric ranges here do not follow the groups.
        /// </summary>
        ArchivePlay = 710L,
        ArchiveStop = 0x2c7L,
        ArchiveOperation = 0x2ceL,
        Camera = 0x2715L,
        RecordingStart = 0x2bdL,
        RecordingStop = 0x2beL,
        AlarmRecordingStart = 0x2bfL,
        AlarmRecordingStop = 0x2c0L,
        ThirdParty = 0x33,
        ThirdPartyStop = 0x34,
        System = 0x2717L,
        DBLoadWarning = 120L,
        DBLoadEmergencyShutdown = 0x79,
        DBCyclicBackupFailed = 130L,
        REInvalidStatus = 140L,
        WatchdogDied = 150L,
        LicenceChangedSucceeded = 0x97L,
        LicenceChangedFailed = 0x98L,
        StartPatrol = 160L,
        StopPatrol = 0xa1L,
        SharingCreated = 0xa2L,
        SharingEdited = 0xa3L,
        SharingDeleted = 0xa4L,
        SharingChanged = 0xa5L,
        RestrictingChanged = 0xa6L,
        RestrictionCreated = 0xa7L,
        RestrictionEdited = 0xa8L,
        RestrictionDeleted = 0xa9L,
        SharingChangedLocal = 0xb1L,
        PersonalLayerChanged = 0xc4L,
        /// <summary>
        /// The storage codes run 705 to 709, 712 to 715 and 720 to 723. The numbers between them go
        /// to archive operations and to DMThresholdsValuesExceeded (719).
        /// </summary>
        MDBStorageOverflow = 0x2c1L,
        MDBCannotMountZone = 0x2c2L,
        MDBNoMoreZoneSpace = 0x2c3L,
        MDBCannotStartMDS = 0x2c4L,
        MDBWriteAccessDelayed = 0x2c5L,
        MDBAutomatedExport = 0x2c8L,
        MDBZoneAlmostFull = 0x2c9L,
        MDBEdgeStorageRecordingFetched = 714L,
        MDBLastStandardImageTooOld = 0x2cbL,
        DMThresholdsValuesExceeded = 719L,
        MDBStatisticsNotAvailable = 720L,
        MDBAutomatedVideoBackupStarted = 0x2d1L,
        MDBAutomatedVideoBackupInterrupted = 0x2d2L,
        MDBAutomatedVideoBackupCompleted = 0x2d3L,
        /// <summary>
        /// Completed is 726 and Failed is 725. Declaration order has no effect on values because
        /// every member here is given one explicitly.
        /// </summary>
        ManualExportCompleted = 0x2d6L,
        ManualExportFailed = 0x2d5L,
        RegistrationFailed = 0x321L,
        ServerTimeChanged = 0x323L,
        SubscriptionFailed = 0x324L,
        /// <summary>
        /// 806. NrcLogEvent in the second block points here, so both names read the same value.
        /// </summary>
        Logging = 0x326L,
        LoggingTookAction = 0x328L,
        DongleMissing = 0x329L,
        HighLevelMail = 810L,
        SystemAlertsBadSignal = 0x32bL,
        SystemAlertsUnknownView = 0x32cL,
        SystemAlertsRestoredView = 0x32dL,
        CMCannotStart = 0x385L,
        CMDeviceConnectivityProblem = 0x386L,
        /// <summary>
        /// 0x337 is 823, which lies just after OPCToComponent (821), not next to
        /// CMDeviceConnectivityProblem (0x386, 902). The problem and its resolution are far apart
        /// numerically.
        /// </summary>
        CMDeviceConnectivityProblemResolved = 0x337L,
        CMVideoSourceNotAvailable = 0x387L,
        /// <summary>
        /// REStarted is 904. Unlike the other obsolete members, it shares a number with neither
        /// named replacement: REStart is 915 and REStop is 916, so a stored 904 matches neither.
        /// </summary>
        [Obsolete("Marked as obsolete in R11 because two new event types were introduced: REStart and REStop", false)]
        REStarted = 0x388L,
        VideoLoss = 0x389L,
        Tampering = 0x38aL,
        FrozenImage = 0x38bL,
        MotionDetectionProblem = 0x38dL,
        /// <summary>
        /// 170 to 183 form a nearly continuous run. VideoSourceDeleted is 170,
        /// VideoSourceConfigured 171, the event storage codes 172 and 173, the report-mode entity
        /// codes 174 to 176, SharingChangedLocal 177, SyncFinished 180, and the plate codes 181 to
        /// 183.
        /// </summary>
        VideoSourceDeleted = 170L,
        VideoSourceConfigured = 0xab,
        EventStorageChanged = 0xacL,
        EventStorageDeleted = 0xadL,
        ReportModeEntityAdded = 0xaeL,
        ReportModeEntityConfigured = 0xafL,
        ReportModeEntityDeleted = 0xb0L,
        SyncFinished = 180L,
        ReportModeLicensePlateAdded = 0xb5L,
        ReportModeLicensePlateConfigured = 0xb6L,
        ReportModeLicensePlateDeleted = 0xb7L,
        [Obsolete("Marked as obsolete in R7 because it was never used")]
        Audio = 0x37,
        [Obsolete("Marked as obsolete in R7 because it was never used")]
        AudioSessionStart = 0x227,
        [Obsolete("Marked as obsolete in R7 because it was never used")]
        AudioTalkStart = 0x228,
        [Obsolete("Marked as obsolete in R7 because it was never used")]
        AudioTalkEnd = 0x229,
        [Obsolete("Marked as obsolete in R7 because it was never used")]
        AudioSessionEnd = 0x22a,
        [Obsolete("Marked as obsolete in R7 because it was never used")]
        AudioNotify = 0x22b,
        /// <summary>
        /// 0x38e to 0x390 are 910, 911 and 912. AVExport_SendWarning911 and AVExport_SendWarning912
        /// further down take their own values, not these.
        /// </summary>
        AVExportJobFailed = 0x38eL,
        AVExportJobOld = 0x38fL,
        AVExportJobOlder = 0x390L,
        CameraStreamDisabled = 0x391L,
        CameraStreamEnabled = 0x392L,
        REStart = 0x393L,
        REStop = 0x394L,
        REInFailover = 0x395L,
        REOutOfFailover = 0x396L,
        /// <summary>
        /// 0x32e to 0x333 are 814 to 819, just after the system alert codes 811 to 813 and before
        /// the OPC codes 820 and 821.
        /// </summary>
        VaVideoLost = 0x32eL,
        VaVideoAvailable = 0x32fL,
        VaThirdPartyCommunicationLost = 0x330L,
        VaThirdPartyCommunicationAvailable = 0x331L,
        VaBodyWornOffloadUnsuccessful = 0x332L,
        VaBodyWornCertificateExpiration = 0x333L,
        OPCToOPCService = 0x334L,
        OPCToComponent = 0x335L,
        EventInterfaceItemEvent = 0x398L,
        EdgestorageImportSuccessful = 0x399L,
        EdgestorageImportInterrupted = 0x39aL,
        FirmwareUpgradeSuccessful = 0x39bL,
        FirmwareUpgradeUnsuccessful = 0x39cL,
        VideoFileReaderImportUnsuccessful = 0x39dL,
        /// <summary>
        /// Misspelled names that repeat 720 and 921. A value read as either spelling equals the
        /// correctly spelled member.
        /// </summary>
        [Obsolete("This type is deprecated. Use MDBStatisticsNotAvailable instead.")]
        MDBDtatisticsNotAvailable = 720L,
        [Obsolete("This type is deprecated. Use EdgestorageImportSuccessful instead.")]
        EdgestorageImportSsuccessful = 0x399L,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        ActiveDirectoryGroupsSyncRequest = 100012,
        /// <summary>
        /// The new values in this block count upward from 100012, leaving 100030, 100134 and 100176
        /// unassigned, and then jump to 100240. Enum.IsDefined is true for these numbers and false
        /// for the gaps.
        /// </summary>
        ActiveDirectoryResync = 100013,
        AgentConnected = 100014,
        AgentDisconnected = 100015,
        ALARM_ACS_CONFIRMED = 100016,
        /// <summary>
        /// Names like this add nothing but a spelling. ALARM_TRIGGERED and AlarmCreated are both
        /// AlarmTriggered's 401, so three names read one number.
        /// </summary>
        ALARM_ACTIVATED = AlarmActivated,
        ALARM_AUTO_CONFIRMED = 100017,
        ALARM_CLASSIFIED = AlarmClassified,
        ALARM_CONFIRMED = AlarmConfirmed,
        /// <summary>
        /// 100018, not AlarmLocalConfirmed's 612. AlarmConfirmedLocally points back at this member,
        /// so the two locally-spelled names pair up with each other. The same holds for the
        /// deferred and rejected pairs at 100019 and 100023 against 698 and 699.
        /// </summary>
        ALARM_CONFIRMED_LOCALLY = 100018,
        ALARM_DEACTIVATED = AlarmDeactivated,
        ALARM_DEFERRED = AlarmDeferred,
        ALARM_DEFERRED_LOCALLY = 100019,
        ALARM_ENDED = AlarmEnded,
        ALARM_FINISHED = 100020,
        ALARM_FINISHED_EVENT = 100021,
        ALARM_OCCURRED = 100022,
        ALARM_REJECTED = AlarmRejected,
        ALARM_REJECTED_LOCALLY = 100023,
        ALARM_STARTED_EVENT = 100024,
        ALARM_TRIGGERED = AlarmTriggered,
        AlarmAccepted = 100025,
        AlarmAcknowledged = 100026,
        AlarmActiveCam = 100027,
        AlarmAutomaticConfirmed = 100028,
        AlarmCancel = 100029,
        /// <summary>
        /// An alias may point at another alias. The chain resolves to ALARM_CONFIRMED_LOCALLY's
        /// 100018.
        /// </summary>
        AlarmConfirmedLocally = ALARM_CONFIRMED_LOCALLY,
        AlarmCreated = AlarmTriggered,
        AlarmDeferredLocally = ALARM_DEFERRED_LOCALLY,
        AlarmNotified = 100031,
        /// <summary>
        /// AlarmRecordingStarted is AlarmRecordingStart's 703, but AlarmRecordingStopped takes its
        /// own 100032 rather than AlarmRecordingStop's 704. The two stop names do not compare
        /// equal.
        /// </summary>
        AlarmRecordingStarted = AlarmRecordingStart,
        AlarmRecordingStopped = 100032,
        AlarmRejectedLocally = ALARM_REJECTED_LOCALLY,
        AlarmStoppedForClient = 100033,
        AlarmViewed = 100034,
        AuthChanged = 100035,
        AVExport_SendGeneralError = 100036,
        AVExport_SendWarning911 = 100037,
        AVExport_SendWarning912 = 100038,
        BodyWornCameraCertificateEvent = 100039,
        BOOKMARK = 100040,
        BorderStatusChanged = 100041,
        Changed = 100042,
        ChangedReportModeTemplates = 100043,
        CLIENT_ALARM_RECORDING = ClientAlarmRecording,
        CLIENT_MANUAL_ALARM_RECORDING = 100044,
        CLIENT_PROFILE_CHANGED = 100045,
        ClientConnected = 100046,
        CMCannotCreateDevice = 100047,
        Commentary = 100048,
        Config_Set = 100049,
        CONFIGURATION_CHANGED = 100050,
        /// <summary>
        /// Both spellings are new, at 100050, and neither equals DefinitionChanged (112) or
        /// SYSTEM_CONFIGURATION_CHANGED (100172).
        /// </summary>
        ConfigurationChanged = CONFIGURATION_CHANGED,
        ConnectionStatus = 100051,
        CoreStopped = 100052,
        COUNTING_TRIGGER = CountingTrigger,
        /// <summary>
        /// These differ from DBCyclicBackupFailed and its neighbours only in letter case. C# keeps
        /// them apart as names, but they share 130, 121 and 120. So Enum.Parse with ignoreCase true
        /// returns the same value whichever spelling it matches.
        /// </summary>
        DbCyclicBackupFailed = DBCyclicBackupFailed,
        DbLoadEmergencyShutdown = DBLoadEmergencyShutdown,
        DbLoadWarning = DBLoadWarning,
        Deleted = 100053,
        DEVICE_THIRDPARTYCHANNELCHANGED = 100054,
        DEVICEMANAGER_FAILOVER = 100055,
        DEVICEMANAGER_FAILOVER_ACTIVE = 100056,
        DeviceStatusChanged = 100057,
        DeviceStatusOffline = 100058,
        DeviceStatusOnline = 100059,
        ENTITY_DELETED = EntityDeleted,
        Entity_SetStatus = 100060,
        EntityAdded = 100061,
        /// <summary>
        /// Lower-case duplicates of EntityChanged (102) and EntityDeleted (105), as ENTITY_DELETED
        /// is. EntityChangedEvent and EntityDeletedEvent are new values, so they do not match
        /// these.
        /// </summary>
        entitychanged = EntityChanged,
        EntityChangedEvent = 100062,
        EntityCreated = 100063,
        entitydeleted = EntityDeleted,
        EntityDeletedEvent = 100064,
        ENTITYEVENT_UPDATE_CONFIG = 100065,
        EntityPropertyChanged = 100066,
        EntityRemoved = 100067,
        EntityRestrictingChanged = 100068,
        EntityRestrictionCreated = 100069,
        EntityRestrictionDeleted = 100070,
        EntityRestrictionEdited = 100071,
        EntitySetEvent = 100072,
        EntitySharingChanged = 100073,
        EntitySharingChangedLocal = 100074,
        EntitySharingCreated = 100075,
        EntitySharingDeleted = 100076,
        EntitySharingEdited = 100077,
        EntityUpdated = 100078,
        EntityWasModified = 100079,
        Event_Camera_Error = 100080,
        EventLPRHit = 100081,
        EventMonGroup = 100082,
        EventSeverity1001 = 100083,
        EventSeverity1002 = 100084,
        EventUsrLockPerson = 100085,
        EventUsrLockStart = 100086,
        EventUsrLockStop = 100087,
        /// <summary>
        /// The EVT_CLIENT_ names map one by one onto the client and archive codes.
        /// ClientAlarmRecording is 613, ArchiveOperation 718, ArchivePlay 710, ArchiveStop 711 and
        /// ClientButtonPressed 605.
        /// </summary>
        EVT_CLIENT_ALARM_RECORDING = ClientAlarmRecording,
        EVT_CLIENT_ARCHIVE_CTRLOP = ArchiveOperation,
        EVT_CLIENT_ARCHIVE_START = ArchivePlay,
        EVT_CLIENT_ARCHIVE_STOP = ArchiveStop,
        EVT_CLIENT_BUTTON = ClientButtonPressed,
        EVT_CLIENT_EXPORT = ImageExportUserSequence,
        EVT_CLIENT_EXPORT_PICTURE = ImageExportUserSingle,
        EVT_CLIENT_IMAGES_DELETED = ImagesDeleted,
        EVT_CLIENT_LOGGEDOFF = ClientLoggedOff,
        EVT_CLIENT_LOGGEDON = ClientLoggedOn,
        EVT_CLIENT_MODE_CHANGED = ClientModeChanged,
        EVT_CLIENT_PATROL_CTRLPOINT = ClientPatrolControlPoint,
        EVT_CLIENT_PATROL_PAUSE = ClientPatrolPaused,
        EVT_CLIENT_PATROL_START = ClientPatrolStarted,
        EVT_CLIENT_PATROL_STOP = ClientPatrolStopped,
        /// <summary>
        /// These point at the configuration codes: EventStorageChanged 172, EventStorageDeleted
        /// 173, GroupConfigured 217, VideoSourceConfigured 171, VideoSourceDeleted 170 and
        /// UserConfigured 216.
        /// </summary>
        EVT_CONFIG_EVENTSTORAGECONFIGURED = EventStorageChanged,
        EVT_CONFIG_EVENTSTORAGEDELETED = EventStorageDeleted,
        EVT_CONFIG_GROUPCONFIGURATION = GroupConfigured,
        EVT_CONFIG_KAMSOURCECONFIGURED = VideoSourceConfigured,
        EVT_CONFIG_KAMSOURCEDELETED = VideoSourceDeleted,
        EVT_CONFIG_USERCONFIGURATION = UserConfigured,
        EVT_VCA_TRIGGER = 100088,
        ExportFixCoreSourceEntities = 100089,
        extensionstartup = 100090,
        FailedLogin = 100091,
        HEAVYWEIGHT_ENTITY_CHANGED = 100092,
        HEAVYWEIGHT_ENTITY_DELETED = 100093,
        HEAVYWEIGHT_ENTITY_SET = 100094,
        HWEntityChanged = 100095,
        Image = 100096,
        InputStateChanged = 100097,
        LicenseArrived = 100098,
        LicenseChanged = 100099,
        LicenseChangeFailed = 100100,
        /// <summary>
        /// LicenseChangeSucceeded takes 100101 and LicenseChangeSuccess shares it. Neither equals
        /// LicenceChangedSucceeded (151), nor does LicenseChangeFailed equal LicenceChangedFailed
        /// (152).
        /// </summary>
        LicenseChangeSucceeded = 100101,
        LicenseChangeSuccess = LicenseChangeSucceeded,
        LicensePlateMasterDataChanged = 100102,
        LicensePlateRecognitionMailReport = 100103,
        LicenseSettingsChanged = 100104,
        LINEIN = 100105,
        LINEOK = 100106,
        Login = 100107,
        Logout = 100108,
        LogoutUser = 100109,
        LostConnection = 100110,
        LPR_TRIGGER_EVENT = 100111,
        /// <summary>
        /// LprDataChanged points at the obsolete LPRDataChanged (617), and LprMasterDataChanged at
        /// 192. LPRRecognition is a new 100112, which LprRecognition then shares, distinct from
        /// LPRRecognitionEvent (193).
        /// </summary>
        LprDataChanged = LPRDataChanged,
        LprMasterDataChanged = LPRMasterDataChanged,
        LPRRecognition = 100112,
        LprRecognition = LPRRecognition,
        MapItemCreated = 100113,
        MapItemDeleted = 100114,
        MapObjectRemoved = 100115,
        MDB_EDGE_RECORDING_FETCHED = 100116,
        MDB_FULL = 100117,
        MDB_NOMOUNT = 100118,
        MDB_NOREST = 100119,
        MDB_OUT = 100120,
        MDEXPORT = 100121,
        MdsZoneAlmostFull = 100122,
        MediaServerDown = 100123,
        MediaServerSolneDorOfflineStorage = 100124,
        MediaServerUp = 100125,
        MetadataTrackingStatus = 100126,
        MotionDetection = 100127,
        MotionDetectionData = 100128,
        MotionDetectionMask = 100129,
        MotionDetectionStatus = 100130,
        MultiFunctionAlarm = 100131,
        NoType = 100132,
        NrcHighLevelMailEvent = 100133,
        /// <summary>
        /// 806, the same number as Logging, so a Logging event reads as NrcLogEvent as well.
        /// </summary>
        NrcLogEvent = Logging,
        OBJECT_HEARTBEAT = 100135,
        OBJECTDELETED = 100136,
        ObjectVideoPluginViewError = 100137,
        ObjectVideoPluginViewNormal = 100138,
        PatrolStarted = 100139,
        PatrolStopped = 100140,
        QidsEventNoteAdded = 100141,
        QidsEventNoteDeleted = 100142,
        QidsEventTagAdded = 100143,
        QidsEventTagDeleted = 100144,
        RE_FAILURE = 100145,
        Reboot = 100146,
        /// <summary>
        /// RecordingStarted is RecordingStart's 701, while RecordingStopped is its own 100147
        /// rather than RecordingStop's 702.
        /// </summary>
        RecordingStarted = RecordingStart,
        RecordingStopped = 100147,
        RECOUNTING_TRIGGER = 100148,
        ReInvalidStatus = REInvalidStatus,
        ReloadMap = 100149,
        REOBJECT_CONTENT_CHANGED = 100150,
        REOBJECT_RECREATION = 100151,
        Rights = 100152,
        SC_ALARM_CONFIRMED = 100153,
        SC_ALARM_MANUAL_START_RECORDING = 100154,
        SC_ALARM_RECORDING = 100155,
        SC_ALARM_TRIGGERED = 100156,
        SelectDewarpEntry = 100157,
        SelectDewarpRange = 100158,
        SelectMask = 100159,
        SEND_ERROR_MESSAGE_910 = 100160,
        SEND_ERROR_MESSAGE_911 = 100161,
        SEND_ERROR_MESSAGE_912 = 100162,
        SSCM_NOCON = 100163,
        SSCM_NOSRC = 100164,
        SSCM_OUT = 100165,
        SSCM_STARTED = 100166,
        SSCM_STOPPED = 100167,
        StationReconfigurationEvent = 100168,
        Structure_Deleted = 100169,
        SUBCORE_UNREACHABLE = 100170,
        Sys = 100171,
        SYSTEM_CONFIGURATION_CHANGED = 100172,
        SYSTEM_REGDENIED = 100173,
        SYSTEM_TIME = 100174,
        SystemSimpleLogin = 100175,
        /// <summary>
        /// CountingTemplateChanged's 620. COUNTING_TRIGGER above is the obsolete CountingTrigger's
        /// 621, while RECOUNTING_TRIGGER takes a new 100148.
        /// </summary>
        TemplateDataChanged = CountingTemplateChanged,
        ThirdPartyStopped = 100177,
        TimeConfirmedAlarm = 100178,
        TooManyThreads = 100179,
        transfertranscondinggateway = 100180,
        TriggerForClient = 100181,
        TriggerLpr = TriggerLPR,
        TriggerWithAlarmAction = 100182,
        TYPE_GENERIC = 100183,
        UnconfirmedAlarm = 100184,
        VA_FAULT = 100185,
        VA_OK = 100186,
        VCA_COMMUNICATION_LOST = 100187,
        VCA_COMMUNICATION_RESTORED = 100188,
        VideoAnalysisOvBadSensibility = 100189,
        VideoAnalysisOvViewRestored = 100190,
        VideoAnalysisRuleEvent = 100191,
        VideoAnalyticsCommunicationEvent = 100192,
        VideoSourceArchiveOperation = 100193,
        VideoSourceArchiveStarted = 100194,
        VideoSourceArchiveStopped = 100195,
        VideoSourceAutomatedExport = 100196,
        VideoSourceImagesDeleted = 100197,
        VideoSourceUserComment = 100198,
        VideoSourceUserExportSequenceComplete = 100199,
        VideoSourceUserExportSequenceFailure = 100200,
        VideoSourceUserExportSequenceRequested = 100201,
        VideoSourceUserExportSequenceStart = 100202,
        VideoSourceUserExportSingle = 100203,
        VMS_CAM_CONNECTED = 100204,
        VMSEvent = 100205,
        WARNING_10 = 100206,
        WindowMessage = 100207,
        // The LPR details react to a change of a plate group (its name or colour).
        LicensePlateGroupChanged = 100240,
    }

    /// <summary>
    /// Backed by int. With XmlSerializer, an XmlEnum attribute sets the text a member is written
    /// as, so JPEG is read and written as Jpeg. Members without the attribute are written under
    /// their own names.
    /// </summary>
    public enum FrameType : int {
        [XmlEnum("Jpeg")] JPEG = 0, // 0x00000000
        [XmlEnum("Mxpeg")] MXPEG = 1, // 0x00000001
        GRANDEYE_JPEG = 2, // 0x00000002
        BITMAP = 3, // 0x00000003
        MPEG4_SEI = 6, // 0x00000006
        [XmlEnum("RGBByteArray")] RGB_BYTE_ARRAY = 7, // 0x00000007
        AUDIO = 16, // 0x00000010
        /// <summary>
        /// I-frames and P-frames carry XmlEnum names but B-frames do not. MPEG4_B_FRAME (34) is
        /// therefore written as MPEG4_B_FRAME, unlike its two neighbours.
        /// </summary>
        [XmlEnum("Mpeg4IFrame")] MPEG4_I_FRAME = 33, // 0x00000021
        MPEG4_B_FRAME = 34, // 0x00000022
        [XmlEnum("Mpeg4PFrame")] MPEG4_P_FRAME = 35, // 0x00000023
        VA_T_FRAME = 49, // 0x00000031
        VA_T_FRAME_CALIBRATION = 50, // 0x00000032
        VA_R_FRAME = 51, // 0x00000033
        STATISTICAL_DATA = 65, // 0x00000041
        PRESET_INFO = 66, // 0x00000042
        UNKNOWN = 80, // 0x00000050
        MESSAGE_JPEG = 100, // 0x00000064
        VCS_DATA = 256, // 0x00000100
        MOBOTIX_JPEG = 257, // 0x00000101
        /// <summary>
        /// MEDIA_TYPE_PTZ (67) is declared after UNDEFINED (258) but numerically follows
        /// PRESET_INFO (66). Enum.GetValues returns members sorted by value, not in declaration
        /// order.
        /// </summary>
        UNDEFINED = 258, // 0x00000102
        MEDIA_TYPE_PTZ = 67, // 0x00000043
        FRAME_INFO = 259, // 0x00000103
        LAST_FRAME_PSEUDO_FRAME = 260, // 0x00000104
        MPEG_SPS = 261, // 0x00000105
        MPEG_PPS = 262, // 0x00000106
        MPEG_VPS = 263, // 0x00000107
        NOP_FRAME = 1638, // 0x00000666
        META_DATA_FRAME = 1639, // 0x00000667
        Y_PLANE_BYTE_ARRAY = 1640, // 0x00000668
        YUV_BYTE_ARRAY = 1641, // 0x00000669
        GOP = 1648, // 0x00000670
        CACHED_FRAME = 1649, // 0x00000671
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        AAC = 1650,
        /// <summary>
        /// The new FrameType values count upward from 1650 (AAC), one per new name, skipping 1726,
        /// and none of them carries an XmlEnum attribute.
        /// </summary>
        AbsolutePTZForPreview = 1651,
        ANY_FRAME = 1652,
        Async = 1653,
        /// <summary>
        /// Audio is AUDIO's 16. AudioBase, AudioData and AudioFrame are new numbers, so a test for
        /// AUDIO does not match a value read as AudioFrame.
        /// </summary>
        Audio = AUDIO,
        AudioBase = 1654,
        AudioData = 1655,
        AudioFrame = 1656,
        /// <summary>
        /// B (1657) and B_Frame (1658) are separate values. BFrame, FrameTypeBFrame and
        /// NET_VS_FRAMETYPE_BFRAME all point at B_Frame, and none of them at MPEG4_B_FRAME (34). I,
        /// I_Frame, P and P_Frame further down follow the same pattern.
        /// </summary>
        B = 1657,
        B_Frame = 1658,
        BASE_JPEG = 1659,
        BFrame = B_Frame,
        BGR = 1660,
        BGR24Image = 1661,
        Bgr32 = 1662,
        BIOMETRICDATA = 1663,
        Bitmap = BITMAP,
        BitmapBgr24 = 1664,
        BitmapImage = 1665,
        ByteArray = 1666,
        CABAC = 1667,
        CameraPresetInfo = 1668,
        CompressedData = 1669,
        CONTENTV7_AUDIO_AMR = 1670,
        CONTENTV7_AUDIO_PCM = 1671,
        CONTENTV7_AUDIO_SPEEX = 1672,
        CONTENTV7_H264_IFRAME = 1673,
        CONTENTV7_H264_KEYFRAME = 1674,
        CONTENTV7_H264_PFRAME = 1675,
        CONTENTV7_IMAGEERROR = 1676,
        CONTENTV7_JPEG = 1677,
        CONTENTV7_MXPEG = 1678,
        CONTENTV7_RAWIMAGE = 1679,
        DECODED_IMAGE = 1680,
        DELTA_FRAME = 1681,
        DeltaPicture = 1682,
        Dewarping = 1683,
        DFrame = 1684,
        DVFrame = 1685,
        End = 1686,
        EventBase = 1687,
        FIFRAME = 1688,
        FPFRAME = 1689,
        FPIFRAME = 1690,
        FrameTypeBase = 1691,
        FrameTypeBFrame = B_Frame,
        FrameTypeH264GOV = 1692,
        FrameTypeH264I = 1693,
        FrameTypeH264P = 1694,
        FrameTypeIFrame = 1695,
        FrameTypeJPEG = JPEG,
        FrameTypeJPEGSub = 1696,
        FrameTypeMPEG4GOV = 1697,
        FrameTypeMPEG4I = 1698,
        FrameTypeMPEG4P = 1699,
        FrameTypePFrame = 1700,
        FrameTypePNG = 1701,
        FrameTypeRawYUV420 = 1702,
        G711 = 1703,
        GENERIC_ANALYTICS_DATA = 1704,
        Grayscale = 1705,
        GridObjectFrame = 1706,
        H264 = 1707,
        H264EndOfStream = 1708,
        H264I = 1709,
        H265 = 1710,
        H265_IFRAME = 1711,
        H265_IKeyframe = 1712,
        H265_PKeyframe = 1713,
        H265_PPS = 1714,
        H265_SPS = 1715,
        H265_VPS = 1716,
        HeaderInformation = 1717,
        I = 1718,
        I_Frame = 1719,
        I_P_Frame = 1720,
        IDR = 1721,
        IEX8FrameEx = 1722,
        IFRAME = I_Frame,
        IFrame = I_Frame,
        IFRAME_H265 = 1723,
        IFrameEx = 1724,
        Image = 1725,
        /// <summary>
        /// RGB_BYTE_ARRAY's 7, so a frame typed IP and one typed RGB_BYTE_ARRAY compare equal.
        /// </summary>
        IP = RGB_BYTE_ARRAY,
        Jpeg = JPEG,
        JPEG_RE = 1727,
        Key = 1728,
        KEYFRAME = 1729,
        KeyFrame = KEYFRAME,
        KEYFRAME_PNG = 1730,
        LastFramePseudoFrame = LAST_FRAME_PSEUDO_FRAME,
        MediaFoundationWmvVideo = 1731,
        MediaFrameBGR = 1732,
        MediaFrameGreyScale3xYChannel = 1733,
        MediaGopAndFramesAndPreRolls = 1734,
        MediaGopEnd = 1735,
        Metadata = 1736,
        METADATAJSON = 1737,
        MJPEG = 1738,
        MJpeg = MJPEG,
        Mjpeg = MJPEG,
        MJPEG_Keyframe = 1739,
        MJpegFrame = 1740,
        MjpegFrame = MJpegFrame,
        MJPEGV2 = 1741,
        MONO16 = 1742,
        MPEG = 1743,
        MPEG2_VIDEO_I = 1744,
        MPEG4_FRAME_TYPE_IFRAME = AUDIO,
        MultiContentTerminateLast = 1745,
        MxPEG_High = 1746,
        MxPEG_Low = 1747,
        MxpegFrame = 1748,
        NAL = 1749,
        /// <summary>
        /// AudioFrame's 1656, which is a new value above, not AUDIO's 16.
        /// </summary>
        NET_VS_FRAMETYPE_AUDIOFRAME = AudioFrame,
        NET_VS_FRAMETYPE_BFRAME = B_Frame,
        NET_VS_FRAMETYPE_IFRAME = I_Frame,
        NET_VS_FRAMETYPE_JEPGIMAGE = 1750,
        NET_VS_FRAMETYPE_MOBOTIXPEG = 1751,
        NET_VS_FRAMETYPE_PFRAME = 1752,
        None = 1753,
        NoStream = 1754,
        NotDefined = 1755,
        OsdData = 1756,
        P = 1757,
        P_Frame = 1758,
        PCM = 1759,
        PFRAME = P_Frame,
        PFrame = P_Frame,
        Png = 1760,
        Preroll = 1761,
        PreRollRTP = 1762,
        PresetInfoForPreview = 1763,
        PRIVACY_WARMUP_COMPLETED = 1764,
        Pseudo = 1765,
        PSEUDO_FRAME = 1766,
        Resolution = 1767,
        RGB = 1768,
        Rgb = RGB,
        RGB24 = 1769,
        Rgb24 = RGB24,
        RTP = 1770,
        RTP_FrameSet = 1771,
        SEI = 1772,
        SEIIFrame = 1773,
        SMPTETIME = 1774,
        Statistic = 1775,
        StatisticalData = STATISTICAL_DATA,
        STREAM_MEDIA_FORMAT_H264 = 1776,
        StreamInfo = 1777,
        T = 1778,
        TFrame = 1779,
        TFramePanoramic = 1780,
        TFrameV500 = 1781,
        TrackedObjectsV0 = 1782,
        UncompressedImage = 1783,
        UncompressedImageRotate90 = 1784,
        undefined = UNDEFINED,
        Unknown = UNKNOWN,
        Video = 1785,
        VideoBaseHighPriority = 1786,
        VideoDewarpFrameRedraw = 1787,
        VideoGopFrame = 1788,
        VideoGopIFrame = 1789,
        VideoIFrame = 1790,
        VideoIFrameEnd = 1791,
        VideoIFramePartial = 1792,
        VIDEOJSON = 1793,
        VIDEOJSON_PREROLL = 1794,
        VideoPFrame = 1795,
        VideoPFramePartial = 1796,
        VideoRGB24Frame = 1797,
        VsdCamDelete = 1798,
        VsdCamInfo = 1799,
        XMLStatistic = 1800,
        Y = 1801,
        YPlane = 1802,
        YPlane_MonoChrom_Raw = 1803,
        YUV_Raw = 1804,
    }

    /// <summary>
    /// Next is 0, so default(GotoMode), a zero-initialized field and Null all mean Next. The new
    /// values lie between 5 and 44, with gaps where a line took an existing member instead of a
    /// number.
    /// </summary>
    public enum GotoMode : int {
        Next = 0, // 0x00000000
        Previous = 1, // 0x00000001
        None = 2, // 0x00000002
        // Names that callers use beside the ones above. A direction that a caller reads or steps in points at that member:
        // forward at Next (the camera engine follows Next with the next GOP that the agent's forward pick needs, the sequence
        // finder's forward case, the audio player's reads from one tick on), backward at Previous (the camera proxy reads the
        // previous frame for PREV alone: the archive controller's step and seek back, the frame before a time of the gateway
        // and the search, an archive's start at the end of its last recording); the archive tile's step tests Fastforward for
        // the controller's Forwards. The others take values that no member had.
        AbsoluteBackward = Previous,
        AbsoluteDirectionForward = Next,
        ARCHIVE = 5,
        BACKWARD = Previous,
        Backward = BACKWARD,
        Backwards = Previous,
        BEFORE = Previous,
        Current = 9,
        Delete = 10,
        DISTINCT = 11,
        Exact = 12,
        ExactAfter = 13,
        Exactly = 14,
        ExactMatch = 15,
        ExactTime = 16,
        /// <summary>
        /// Forwards is declared further down. C# allows an enum member to refer to a later one, so
        /// this is 19, which is not Forward or FORWARD (both 0).
        /// </summary>
        Fastforward = Forwards,
        FORWARD = Next,
        Forward = FORWARD,
        Forwards = 19,
        From = 20,
        Goto = 21,
        GotoBackward = 22,
        GotoExactArchiveFrame = 23,
        GotoFast = 24,
        GotoForward = 25,
        Keyframes = 26,
        MONTAGE_BACKWARD = 27,
        MONTAGE_FORWARD = 28,
        Nearest = 29,
        NEXT = Next,
        NextIFrame = 30,
        NEXTKEYFRAME = 31,
        /// <summary>
        /// Next's 0, which is also the default value, so Null and Next cannot be told apart after
        /// assignment.
        /// </summary>
        Null = Next,
        Play = 33,
        PREV = Previous,
        Prev = PREV,
        PrevIFrame = 35,
        PREVIOUS = Previous,
        Record = 36,
        Rewind = Previous,
        SameOrNext = 38,
        SameOrPrevious = 39,
        SPECIFIED = 40,
        TIME = 41,
        Time = TIME,
        To = 42,
        ToKeyFrameAfter = 43,
        TOLERANCE = 44,
    }

    /// <summary>
    /// UNKNOWN is 0 and the default. All nine further names point at one of the four members, so
    /// Enum.GetValues returns thirteen entries holding only the four values 0 to 3.
    /// </summary>
    public enum HardwareCategory : int {
        UNKNOWN = 0, // 0x00000000
        VIDEO = 1, // 0x00000001
        EVENT_INTERFACE = 2, // 0x00000002
        OTHER = 3, // 0x00000003
        // Names that callers use beside the ones above, each pointing at the category it stands for: the video
        // configuration tree's cameras and video servers and the camera converter's IP cameras are video devices, the
        // access control trees' systems are event interfaces (as the add-hardware dialog takes access control devices),
        // the other hardware tree's sensors are other hardware.
        ACCESSCONTROL = EVENT_INTERFACE,
        AccessSystem = EVENT_INTERFACE,
        Camera = VIDEO,
        EventInterfaces = EVENT_INTERFACE,
        IpCamera = VIDEO,
        Other = OTHER,
        Sensor = OTHER,
        VIDEOSERVER = VIDEO,
        VideoSources = VIDEO,
    }

    /// <summary>
    /// Every method names the archive by a string. The first two return file content as
    /// MemoryStream, so each extracted file sits wholly in memory. ExtractArchive writes into
    /// outFolder and GetFirstFolder answers with a folder name as a string.
    /// </summary>
    public interface IArchiveExtractor {
        /// <summary>
        /// Dictionary keys are unique, so the result holds at most one stream per name string.
        /// </summary>
        Dictionary<string, MemoryStream> ExtractFilesWithNames(
            string archiveName
        );
        MemoryStream ExtractFile(string archiveName, string fileName);
        string GetFirstFolder(string archiveName);
        void ExtractArchive(string archiveName, string outFolder);
    }

    /// <summary>
    /// Derives from IDisposable, so a holder calls Dispose when done. RequestExecution takes no
    /// argument and returns nothing, leaving when the work runs to the implementation.
    /// </summary>
    public interface IDelayedExecution : IDisposable {
        void RequestExecution();
    }

    /// <summary>
    /// Adds a wait-cursor switch on top of the dispatcher wrapper. SetWaitCursor and
    /// ResetWaitCursor are paired calls, and IsWaitCursor can be read back.
    /// </summary>
    public interface IDelegateUtilsWrapper : IDispatcherWrapper {
        bool IsWaitCursor { get; }
        void SetWaitCursor();
        void ResetWaitCursor();
    }

    /// <summary>
    /// The members have the shape of System.Windows.Threading.Dispatcher's CheckAccess, Invoke,
    /// BeginInvoke and InvokeAsync, so a Dispatcher can back each one directly. Code that takes
    /// this interface can run against a substitute. The System.Windows.Threading types tie the
    /// assembly to WindowsBase.
    /// </summary>
    public interface IDispatcherWrapper {
        bool CheckAccess();
        object Invoke(Delegate method, params object[] args);

        void Invoke(Action method);

        /// <summary>
        /// Returns a DispatcherOperation, whose Status, Wait and Abort let the caller track or
        /// cancel the queued delegate. The second overload adds a DispatcherPriority.
        /// </summary>
        System.Windows.Threading.DispatcherOperation BeginInvoke(
            Delegate method,
            params object[] args
        );

        System.Windows.Threading.DispatcherOperation BeginInvoke(
            Delegate method,
            System.Windows.Threading.DispatcherPriority priority,
            params object[] args
        );

        /// <summary>
        /// A default parameter value is taken from the declaration the call site sees. A call
        /// through this interface that omits priority passes Normal, whatever default an
        /// implementing class declares.
        /// </summary>
        System.Windows.Threading.DispatcherOperation<TResult>
        InvokeAsync<TResult>(
            Func<TResult> callback,
            System.Windows.Threading.DispatcherPriority priority =
            System.Windows.Threading.DispatcherPriority.Normal
        );
    }

    /// <summary>
    /// out T makes the factory covariant for reference types. An IFactory&lt;string&gt; can be
    /// passed where an IFactory&lt;object&gt; is expected, since Create only hands T out.
    /// </summary>
    public interface IFactory<out T> { T Create(); }

    /// <summary>
    /// Read-only pair: GopLength as an int and the resolution as a CameraResolution, with no
    /// setters on the interface.
    /// </summary>
    public interface IGopInfo {
        int GopLength { get; }

        CameraResolution Resolution { get; }
    }

    /// <summary>
    /// Both directories come back as strings, and the interface does not say whether they end with
    /// a separator.
    /// </summary>
    public interface IInstallationDirectories {
        string GetConfigurationDirectory();
        string GetInstallationDirectory();
    }

    /// <summary>
    /// Each level offers a check and two overloads. The first argument is the method name, and the
    /// three-argument form adds a name before the message. The Is*Enabled checks let a caller skip
    /// composing a message for a level that is off.
    /// </summary>
    public interface ILogger {
        bool IsDebugEnabled();
        void Debug(string method, string message);
        void Debug(string method, string name, string message);
        bool IsInfoEnabled();
        void Info(string method, string message);
        void Info(string method, string name, string message);
        bool IsWarnEnabled();
        void Warn(string method, string message);
        void Warn(string method, string name, string message);
        bool IsErrorEnabled();
        void Error(string method, string message);
        void Error(string method, string name, string message);
    }

    /// <summary>
    /// The same four levels as ILogger without method or name arguments, so any context has to be
    /// folded into the message text.
    /// </summary>
    public interface INativeLogger {
        bool IsDebugEnabled();
        void Debug(string message);
        bool IsInfoEnabled();
        void Info(string message);
        bool IsWarnEnabled();
        void Warn(string message);
        bool IsErrorEnabled();
        void Error(string message);
    }

    /// <summary>
    /// Only InstallationID and EntityID can be set through the interface. RecordingID,
    /// IsAlarmRecording, Start and Stop are read-only.
    /// </summary>
    public interface IRecording
    {
        Guid InstallationID { get; set; }

        long EntityID { get; set; }

        long RecordingID { get; }

        bool IsAlarmRecording { get; }

        DateTime Start { get; }

        DateTime Stop { get; }
    }

    /// <summary>
    /// ObjectID and DebugName are settable. TimerEvent receives a ulong counter, which cannot be
    /// negative.
    /// </summary>
    public interface IRemoteTimer {
        int ObjectID { get; set; }
        void TimerEvent(ulong icounter);
        string DebugName { get; set; }
    }

    /// <summary>
    /// in U and out T make the repository contravariant in the key and covariant in the result for
    /// reference types. An IRepository&lt;object, string&gt; can serve as an IRepository&lt;string,
    /// object&gt;.
    /// </summary>
    public interface IRepository<in U, out T> {
        T Get(U id);

        IEnumerable<T> GetAll();
    }

    public enum ISearchUserFeedbackResult : int {
        EVENT_FOUND = 0, // 0x00000000
        SEARCH_EARLIER = 1, // 0x00000001
        SEARCH_LATER = 2, // 0x00000002
        SEARCH_EXIT = 3, // 0x00000003
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        EventFound = EVENT_FOUND,
        SearchBackwards = 4,
        SearchForwards = 5,
    }

    /// <summary>
    /// Takes a TimeSpan, so the waiting that callers do can be swapped for another implementation.
    /// </summary>
    public interface ISleep { void Sleep(TimeSpan timeout); }

    /// <summary>
    /// Two start and stop pairs: Play, BeginPlay and StopPlay, and PlayNoWav and StopNoWav. Only
    /// the Begin and NoWav forms take the loopSound flag.
    /// </summary>
    public interface ISoundPlaybackFacade {
        void Play(string filename);
        void BeginPlay(string filename, bool loopSound);
        void StopPlay();
        void PlayNoWav(string filename, bool loopSound);
        void StopNoWav();
    }

    /// <summary>
    /// The overloads are shaped like Task.Run plus ContinueWith. TaskContinuationOptions decides
    /// when the continuation runs, for example OnlyOnFaulted or NotOnCanceled.
    /// </summary>
    public interface ITaskService {
        System.Threading.Tasks.Task Run(Action action);

        System.Threading.Tasks.Task Run(
            Action action,
            Action<System.Threading.Tasks.Task> continuationAction,
            System.Threading.Tasks.TaskContinuationOptions continuationOptions
        );

        /// <summary>
        /// The continuation receives Task&lt;T&gt;, so it can read Result or Exception from the
        /// function's outcome.
        /// </summary>
        System.Threading.Tasks.Task Run<T>(
            Func<T> function,
            Action<System.Threading.Tasks.Task<T>> continuationAction,
            System.Threading.Tasks.TaskContinuationOptions continuationOptions
        );
    }

    /// <summary>
    /// Implementers must supply both CompareTo(ITimeInfo) and the non-generic CompareTo(object).
    /// Generic sorts use the first and non-generic collections use the second. TimeAsLong exposes
    /// the underlying number.
    /// </summary>
    public interface ITimeInfo : IComparable<ITimeInfo>, IComparable {
        long TimeAsLong { get; }
    }

    /// <summary>
    /// Gives callers a replaceable clock in place of reading DateTime.Now directly.
    /// </summary>
    public interface ITimeService {
        DateTime Now { get; }
    }

    /// <summary>
    /// Callback is a plain property, not an event. Assigning it replaces any earlier action instead
    /// of adding one.
    /// </summary>
    public interface ITimer {
        Action Callback { get; set; }

        bool IsRunning { get; }

        void Start(TimeSpan interval);

        void Stop();
    }

    /// <summary>
    /// Returns two ints as Item1 and Item2 of a Tuple, computed from startTime, and fixes no unit
    /// for them.
    /// </summary>
    public interface ITimerIntervalCalculator {
        Tuple<int, int> GetDueTimeAndPeriod(DateTime startTime);
    }

    /// <summary>
    /// Elapsed is an event, so several handlers can subscribe with +=. Dispose comes from
    /// IDisposable alongside Start and Stop.
    /// </summary>
    public interface ITimerService : IDisposable {
        event Action Elapsed;

        void Start();

        void Stop();
    }

    /// <summary>
    /// The first block has no explicit values, so None is 0 through Audio_Only at 10 in declaration
    /// order. Inserting a member above Audio_Only renumbers everything after it. Aliases follow
    /// along, but stored numbers would then name other overlays.
    /// </summary>
    public enum ImageOverlay : int {
        None,
        NoImageAvailable,
        Service,
        AccesDenied,
        Error_Audio,
        Error_Client,
        Error_Server,
        Error_Unknown,
        Error_Video,
        Error_Network,
        Audio_Only,
        // Names that callers use beside the ones above. Another spelling, or another word for an overlay that the overlay
        // image switch shows with that member's picture (Error_Client.png for ClientError, and so on; no permission as access
        // denied; the archive tile's no-image overlay, NotAvailable, as no image), points at that member; the others take
        // values that no member had.
        AccessDenied = AccesDenied,
        /// <summary>
        /// 11 is left unassigned. The new values here are 12, 14, 16, 19, 22 and 27, because the
        /// alias lines between them take no number.
        /// </summary>
        ArchiveError = 12,
        AudioOnly = Audio_Only,
        ClientError = Error_Client,
        ConnectionLost = 14,
        EdgeStorageError = 15,
        Error = 16,
        NetworkError = Error_Network,
        NoAudio = Error_Audio,
        /// <summary>
        /// 19, distinct from None (0). A check for None does not match a value read as
        /// NoErrorOccured.
        /// </summary>
        NoErrorOccured = 19,
        NoImage = NoImageAvailable,
        NoPermission = AccesDenied,
        NoSignal = 22,
        NotAvailable = NoImageAvailable,
        ServerError = Error_Server,
        UnknownError = Error_Unknown,
        VideoError = Error_Video,
        VideoNotValid = 27,
    }

    /// <summary>
    /// The XmlEnum attributes make XmlSerializer write the first three members as the digits 0, 1
    /// and 2. The further names carry no such attribute.
    /// </summary>
    public enum InputOutputCapabilities : int {
        [XmlEnum("0")] Input = 0, // 0x00000000
        [XmlEnum("1")] Output = 1, // 0x00000001
        [XmlEnum("2")] Both = 2, // 0x00000002
        // Names that callers use beside the ones above. The multi-server page counts a device definition's inputs and outputs
        // as UIInput and UIOutput, which are its Input and Output entries (the ones the add-hardware helper makes digital
        // inputs and outputs for); the others take values that no member had.
        DigitalInput = 3,
        DigitalOutput = 4,
        UIInput = Input,
        UIOutput = Output,
    }

    /// <summary>
    /// Values 0 to 5 have the same names and numbers as in JoystickButtonActionType; from 6 on they
    /// differ. Casting Archive (7) to JoystickButtonActionType yields PTZ0LuxOn (7), and PTZAction
    /// (6) becomes PTZHome.
    /// </summary>
    public enum JoystickButtonActionCategory : int {
        NoAction = 0, // 0x00000000
        ShowCamera = 1, // 0x00000001
        ShowLayer = 2, // 0x00000002
        ShowMap = 3, // 0x00000003
        ShowWebsite = 4, // 0x00000004
        SolneDorButton = 5, // 0x00000005
        PTZAction = 6, // 0x00000006
        Archive = 7, // 0x00000007
        MouseEmulation = 8, // 0x00000008
        ChangeMode = 9, // 0x00000009
        GridObject = 10, // 0x0000000A
        Audio = 11, // 0x0000000B
        // Names that callers use beside the ones above. SolneDorAction, which the button list reads as the SolneDorButtonAction
        // whose category is SolneDorButton, points at that member; the others take values that no member had.
        BackgroundAction = 12,
        CameraAction = 13,
        EventAction = 14,
        General = 15,
        JogWheel = 16,
        Joystick = 17,
        JoystickAction = 18,
        PTZ = 19,
        PtzAction = PTZAction,
        ScreenLayers = 20,
        ScreenMgmt = 21,
        /// <summary>
        /// Shares 5 with SolneDorButton. The number 22 is left unassigned between ScreenMgmt (21)
        /// and SystemDesk (23).
        /// </summary>
        SolneDorAction = SolneDorButton,
        SystemDesk = 23,
        UserInterfaceControlCommand = 24,
        ViewPreset = 25,
        Zoom = 26,
    }

    /// <summary>
    /// NoAction is 0 and the default. The new values are spread from 43 to 69, and most further
    /// names point at the PTZ, mouse emulation, grid object and show actions above.
    /// </summary>
    public enum JoystickButtonActionType : int {
        NoAction = 0, // 0x00000000
        ShowCamera = 1, // 0x00000001
        ShowLayer = 2, // 0x00000002
        ShowMap = 3, // 0x00000003
        ShowWebsite = 4, // 0x00000004
        SolneDorButton = 5, // 0x00000005
        PTZHome = 6, // 0x00000006
        PTZ0LuxOn = 7, // 0x00000007
        PTZ0LuxOff = 8, // 0x00000008
        PTZFocusPlus = 9, // 0x00000009
        PTZFocusMinus = 10, // 0x0000000A
        PTZAutoFocusOn = 11, // 0x0000000B
        PTZIrisPlus = 12, // 0x0000000C
        PTZIrisMinus = 13, // 0x0000000D
        PTZAutoIrisOn = 14, // 0x0000000E
        PTZPreset = 15, // 0x0000000F
        PTZContinousZoomPlus = 16, // 0x00000010
        PTZContinousZoomMinus = 17, // 0x00000011
        ArchiveTimelineUpdate = 18, // 0x00000012
        ArchiveTimelineZoomIn = 19, // 0x00000013
        ArchiveTimelineZoomOut = 20, // 0x00000014
        ArchivePlayBackwards = 21, // 0x00000015
        ArchivePlayForwards = 22, // 0x00000016
        ArchiveAlarmForwards = 23, // 0x00000017
        ArchiveSingleStepBackwards = 24, // 0x00000018
        ArchiveSingleStepForwards = 25, // 0x00000019
        ArchivePause = 26, // 0x0000001A
        ArchiveSynchronizedToggle = 27, // 0x0000001B
        ArchiveSpeedSetRealtime = 28, // 0x0000001C
        ArchiveJumpGapsToggle = 29, // 0x0000001D
        MouseEmulation = 30, // 0x0000001E
        MouseEmulationClickLeft = 31, // 0x0000001F
        MouseEmulationClickRight = 32, // 0x00000020
        ModeLive = 33, // 0x00000021
        ModeArchive = 34, // 0x00000022
        ModeReport = 35, // 0x00000023
        ModeConfiguration = 36, // 0x00000024
        GridObjectSelect = 37, // 0x00000025
        GridObjectShowInFocusTile = 38, // 0x00000026
        GridObjectSelectForm = 39, // 0x00000027
        TalkToCamera = 40, // 0x00000028
        // Names that callers use beside the ones above. The name that a handler tests for a configured action points at the
        // action's member: the PTZ manager's Home, zoom, zero lux, focus, iris and PreSet (read as the PreSetAction, whose
        // type is PTZPreset) at the PTZ actions, the mouse emulator's buttons at the mouse emulation actions, the button
        // list's PreSetSelect and grid object indexes at the actions it reads them from, the grid layer's focus tile action,
        // the main window's show-entity actions and its SolneDor button (read as the SolneDorButtonAction), and the main
        // window's microphone, switched on while the button is held, at TalkToCamera. The others take values that no member
        // had.
        AutoFocus = PTZAutoFocusOn,
        AutoIris = PTZAutoIrisOn,
        ContinuousMouseMove = 43,
        EnableMouseEmulation = MouseEmulation,
        FocusMinus = PTZFocusMinus,
        FocusPlus = PTZFocusPlus,
        GridobjectSelect = GridObjectSelect,
        GridobjectSelectform = GridObjectSelectForm,
        GridObjectSelectFormIndex = GridObjectSelectForm,
        GridObjectSelectIndex = GridObjectSelect,
        GridobjectToFocustile = GridObjectShowInFocusTile,
        Home = PTZHome,
        INVOKE_SOLNEDOR_BUTTON_ACTION = SolneDorButton,
        IrisMinus = PTZIrisMinus,
        IrisPlus = PTZIrisPlus,
        JogWheelLeft = 54,
        JogWheelRight = 55,
        MouseEmulationLeftButton = 56,
        MouseEmulationRightButton = 57,
        MouseEmulationStart = 58,
        MouseLeftButton = MouseEmulationClickLeft,
        MouseRightButton = MouseEmulationClickRight,
        /// <summary>
        /// 61, separate from NoAction (0). A test for NoAction does not match a value read as None.
        /// </summary>
        None = 61,
        PreSet = PTZPreset,
        /// <summary>
        /// PreSet and PreSetSelect both resolve to PTZPreset's 15. GridObjectSelectIndex and
        /// GridObjectSelectFormIndex likewise reuse 37 and 39.
        /// </summary>
        PreSetSelect = PTZPreset,
        PressMouseLeft = 64,
        PressMouseRight = 65,
        SET_MICROPHONE_ENABLED = TalkToCamera,
        SET_WINDOW_IN_FOREGROUND = 67,
        SHOW_SPECIFIC_CAMERA = ShowCamera,
        SHOW_SPECIFIC_FORM = 69,
        SHOW_SPECIFIC_LAYER = ShowLayer,
        SHOW_SPECIFIC_MAP = ShowMap,
        ZeroLuxOff = PTZ0LuxOff,
        ZeroLuxOn = PTZ0LuxOn,
        ZoomIn = PTZContinousZoomPlus,
        ZoomOut = PTZContinousZoomMinus,
    }

    /// <summary>
    /// Four modes numbered 0 to 3. BY_LICENSE_PLATE_TEXT is 0 and so the default.
    /// </summary>
    public enum LprFilterMode : int {
        BY_LICENSE_PLATE_TEXT = 0, // 0x00000000
        BY_GROUP = 1, // 0x00000001
        BY_LANE = 2, // 0x00000002
        BY_COUNTRY_CODE = 3 // 0x00000003
    }

    /// <summary>
    /// INSERT is 0, so an unset operation value reads as INSERT.
    /// </summary>
    public enum LprMasterDataOperation : int {
        INSERT = 0, // 0x00000000
        UPDATE = 1 // 0x00000001
    }

    /// <summary>
    /// default(MPEGProfiles) is Baseline (0), not Default (6). Code that wants Default must assign
    /// it.
    /// </summary>
    public enum MPEGProfiles : int {
        Baseline = 0, // 0x00000000
        Main = 1, // 0x00000001
        Extended = 2, // 0x00000002
        High = 3, // 0x00000003
        SP = 4, // 0x00000004
        ASP = 5, // 0x00000005
        Default = 6, // 0x00000006
        Undefined = 7 // 0x00000007
    }

    /// <summary>
    /// Single-bit flags: Static 64, MovingObjects 128, OfficeMode 256, so Static | OfficeMode is
    /// 320. The new bits 1 to 32, 8192 and 32768 do not overlap them. HasFlag(None) is true for
    /// every value because None is 0.
    /// </summary>
    [Flags, Serializable]
    public enum PrivacyMaskMode : int {
        Static = 64, // 0x00000040
        MovingObjects = 128, // 0x00000080
        OfficeMode = 256, // 0x00000100
        // Names that callers use beside the ones above. The mask's static, moving-objects and office bits under the names of
        // the multi-camera privacy page (stationary, scrambling "trance", office) and of the image processor (masking static,
        // masking objects) point at those members, which the player's privacy also reads; the others take values that no
        // member had.
        BlackenStaticObjects = 1,
        ContinousMotion = 2,
        FILL = 4,
        ImageAreaFilled = 8,
        JumpInMotion = 16,
        movement = 32,
        /// <summary>
        /// The zero member, so default(PrivacyMaskMode) is None. Combining it with | changes
        /// nothing.
        /// </summary>
        None = 0,
        PRIVACY_OFFICE = OfficeMode,
        PRIVACY_STATIONARY = Static,
        PRIVACY_TRANCE = MovingObjects,
        PRIVACYMODEMASKINGOBJECTS = MovingObjects,
        PRIVACYMODEMASKINGPTZAREAS = 8192,
        PRIVACYMODEMASKINGSTATIC = Static,
        ScrambleMovingObjects = 32768,
    }

    /// <summary>
    /// The value 7 is not assigned.
    /// </summary>
    public enum Product : int {
        Unknown = 0, // 0x00000000
        Client = 1, // 0x00000001
        SDK = 2, // 0x00000002
        SAG = 3, // 0x00000003
        VA = 4, // 0x00000004
        Analytics = 5, // 0x00000005
        AdministrationTool = 6, // 0x00000006
        BVIServer = 8, // 0x00000008
        BVIClient = 9, // 0x00000009
        OcularisServer = 10, // 0x0000000A
        OcularisClient = 11, // 0x0000000B
        QVMS_API = 12,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Advanced = 13,
        /// <summary>
        /// The new values run from 13 up to 38 without gaps. Unknown stays 0 and the default.
        /// </summary>
        Axis = 14,
        BrowserClient = 15,
        CAM = 16,
        Desktop = 17,
        Exporter = 18,
        Go = 19,
        Lanratra = 20,
        Lanratra360Ultra = 21,
        LanratraAvianova = 22,
        Mobile = 23,
        MobileMonitoringClient = 24,
        OcularisMediaServer = 25,
        OcularisPlayerService = 26,
        PTZIP = 27,
        Server = 28,
        SolneDor3Cayuga = 29,
        SOLNEDOR_CLIENT = 30,
        SolneDorBetriebsleitstelle = 31,
        SolneDorSmartClient = 32,
        SolneDorVideoAnalytic = 33,
        Sylara = 34,
        VideoWeb = 35,
        Viewer = 36,
        VmsCardatas = 37,
        VmsClient = 38,
    }

    /// <summary>
    /// None is -1 but Alarm is 0, so default(RecordingState) or a zero-initialized field reads as
    /// Alarm, not None. Code that means no state must assign None.
    /// </summary>
    public enum RecordingState : int {
        None = -1, // 0xFFFFFFFF
        Alarm = 0, // 0x00000000
        Normal = 1, // 0x00000001
        /// <summary>
        /// 255. The new values start right above it at 256 and run to 265.
        /// </summary>
        PreAlarm = 255, // 0x000000FF
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Active = 256,
        Error = 257,
        Inactive = 258,
        NO_INFO = 259,
        NoRecordingError = 260,
        Overriden = 261,
        Unknown = 262,
        VIDEO_AUDIO_OFF_STATE = 263,
        VIDEO_AUDIO_ON_STATE = 264,
        VIDEO_ON_AUDIO_OFF_STATE = 265,
    }

    /// <summary>
    /// HighQuality is 0 and the default. The four new modes take 2 to 5.
    /// </summary>
    [Serializable]
    public enum RenderModeType : int {
        HighQuality = 0, // 0x00000000
        HighSpeed = 1, // 0x00000001
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Auto = 2,
        Fluid = 3,
        HardwareControl = 4,
        WebControl = 5,
    }

    /// <summary>
    /// Unknown is 0 and the default. RightType also declares a member called ReportMode, which is
    /// unrelated to this type.
    /// </summary>
    public enum ReportMode : int {
        Unknown = 0, // 0x00000000
        ALARMQUERY = 1, // 0x00000001
        CAMUSAGEQUERY = 2, // 0x00000002
        SYSTEMQUERY = 3, // 0x00000003
        USERQUERY = 4 // 0x00000004
    }

    /// <summary>
    /// Auto is 0, so an unset mode reads as Auto.
    /// </summary>
    public enum ResizingMode : int {
        Auto = 0, // 0x00000000
        Hidden = 1, // 0x00000001
        Disabled = 2, // 0x00000002
        Visible = 3 // 0x00000003
    }

    /// <summary>
    /// Backed by long. Each XmlEnum text in the first block is the member's own number written out,
    /// so the XML carries the number whether or not the name is known. 4 is unassigned.
    /// </summary>
    public enum RightType : long {
        [XmlEnum("-1")] Unknown = -1L,
        [XmlEnum("1")] CameraRecorded = 1L,
        [XmlEnum("2")] CameraLive = 2L,
        [XmlEnum("3")] CameraPTZ = 3L,
        [XmlEnum("5")] IntrusionDetection = 5L,
        [XmlEnum("6")] MapUse = 6L,
        [XmlEnum("7")] ButtonUse = 7L,
        [XmlEnum("8")] CameraPreset = 8L,
        [XmlEnum("9")] CameraExportSolneDor = 9L,
        [XmlEnum("10")] ReportMode = 10L,
        [XmlEnum("11")] LayerUse = 11L,
        [XmlEnum("12")] CameraPTZPriority = 12L,
        [XmlEnum("13")] VerticalSolutions = 13L,
        [XmlEnum("14")] MpegAudio = 14L,
        [XmlEnum("15")] PrivacyZones = 15L,
        [XmlEnum("16")] LPGroupUse = 16L,
        [XmlEnum("17")] LPGroupChange = 17L,
        [XmlEnum("18")] ReferenceImageCreate = 18L,
        [XmlEnum("19")] CameraExportAVI = 19L,
        [XmlEnum("20")] CameraWriteProtection = 20L,
        [XmlEnum("21")] CameraRecordedDelete = 21L,
        [XmlEnum("22")] CameraPresetCreate = 22L,
        [XmlEnum("23")] CountingDataInterpretation = 23L,
        [XmlEnum("24")] ReportModeTemplates = 24L,
        [XmlEnum("25")] EventInterface = 25L,
        [XmlEnum("26")] Sharing = 26L,
        [XmlEnum("27")] NorneLia = 27L,
        [XmlEnum("28")] Restricting = 28L,
        [XmlEnum("29")] CameraExportSolneDorToClient = 29L,
        [XmlEnum("30")] Supervisor = 30L,
        [XmlEnum("100")] VideoCreate = 100L,
        [XmlEnum("101")] VideoConfigure = 101L,
        [XmlEnum("102")] VideoSeeConfiguration = 102L,
        [XmlEnum("110")] TimePatternCreate = 110L,
        [XmlEnum("111")] TimePatternConfigure = 111L,
        [XmlEnum("112")] TimePatternSeeConfiguration = 112L,
        [XmlEnum("120")] MapCreate = 120L,
        [XmlEnum("121")] MapConfigure = 121L,
        [XmlEnum("122")] MapSeeConfiguration = 122L,
        [XmlEnum("130")] VideowallCreate = 130L,
        [XmlEnum("131")] VideowallConfigure = 131L,
        [XmlEnum("132")] VideowallSeeConfiguration = 132L,
        [XmlEnum("140")] LayerCreate = 140L,
        [XmlEnum("141")] LayerConfigure = 141L,
        [XmlEnum("142")] LayerSeeConfiguration = 142L,
        [XmlEnum("150")] WebsiteCreate = 150L,
        [XmlEnum("151")] WebsiteConfigure = 151L,
        [XmlEnum("152")] WebsiteSeeConfiguration = 152L,
        [XmlEnum("160")] OtherHardwareCreate = 160L,
        [XmlEnum("161")] OtherHardwareConfigure = 161L,
        [XmlEnum("162")] OtherHardwareSeeConfiguration = 162L,
        [XmlEnum("170")] LPRCreate = 170L,
        [XmlEnum("171")] LPRConfigure = 171L,
        [XmlEnum("172")] LPRSeeConfiguration = 172L,
        [XmlEnum("180")] ButtonCreate = 180L,
        [XmlEnum("181")] ButtonConfigure = 181L,
        [XmlEnum("182")] ButtonSeeConfiguration = 182L,
        [XmlEnum("190")] AlarmCreate = 190L,
        [XmlEnum("191")] AlarmConfigure = 191L,
        [XmlEnum("192")] AlarmSeeConfiguration = 192L,
        [XmlEnum("200")] PatrolCreate = 200L,
        [XmlEnum("201")] PatrolConfigure = 201L,
        [XmlEnum("202")] PatrolSeeConfiguration = 202L,
        [XmlEnum("210")] SequenceCreate = 210L,
        [XmlEnum("211")] SequenceConfigure = 211L,
        [XmlEnum("212")] SequenceSeeConfiguration = 212L,
        /// <summary>
        /// SequenceRead and SequenceWrite repeat 212 and 211 without XmlEnum attributes.
        /// </summary>
        SequenceRead = SequenceSeeConfiguration,
        SequenceWrite = SequenceConfigure,
        [XmlEnum("310")] UserCreate = 310L,
        [XmlEnum("311")] UserConfigure = 311L,
        [XmlEnum("312")] UserSeeConfiguration = 312L,
        [XmlEnum("340")] SystemCreate = 340L,
        [XmlEnum("341")] SystemConfigure = 341L,
        [XmlEnum("342")] SystemSeeConfiguration = 342L,
        [XmlEnum("350")] ServerCreate = 350L,
        [XmlEnum("351")] ServerConfigure = 351L,
        [XmlEnum("352")] ServerSeeConfiguration = 352L,
        [XmlEnum("360")] EventInterfaceCreate = 360L,
        [XmlEnum("361")] EventInterfaceConfigure = 361L,
        [XmlEnum("362")] EventInterfaceSeeConfiguration = 362L,
        [XmlEnum("363")] AccessControlUseDataEditor = 363L,
        [XmlEnum("364")] UseEventInterfaceCommands = 364L,
        [XmlEnum("370")] CompanyCalendarCreate = 370L,
        [XmlEnum("371")] CompanyCalendarConfigure = 371L,
        [XmlEnum("372")] CompanyCalendarSeeConfiguration = 372L,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        AC_CONFIG_MASTER_DATA = 373,
        /// <summary>
        /// The new rights count upward one per new name from 373, directly after
        /// CompanyCalendarSeeConfiguration (372), up to 1061. The tree names further down add 1062
        /// to 1064.
        /// </summary>
        ACCESS_CONTROL_CONFIG_ACCESS = 374,
        ACCESS_CONTROL_CONFIG_CHANGE = 375,
        ACCESS_CONTROL_CONFIG_VIEW = 376,
        ACCESS_CONTROL_USE_DATA_EDITOR = AccessControlUseDataEditor,
        ACCESS_ENTITY = 377,
        AccessConfigurationTree = 378,
        AccessControl = 379,
        AccessControlConfiguration = 380,
        ACCESSCONTROLCONFIGURCREATE = 381,
        ACCESSCONTROLCONFIGURDRAGDROP = 382,
        AccessControlDataEdit = 383,
        AccessControlTriggerCommands = 384,
        AccessControlZone = 385,
        AccessControlZoneView = 386,
        AccessControlZoneWrite = 387,
        AccessCrossSwitch = 388,
        AccessForwardTree = 389,
        ACCOUNT_TimeRangeRead = 390,
        ACT_VIEW = 391,
        ACTIONS_CONFIGURCREATE = 392,
        ACTIONS_CONFIGURDRAGDROP = 393,
        AddAudioServer = 394,
        AddAudioSource = 395,
        AddCustomMedia = 396,
        AddGridLayer = 397,
        Admin = 398,
        AlarmDelete = 399,
        AlarmModify = 400,
        ALARMSCONFIGURCREATE = 401,
        ALARMSCONFIGURDRAGDROP = 402,
        AlarmView = 403,
        AlarmWatchDog_WatchDogAccessControl_BasicSettings = 404,
        AlarmWatchDog_WatchDogAccessControl_Permissions = 405,
        AlarmWatchDog_WatchDogAccessControl_Presets = 406,
        AllRights = 407,
        AppearanceSettings_AccessLogin = 408,
        AppMenuCalendarConfigurationView = 409,
        AppMenuPTZConfigurationView = 410,
        AppMenuTimeRangeConfigurationView = 411,
        AppMenuVideowallScreenConfigurationView = 412,
        ARCHIVE = 413,
        Archive = ARCHIVE,
        ArchiveAccess = 414,
        Audio = 415,
        AUTO_TRACKER_CONFIG_CREATE = 416,
        AUTO_TRACKER_CONFIG_DELETE = 417,
        AUTO_TRACKER_CONFIG_VIEW = 418,
        BookmarkCreateDelete = 419,
        BookmarkEdit = 420,
        BookmarkView = 421,
        BranchCategoriesCreateDelete = 422,
        BranchCategoriesEdit = 423,
        BranchCategoriesView = 424,
        BranchCreate = 425,
        BranchCreateDelete = 426,
        BranchEdit = 427,
        BranchGroupCreateDelete = 428,
        BranchGroupEdit = 429,
        BranchGroupView = 430,
        BranchView = 431,
        Browse = 432,
        BUTTON = 433,
        ButtonInCalendarConfigurationView = 434,
        ButtonInPTZConfigurationView = 435,
        ButtonInTimeRangeConfigurationView = 436,
        ButtonInVideowallScreenConfigurationView = 437,
        ButtonOperate = 438,
        Buttons = BUTTON,
        ButtonsAdmin = 439,
        ButtonsExpert = 440,
        CAMERA_MPEGAUDIO = 441,
        CAMERA_PRESET = CameraPreset,
        CAMERA_PRESET_CREATE = CameraPresetCreate,
        CAMERA_PTZ = CameraPTZ,
        CAMERA_PTZ_PRIORITY = CameraPTZPriority,
        CAMERA_VIDEO_EXPORT = 442,
        CAMERA_WRITE_PROTECTION = CameraWriteProtection,
        CameraCreate = 443,
        CameraEdit = 444,
        CAMERALIVE = CameraLive,
        CameraPresetControl = 445,
        CameraPtzControl = 446,
        CAMERARECORDED = CameraRecorded,
        CAMERARECORDED_DELETE = CameraRecordedDelete,
        CameraSeePrivacyMask = 447,
        CameraView = 448,
        CamInternalRightExportDuringAlarm = 449,
        CamInternalRightView = 450,
        CarParkMaster_Reserve_Use = 451,
        CCShowConfigConnect = 452,
        CCShowQuickConfigConnect = 453,
        Change = 454,
        CodingCreateDelete = 455,
        CodingEdit = 456,
        CodingView = 457,
        ColorSettings_Read = 458,
        Config = 459,
        CONFIG_Hardware_TDSI_CreateDeleteTrigger = 460,
        CONFIG_Hardware_TDSI_Device = 461,
        CONFIG_Hardware_TDSI_SetTrigger = 462,
        CONFIG_System_AlertManagerSettings_ErrorAvoidance = 463,
        CONFIG_System_AlertManagerSettings_IntegrateUserFolder = 464,
        CONFIG_System_AlertManagerSettings_SndMemAndPersAlertAlarm = 465,
        ConfigDelete = 466,
        ConfigRead = 467,
        Configuration = 468,
        CONFIGURATION_ADMIN_RIGHT_ACTION_ENTITY = 469,
        CONFIGURATION_ADMIN_RIGHT_ALARM_ENTITY = 470,
        CONFIGURATION_ADMIN_RIGHT_BRANCH_ENTITY = 471,
        CONFIGURATION_ADMIN_RIGHT_CAMERA_PRESETS = 472,
        CONFIGURATION_ADMIN_RIGHT_DEVICE_ENTITY = 473,
        CONFIGURATION_ADMIN_RIGHT_EVENT_ENTITY = 474,
        CONFIGURATION_ADMIN_RIGHT_EXTENSION_VIDEOWALL_MATRIX = 475,
        CONFIGURATION_ADMIN_RIGHT_GROUP_ENTITY = 476,
        CONFIGURATION_ADMIN_RIGHT_INDICES_QUERY = 477,
        CONFIGURATION_ADMIN_RIGHT_LAYOUT_ENTITY = 478,
        CONFIGURATION_ADMIN_RIGHT_MAP_ENTITY = 479,
        CONFIGURATION_ADMIN_RIGHT_PROFILE_ENTITY = 480,
        CONFIGURATION_ADMIN_RIGHT_SCHEDULE_ENTITY = 481,
        CONFIGURATION_ADMIN_RIGHT_SERVER_ENTITY = 482,
        CONFIGURATION_ADMIN_RIGHT_TCE = 483,
        CONFIGURATION_ADMIN_RIGHT_USER_ENTITY = 484,
        ConfigurationDeviceManagementImageDataExport = 485,
        ConfigurationDeviceManagementServerGeneral = 486,
        ConfigurationDeviceManagementServerOptions = 487,
        ConfigurationGroupCreate = 488,
        ConfigurationGroupEdit = 489,
        ConfigurationGroupView = 490,
        ConfigurationVideoServer = 491,
        ConfigurationVideoServerAdvanced = 492,
        ConfigurationVideoServerEventControl = 493,
        Configure = 494,
        ConfigureCameras = 495,
        ConfigWrite = 496,
        Control = 497,
        ControlPTZ = 498,
        CoreService_ServerAccessControl_BasicSettings = 499,
        CoreService_ServerAccessControl_Permissions = 500,
        CoreService_ServerAccessControl_Presets = 501,
        COUNTINGDATA_INTERPRETATION = CountingDataInterpretation,
        Create = 502,
        CREATE_ADMIN_RIGHT_ACTION_ENTITY = 503,
        CREATE_ADMIN_RIGHT_ALARM_ENTITY = 504,
        CREATE_ADMIN_RIGHT_BRANCH_ENTITY = 505,
        CREATE_ADMIN_RIGHT_CAMERA_PRESETS = 506,
        CREATE_ADMIN_RIGHT_DEVICE_ENTITY = 507,
        CREATE_ADMIN_RIGHT_EVENT_ENTITY = 508,
        CREATE_ADMIN_RIGHT_EXTENSION_VIDEOWALL_MATRIX = 509,
        CREATE_ADMIN_RIGHT_GROUP_ENTITY = 510,
        CREATE_ADMIN_RIGHT_INDICES_QUERY = 511,
        CREATE_ADMIN_RIGHT_LAYOUT_ENTITY = 512,
        CREATE_ADMIN_RIGHT_MAP_ENTITY = 513,
        CREATE_ADMIN_RIGHT_PROFILE_ENTITY = 514,
        CREATE_ADMIN_RIGHT_SCHEDULE_ENTITY = 515,
        CREATE_ADMIN_RIGHT_SERVER_ENTITY = 516,
        CREATE_ADMIN_RIGHT_TCE = 517,
        CREATE_ADMIN_RIGHT_USER_ENTITY = 518,
        CreateAlarm = 519,
        CreateAnalyticsServer3DDevice = 520,
        CreateAnalyticsServerModule = 521,
        CreateButton = 522,
        CreateCalendar = 523,
        CreateCamera = 524,
        CreateEventInterface = 525,
        CreateGenericController = 526,
        CreateLayer = 527,
        CreateLPRGroup = 528,
        CreateMap = 529,
        CreatePatrol = 530,
        CreateSequence = 531,
        CreateServer = 532,
        CreateSystem = 533,
        CreateTimeClass = 534,
        CreateTimeRange = 535,
        CreateUser = 536,
        CreateVideoWall = 537,
        CreateWebPage = 538,
        CS_CHG_TRANSCODING_ENGINE_CONFIG = 539,
        CS_INTERCOM_ICX_CHG_CONFIG = 540,
        CS_INTERCOM_ICX_VIEW_CONFIG = 541,
        CS_INTERCOM_ICX_VIEW_RUNTIME = 542,
        CS_VIEW_TRANSCODING_ENGINE_CONFIG = 543,
        CS_VIEW_TRANSCODING_ENGINE_RUNTIME = 544,
        DaemonCreateDelete = 545,
        DaemonEdit = 546,
        DaemonView = 547,
        Definition = 548,
        Delete = 549,
        DeleteAccessControlConfig = 550,
        DeleteAnalyticsServer3DDevice = 551,
        DeleteAnalyticsServerModule = 552,
        DeleteATSConfig = 553,
        DeleteAudioServer = 554,
        DeleteAudioSource = 555,
        DeleteButtonConfiguration = 556,
        DeleteGridLayer = 557,
        DeleteLiveviewConfiguration = 558,
        DeleteLPRGlobalSettingsConfiguration = 559,
        DeleteLPRGroupConfiguration = 560,
        DeleteSystemConfiguration = 561,
        DeviceConfigurationCreate = 562,
        DeviceConfigurationEdit = 563,
        DeviceConfigurationView = 564,
        DeviceCreate = 565,
        DeviceCreateDelete = 566,
        DeviceDiscoveryCreate = 567,
        DeviceDiscoveryEdit = 568,
        DeviceDiscoveryView = 569,
        DeviceEdit = 570,
        DeviceLive = 571,
        DeviceView = 572,
        DisplayConfigurationRights = 573,
        DisplayPrivacyZones = 574,
        DoCounting = 575,
        DomainUserCreateDelete = 576,
        DomainUserEdit = 577,
        DomainUserView = 578,
        Edit = 579,
        EditAlarm = 580,
        EditAudioServer = 581,
        EditButton = 582,
        EditCamera = 583,
        EditEventInterface = 584,
        EditGenericController = 585,
        EditLayer = 586,
        EditLPRGroup = 587,
        EditLPRModule = 588,
        EditMap = 589,
        EditPatrol = 590,
        EditRight = 591,
        EditSequence = 592,
        EditServer = 593,
        EditSystem = 594,
        EditSystemConfiguration = 595,
        EditTimeRange = 596,
        EditUser = 597,
        EditVideoWall = 598,
        EditVideowallMaps = 599,
        EditWebPage = 600,
        EMailSmtpDelete = 601,
        EMailSmtpRead = 602,
        EMailSmtpWrite = 603,
        EntityNumberCreateView = 604,
        EntityNumberDeleteView = 605,
        EntityNumberEditView = 606,
        EntityVisible = 607,
        EVENT_INTERFACE = EventInterface,
        EVENT_INTERFACE_COMMANDS = 608,
        EventInterfaceDeviceRead = 609,
        EventInterfaceDeviceReadWrite = 610,
        EventInterfaceDeviceWrite = 611,
        EventLogCreateDelete = 612,
        EventLogEdit = 613,
        EventLogView = 614,
        EXECUTE = 615,
        Execute = EXECUTE,
        ExecuteEntityFunction = 616,
        Export = 617,
        ExportImages = 618,
        ExportImagesEvenExpired = 619,
        ExportMedia = 620,
        ExportVideo = 621,
        FEATURE_GRID = 622,
        FolderCreate = 623,
        FolderEdit = 624,
        FolderView = 625,
        GatewayService_RequestArchiveRangesRight = 626,
        GENERIC = 627,
        GenericAccessControlCreateEntity = 628,
        GenericAccessControlDeleteEntity = 629,
        GenericAccessControlEnterConfiguration = 630,
        GET_OTHER_N_RIGHTS = 631,
        GET_OTHER_RY_RIGHTS = 632,
        GET_OTHER_X_RIGHTS = 633,
        GetConfigurationRights = 634,
        GND_Edit = 635,
        GND_Preview = 636,
        GND_PTZCntrl = 637,
        GROUP_RECOGNITION_PLATE_EDIT = 638,
        GROUP_RECOGNITION_PLATE_READ = 639,
        GROUP_RECOGNITION_PLATE_WRITE = 640,
        GroupCreate = 641,
        GroupDeviceCreateDelete = 642,
        GroupDeviceEdit = 643,
        GroupDeviceView = 644,
        GroupModify = 645,
        HandleProfiles = 646,
        HandleUsers = 647,
        HARDWAREOTHERSCONFIGURCREATE = 648,
        HARDWAREOTHERSCONFIGURDRAGDROP = 649,
        HARDWARESERVERCONFIGURCREATE = 650,
        HARDWARESERVERCONFIGURDD = 651,
        HM_right_read_camera = 652,
        Inspect = 653,
        INTRUSIONDETECTION = IntrusionDetection,
        INVALID_RIGHT_TYPE = 654,
        IO_CHANGE = 655,
        IO_EDIT = 656,
        IOModuleAccess = 657,
        LANE_RECOGNITION_PLATE_READ = 658,
        LAYER = 659,
        LayerAccess = 660,
        LayerModify = 661,
        LAYOUT_ACCESS_VIEW = 662,
        LAYOUTCONFIGURCREATE = 663,
        LAYOUTCONFIGURDRAGDROP = 664,
        LICENSEPLATE_CHANGE = 665,
        LICENSEPLATE_TAG = 666,
        LicensePlateCreate = 667,
        LicensePlateModify = 668,
        List = 669,
        LIVE = 670,
        Live = LIVE,
        LiveAccess = 671,
        LiveViewCreateDelete = 672,
        LiveViewEdit = 673,
        LiveViewView = 674,
        LPGroupAccess = 675,
        LPR_Alarm_Definition_Delete = 676,
        LPR_Alarm_Definition_Edit = 677,
        LPR_Alarm_Definition_View = 678,
        LPR_LaneView = 679,
        LPR_MasterDataDelete = 680,
        LPR_MasterDataEdit = 681,
        LPRChannel_All = 682,
        LPRChannel_Read = 683,
        LPRChannel_Write = 684,
        LPRCountingMode = 685,
        LPREventEdit = 686,
        LPREventRead = 687,
        LPRGlobalSettingsConfigView = 688,
        LPRGlobalSettingsDelete = 689,
        LPRGlobalSettingsUpdate = 690,
        LPRGroupConfigView = 691,
        LPRGroupRight = 692,
        LPRGroupUpdate = 693,
        LPRLaneConfiguration = 694,
        LPRLGroupDelete = 695,
        LPRLISTSCONFIGURCREATE = 696,
        LPRLISTSCONFIGURDRAGDROP = 697,
        LPRReinitializeLane = 698,
        LPRUseLprChannels = 699,
        MacroMngCreateDelete = 700,
        MacroMngEdit = 701,
        MacroMngView = 702,
        MANAGE_ANALYTIC_SERVER_ADD = 703,
        MANAGE_ANALYTIC_SERVER_MODIFY = 704,
        MANAGE_ANALYTIC_SERVER_VIEW = 705,
        MANAGE_CUSTOM_MEDIA_ADD = 706,
        MANAGE_CUSTOM_MEDIA_DELETE = 707,
        MANAGE_CUSTOM_MEDIA_VIEW = 708,
        ManagedConfigurationGroupCreate = 709,
        ManagedConfigurationGroupEdit = 710,
        ManagedConfigurationGroupView = 711,
        ManualRead = 712,
        ManualReference = 713,
        MAP = 714,
        Map = MAP,
        MapAccess = 715,
        MAPCONFIGURCREATE = 716,
        MAPCONFIGURDRAGDROP = 717,
        MapDelete = 718,
        MapEdit = 719,
        MicrophoneCreate = 720,
        MicrophoneEdit = 721,
        MicrophoneView = 722,
        MobileServerDeviceCreate = 723,
        MobileServerDeviceEdit = 724,
        MobileServerDeviceView = 725,
        ModelExecution = 726,
        Modify = 727,
        ModifyAudioSource = 728,
        ModifyGridLayer = 729,
        ModifyLPRGroup = 730,
        Monitor = 731,
        MoveCalendar = 732,
        MoveDefinition = 733,
        MoveSequence = 734,
        MoveServer = 735,
        MoveSystem = 736,
        MoveTimeClass = 737,
        MULTI_EXPORT = 738,
        MultiExportRead = 739,
        /// <summary>
        /// 0, which no member of the first block had, so default(RightType) is NONE and not Unknown
        /// (-1).
        /// </summary>
        NONE = 0,
        None = NONE,
        NoRight = 740,
        NORMALUSERGROUPRIGHTADVANCED = 741,
        NORMALUSERGROUPRIGHTEXPERT = 742,
        NORMALUSERGROUPRIGHTSIMPLE = 743,
        OpenCountingDataInterpretationMode = 744,
        OpenReportMode = 745,
        OverwriteRemoveWriteProtection = 746,
        PatrolRootManagement = 747,
        PatrolRootStatus = 748,
        PatrolRootVisibility = 749,
        PATROLTOURSCONFIGURCREATE = 750,
        PATROLTOURSCONFIGURDRAGDROP = 751,
        PlayArchiveMedia = 752,
        PlayLive = 753,
        Presets = 754,
        PrivacyMask = 755,
        PRIVACYZONE_USE = 756,
        ProcessCreateDelete = 757,
        ProcessEdit = 758,
        ProcessView = 759,
        ProfileDiscoveryCreate = 760,
        ProfileDiscoveryEdit = 761,
        ProfileDiscoveryView = 762,
        Profiles = 763,
        ProfilesDelete = 764,
        ProfilesEdit = 765,
        ProtocolHandler_Transmission_Extensions = 766,
        PTZ = 767,
        PTZControlAvailableRight = 768,
        PTZControlSetPresetPosition = 769,
        PTZMovePTZMovementRight = 770,
        PTZSetPresetRight = 771,
        Query = 772,
        QueryCreateDelete = 773,
        QueryEdit = 774,
        QueryView = 775,
        READ = 776,
        Read = READ,
        READ_GRID = 777,
        ReadAccessControlConfig = 778,
        ReadATSConfig = 779,
        ReadButtonConfiguration = 780,
        ReadLiveviewConfiguration = 781,
        ReadLPRGlobalSettingsConfiguration = 782,
        ReadLPRGroupConfiguration = 783,
        ReadLPRModule = 784,
        ReadRecording = 785,
        ReadVideo = 786,
        ReadVideowallMaps = 787,
        RecognitionService_ReadLPRRecognitionRight = 788,
        REFERENCE_IMAGE_CREATE = ReferenceImageCreate,
        REMOTE_CLIENT_CONTROL = 789,
        RemoveCustomMedia = 790,
        ReportCreate = 791,
        ReportCreateDelete = 792,
        ReportEdit = 793,
        ReportExecuteTemplates = 794,
        /// <summary>
        /// Inside the enum body the simple name ReportMode binds to this enum's own member (10),
        /// not to the ReportMode enum type. REPORTMODE and ReportCamAccess are therefore both 10.
        /// </summary>
        REPORTMODE = ReportMode,
        REPORTMODE_TEMPLATES = ReportModeTemplates,
        ReportView = 795,
        RhombusCalendarConfigurationView = 796,
        RhombusPTZConfigurationView = 797,
        RhombusTimeRangeConfigurationView = 798,
        RhombusVideowallScreenConfigurationView = 799,
        RI_A_DeleteCCO = 800,
        RI_A_ModifyCCO = 801,
        RI_A_ViewCCO = 802,
        RIGHT_ACCESS = 803,
        Right_Archive_Export_Single = 804,
        Right_Archive_ISearch = 805,
        RIGHT_MANUAL_CONTROL = 806,
        RIGHT_STRUCTURE_BRANCH_CREATE = 807,
        RIGHT_STRUCTURE_BRANCH_EDIT = 808,
        RIGHT_STRUCTURE_BRANCH_VIEW = 809,
        RIGHT_TYPE_ALARM_OBJECT_CREATE = 810,
        RIGHT_TYPE_ALARM_OBJECT_EDIT = 811,
        RIGHT_TYPE_ALARM_OBJECT_VIEW = 812,
        RIGHT_TYPE_CONFIG_GROUP_CREATE = 813,
        RIGHT_TYPE_CONFIG_GROUP_EDIT = 814,
        RIGHT_TYPE_CONFIG_GROUP_VIEW = 815,
        RIGHT_TYPE_DEVICE_CREATE = DeviceCreate,
        RIGHT_TYPE_DEVICE_EDIT = DeviceEdit,
        RIGHT_TYPE_DEVICE_VIEW = DeviceView,
        RIGHT_TYPE_EXTENDED_TOUR_CREATE = 816,
        RIGHT_TYPE_EXTENDED_TOUR_EDIT = 817,
        RIGHT_TYPE_EXTENDED_TOUR_VIEW = 818,
        /// <summary>
        /// RIGHT_TYPE_MAP_CREATE is MapCreate (120) from the first block. RIGHT_TYPE_MAP_EDIT
        /// points at the new MapEdit (719), not MapConfigure (121), and RIGHT_TYPE_MAP_VIEW takes
        /// its own 819.
        /// </summary>
        RIGHT_TYPE_MAP_CREATE = MapCreate,
        RIGHT_TYPE_MAP_EDIT = MapEdit,
        RIGHT_TYPE_MAP_VIEW = 819,
        RIGHT_TYPE_PORT_CREATE = 820,
        RIGHT_TYPE_PORT_EDIT = 821,
        RIGHT_TYPE_PORT_VIEW = 822,
        RIGHT_TYPE_RECORDING_PROFILE_CREATE = 823,
        RIGHT_TYPE_RECORDING_PROFILE_EDIT = 824,
        RIGHT_TYPE_RECORDING_PROFILE_VIEW = 825,
        RIGHT_TYPE_REVIEWPROJECT_CREATE = 826,
        RIGHT_TYPE_REVIEWPROJECT_EDIT = 827,
        RIGHT_TYPE_REVIEWPROJECT_VIEW = 828,
        RIGHT_TYPE_SERVER_CREATE = ServerCreate,
        RIGHT_TYPE_SERVER_EDIT = 829,
        RIGHT_TYPE_SERVER_VIEW = 830,
        RIGHT_TYPE_SP_ALARM_APP_CREATE = 831,
        RIGHT_TYPE_SP_ALARM_APP_EDIT = 832,
        RIGHT_TYPE_SP_ALARM_APP_VIEW = 833,
        RIGHT_TYPE_SP_ALARM_CREATE = 834,
        RIGHT_TYPE_SP_ALARM_EDIT = 835,
        RIGHT_TYPE_SP_ALARM_VIEW = 836,
        RIGHT_TYPE_SP_ANALYSIS_CREATE = 837,
        RIGHT_TYPE_SP_ANALYSIS_EDIT = 838,
        RIGHT_TYPE_SP_ANALYSIS_VIEW = 839,
        RIGHT_TYPE_SP_GWALL_CREATE = 840,
        RIGHT_TYPE_SP_GWALL_EDIT = 841,
        RIGHT_TYPE_SP_GWALL_VIEW = 842,
        RIGHT_TYPE_SP_TRIGGER_CREATE = 843,
        RIGHT_TYPE_SP_TRIGGER_EDIT = 844,
        RIGHT_TYPE_SP_TRIGGER_VIEW = 845,
        RIGHT_TYPE_SP_VIDEO_CREATE = 846,
        RIGHT_TYPE_SP_VIDEO_EDIT = 847,
        RIGHT_TYPE_SP_VIDEO_VIEW = 848,
        RIGHT_TYPE_SP_VWALL_CREATE = 849,
        RIGHT_TYPE_SP_VWALL_EDIT = 850,
        RIGHT_TYPE_SP_VWALL_VIEW = 851,
        RIGHT_TYPE_TOUR_CREATE = 852,
        RIGHT_TYPE_TOUR_EDIT = 853,
        RIGHT_TYPE_TOUR_VIEW = 854,
        RIGHT_TYPE_USER_CREATE = UserCreate,
        RIGHT_TYPE_USER_EDIT = 855,
        RIGHT_TYPE_USER_VIEW = 856,
        RIGHT_TYPE_WORKSTATION_CREATE = 857,
        RIGHT_TYPE_WORKSTATION_EDIT = 858,
        RIGHT_TYPE_WORKSTATION_VIEW = 859,
        RightGroupCreate = GroupCreate,
        RightGroupEdit = 860,
        RightGroupView = 861,
        RightType_DIGITALWATERMARKING = 862,
        RightWebPageAccess = 863,
        RightWebPageTVWallAccess = 864,
        RT_DisplayLiveVideo = 865,
        RT_DisplayPublicSequences = 866,
        RT_SetTemporaryDiscardHour = 867,
        RT_SetVideoFilter = 868,
        RT_SHOW_ARCHIVE = 869,
        RT_SHOW_LIVE = 870,
        RT_SHOW_VIDEO_OVERLAY = 871,
        RT_VIDEOSOURCEAUDIORIGHT = 872,
        RT_VIDEOSOURCELOCK = 873,
        RT_VIDEOSOURCEPRIVACYRIGHT = 874,
        Schedule_Delete = 875,
        /// <summary>
        /// TimePatternConfigure's 111, so 876 is left unassigned between Schedule_Delete (875) and
        /// SEE_AND_EDIT_LICENSETOGROUP (877).
        /// </summary>
        Schedule_Rename = TimePatternConfigure,
        SEE_AND_EDIT_LICENSETOGROUP = 877,
        SEE_REMOVE_AND_EDIT_LICENSETOGROUP = 878,
        SEQUENCE = 879,
        SEQUENCE_LIVE = 880,
        SEQUENCE_LIVE_VISUALIZATION = 881,
        SerialPortDevice_TemplateAccessControl_BasicSettings = 882,
        SerialPortDevice_TemplateAccessControl_Permissions = 883,
        SerialPortDevice_TemplateAccessControl_Presets = 884,
        ServerCanDelATSDevice = 885,
        ServerCanDelGenericDVR = 886,
        ServerCanReadATSDevice = 887,
        ServerCanReadGenericDVR = 888,
        ServerCanWriteATSDevice = 889,
        ServerCanWriteGenericDVR = 890,
        SetAccessControlConfig = 891,
        SetATSConfig = 892,
        SetConfigurationRights = 893,
        Show = 894,
        SiteCreate = 895,
        SiteEdit = 896,
        SiteView = 897,
        SOLNEDOR_VIDEO_EXPORT = 898,
        SolneDorMobile = 899,
        SPCDevice_ModifyGeneralConfigPage_Group = 900,
        SPCDevice_ModifyGeneralConfigPage_Other = 901,
        SPCDevice_ModifyGeneralConfigPage_Own = 902,
        SPS_CREATE = 903,
        SPS_DELETE = 904,
        SPS_MODIFY = 905,
        SRVMis_VideoAnalysisConfigurationWrite = 906,
        SRVMis_VideoAnalysisSchemeCreation = 907,
        SRVMis_VideoAnalysisSchemeDeletion = 908,
        SuppressPrivacyMask = 909,
        SystemAlarmLog = 910,
        SYSTEMSERVERCONFIGURCREATE = 911,
        SYSTEMSERVERCONFIGURDD = 912,
        SYSTEMSYSTEMCONFIGURCREATE = 913,
        SYSTEMSYSTEMCONFIGURDD = 914,
        t_AddOtherHardware = 915,
        t_AssignChildrenEntities = 916,
        t_AssignChildrenEntities_Maps = 917,
        t_AssignChildrenEntities_OtherHardware = 918,
        t_AssignChildrenEntities_Profiles = 919,
        t_CreateNewEntity = 920,
        t_CreateNewEntity_Maps = 921,
        t_ModifyObject = 922,
        t_Read = 923,
        TIME_RANGE_RECOGNITION_PLATE_READ = 924,
        TIMERANGECONFIGURCREATE = 925,
        TIMERANGECONFIGURDRAGDROP = 926,
        TimeRanges = 927,
        TimeRangesDelete = 928,
        TimeRangesEdit = 929,
        TriggerCommandAccess = 930,
        TRIGGERINGBUTTONCONFIGURCREATE = 931,
        TRIGGERINGBUTTONCONFIGURDRAGDROP = 932,
        UpdateAnalyticsServer3DDevice = 933,
        UpdateAnalyticsServerModule = 934,
        UPLOADDELETE = 935,
        USE = 936,
        Use = USE,
        USE_SEE_VIEWS = 937,
        UserDel = 938,
        UserEdit = 939,
        UserGet = 940,
        UserGroupCreate = 941,
        UserGroupCreateDelete = 942,
        UserGroupEdit = 943,
        UserGroupView = 944,
        UserRead = 945,
        USERSANDGROUPSCONFIGURUSERCRE = 946,
        USERSANDGROUPSCONFIGURUSERDD = 947,
        UserSet = 948,
        UserView = 949,
        UserWrite = 950,
        UseSysConfigButtons = 951,
        VcaApiChannelCreate = 952,
        VcaApiChannelDelete = 953,
        VcaApiChannelView = 954,
        VcaApiModuleCreate = 955,
        VcaApiModuleDelete = 956,
        VcaApiModuleRuntime = 957,
        VcaApiModuleRuntimeChannels = 958,
        VcaApiModuleRuntimeModules = 959,
        VcaApiModuleView = 960,
        VIDEO_ANALYTICS_VIEW_CONFIG = 961,
        Video_Delete = 962,
        Video_Edit = 963,
        Video_View = 964,
        VideoAlert = 965,
        VideoAnalysis_Results_View = 966,
        VideoConverteToMpegAudio = 967,
        VideoExport = 968,
        VideoIntrusionDetectionClear = 969,
        VideoLiveView = 970,
        VideoPresetCreate = 971,
        VideoPresetOperation = 972,
        VideoPrivacyZoneOverrule = 973,
        VideoPTZOperation = 974,
        VideoPTZPriority = 975,
        VideoRecordedDelete = 976,
        VideoRecordedView = 977,
        VideoRecordedWriteProtection = 978,
        VideoReferenceImageCreate = 979,
        VIDEOREPLAY = 980,
        VideoServerRead = 981,
        VideoServerWrite = 982,
        VideoSolneDorVExport = 983,
        VideoSourceAviExport = 984,
        Videowall = 985,
        VideowallDelete = 986,
        VideowallEdit = 987,
        VIDEOWALLMAPCONFIGURCREATE = 988,
        VIDEOWALLMAPCONFIGURDRAGDROP = 989,
        VIEW = 990,
        View = VIEW,
        VIEW_CAMERA = 991,
        VIEW_CAMERA_CAPABILITY_STORED = 992,
        VIEW_LAYER = 993,
        VIEW_REPORT = 994,
        ViewActionButtons = 995,
        ViewAlarm = 996,
        ViewAlerts = 997,
        ViewArchive = 998,
        ViewButton = 999,
        ViewCamera = VIEW_CAMERA,
        VIEWCOUNTERCONFIG = 1000,
        ViewCustomMedia = 1001,
        ViewEntityHidden = 1002,
        ViewEventInterface = 1003,
        ViewGenericController = 1004,
        ViewImportantAlarm = 1005,
        VIEWING_ADMIN_RIGHT_ACTION_ENTITY = 1006,
        VIEWING_ADMIN_RIGHT_ALARM_ENTITY = 1007,
        VIEWING_ADMIN_RIGHT_BRANCH_ENTITY = 1008,
        VIEWING_ADMIN_RIGHT_CAMERA_PRESETS = 1009,
        VIEWING_ADMIN_RIGHT_DEVICE_ENTITY = 1010,
        VIEWING_ADMIN_RIGHT_EVENT_ENTITY = 1011,
        VIEWING_ADMIN_RIGHT_EXTENSION_VIDEOWALL_MATRIX = 1012,
        VIEWING_ADMIN_RIGHT_GROUP_ENTITY = 1013,
        VIEWING_ADMIN_RIGHT_INDICES_QUERY = 1014,
        VIEWING_ADMIN_RIGHT_LAYOUT_ENTITY = 1015,
        VIEWING_ADMIN_RIGHT_MAP_ENTITY = 1016,
        VIEWING_ADMIN_RIGHT_PROFILE_ENTITY = 1017,
        VIEWING_ADMIN_RIGHT_SCHEDULE_ENTITY = 1018,
        VIEWING_ADMIN_RIGHT_SERVER_ENTITY = 1019,
        VIEWING_ADMIN_RIGHT_TCE = 1020,
        VIEWING_ADMIN_RIGHT_USER_ENTITY = 1021,
        ViewLayer = VIEW_LAYER,
        ViewLive = 1022,
        ViewLPRGroup = 1023,
        ViewMap = 1024,
        ViewPatrol = 1025,
        ViewSequence = 1026,
        ViewServer = 1027,
        ViewSystem = 1028,
        ViewSystemConfiguration = 1029,
        ViewTimeRange = 1030,
        ViewUser = 1031,
        ViewVideo = 1032,
        ViewVideoWall = 1033,
        ViewWebPage = 1034,
        VisibilityLPRModules = 1035,
        VisibilityVideowallMaps = 1036,
        Visible = 1037,
        VisualCameraCheckCreateRefImage = 1038,
        VisualCameraCheckView = 1039,
        VMS_CLIENT_CONFIG_Execute_EventInterfaceRuntime = 1040,
        VMS_CLIENT_CONFIG_Read_EventInterfaceRuntime = 1041,
        VMS_CLIENT_CONFIG_Write_EventInterfaceRuntime = 1042,
        VsmMngrDelete = 1043,
        VsmMngrRead = 1044,
        VsmMngrWrite = 1045,
        Watch = 1046,
        WEBPAGECONFIGURCREATE = 1047,
        WEBPAGECONFIGURDRAGDROP = 1048,
        Webpages = 1049,
        WebpagesAdmin = 1050,
        WebpagesExpert = 1051,
        WorkerCreate = 1052,
        WorkerEdit = 1053,
        WorkerView = 1054,
        WRITE_GRID = 1055,
        WriteButtonConfiguration = 1056,
        WriteLiveviewConfiguration = 1057,
        WriteLPRGlobalSettingsConfiguration = 1058,
        WriteLPRGroupConfiguration = 1059,
        WriteProtection = 1060,
        WriteProtectionOperator = 1061,
        // The names of the user rights tree: another spelling points at that member, the others take values that no member had.
        LiveCamAccess = CameraLive,
        RecordedCamAccess = CameraRecorded,
        RecordedCamAccess_Delete = CameraRecordedDelete,
        PTZAccess = CameraPTZ,
        PTZ_Priority = CameraPTZPriority,
        PresetAccess = CameraPreset,
        Create_Preset_Image = CameraPresetCreate,
        ExportSgtAccess = CameraExportSolneDor,
        ExportAviAccess = CameraExportAVI,
        PrivacyMasksUse = PrivacyZones,
        Play_Mpeg = MpegAudio,
        Create_Reference_Image = ReferenceImageCreate,
        Create_Motion_Test_Image = 1062,
        ButtonAccess = ButtonUse,
        ReportCamAccess = ReportMode,
        ReportCamAccess_Manage_Templates = ReportModeTemplates,
        Counting_Data_Interpretation = CountingDataInterpretation,
        LicensePlateGroup_Use = LPGroupUse,
        LicensePlateGroup_Change = LPGroupChange,
        Write_Protection = CameraWriteProtection,
        RuleEvents = 1063,
        RuleActions = 1064,
    }

    /// <summary>
    /// Single-bit flags that can be combined: RECTANGLE | POLYGON is 5. 128 and 256 are unused, and
    /// NONE is 0 and the default.
    /// </summary>
    [Flags] public enum ShapeType : int {
        NONE = 0, // 0x00000000
        RECTANGLE = 1, // 0x00000001
        ELLIPSE = 2, // 0x00000002
        POLYGON = 4, // 0x00000004
        LINE = 8, // 0x00000008
        MULTILINE_POLYGON = 16, // 0x00000010
        MULTISEGMENT = 32, // 0x00000020
        CALIBRATION = 64, // 0x00000040
        // Names that callers use beside the ones above. Another spelling points at that member; the analytics rule page's area
        // and multi-line tripwire are the shape drawer's polygon and polyline, as the page reads the drawn polyline back as
        // eMultiLine. The others take values that no member had.
        eArea = POLYGON,
        eLine = LINE,
        Ellipse = ELLIPSE,
        /// <summary>
        /// Polyline is declared further down, which C# allows. eMultiLine is 1024, and MULTILINE
        /// chains through it to 1024 as well, not to MULTILINE_POLYGON (16).
        /// </summary>
        eMultiLine = Polyline,
        eRectangle = RECTANGLE,
        Line = LINE,
        MULTILINE = eMultiLine,
        None = NONE,
        /// <summary>
        /// Path (512), Select (2048) and UNKNOWN (4096) are further single bits, so each can be
        /// OR-ed with the shapes above.
        /// </summary>
        Path = 512,
        Polygon = POLYGON,
        Polyline = 1024,
        Rectangle = RECTANGLE,
        Select = 2048,
        UNKNOWN = 4096,
        Unknown = UNKNOWN,
    }

    /// <summary>
    /// Starts at 1. default(SpcAreaCommand) is 0, which no member names.
    /// </summary>
    public enum SpcAreaCommand : int {
        SET = 1, // 0x00000001
        UNSET = 2, // 0x00000002
        FORCE_SET = 3 // 0x00000003
    }

    /// <summary>
    /// SET is 1 here and in SpcAreaCommand, but UNSET is 0 here and 2 there. Casting
    /// SpcAreaStatus.UNSET to SpcAreaCommand gives 0, not UNSET.
    /// </summary>
    public enum SpcAreaStatus : int {
        UNSET = 0, // 0x00000000
        SET = 1, // 0x00000001
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Set = SET,
        Unset = UNSET,
    }

    /// <summary>
    /// 10 to 13, clear of the area commands' 1 to 3, so both sets fit into SpcActionType without a
    /// clash.
    /// </summary>
    public enum SpcRuleCommand : int {
        ISOLATE = 10, // 0x0000000A
        DEISOLATE = 11, // 0x0000000B
        INHIBIT = 12, // 0x0000000C
        DEINHIBIT = 13 // 0x0000000D
    }

    /// <summary>
    /// The commands of the intrusion panel's area and rule menus as SPCHelper.SetState sends them: the area commands
    /// of SpcAreaCommand and the rule commands of SpcRuleCommand under one name.
    /// </summary>
    public enum SpcActionType : int {
        /// <summary>
        /// A member of another enum type needs the (int) conversion before it can initialize a
        /// member here. Casting back also works: (SpcRuleCommand)SpcActionType.Isolate is ISOLATE
        /// (10).
        /// </summary>
        Set = (int)SpcAreaCommand.SET,
        Unset = (int)SpcAreaCommand.UNSET,
        Forceset = (int)SpcAreaCommand.FORCE_SET,
        Isolate = (int)SpcRuleCommand.ISOLATE,
        Deisolate = (int)SpcRuleCommand.DEISOLATE,
        Inhibit = (int)SpcRuleCommand.INHIBIT,
        Deinhibit = (int)SpcRuleCommand.DEINHIBIT
    }

    /// <summary>
    /// The status of an event interface's contact input: normal, or in alarm.
    /// </summary>
    public enum SensorType : int {
        Normal = 0,
        Alarm = 1
    }

    /// <summary>
    /// The numbers differ from the rule commands: ISOLATE is 1 here but 10 in SpcRuleCommand, and
    /// INHIBIT is 2 against 12. A status cannot be cast to the matching command.
    /// </summary>
    public enum SpcRuleStatus : int {
        CLOSED = 0, // 0x00000000
        ISOLATE = 1, // 0x00000001
        INHIBIT = 2, // 0x00000002
        OPEN = 3, // 0x00000003
        ALARM = 4, // 0x00000004
        SOAK = 5, // 0x00000005
        OFFLINE = 6, // 0x00000006
        DCSUB = 7, // 0x00000007
        MASKED = 8, // 0x00000008
        SHORT = 9, // 0x00000009
        DISCON = 10, // 0x0000000A
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Alarm = ALARM,
        Closed = CLOSED,
        Dcsub = DCSUB,
        /// <summary>
        /// DisableCommunication (11) and Disconnected (12) are new values. Neither equals DISCON or
        /// Discon (10).
        /// </summary>
        DisableCommunication = 11,
        Discon = DISCON,
        Disconnected = 12,
        Inhibited = INHIBIT,
        Isolated = ISOLATE,
        Masked = MASKED,
        Offline = OFFLINE,
        Open = OPEN,
        Short = SHORT,
        Soaked = SOAK,
    }

    /// <summary>
    /// Archive is 0 and the default. The new values run up to 33 with 14, 19 and 20 unused, and
    /// SinglestreamSD (32) is declared before SnapShotSample (28), which does not affect values.
    /// </summary>
    public enum StreamMode : int {
        Archive = 0, // 0x00000000
        Live = 1, // 0x00000001
        // Names that callers use beside the ones above. Another spelling, or another word for live or archive, points at that
        // member: the camera tile's live mode (the tile factory makes live cameras as Live), play (the gateway's channel plays
        // live for streaming mode 1, the grid layer starts a replaced live tile), the privacy warmup's playback. The others
        // take values that no member had.
        Alarm = 2,
        ARCHIVE = Archive,
        ArchiveOnly = 3,
        AUTO = 4,
        Browse = 5,
        ContentStreamMode = 6,
        eVideoStreamCamerasGrid = 7,
        HIGH_QUALITY = 8,
        HQ = 9,
        IFrame = 10,
        IFramesOnly = 11,
        LIVE = Live,
        LIVE_AND_ARCHIVE = 12,
        LiveOrArchive = 13,
        LiveStreaming = Live,
        LOW_QUALITY = 15,
        Main = 16,
        MODE_CONFIG = 17,
        NORMAL_LIVE = 18,
        Play = Live,
        PLAYBACK = Archive,
        Playback = PLAYBACK,
        PlaybackOnly = 21,
        Primary = 22,
        QueryStream = 23,
        Receive = 24,
        Replay = 25,
        Secondary = 26,
        SerieJpg = 27,
        SinglestreamSD = 32,
        SnapShotSample = 28,
        SubStream = 29,
        Substream = SubStream,
        VCA = 30,
        VideoStreamMode = 31,
    }

    /// <summary>
    /// Full is 0 and the default. IFrame (8) and IFramesOnly (9) here are unrelated to StreamMode's
    /// members of the same names (10 and 11).
    /// </summary>
    [Serializable]
    public enum StreamingMode : int {
        Full = 0, // 0x00000000
        Reduced = 1, // 0x00000001
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        All = 2,
        All_IdxFromJpg = 3,
        ALLFRAMES = 4,
        ClientCalculatesAndSelects = 5,
        Direct = 6,
        Disabled = 7,
        IFrame = 8,
        IFramesOnly = 9,
        OnlyIdx = 10,
        ServerCalculatesClientSelects = 11,
        SMStream1 = 12,
        SOLNEDOR_STREAM_STANDARD = 13,
        Unspecified = 14,
    }

    /// <summary>
    /// UDP is 0, so an unset protocol reads as UDP, not NOT_SET (2).
    /// </summary>
    public enum StreamingProtocolType : int {
        UDP = 0, // 0x00000000
        TCP = 1, // 0x00000001
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        NOT_SET = 2,
        SOLNEDOR_RTP = 3,
        Tcp = TCP,
    }

    /// <summary>
    /// NEVER is 0 and the default. Last30Days (5) and OneMonth (7) are separate values, and neither
    /// is a multiple of the spans above.
    /// </summary>
    public enum TimeRange : int {
        NEVER = 0, // 0x00000000
        ONE_HOUR = 1, // 0x00000001
        ONE_DAY = 2, // 0x00000002
        ONE_WEEK = 3, // 0x00000003
        // Names that callers use beside the ones above. Another spelling, or the same span under another name (the device
        // management panel's last 24 hours and last 7 days, which the range's name and length switches know as a day and a
        // week), points at that member; the others take values that no member had.
        Last24Hours = ONE_DAY,
        Last30Days = 5,
        Last7Days = ONE_WEEK,
        OneDay = ONE_DAY,
        OneHour = ONE_HOUR,
        OneMonth = 7,
        OneWeek = ONE_WEEK,
        Undefined = 8,
    }

    /// <summary>
    /// Five kinds numbered 0 to 4, with Target as the default.
    /// </summary>
    public enum TrackingDataByteType : int {
        Target = 0, // 0x00000000
        Rule = 1, // 0x00000001
        AlertTarget = 2, // 0x00000002
        DeviceInfo = 3, // 0x00000003
        RuleCount = 4 // 0x00000004
    }

    /// <summary>
    /// The first two member names are lower case. Enum.Parse without ignoreCase needs center and
    /// foot exactly.
    /// </summary>
    public enum TrackingDataPathBase : int {
        center = 0, // 0x00000000
        foot = 1, // 0x00000001
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        FullPath = 2,
    }

    /// <summary>
    /// No underlying type is given, so this is int. The members are single bits, so Human | Vehicle
    /// is 3. None (0) is the default, and Person (16384) does not match a HasFlag(Human) test.
    /// </summary>
    [Flags]
    public enum TrackingDataTargetClassification {
        Human = 0x1,
        Vehicle = 0x2,
        Unknown = 0x4,
        Face = 0x8,
        Text = 0x10,
        LeftStationaryObject = 0x20,
        EmptyPlaceOfATakenStationaryObject = 0x40,
        TakenObject = 0x80,
        Animal = 0x100,
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Light = 512,
        LookedUpByVALogo = 1024,
        LookedUpByVAPerson = 2048,
        None = 0,
        Object = 4096,
        Other = 8192,
        Person = 16384,
    }

    /// <summary>
    /// UnknownGender and UnknownAge refer to members declared after them. For Male | Adult (5),
    /// HasFlag(UnknownGender) is false because it needs both the 1 and 2 bits. Disabled (16) is an
    /// independent bit.
    /// </summary>
    [Flags]
    public enum TrackingDataTargetClassificationSubtypeHuman : int {
        Unknown = 0, // 0x00000000
        UnknownGender = Male | Female, // 0x00000003
        Male = 1, // 0x00000001
        Female = 2, // 0x00000002
        Adult = 4, // 0x00000004
        Child = 8, // 0x00000008
        UnknownAge = Adult | Child, // 0x0000000C
        Disabled = 16 // 0x00000010
    }

    /// <summary>
    /// Not a flags enum. UnknownVehicle is 0 and the default, while Unknown takes a separate 7.
    /// </summary>
    public enum TrackingDataTargetClassificationSubtypeVehicle : int {
        UnknownVehicle = 0, // 0x00000000
        PassengerCar = 1, // 0x00000001
        Truck = 2, // 0x00000002
        Bus = 3, // 0x00000003
        Vessel = 4, // 0x00000004
        Plane = 5, // 0x00000005
        Helicopter = 6, // 0x00000006
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Unknown = 7,
    }

    /// <summary>
    /// Starts at 1. default(TranscodingStreamType) is 0, which no member names.
    /// </summary>
    public enum TranscodingStreamType : int {
        RTSP = 1, // 0x00000001
        ProprietaryBase64 = 2, // 0x00000002
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        RDV = 3,
    }

    /// <summary>
    /// Unknown is 0 and the default. None (16) and Undefined (19) are separate values.
    /// </summary>
    public enum TransmissionType : int {
        Unknown = 0, // 0x00000000
        HTTP_Serverpush = 1, // 0x00000001
        RTP_Over_UDP_Unicast = 2, // 0x00000002
        Proprietary_Unicast = 3, // 0x00000003
        HTTP = 4, // 0x00000004
        RTP_Over_UDP_Multicast = 5, // 0x00000005
        RTP_Over_RTSP_Over_HTTP_unicast = 6, // 0x00000006
        Proprietary_Multicast = 7, // 0x00000007
        RTP_Over_RTSP_Over_TCP = 8, // 0x00000008
        RTP_Over_HTTP = 9, // 0x00000009
        TTS_Over_HTTP = 10, // 0x0000000A
        SRTP_Over_UDP_Unicast = 11, // 0x0000000B
        SRTP_Over_UDP_Multicast = 12, // 0x0000000C
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        DeviceMulticast = 13,
        HTTP_MULTICAST = 14,
        Multicast = 15,
        None = 16,
        RTP_RTSP = 17,
        RTP_RTSP_UDP = 18,
        Undefined = 19,
        Unicast = 20,
    }

    /// <summary>
    /// No member is 0, so default(TreeType) has no name. User and Admin repeat 1 and 2. USER points
    /// at User and so at LOGICAL, while LogicalTree (9) and PhysicalTree (10) are new.
    /// </summary>
    public enum TreeType : int {
        LOGICAL = 1, // 0x00000001
        PHYSICAL = 2, // 0x00000002
        [Obsolete("Use TreeType.LOGICAL instead", false)]
        User = 1, // 0x00000001
        [Obsolete("Use TreeType.PHYSICAL instead", false)]
        Admin = 2, // 0x00000002
        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Config = 3,
        ConfigSlaveAppointment = 4,
        Configuration = 5,
        EntityTypeTree = 6,
        Functional = 7,
        HardwareTree = 8,
        Logical = LOGICAL,
        LogicalTree = 9,
        Physical = PHYSICAL,
        PhysicalTree = 10,
        Tree = 11,
        TT_LOGISTICAL = 12,
        USER = User,
    }
}
