using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace SolneDor.Base {
    /// <summary>
    /// Event codes are compared and stored by numeric value, so changing a value breaks stored or
    /// exchanged events. Declaration order does not matter. The long base type allows codes beyond
    /// the int range, though every value here fits in an int. The default value is Unknown (0), not
    /// NotInitialized (-1).
    /// </summary>
    public enum EventType : long {
        NotInitialized = -1L,
        Unknown = 0,
        CoreStarted = 0x64,
        [Obsolete("This type is deprecated. Use CoreMainUnreachable instead.")]
        CoreMasterUnreachable = 0x65,
        [Obsolete("This type is deprecated. Use CoreSubUnreachable instead.")]
        CoreSlaveUnreachable = 0x67,
        [Obsolete("This type is deprecated. Use CoreSubReachableAgain instead.")]
        CoreSlaveReachableAgain = 0x68,
        /// <summary>
        /// CoreMainUnreachable has the same value (0x65) as the obsolete CoreMasterUnreachable, so
        /// the two compare equal and ToString or Enum.GetName may return either name. Switch on the
        /// value, never on the name text.
        /// </summary>
        CoreMainUnreachable = 0x65,
        /// <summary>
        /// Shares 0x67 with the obsolete CoreSlaveUnreachable. A switch cannot list both names,
        /// because that would be a duplicate case label.
        /// </summary>
        CoreSubUnreachable = 0x67,
        /// <summary>
        /// Shares 0x68 with the obsolete CoreSlaveReachableAgain, so both names stand for one
        /// event.
        /// </summary>
        CoreSubReachableAgain = 0x68,
        FlatFileLoggingCannotWriteSummaryFile = 0x7a,
        FlatFileLoggingCannotWriteAlarmFile = 0x7b,
        /// <summary>
        /// The category codes run from 0x2710 (10000, Entity) through 0x2717 (10007, System). The
        /// specific event codes below them are small numbers and are not derived from the category
        /// value.
        /// </summary>
        Entity = 0x2710L,
        EntitySet = 0x6b,
        EntityChanged = 0x66,
        EntityDeleted = 0x69,
        EntityStatusChanged = 0x6d,
        DefinitionChanged = 0x70,
        BulkOperationExecuted = 0x71,
        RearrangeChildren = 0x72,
        StartActiveDirectorySync = 0x73,
        BackupFolderUnusable = 0x74,
        EvaluationError = 190L,
        CitConnectionLost = 0xbf,
        LPRMasterDataChanged = 0xc0,
        LPRRecognitionEvent = 0xc1,
        BVIServerModuleError = 0x12d,
        BVIConnectorModuleError = 0x12e,
        BVIInterfaceModuleError = 0x12f,
        Authorization = 0x2711L,
        AuthorizationChanged = 100011L,
        PasswordChanged = 0xd1,
        UserConfigured = 0xd8,
        GroupConfigured = 0xd9,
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
        AlarmLocalConfirmed = 0x264L,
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
        [Obsolete("Use ManualExportStarted instead.")]
        ImageExportUserSequence = 0x267L,
        /// <summary>
        /// Has the same value (0x267) as the obsolete ImageExportUserSequence. Either name may
        /// appear when the value is turned back into text.
        /// </summary>
        ManualExportStarted = 0x267L,
        UserComment = 0x268L,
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
        /// Completed is 0x2d6 (726) and Failed is 0x2d5 (725), so the numeric order is the reverse
        /// of the listing order.
        /// </summary>
        ManualExportCompleted = 0x2d6L,
        ManualExportFailed = 0x2d5L,
        RegistrationFailed = 0x321L,
        ServerTimeChanged = 0x323L,
        SubscriptionFailed = 0x324L,
        Logging = 0x326L,
        LoggingTookAction = 0x328L,
        DongleMissing = 0x329L,
        HighLevelMail = 810L,
        SystemAlertsBadSignal = 0x32bL,
        SystemAlertsUnknownView = 0x32cL,
        SystemAlertsRestoredView = 0x32dL,
        CMCannotStart = 0x385L,
        CMDeviceConnectivityProblem = 0x386L,
        CMDeviceConnectivityProblemResolved = 0x337L,
        CMVideoSourceNotAvailable = 0x387L,
        [Obsolete("Marked as obsolete in R11 because two new event types were introduced: REStart and REStop", false)]
        REStarted = 0x388L,
        VideoLoss = 0x389L,
        Tampering = 0x38aL,
        FrozenImage = 0x38bL,
        MotionDetectionProblem = 0x38dL,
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
        AVExportJobFailed = 0x38eL,
        AVExportJobOld = 0x38fL,
        AVExportJobOlder = 0x390L,
        CameraStreamDisabled = 0x391L,
        CameraStreamEnabled = 0x392L,
        REStart = 0x393L,
        REStop = 0x394L,
        REInFailover = 0x395L,
        REOutOfFailover = 0x396L,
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
        [Obsolete("This type is deprecated. Use MDBStatisticsNotAvailable instead.")]
        MDBDtatisticsNotAvailable = 720L,
        [Obsolete("This type is deprecated. Use EdgestorageImportSuccessful instead.")]
        EdgestorageImportSsuccessful = 0x399L
    }

    /// <summary>
    /// The XmlEnum attributes set the serialized text. For example, JPEG is written as "Jpeg" and
    /// MPEG4_I_FRAME as "Mpeg4IFrame", so renaming those members does not change stored XML, but
    /// changing the attribute does. An unassigned FrameType field defaults to JPEG (0).
    /// </summary>
    public enum FrameType : int {
        [XmlEnum("Jpeg")] JPEG = 0, // 0x00000000
        [XmlEnum("Mxpeg")] MXPEG = 1, // 0x00000001
        GRANDEYE_JPEG = 2, // 0x00000002
        BITMAP = 3, // 0x00000003
        MPEG4_SEI = 6, // 0x00000006
        [XmlEnum("RGBByteArray")] RGB_BYTE_ARRAY = 7, // 0x00000007
        AUDIO = 16, // 0x00000010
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
        UNDEFINED = 258, // 0x00000102
        /// <summary>
        /// Listed out of numeric order. Its value 67 falls between PRESET_INFO (66) and UNKNOWN
        /// (80), so adding a new member must not reuse 67.
        /// </summary>
        MEDIA_TYPE_PTZ = 67, // 0x00000043
        FRAME_INFO = 259, // 0x00000103
        LAST_FRAME_PSEUDO_FRAME = 260, // 0x00000104
        MPEG_SPS = 261, // 0x00000105
        MPEG_PPS = 262, // 0x00000106
        MPEG_VPS = 263, // 0x00000107
        /// <summary>
        /// The values from 1638 (0x666) through 1649 (0x671) form their own block. GOP jumps to
        /// 0x670 and leaves 0x66A to 0x66F unused.
        /// </summary>
        NOP_FRAME = 1638, // 0x00000666
        META_DATA_FRAME = 1639, // 0x00000667
        Y_PLANE_BYTE_ARRAY = 1640, // 0x00000668
        YUV_BYTE_ARRAY = 1641, // 0x00000669
        GOP = 1648, // 0x00000670
        CACHED_FRAME = 1649 // 0x00000671
    }

    /// <summary>
    /// The default value is Next (0), so an unset mode moves forward rather than doing nothing.
    /// </summary>
    public enum GotoMode : int {
        Next = 0, // 0x00000000
        Previous = 1, // 0x00000001
        None = 2 // 0x00000002
    }

    public enum HardwareCategory : int {
        UNKNOWN = 0, // 0x00000000
        VIDEO = 1, // 0x00000001
        EVENT_INTERFACE = 2, // 0x00000002
        OTHER = 3 // 0x00000003
    }

    public interface IArchiveExtractor {
        Dictionary<string, MemoryStream> ExtractFilesWithNames(
            string archiveName
        );
        MemoryStream ExtractFile(string archiveName, string fileName);
        string GetFirstFolder(string archiveName);
        void ExtractArchive(string archiveName, string outFolder);
    }

    /// <summary>
    /// Disposable, so the owner must dispose it when done. RequestExecution only asks for the work
    /// to run.
    /// </summary>
    public interface IDelayedExecution : IDisposable {
        void RequestExecution();
    }

    /// <summary>
    /// Adds wait-cursor control on top of the dispatcher methods. IsWaitCursor reports the current
    /// state set by SetWaitCursor and ResetWaitCursor.
    /// </summary>
    public interface IDelegateUtilsWrapper : IDispatcherWrapper {
        bool IsWaitCursor { get; }
        void SetWaitCursor();
        void ResetWaitCursor();
    }

    /// <summary>
    /// Mirrors the WPF Dispatcher members so that code can be given a substitute dispatcher.
    /// CheckAccess reports whether the caller is already on the dispatcher thread.
    /// </summary>
    public interface IDispatcherWrapper {
        bool CheckAccess();
        object Invoke(Delegate method, params object[] args);

        void Invoke(Action method);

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
        /// When no priority is given, the callback is queued at DispatcherPriority.Normal.
        /// </summary>
        System.Windows.Threading.DispatcherOperation<TResult>
        InvokeAsync<TResult>(
            Func<TResult> callback,
            System.Windows.Threading.DispatcherPriority priority =
            System.Windows.Threading.DispatcherPriority.Normal
        );
    }

    /// <summary>
    /// Because T is covariant (out), an IFactory&lt;Derived&gt; can be used wherever an
    /// IFactory&lt;Base&gt; is expected.
    /// </summary>
    public interface IFactory<out T> { T Create(); }

    public interface IGopInfo {
        int GopLength { get; }

        CameraResolution Resolution { get; }
    }

    public interface IInstallationDirectories {
        string GetConfigurationDirectory();
        string GetInstallationDirectory();
    }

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

    public interface IRecording
    {
        /// <summary>
        /// InstallationID and EntityID are settable, while the recording data itself is read-only.
        /// </summary>
        Guid InstallationID { get; set; }

        long EntityID { get; set; }

        long RecordingID { get; }

        bool IsAlarmRecording { get; }

        DateTime Start { get; }

        DateTime Stop { get; }
    }

    public interface IRemoteTimer {
        int ObjectID { get; set; }
        /// <summary>
        /// The counter is unsigned 64-bit, so it cannot go negative.
        /// </summary>
        void TimerEvent(ulong icounter);
        string DebugName { get; set; }
    }

    /// <summary>
    /// The id type is contravariant (in) and the result type is covariant (out). For example, an
    /// IRepository&lt;object, Derived&gt; can stand in for an IRepository&lt;string, Base&gt;.
    /// </summary>
    public interface IRepository<in U, out T> {
        T Get(U id);

        IEnumerable<T> GetAll();
    }

    public enum ISearchUserFeedbackResult : int {
        EVENT_FOUND = 0, // 0x00000000
        SEARCH_EARLIER = 1, // 0x00000001
        SEARCH_LATER = 2, // 0x00000002
        SEARCH_EXIT = 3 // 0x00000003
    }

    public interface ISleep { void Sleep(TimeSpan timeout); }

    public interface ISoundPlaybackFacade {
        void Play(string filename);
        void BeginPlay(string filename, bool loopSound);
        void StopPlay();
        void PlayNoWav(string filename, bool loopSound);
        void StopNoWav();
    }

    public interface ITaskService {
        System.Threading.Tasks.Task Run(Action action);

        /// <summary>
        /// The continuation runs only under the conditions set by continuationOptions. For example,
        /// OnlyOnFaulted skips it when the task succeeds.
        /// </summary>
        System.Threading.Tasks.Task Run(
            Action action,
            Action<System.Threading.Tasks.Task> continuationAction,
            System.Threading.Tasks.TaskContinuationOptions continuationOptions
        );

        System.Threading.Tasks.Task Run<T>(
            Func<T> function,
            Action<System.Threading.Tasks.Task<T>> continuationAction,
            System.Threading.Tasks.TaskContinuationOptions continuationOptions
        );
    }

    /// <summary>
    /// Implements both the generic and the non-generic IComparable, so instances sort both in
    /// generic collections and in APIs that use only the non-generic interface. Both comparisons
    /// should agree with TimeAsLong.
    /// </summary>
    public interface ITimeInfo : IComparable<ITimeInfo>, IComparable {
        long TimeAsLong { get; }
    }

    public interface ITimeService {
        DateTime Now { get; }
    }

    /// <summary>
    /// Callback is the action run while IsRunning is true. Start takes the interval between calls.
    /// </summary>
    public interface ITimer {
        Action Callback { get; set; }

        bool IsRunning { get; }

        void Start(TimeSpan interval);

        void Stop();
    }

    /// <summary>
    /// Returns the due time as Item1 and the period as Item2, both computed from the start time
    /// passed in.
    /// </summary>
    public interface ITimerIntervalCalculator {
        Tuple<int, int> GetDueTimeAndPeriod(DateTime startTime);
    }

    /// <summary>
    /// Disposable. Elapsed is raised between Start and Stop.
    /// </summary>
    public interface ITimerService : IDisposable {
        event Action Elapsed;

        void Start();

        void Stop();
    }

    /// <summary>
    /// The values are implicit and run from 0 to 10. Inserting or reordering a member shifts every
    /// value after it, which changes any overlay stored or compared as an int.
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
        Audio_Only
    }

    /// <summary>
    /// Serialized as the digit strings "0", "1" and "2", not as the member names. Both is its own
    /// value and is not the flag combination Input|Output.
    /// </summary>
    public enum InputOutputCapabilities : int {
        [XmlEnum("0")] Input = 0, // 0x00000000
        [XmlEnum("1")] Output = 1, // 0x00000001
        [XmlEnum("2")] Both = 2 // 0x00000002
    }

    /// <summary>
    /// Values 0 through 5 match the same-named members of JoystickButtonActionType, so a cast
    /// between the two enums keeps the meaning only in that range.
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
        Audio = 11 // 0x0000000B
    }

    /// <summary>
    /// From 6 upward this enum lists specific actions, while the category enum groups them. For
    /// example, PTZHome through PTZContinousZoomMinus (6–17) all belong to category PTZAction (6).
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
        TalkToCamera = 40 // 0x00000028
    }

    public enum LprFilterMode : int {
        BY_LICENSE_PLATE_TEXT = 0, // 0x00000000
        BY_GROUP = 1, // 0x00000001
        BY_LANE = 2, // 0x00000002
        BY_COUNTRY_CODE = 3 // 0x00000003
    }

    public enum LprMasterDataOperation : int {
        INSERT = 0, // 0x00000000
        UPDATE = 1 // 0x00000001
    }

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
    /// These flags start at 64, so modes can be combined. For example, Static|MovingObjects is 192.
    /// There is no member for 0, so an empty value prints as "0".
    /// </summary>
    [Flags, Serializable]
    public enum PrivacyMaskMode : int {
        Static = 64, // 0x00000040
        MovingObjects = 128, // 0x00000080
        OfficeMode = 256 // 0x00000100
    }

    /// <summary>
    /// The value 7 is not assigned. QVMS_API is the only member without a trailing comma, so a new
    /// member must add one first.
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
        QVMS_API = 12
    }

    /// <summary>
    /// The default value is Alarm (0), not None (-1). A fresh field therefore reads as an alarm
    /// recording until it is set. PreAlarm uses 255.
    /// </summary>
    public enum RecordingState : int {
        None = -1, // 0xFFFFFFFF
        Alarm = 0, // 0x00000000
        Normal = 1, // 0x00000001
        PreAlarm = 255 // 0x000000FF
    }

    [Serializable]
    public enum RenderModeType : int {
        HighQuality = 0, // 0x00000000
        HighSpeed = 1 // 0x00000001
    }

    public enum ReportMode : int {
        Unknown = 0, // 0x00000000
        ALARMQUERY = 1, // 0x00000001
        CAMUSAGEQUERY = 2, // 0x00000002
        SYSTEMQUERY = 3, // 0x00000003
        USERQUERY = 4 // 0x00000004
    }

    public enum ResizingMode : int {
        Auto = 0, // 0x00000000
        Hidden = 1, // 0x00000001
        Disabled = 2, // 0x00000002
        Visible = 3 // 0x00000003
    }

    /// <summary>
    /// The XmlEnum text always equals the numeric value, so rights are serialized as numbers.
    /// Configuration rights come in triples at base+0, base+1 and base+2 (Create, Configure,
    /// SeeConfiguration). For example, Map is 120, 121 and 122. The value 4 and the range 31–99 are
    /// unassigned.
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
        /// <summary>
        /// 363 and 364 continue the EventInterface triple at 360–362 rather than starting a new
        /// block of ten.
        /// </summary>
        [XmlEnum("363")] AccessControlUseDataEditor = 363L,
        [XmlEnum("364")] UseEventInterfaceCommands = 364L,
        [XmlEnum("370")] CompanyCalendarCreate = 370L,
        [XmlEnum("371")] CompanyCalendarConfigure = 371L,
        [XmlEnum("372")] CompanyCalendarSeeConfiguration = 372L
    }

    /// <summary>
    /// This is a bit mask, so one value can hold several shapes. For example, RECTANGLE|POLYGON is
    /// 5. NONE (0) is the empty set, and HasFlag(NONE) is always true.
    /// </summary>
    [Flags] public enum ShapeType : int {
        NONE = 0, // 0x00000000
        RECTANGLE = 1, // 0x00000001
        ELLIPSE = 2, // 0x00000002
        POLYGON = 4, // 0x00000004
        LINE = 8, // 0x00000008
        MULTILINE_POLYGON = 16, // 0x00000010
        MULTISEGMENT = 32, // 0x00000020
        CALIBRATION = 64 // 0x00000040
    }

    /// <summary>
    /// The values start at 1, so default(SpcAreaCommand) (0) matches no command. This differs from
    /// SpcAreaStatus, where 0 means UNSET.
    /// </summary>
    public enum SpcAreaCommand : int {
        SET = 1, // 0x00000001
        UNSET = 2, // 0x00000002
        FORCE_SET = 3 // 0x00000003
    }

    public enum SpcAreaStatus : int {
        UNSET = 0, // 0x00000000
        SET = 1 // 0x00000001
    }

    /// <summary>
    /// The command values (10–13) do not overlap the status values in SpcRuleStatus (0–10), except
    /// that 10 is DISCON there. Keep the two enums apart rather than casting between them.
    /// </summary>
    public enum SpcRuleCommand : int {
        ISOLATE = 10, // 0x0000000A
        DEISOLATE = 11, // 0x0000000B
        INHIBIT = 12, // 0x0000000C
        DEINHIBIT = 13 // 0x0000000D
    }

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
        DISCON = 10 // 0x0000000A
    }

    public enum StreamMode : int {
        Archive = 0, // 0x00000000
        Live = 1 // 0x00000001
    }

    [Serializable]
    public enum StreamingMode : int {
        Full = 0, // 0x00000000
        Reduced = 1 // 0x00000001
    }

    public enum StreamingProtocolType : int {
        UDP = 0, // 0x00000000
        TCP = 1 // 0x00000001
    }

    public enum TimeRange : int {
        NEVER = 0, // 0x00000000
        ONE_HOUR = 1, // 0x00000001
        ONE_DAY = 2, // 0x00000002
        ONE_WEEK = 3 // 0x00000003
    }

    public enum TrackingDataByteType : int {
        Target = 0, // 0x00000000
        Rule = 1, // 0x00000001
        AlertTarget = 2, // 0x00000002
        DeviceInfo = 3, // 0x00000003
        RuleCount = 4 // 0x00000004
    }

    public enum TrackingDataPathBase : int {
        center = 0, // 0x00000000
        foot = 1 // 0x00000001
    }

    /// <summary>
    /// A flags enum without a zero member, so several classes can be set at once. For example,
    /// Human|Vehicle is 3. An unset value is 0 and prints as "0".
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
    }

    /// <summary>
    /// Gender uses bits 1 and 2, and age uses bits 4 and 8. The "unknown" values set both bits of
    /// their pair, for example UnknownGender = 3 and UnknownAge = 12. As a result, HasFlag(Male) is
    /// also true for UnknownGender, so test the exact pair to tell them apart. Example: Male|Adult
    /// is 5.
    /// </summary>
    [Flags]
    public enum TrackingDataTargetClassificationSubtypeHuman : int {
        /// <summary>
        /// With a value of 0, HasFlag(Unknown) is true for every value, so compare with == to
        /// detect it.
        /// </summary>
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
    /// This is not a flags enum. The values run in sequence and cannot be combined.
    /// </summary>
    public enum TrackingDataTargetClassificationSubtypeVehicle : int {
        UnknownVehicle = 0, // 0x00000000
        PassengerCar = 1, // 0x00000001
        Truck = 2, // 0x00000002
        Bus = 3, // 0x00000003
        Vessel = 4, // 0x00000004
        Plane = 5, // 0x00000005
        Helicopter = 6 // 0x00000006
    }

    /// <summary>
    /// The values start at 1, so a zero default is not a valid stream type.
    /// </summary>
    public enum TranscodingStreamType : int {
        RTSP = 1, // 0x00000001
        ProprietaryBase64 = 2 // 0x00000002
    }

    /// <summary>
    /// The default value is Unknown (0), so an unset transmission type is always reported as
    /// unknown.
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
        SRTP_Over_UDP_Multicast = 12 // 0x0000000C
    }

    /// <summary>
    /// User and Admin are aliases of LOGICAL (1) and PHYSICAL (2), so each value has two names.
    /// There is no member for 0, which is the default value.
    /// </summary>
    public enum TreeType : int {
        LOGICAL = 1, // 0x00000001
        PHYSICAL = 2, // 0x00000002
        [Obsolete("Use TreeType.LOGICAL instead", false)]
        User = 1, // 0x00000001
        [Obsolete("Use TreeType.PHYSICAL instead", false)]
        Admin = 2 // 0x00000002
    }
}
