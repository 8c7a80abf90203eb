/*
 * Adapts a video installation reached through the SolneDor business-logic library to the NVR
 * adapter interfaces it implements: it logs in, discovers devices, cameras, triggers, branches and
 * layouts, and exposes them through maps keyed by IDs that embed the installation GUID. Logins go
 * through a static, reference-counted cache, so adapters with the same host, user, password and
 * preferred core share one installation connection; Logout and Clean release that share. After
 * login, DiscoverEntities fills the maps in a fixed order because later steps read what earlier
 * ones stored, and Refresh clears and rebuilds them. Installation events refresh PTZ preset data
 * and feed an alarm queue that REST callers drain as a list or as a JSON string. Assembly-resolve
 * handlers and an isolated AppDomain factory let adapter copies load their dependencies from the
 * adapter's own folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.Policy;
using System.Text;
using Ocularis;
using DortaVo;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.License;
using SolneDor.BusinessLogic.PTZ;
using SolneDor.DataAccess;
using OcularisSharedTools;
using HeavyweightEntityBase = SolneDor.BusinessLogic.HeavyweightEntity;

using ILogger = DortaVo.Logging.ILogger;

using ErrorCode = SolneDor.Base.ErrorCode;
namespace CayugaAdapter
{
    /// <summary>
    /// Main adapter class representing the root element of the cayuga system.
    /// </summary>
    [Guid("44AAAC33-F45D-4705-8876-DFB82486F8AA")]
    [ComVisible(true)]
    [ProgId("OnSSI.CayugaAdapter.1")]
    public partial class CayugaAdapter : MarshalByRefObject,
        INVRAdapter,
        INVRAdapter2,
        INVRAdapter4,
        INATProvider,
        ILayoutServer,
        INVRAdapter6,
        IErrorNotify,
        IMultistreamProvider,
        INVRAdapter8,
        IRefreshable,
        ICleanable,
        IFailoverHostProvider,
        IBranchProvider,
        ISimpleNVRInterface,
        ISimpleNVRInterface2,
        IDomainWrapper,
        IJsonLayoutProvider,
        ITriggerHost,
        IPrivilegeValidator,
        IJSONViewcontentProbe,
        INVRLicenseProvider,
        IRESTEventListProvider,
        IEventInterfaceProvider

    {

        /// <summary>
        /// Created on the first read of TriggerButtonHelper from the ButtonHelper singleton, then
        /// kept for the adapter's lifetime.
        /// </summary>
        private ButtonHelper _triggerButtonHelper;
        /// <summary>
        /// Host and port of the failover service found by DiscoverFailoverHost. The port is kept as
        /// text because GetFailoverPort hands it out as a string. Both keep their last values when
        /// a later discovery throws, so HasFailover, not these fields, tells whether they are
        /// current.
        /// </summary>
        private string _failoverHost;
        private string _failoverPort; 
        /// <summary>
        /// Numeric result codes of the installation SDK. OK is zero and every other member is
        /// negative, and the codes are grouped by prefix into bands such as -20xxx, -21xxx, -33xxx
        /// and -50xxx. The adapter compares SDK results against them by casting, as in Detect and
        /// GetCachedEntry. buildValueToNameMap inverts the enum so status numbers can be printed by
        /// name.
        /// </summary>
        public enum SDKErrorCode
        {
            Exception = -33000,
            EntityNotFound = -33001,
            IllegalArgument = -33002,
            Disconnected = -33003,
            UnexpectedRequest = -33004,
            Disposed = -33005,
            ArgInvalid = -33008,
            AnswerInvalid = -33009,
            ClientAbortLocate = -33010,
            ClientAbortUser = -33011,
            ClientAbortProfile = -33012,
            InvalidEntity = -33013,
            NoProfileFound = -33014,
            NotSupported = -33017,
            CacheLocked = -33018,
            UDPPortError = -33019,
            ClientInsufficientRights = -33020,
            ClientZiplib = -33021,
            ClientMultiInstallationLoginNotLicensed = -33022,
            PasswordMustBeChanged = -33023,
            Canceled = -33030,
            ContentStreamTCPConnectionBroken = -33041,
            LowSystemResources = -33042,
            ImageFormatNotSupported64 = -33043,
            AudioFormatNotSupported64 = -33044,
            NoConfigMode64 = -33045,
            NoImage = -33047,
            NoSiPass64 = -33048,
            MediaFormatNotSupported = -33049,
            NotEmpty = -33098,
            NoFreeIDAvailable = -33099,
            ClientAviExportError = -33100,
            ClientAviExportFileAccess = -33101,
            ClientAviExportDirectoryAccess = -33102,
            ClientAviExportDirectoryDoesNotExist = -33103,
            ClientAviExportAborted = -33104,
            ClientAviExportOpenError = -33110,
            ClientAviExportAddFrameError = -33111,
            ClientAviExportCloseError = -33112,
            ClientMPEG4ExportNotSupported = -33113,
            ClientArchiveNoContent = -33150,
            ClientArchiveNoImage = -33151,
            ClientArchiveRangesNotYetValid = -33152,
            /// <summary>
            /// Shares the value -33513 with CmGetJpegSnapshot. Casting that number to the enum, or
            /// looking it up in valueToName, cannot tell the two names apart.
            /// </summary>
            ClientArchivecCacheMiss = -33513,
            AutPActiveDirectory = -33330,
            AutPADUnavailable = -33331,
            AutPADNoEntry = -33332,
            AutPADManyEntries = -33333,
            AutPADNoGroups = -33334,
            AutPADNoLocalGroups = -33335,
            DatabaseInfoCSVExportFailed = -33499,
            CmInvalidEntityType = -33501,
            CmTimeout = -33502,
            CmQueueOverflow = -33503,
            CmAnswerInvalid = -33504,
            CmParameterInvalid = -33505,
            CmNotRunning = -33506,
            CmInitSRPC = -33507,
            CmPresetPosition = -33508,
            CmEntityMgrBusy = -33509,
            CmNotInitialized = -33510,
            CmReadMultipleFrames = -33511,
            CmInvalidPresetPosition = -33512,
            CmGetJpegSnapshot = -33513,
            CmInvalidPresetName = -33514,
            DMAudioSendfailed = -33515,
            DMStartTalkingFailed = -33516,
            DMStopTalkingFailed = -33517,
            DMThresholdExceeded = -33518,
            EntityAccessDenied = -33597,
            VideoSourceOrServerDeactivated = -33598,
            CameraAccessDenied = -33599,
            ClientSipNotLicensed = -33600,
            ClientSipInvalidVaxVoipKey = -33601,
            ClientSipVaxVoipException = -33602,
            ClientSipVaxVoipError = -33603,
            ClientSipInitializing = -33604,
            ClientSipPortUsed = -33605,
            ClientSipOpening = -33606,
            ClientSipRegistering = -33607,
            DSAddingMPEG4DecoderError = -33701,
            DSAddingGenericSourceFilterError = -33702,
            DSRenderVideoError = -33703,
            DSGetVideoSizeError = -33704,
            DSConfigureVideoWindowError = -33705,
            DSGeneralRenderGraphError = -33706,
            DSSetupGraphError = -33707,
            DSSamplegrabberError = -33708,
            DSConfigureGenericSourceFilterError = -33709,
            DSAddingMJPEGDecoderError = -33710,
            DSUnknownError = -33711,
            DSPushNewSampleTimeout = -33712,
            DSUnsupportedEntityTypeForDirectShow = -33714,
            DSNoVideoSourceTypeSelected = -33715,
            DSInvalidResolution = -33716,
            DSPrivacyMaskNotAvailable = -33717,
            DSAddingBitmapScramblerDMOError = -33718,
            DSAddingJPEGDecoderError = -33719,
            DSPrivacyMaskOnlyWithDirectShow = -33720,
            DSAddingFilterError = -33721,
            DSFilterConnectError = -33722,
            DSAddingAviScalerError = -33723,
            DSImmervisionInitError = -33724,
            DewarpingSamsungNullPointer = -33725,
            DewarpingSamsungInvalidInput = -33726,
            DewarpingSamsungInvalidColorFormat = -33727,
            DewarpingSamsungInvalidParameterType = -33728,
            DewarpingSamsungInvalidImageRange = -33729,
            DewarpingSamsungInvalidCameraPosition = -33730,
            DewarpingSamsungInvalidViewType = -33731,
            DewarpingSamsungInvalidDisplayIndex = -33732,
            DSRenderInitializing = -33733,
            DewarpingErrorLoadingPlugin = -33734,
            DewarpingNotInitialized = -33735,
            DSUnknownVideoError = -33739,
            DSNoAudioSourceTypeSelected = -33740,
            DSRenderAudioError = -33741,
            DSAddingAudioDecoderError = -33742,
            DSAudioVolumeError = -33743,
            DSAudioCodecNotSupported = -33744,
            DSUnknownAudioError = -33750,
            ISearchError = -33751,
            ISearchWizardError = -33752,
            ISearchWildClickin = -33753,
            ISearchWrongFormat = -33754,
            ISearchTimeout = -33755,
            ISearchConnectionLost = -33756,
            ISearchThreadChaos = -33757,
            ISearchVideoCodec = -33758,
            InrNotFound = -33801,
            AlreadyPersonalized = -33802,
            NotPersonalized = -33803,
            ProductIdChanged = -33804,
            LicenseWebServiceFailed = -33810,
            LicenseUploadFailed = -33811,
            ExcelExportDirectoryDoesNotExist = -33851,
            ExcelExportUnableCreateDocument = -33852,
            ExcelExportOutputFolderNotSet = -33853,
            ExcelExportOutputFilenameNotSet = -33854,
            ExcelExportNoExcelInstalled = -33855,
            ExcelExportUnableCreateWorksheet = -33856,
            ExcelExportUnableToInitExcelWriter = -33857,
            ExcelExportInteropObjectDoesNotExist = -33858,
            ExcelExportExcelWriterIsnull = -33859,
            ExcelExportUnableToSaveTheFile = -33860,
            ExcelExportNoWorkbookExists = -33861,
            ExcelExportWorkSheetDoesNotExist = -33862,
            ExcelExportUnableToFormatCellOrRow = -33863,
            CSIUnknown = -33900,
            CSIProfileNotFound = -33901,
            CSIProfileNotEnabled = -33902,
            CSIWrongProfile = -33903,
            PathNotSet = -33910,
            FolderDoesNotExist = -33911,
            FileStreamIsNull = -33912,
            EmbeddedException = -33920,
            PTZPresetPtzCamObjectNotSet = -33922,
            PTZMgrActiveEntityNotSet = -33923,
            PTZNoInstallationID = -33924,
            PTZInstallationMgrNotSet = -33925,
            PTZPresetNameInvalid = -33926,
            PTZCallbackNotSet = -33927,
            PTZUnableMoveToPresetPosition = -33928,
            CMSExceptionError = -33930,
            CMSDisplayAddError = -33931,
            CMSPerspectiveAddError = -33932,
            AlarmZoneNotDefined = -33933,
            CurrentZoneNotDefined = -33934,
            AlarmEventNotFound = -33935,
            StartAlarmRecordingError = -33936,
            StopAlarmRecordingError = -33937,
            DisplayMappingInComplete = -33938,
            SOAPSessionTimeout = -33940,
            ConfigurationSingleConfigNotAllowed = -33941,
            DewarpingCheckFrameFailed = -33942,
            DewarpingDewarpFrameFailed = -33943,
            DewarpingDewarpFrameException = -33944,
            /// <summary>
            /// OK is the only non-negative member, so any other value of this enum is a failure in
            /// its own terms.
            /// </summary>
            OK = 0,
            Unknown = -1,
            SslUnknown = -20001,
            SslInvalidArgument = -20002,
            SslMissingMandatoryArgument = -20003,
            SSlObjectAlreadyShutdown = -20004,
            SslCreatingConnector = -20005,
            SslCreatingSrpcConnection = -20006,
            SslSrpcRejected = -20007,
            SslTimeout = -20008,
            SslNotImplemented = -20009,
            SslEstablishingServerSocket = -20010,
            SslClosingServerSocket = -20011,
            SslFileDoesNotExist = -20020,
            SslFileTooLarge = -20021,
            SslFileIO = -20022,
            SslFileZip = -20023,
            CameraDefinitionsUnmodified = -20024,
            SslReadingConfFileFailed = -20030,
            SslWritingConfFileFailed = -20031,
            SslConfTypeUnknown = -20032,
            SslConfWrongType = -20033,
            SslConfMinValue = -20034,
            SslConfMaxValue = -20035,
            SslConfInvalidValue = -20036,
            SslConfSettingValue = -20037,
            SslSrpcQueueOversized = -20038,
            SslCreatingConfFileFailed = -20039,
            SslNoSmnpLoggerSpecified = -20040,
            SslNoNtLoggerSpecified = -20041,
            SslSnmpNotInitialized = -20042,
            SslNtNotInitialized = -20043,
            SslNtAndSnmpNotInitialized = -20044,
            SslSendingMail = -20050,
            SslEmailQueueFull = -20051,
            SslSmtpHostUnknown = -20052,
            SslAuthenticationFailed = -20053,
            SslFloodProtection = -20054,
            SslRetrievingMetadata = -20060,
            SslMissingDiagTable = -20061,
            SslConnectionNull = -20062,
            SslNoFreeConnection = -20063,
            SslCannotInitializeConnectionMgr = -20064,
            SslLogonFailed = -20065,
            /// <summary>
            /// Obsolete members stay in the enum so that their numeric values still have a name
            /// when they arrive from the SDK.
            /// </summary>
            [Obsolete]
            SslCannotRestore = -20066,
            [Obsolete]
            SslCannotAddValue = -20067,
            [Obsolete]
            SslCannotWriteVolumeInf = -20068,
            [Obsolete]
            SslCannotSetState = -20069,
            [Obsolete]
            SslCannotGetVolumeInfo = -20070,
            [Obsolete]
            SslCannotGetState = -20071,
            [Obsolete]
            SslCannotGetCache = -20072,
            SslCannotSetCache = -20073,
            [Obsolete]
            SslCannotGetUsedSize = -20074,
            SslCannotAnalyzeOrRepairDB = -20075,
            [Obsolete]
            SslCannotRecognizeError = -20076,
            SslTcpNotReachable = -20100,
            SslHttpUnauthorized = -20101,
            SslHttpNoValidServerPushStream = -20102,
            SslHttpServerPushStreamClosed = -20103,
            SRPCUnknown = -20200,
            SRPCInternal = -20201,
            SRPCArgInvalid = -20202,
            SRPCTimeout = -20203,
            SRPCWrongTypeException = -20204,
            SRPCRequestUnknown = -20205,
            SRPCObjectAlreadyShutdown = -20206,
            SRPCDisposed = -20207,
            SRPCNoConnectionInfo = -20208,
            SRPCIOException = -20210,
            SRPCSocketNotAvailable = -20211,
            SRPCNotConnected = -20214,
            SRPCConnectionClosed = -20219,
            SRPCResponseNotValid = -20220,
            SRPCProtocolFailure = -20221,
            SRPCCryptoInitFailed = -20230,
            SRPCEncryptionFailed = -20231,
            SRPCDecryptionFailed = -20232,
            SRPCUnencrptedMessage = -20233,
            SRPCUnexpectedEncryption = -20234,
            [Obsolete]
            ProxyUnknown = -20300,
            [Obsolete]
            ProxyInternal = -20301,
            [Obsolete]
            ProxyArgInvalid = -20302,
            [Obsolete]
            ProxyTimeout = -20303,
            [Obsolete]
            ProxyObjectAlreadyShutdown = -20304,
            ProxyInitializationFailed = -20310,
            [Obsolete]
            EmpUnknown = -20400,
            [Obsolete]
            EmpInternal = -20401,
            [Obsolete]
            EmpArgInvalid = -20402,
            [Obsolete]
            EmpTimeout = -20403,
            [Obsolete]
            EmpObjectAlreadyShutdown = -20404,
            [Obsolete]
            EmpInitializationFailed = -20410,
            LicenseFileInvalid = -20900,
            LicenseInvalid = -20901,
            LicenseIPDoesNotMatch = -20902,
            LicenseTooMuchRemoteConnections = -20903,
            LicenseTooMuchCameras = -20904,
            LicenseTooMuchClients = -20905,
            LicenseNoRemoteAccess = -20906,
            LicenseExpired = -20907,
            LicenseWrongVersion = -20908,
            LicenseNotValidFor51 = -20909,
            LicenseNotValidFeatureList = -20910,
            LicenseNotValidFor52 = -20911,
            LicenseTooMuchIOs = -20912,
            LicenseTooMuchVOIPs = -20913,
            LicenseNotValidForThisVersion = -20914,
            LicenseEncryptionDisabled = -20915,
            LicenseTooManyCountingMachines = -20916,
            LicenseTooManyPointOfSales = -20917,
            LicenseTooManyAutomaticTellingMachines = -20918,
            LicenseTooManyLPRLanes = -20919,
            LicenseTooManyMotionScramblings = -20920,
            LicenseTrialPeriodExceeded = -20921,
            LicenseTrialMachineIDNotValid = -20922,
            LicenseTooManySAEnterprise = -20923,
            LicenseTooManySAPremium = -20924,
            LicenseTooMany3rdPartyDisplayAgents = -20925,
            LicenseOpcNotAllowed = -20926,
            LicenseTooManySABasic = -20927,
            LicenseNoAccessControl = -20928,
            LicenseTooManyChannelCountingEnterprise = -20929,
            LicenseAccessIntercomNotAllowed = -20930,
            LicenseTooManyDisplayAgents = -20931,
            LicenseTooManyMotionDetection = -20932,
            LicenseIntrusionDetectionNotAllowed = -20933,
            LicenseTooManyVcaApiChannels = -20934,
            LicenseTooManyUsers = -20935,
            REUnknown = -21000,
            REArgInvalid = -21001,
            REConfInvalid = -21002,
            REInitConnector = -21010,
            REEstablishingDaemon = -21011,
            REReqUnknown = -21012,
            REDeviceAlreadyStarted = -21013,
            RECannotCreateDevice = -21014,
            REDeviceUnknown = -21015,
            RECreatingConnector = -21016,
            REAlreadyShuttingDown = -21017,
            RECreatingCnfMgr = -21018,
            REDeviceNotSupported = -21019,
            CMUnknown = -21600,
            CMArgInvalid = -21601,
            CMConfInvalid = -21602,
            CMNetwork = -21603,
            CMCreatingConnector = -21604,
            CMCreatingTcpDaemon = -21605,
            CMCReatingLogger = -21606,
            CMCreatingEntMgr = -21607,
            CMReqUnknown = -21608,
            CMAlreadyShuttingDown = -21609,
            CMServerSocketBinding = -21610,
            CMNotSupported = -21611,
            CMNotAllowed = -21612,
            CMNoComputerEntityFound = -21620,
            CMEntMgrNotReached = -21621,
            CMRegisteringEntity = -21622,
            CMDBAccessFailed = -21630,
            CMLocatingDBFailed = -21631,
            CMInvalidOpeningMode = -21632,
            CMCRHNotRegistered = -21640,
            CMNoValidServerPushStream = -21650,
            CMServerPushStreamClosed = -21651,
            CMCreatingServerPushClient = -21652,
            CMInvalidPTZParameters = -21653,
            CMHttpGETRequestFailed = -21654,
            CMTcpNotReachable = -21656,
            CMHttpNotAuthorized = -21657,
            CMCannotCreateDevice = -21658,
            CMRtspRequestFailed = -21659,
            CMRtspNoSessionIDAcquired = -21660,
            CMMobotixNoFrameAvailable = -21661,
            CMRtspNotReachable = -21662,
            CMVideoLoss = -21663,
            CMInsufficientFirmwareVersion = -21668,
            CMTimeNotSynchronizedWithCamera = -21669,
            CMActionUnknown = -21670,
            CMInitializingAction = -21671,
            CMActionTypeUnknown = -21672,
            CMAnnouncingReqEventFailed = -21673,
            CMAlarmRecordingStillActive = -21674,
            CMInvalidRecording = -21675,
            CMDeviceUnknown = -21676,
            CMStartingAlarmRecordingFailed = -21677,
            CMInvalidEncoding = -21678,
            CMCannotReadDigitalInput = -21679,
            CMTooManyThreads = -21680,
            CMInvalidContentStream = -21681,
            CMCreatingLiveStream = -21682,
            CMUnknownPreset = -21683,
            CMContentstreamBusy = -21684,
            CMSPSDiagnosis = -21685,
            CMReadingContentFrame = -21686,
            CMInvalidContentFrame = -21687,
            CMFtpExportFailed = -21688,
            CMLoggingToLocalDB = -21689,
            CMStartAlarmRecording = -21690,
            CMConnectToLocalSqlDB = -21691,
            CMTooManyParallelAccesses = -21692,
            CMFirmwareNotSupported = -21693,
            CMDVRNoImageAvailible = -21694,
            CMInvalidControl = -21695,
            CMCheckDeviceInfosUnknown = -21696,
            CMCheckDeviceInfosInvalidType = -21697,
            CMCheckDeviceInfosInvalidHost = -21698,
            CMCheckDeviceInfosInvalidPort = -21699,
            CMCheckDeviceInfosInvalidHostOrPort = -21700,
            CMCheckDeviceInfosInvalidAuthorization = -21701,
            CMInvalidResolution = -21710,
            CMInvalidImage = -21711,
            CameraDisabled = -21712,
            MDUnknown = -23000,
            MDInternal = -23001,
            MDArgInvalid = -23002,
            MDConfInvalid = -23003,
            MDAlreadyShuttingDown = -23004,
            MDFileTooLargs = -23010,
            MDTooManyClients = -23020,
            MDTooManyLogins = -23021,
            MDNetwork = -23030,
            MDReqInvalid = -23031,
            MDReqFailed = -23032,
            MDReqUnknown = -23033,
            MDRPCProtocol = -23034,
            MDReqTimeout = -23035,
            MDSUnknown = -23100,
            MDSArgsInvalid = -23101,
            MDSInternal = -23102,
            MDSConfInvalid = -23103,
            MDSAlreadyShuttingDown = -23104,
            MDSEstablishingDaemon = -23105,
            MDSCreatingTcpDaemon = -23106,
            MDSCreatingLogger = -23107,
            MDSReqUnknown = -23108,
            MDSCreatingDeviceFailed = -23110,
            MDSCreatingConnector = -23111,
            MDSEntMgrNotReached = -23112,
            MDSCreatingEntMgr = -23113,
            MDSNoComputerEntityFound = -23114,
            MDSRegistering = -23115,
            MDSCannotAccessArchiveMgr = -23120,
            MDSMntZone = -23121,
            MDSZoneAlreadyExists = -23122,
            MDSZoneNotFound = -23123,
            MDSCreatingSeqDir = -23124,
            MDSCreatingDir = -23125,
            MDSInvalidDir = -23126,
            MDSNoWritableZone = -23128,
            MDSContentUnknown = -23129,
            MDSGetContentListFailed = -23130,
            MDSCreatingContent = -23131,
            MDSOpeningContentFailed = -23132,
            MDSRecordingModeInvalid = -23133,
            MDSSeqInfoAlreadyExists = -23140,
            MDSSeqInfoNotAvailable = -23141,
            MDSSeqInfoInvalid = -23142,
            MDSIndexDoesNotExist = -23150,
            MDSIndexInvalid = -23151,
            MDSIndexNotReadable = -23152,
            MDSIndexNotWritable = -23153,
            MDSTileAlreadyExists = -23160,
            MDSTileNotValid = -23161,
            MDSTileAlreadyClosed = -23162,
            MDSClosingTile = -23163,
            MDSWrongAccessMode = -23164,
            MDSCreatingTile = -23165,
            MDSGettingTile = -23166,
            MDSRemovingTileFailed = -23167,
            MDSFrameNotAvailable = -23168,
            MDSWriteFrameFailed = -23169,
            MDSReadNextFrameFailed = -23170,
            MDSReadPrevFrameFailed = -23171,
            MDSReadNearFrameFailed = -23172,
            MDSTileIsEmpty = -23173,
            MDSTileIsFull = -23174,
            MDSRemovingFile = -23180,
            MDSDirectoryDoesNotExist = -23181,
            MDSNoDirectory = -23182,
            MDSNotWritable = -23183,
            MDSFileAccess = -23184,
            MDSDirectoryInvalid = -23185,
            MDSExportDirDoesNotExist = -23190,
            MDSExportDirNotWritable = -23191,
            MDSExportDirInvalid = -23192,
            MDSExportNoContentData = -23193,
            MDSExportMissingDefaultPassword = -23194,
            MDSRemovingDataFailed = -23226,
            MDSRecordingAlreadyStopped = -23227,
            MDSLastFullFrameTooOld = -23228,
            MDCSUnknown = -23400,
            MDCSArgInvalid = -23401,
            MDCSConfInvalid = -23410,
            MDCSConfFileDoesNotExist = -23411,
            MDCSCreatingCnfMgr = -23412,
            /// <summary>
            /// These obsolete Core codes in the -25xxx band name their replacements in the -50xxx
            /// band through their messages. For example, CoreStartupNotFinished (-25000) points to
            /// StartupNotFinished (-50000).
            /// </summary>
            [Obsolete("Use StartupNotFinished")]
            CoreStartupNotFinished = -25000,
            [Obsolete]
            CoreArgumentNull = -25001,
            [Obsolete("Use FunctionUnsupported")]
            CoreFunctionUnsupported = -25002,
            [Obsolete("Use CoreInBufferOverflow")]
            CoreInQueueOverflow = -25101,
            [Obsolete("Use CoreCouldNotDeliverResponse")]
            CoreCannotDeliverResponse = -25102,
            [Obsolete("Use ResponseIsNull")]
            CoreResponseNull = -25103,
            [Obsolete("Use RequestSourceIsNull")]
            CoreRequestSourceNull = -25104,
            [Obsolete("Use CoreDatabase")]
            CoreDB = -25200,
            [Obsolete("Use CoreDatabaseInsert")]
            CoreDBInsert = -25201,
            [Obsolete]
            CoreDBUpdate = -25202,
            [Obsolete("Use CoreDatabaseDelete")]
            CoreDBDelete = -25203,
            [Obsolete("Use DataObjectNull")]
            CoreDataObjectNull = -25401,
            [Obsolete("Use DataObjectInvalid")]
            CoreDataObjectInvalid = -25402,
            [Obsolete]
            CoreArgInvalidOrMissing = -25403,
            ATInternal = -34000,
            ATParameterNull = -34001,
            ATLogonFailed = -34100,
            ATCannotAddVolume = -34101,
            ATCannotRestore = -34102,
            ATCannotWriteVolumeInf = -34103,
            LMInternal = -35000,
            LMTooFewArguments = -35101,
            LMIngnoredRemoteShutdown = -35102,
            LMFunctionUnsupported = -35103,
            LMINRMustBeSpecified = -35100,
            LMCannotObtainNewINR = -35200,
            LMINRDoesNotExist = -35201,
            LMCannotRetrieveFeatures = -35202,
            LPRGeneralError = -39000,
            LPRNoHardwareFound = -39001,
            LPRWrongEngine = -39002,
            LPRHardwareError = -39003,
            LPRBadConfig = -39010,
            LPRNoVideo = -39011,
            LPROutOfMemory = -39020,
            LPRShutDown = -39021,
            LPRTimeOut = -39022,
            LPRNoExtConnection = -39023,
            LPRSQLNoRights = -39024,
            LPRSQLNoContent = -39025,
            LPRSQLQueryFail = -39026,
            LPRSQLUpdateFail = -39027,
            LPRToManyEvents = -39028,
            LPRNoEvents = -39029,
            LPRLicensePlateAlreadyExists = -39030,
            LPRLicensePlateDoesNotExist = -39031,
            VA_SignalError = -39051,
            VA_VideoError = -39052,
            VA_ThirdPartyCommunicationError = -39053,
            NoFreeTranscodingChannel = -39101,
            TranscodingChannelNotFound = -39102,
            TranscodingError = -39103,
            TranscodingErrorTimeout = -39104,
            VideowallInstanceForTileNotFound = -39201,
            VideowallTileNumberNotFound = -39202,
            VideowallTileNumberMismatch = -39203,
            VideowallInstanceForModuleIDNotFound = -39204,
            DigitalBarriersChannelNotYetReady = -39401,
            WebClientUnknown = -40001,
            WebClientSOAP = -40100,
            WebClientCannotCreateSOAP = -40101,
            WebClientCannotCreateGateway = -40102,
            WebClientAlgorithm = -40103,
            GatewayUnknown = -40200,
            GatewayMethodError = -40201,
            GatewayMethodException = -40202,
            GatewayClosed = -40203,
            GatewayNotYetConnected = -40204,
            GatewayAlreadyConnected = -40205,
            GatewayValueNull = -40206,
            RtspRequestFailed = -40301,
            RtspNotReachable = -40302,
            RtspNoSessionID = -40303,
            RtspClosedByRemoteHost = -40304,
            TcpConnectionClosed = -40401,
            NetworkRequestNull = -40402,
            NetworkSocketNull = -40403,
            NetworkOutstreamNull = -40404,
            CoreInBufferOverflow = -50050,
            CoreCouldNotDeliverResponse = -50051,
            ResponseIsNull = -50052,
            RequestSourceIsNull = -50053,
            CoreDatabase = -50054,
            CoreDatabaseInsert = -50055,
            CoreDatabaseDelete = -50056,
            StartupNotFinished = -50000,
            FunctionUnsupported = -50001,
            DataObjectNull = -50002,
            DataObjectInvalid = -50003,
            SingletonCrashed = -50004,
            CoreTooFewArguments = -50005,
            CoreProfileMustBeSpecified = -50100,
            CoreASIDMustBeSpecified = -50101,
            CoreETYIDMustBeSpecified = -50102,
            CoreEntityNameBeSpecified = -50103,
            CoreETTIDMustBeSpecified = -50104,
            CoreParentMustBeSpecified = -50105,
            CoreTreeTypeMustBeSpecified = -50106,
            CoreMIDMustBeSpecified = -50107,
            CoreTypeMustBeSpecified = -50108,
            CoreHostMustBeSpecified = -50109,
            CorePortMustBeSpecified = -50110,
            CoreStatusMustBeSpecified = -50111,
            CoreExtendMustBeSpecified = -50112,
            CoreVectorMustBeSpecified = -50113,
            CoreBackupNameMustBeSpecified = -50114,
            CoreActiveMustBeSpecified = -50115,
            CoreStatusCodeMustBeSpecified = -50116,
            CoreSMTPMustBeSpecified = -50117,
            CoreSenderMustBeSpecified = -50118,
            CoreMgmtHostMustBeSpecified = -50119,
            CoreListenPortMustBeSpecified = -50120,
            CoreSendPortMustBeSpecified = -50121,
            CoreLicenseMustBeSpecified = -50122,
            CoreSyncIDMustBeSpecified = -50123,
            CoreForwardedMustBeSpecified = -50124,
            CoreCallerIDMustBeSpecified = -50125,
            CoreUserIDMustBeSpecified = -50126,
            CoreUserMustBeSpecified = -50127,
            CorePasswordIDMustBeSpecified = -50128,
            CoreEIDMustBeSpecified = -50129,
            CoreSIDMustBeSpecified = -50130,
            CoreCIDMustBeSpecified = -50131,
            CoreTimeMustBeSpecified = -50132,
            CoreLicenseTypeMustBeSpecified = -50133,
            CoreActionIDMustBeSpecified = -50134,
            CoreClientIDMustBeSpecified = -50135,
            ClearSyncCounter = -50200,
            CoreCSMUnreachable = -50201,
            CoreFunctionalityOnlyAvailableAsCSS = -50202,
            CoreFunctionalityOnlyAvailableAsCSM = -50203,
            CoreFunctionalityOnlyAvailableWithWorkingCSM = -50204,
            CoreEDMDeletionError = -50300,
            CoreDatastoreEntryUpdated = -50301,
            CoreDatastoreEntryInserted = -50302,
            CoreDatastoreEntryNull = -50303,
            CoreCannotSetDatabaseVersion = -50304,
            CoreCheckingForVersionTable = -50305,
            CoreCreatingVersionTable = -50306,
            CoreCannotWriteUpdate = -50307,
            CoreRDS = -50308,
            CoreKeyNotInRDS = -50309,
            CoreDatabaseLoadWarning = -50310,
            CoreDatabaseEmergencyShutdown = -50311,
            CoreBackupDirectoryInvalid = -50330,
            CoreBackDirectoryNotReadable = -50331,
            CoreCreatingBackup = -50332,
            CoreREInvalidStatus = -50340,
            CoreWatchdogDied = -50341,
            CoreKeyManagerNotInitialzed = -50350,
            CorePreparePublicKey = -50351,
            CoreASIDNotFound = -50400,
            CoreNoAlarmsToBeConfirmed = -50401,
            CoreETIDNotExisting = -50402,
            CoreLimitExceed = -50403,
            CoreUserNotAutheticated = -50404,
            CoreUserDeactivated = -50405,
            CorePasswordWrong = -50406,
            CoreCallingUserUnknown = -50407,
            CoreMarkedAsDeleted = -50408,
            CoreTypeNotFound = -50409,
            CoreMIDNotFound = -50410,
            CoreNotAValidParent = -50411,
            CoreIDNotRegistered = -50412,
            CoreCyclesInTreeNotAllowed = -50413,
            CoreCannotGetActiveFlag = -50414,
            CoreNumberOfBlobsAreDifferent = -50415,
            CoreVersionNumberInvalid = -50416,
            CoreSocketNull = -50417,
            CoreOnlyViaSSL = -50418,
            CoreCannotAuthorizeUser = -50419,
            CoreCannotObtainMachineID = -50420,
            CoreVersionUuidInvalid = -50421,
            CoreVersionSaltInvalid = -50422,
            CoreCannotSetLicense = -50423,
            CoreDefinitionsUnmodified = -50424,
            CoreNoSuitableAndRunningREFound = -50425,
            CoreNoConfigurationFound = -50426,
            CoreNoPreferredREFound = -50427,
            CoreCannotStartDisabledDevice = -50428,
            CoreCannotStopDisabledDevice = -50429
        }
        /// <summary>
        /// Callback signature for alarm notifications carrying a single IAlarm.
        /// </summary>
        public delegate void AlarmEventHandler(IAlarm alarm);

        /// <summary>
        /// A public delegate field, not an event. Callers can assign it with = as well as +=, and
        /// assignment replaces every earlier subscriber.
        /// </summary>
        public AlarmEventHandler OnAlarmEvent;



        /// <summary>
        /// EventMode starts false, so SetClientInfo picks the first product identity unless a
        /// caller switches the property on before logging in. When trace logging is enabled, the
        /// SolneDor library logger is also pointed at Logs/Cayuga.log under the logger's working
        /// folder. The dependency resolve handler is registered here and detached in the finalizer.
        /// </summary>
        public CayugaAdapter()
        {
            EventMode = false;

            if (_log.IsTraceEnabled)
                SolneDor.Base.LoggerFactory.InitFromFileOrDefault("", System.IO.Path.Combine(_log.WorkingFolder, "Logs", "Cayuga.log"));

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve1;
        }


        /// <summary>
        /// Serves three dependency assemblies from the folder that holds the adapter assembly
        /// instead of the host application's probing path. Matching uses Contains on the full
        /// requested name, so every version or culture of these names gets the single file beside
        /// the adapter. Returning null for any other name leaves that binding failure to other
        /// handlers or to the runtime.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve1(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("Newtonsoft.Json"))
            {
                var assemblyName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Newtonsoft.Json.dll");
                return Assembly.LoadFrom(assemblyName);
            }

            if (args.Name.Contains("System.Runtime.CompilerServices.Unsafe"))
            {
                var assemblyName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "System.Runtime.CompilerServices.Unsafe.dll");
                return Assembly.LoadFrom(assemblyName);
            }

            if (args.Name.Contains("System.Numerics.Vectors"))
            {
                var assemblyName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "System.Numerics.Vectors.dll");
                return Assembly.LoadFrom(assemblyName);
            }

            return null;
        }

        /// <summary>
        /// Lazily fetched on first access; later reads return the cached instance.
        /// </summary>
        internal ButtonHelper TriggerButtonHelper
        {
            get
            {
                if (null == _triggerButtonHelper)
                    _triggerButtonHelper = ButtonHelper.GetInstance();
                return _triggerButtonHelper;
            }
        }

        /// <summary>
        /// Finalizer that detaches the resolve handler added in the constructor.
        /// </summary>
        ~CayugaAdapter()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve1;
        }  // destructor

        /// <summary>
        /// Protocol and product name are set by SetProductType from the license after login. Both
        /// are empty strings until then.
        /// </summary>
        public string Protocol()
        {
            return _protocol;
        }
        public string ServerProductName()
        {
            return _productName;
        }


        /// <summary>
        /// Only records the flag in _bUsingNAT. The connection-level NAT switch is set by the login
        /// cache from its own NAT check.
        /// </summary>
        public void UseNAT(bool bUseNat)
        {
            _bUsingNAT = bUseNat;
        }


        /// <summary>
        /// Read by DiscoverEntities to decide whether layouts are discovered and the view-setup
        /// right is computed, so it must be set before Login or Refresh to take effect.
        /// </summary>
        public void LiteMode(bool bIsLiteMode)
        {
            _bIsLiteMode = bIsLiteMode;
        }

        /// <summary>
        /// Probes the host by connecting with empty credentials and returns true only when the SDK
        /// answers CoreUserNotAutheticated. Any other code, including OK, counts as no match. An
        /// unparsable host returns false, with _lastError set by GetHostAndPort. A new _clientInfo
        /// replaces any earlier one, so a Detect after Login drops the stored credentials. The
        /// timeout is only logged.
        /// </summary>
        public bool Detect(string host, TimeSpan timeout)
        {
            _log.Info(String.Format("Detect(host = {0}; timeout = {1})", host, timeout));
            if (!GetHostAndPort(host))
                return false;
            _clientInfo = new ClientLoginInfo();
            // The compatibility switch is cleared before each SDK Init, here and in
            // GetCachedEntry, so the framework's AesCryptoServiceProvider keeps its corrected
            // decryptor-reset behaviour for the connection about to be opened.
            AppContext.SetSwitch("Switch.System.Security.Cryptography.AesCryptoServiceProvider.DontCorrectlyResetDecryptor", false);
            _clientInfo.User = "";
            _clientInfo.Password = "";
            _clientInfo.Host = _host;
            _clientInfo.Port = _port;

            try
            {
                MethodResult<Guid> methodResult = InstallationManager.GetInstance().Init(_clientInfo, false);
                // Disconnect is called before the result code is inspected, whatever that code is,
                // so the probe does not keep its connection.
                InstallationManager.GetInstance().Disconnect(methodResult.ReturnValue);
                return (SDKErrorCode)methodResult.Result.Code == SDKErrorCode.CoreUserNotAutheticated;
            }
            catch (Exception e)
            {
                _lastError = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Selects which of the two product identities SetClientInfo passes to
        /// ProductInfo.SetCurrentProduct. It must be set before Login.
        /// </summary>
        public bool EventMode { get; set; }

        /// <summary>
        /// The static _loginLock serialises logins across every adapter instance in the AppDomain,
        /// because they share the static login cache. When this adapter already holds an
        /// installation, the call reports success without checking that host or user match the
        /// earlier login. Otherwise the credentials are stored and the private Login does the work.
        /// The timeout is only logged.
        /// </summary>
        public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout)
        {

            _log.Info(String.Format("Login(host = {0}; user = {1}; auth = {2}; timeout = {3})", host, user, auth, timeout));
            lock (_loginLock)
            {
                if (null != _install)
                {
                    _log.Debug("Double login to Cayuga");
                    return LoginResult.Successful;
                }
                SetClientInfo(host, user, pass, auth);
                return Login();
            }
        }

        /// <summary>
        /// Switches to another host with the stored credentials. Clearing _install lets Login get
        /// past its already-logged-in check. Refresh then clears the maps; its discovery needs
        /// _install, so the maps are refilled by the Login call. Authentication is rebuilt from
        /// UseActiveDirectory, so a WindowsOrNative login comes back as Windows, and the timeout is
        /// fixed at 30 seconds. An earlier Login must have set _clientInfo.
        /// </summary>
        public LoginResult LoginFailoverHost(string host)
        {
            _log.Info("LoginFailoverHost(host = " + host + ")");
            _install = null;
            Refresh();
            return Login(host, _clientInfo.User, _clientInfo.Password,
                _clientInfo.UseActiveDirectory ? Authentication.Windows : Authentication.Native, TimeSpan.FromSeconds(30));
        }


        /// <summary>
        /// Rebuilds _clientInfo from the arguments after GetHostAndPort has split the host. An
        /// invalid host returns false and leaves _clientInfo as it was. The preferred core is set
        /// only after SetPrefferedBranchID, otherwise null. Windows and WindowsOrNative both turn
        /// on directory authentication, and the directory server is parsed from the user name. The
        /// product identity chosen from EventMode is set process-wide through ProductInfo.
        /// </summary>
        private bool SetClientInfo(string host, string user, string pass, Authentication auth)
        {
            if (!GetHostAndPort(host))
                return false;
            _clientInfo = new ClientLoginInfo();
            _clientInfo.User = user;
            _clientInfo.Password = pass;
            _clientInfo.Host = _host;
            _clientInfo.Port = _port;
            if (_loginBranch)
                _clientInfo.PreferredCoreID = _prefferedBranchID;
            else
                _clientInfo.PreferredCoreID = null;

            if (auth.Equals(Authentication.Windows) || auth.Equals(Authentication.WindowsOrNative))
            {
                _clientInfo.UseActiveDirectory = true;
                _clientInfo.TryParseActiveDirectoryServerFromUsername();
            }

            if (!EventMode)
            {
                ProductInfo.SetCurrentProduct(SolneDor.Base.Product.OcularisPlayerService);
            }
            else
            {
                ProductInfo.SetCurrentProduct(SolneDor.Base.Product.OcularisMediaServer);
            }

            return true;
        }

        /// <summary>
        /// Second half of a login, run under _loginLock with _clientInfo prepared. The cache either
        /// shares an existing connection or opens one. A failed entry has no install; its message
        /// and code become the adapter's last error and are pushed to status listeners. On success
        /// the GUID is stored before DiscoverEntities, because every ID built by CreateDeviceID
        /// embeds it. Exceptions are logged and reported as Failed, leaving _install set if it was
        /// already assigned.
        /// </summary>
        private LoginResult Login()
        {
            try
            {
                _lastError = "";
                _loginEntry = _loginCache.GetCachedEntry(_clientInfo);
                if (_loginEntry.install == null)
                {
                    _lastError = _loginEntry.errorMessage;
                    m_iErrorCode = _loginEntry.errorCode;
                    if (_OnNVRStatusChanged != null)
                        _OnNVRStatusChanged(this, _lastError, NVRStatusMessageType.Error);
                    return LoginResult.Failed;
                }
                _install = _loginEntry.install;
                _installationGuid = _loginEntry.installguid;

                if (_OnNVRStatusChanged != null)
                    _OnNVRStatusChanged(this, "Logged in", NVRStatusMessageType.Info);

                SetNVRLicense(_loginEntry.install.LicenseAgent.CurrentLicense);

                if (!DiscoverEntities())
                    return LoginResult.Failed;

                // Remove cameras without a valid video entity
                List<ICamera> badCameras = new List<ICamera>();
                // Cameras without a video entity are collected first and removed afterwards,
                // because removing keys from a Dictionary while enumerating it throws
                // InvalidOperationException. This runs before LoadMics, so no microphone or
                // speaker of a dropped camera is gathered.
                foreach (KeyValuePair<string, ICamera> kvp in _cameraMap)
                {
                    var cayugaCamera = kvp.Value as CayugaCamera;
                    if (cayugaCamera._lwVideoEntity == null)
                    {
                        badCameras.Add(kvp.Value);
                    }
                }
                foreach (var badCam in badCameras)
                    _cameraMap.Remove(badCam.GetID());

                if (!LoadMics())
                    return LoginResult.Failed;
                LoadSpeakers();
                DiscoverFailoverHost();

                // Event subscription, and with it the alarm queue, is set up only when the host
                // process has exactly this name. In any other process, Login subscribes to no
                // installation events.
                if (Process.GetCurrentProcess().ProcessName == "OcularisMediaServer")
                {
                    SubscribeEvents();

                }

                return LoginResult.Successful;
            }

            catch (Exception e)
            {
                _log.Error("Error loggin into cayuga system.", e);
                _lastError = e.Message;
                return LoginResult.Failed;
            }
        }

        /// <summary>
        /// License and product identity are set together, so Protocol and ServerProductName always
        /// follow the license of the current connection.
        /// </summary>
        private void SetNVRLicense(License license)
        {
            _nvrLicense = license;
            SetProductType();
        }

        /// <summary>
        /// Locates the failover host of the installation
        /// </summary>
        private void DiscoverFailoverHost()
        {
            // Picks the failover endpoint from the branch of the first event recorder service. If
            // that branch's branch manager service runs on a host other than the login host, that
            // host becomes the failover. If it runs on the login host, the event recorder
            // service's location is used instead. A missing branch manager, or a failed locate,
            // leaves the failover fields as they were. Any exception, such as a lookup finding
            // nothing, clears only _hasFailover.
            try
            {

                long branchID = Install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.EventRecorderService).FirstOrDefault().GetBranchID();
                LightweightEntity branchManagerServiceEntity = Install.EntityAgent.GetLightweightEntitiesByTypeInBranch((SolneDor.Base.EntityType)EntityTypes.BranchManagerService,
                    branchID).FirstOrDefault();
                LightweightEntity eventRecorderServiceEntity = Install.EntityAgent.GetLightweightEntitiesByTypeInBranch((SolneDor.Base.EntityType)EntityTypes.EventRecorderService,
                    branchID).FirstOrDefault();
                if(null == branchManagerServiceEntity)
                    return;
                MethodResult<LocateServiceResult> bmResult = Install.EntityAgent.LocateService(branchManagerServiceEntity.ID);
                if (bmResult.Result == Error.OK)
                {
                    // Compared as plain strings, so the same machine given by name in one place
                    // and by address in the other counts as a different host.
                    if (bmResult.ReturnValue.ServiceHost != _host)
                    {
                        _failoverHost = bmResult.ReturnValue.ServiceHost;
                        _failoverPort = bmResult.ReturnValue.ServicePort.ToString();
                        _hasFailover = true;
                    }
                    else
                    {
                        MethodResult<LocateServiceResult> errResult = Install.EntityAgent.LocateService(eventRecorderServiceEntity.ID);
                        if (errResult.Result == Error.OK)
                        {
                            _failoverHost = errResult.ReturnValue.ServiceHost;
                            _failoverPort = errResult.ReturnValue.ServicePort.ToString();
                            _hasFailover = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                _hasFailover = false;
            }

            return;

        }

        // IFailoverHostProvider interface
        public String GetFailoverHost()
        {
            return _failoverHost;
        }

        // IFailoverHostProvider interface
        public string GetFailoverPort()
        {
            return _failoverPort;
        }

        // IFailoverHostProvider interface
        public bool HasFailover()
        {
            return _hasFailover;
        }

        //Remove a connection from the login cache.  
        public void Logout()
        {
            // Releases this adapter's share of the cached connection; the connection itself is
            // disconnected only when the cache count reaches zero. The connection-state handler is
            // detached before _install is cleared, because Install reads _install. Exceptions are
            // logged, not rethrown.
            try
            {
                _log.Info("Logout of Cayuga");
                ShutdownCameras();
                if (_loginEntry != null)
                {
                    _loginCache.RegisterLogout(_loginEntry);
                    _loginEntry = null;
                }
                Install.ConnectionStateChanged -= Install_ConnectionStateChanged;
                _clientInfo = null;
                _install = null;
                _installationGuid = Guid.Empty;

                if (_childDomain != null)
                {
                    // Unloading tears down the isolated domain and every object created in it. The
                    // field is reset so a second Logout does not unload again.
                    AppDomain.Unload(_childDomain);
                    _childDomain = null;
                }

            }
            catch (Exception e)
            {
                _log.Error("Error logging out from the adapter. Server: " + _host, e);
            }
        }

        /// <summary>
        /// Only logs. Releasing the connection is done by Logout and Clean.
        /// </summary>
        public void Shutdown()
        {
            _log.Info("Shutdown");
        }

        /// <summary>
        /// Return the last error encountered
        /// </summary>
        /// <returns></returns>
        public string GetErrorString()
        {
            return _lastError;
        }

        /// <summary>
        /// Return the last error code encountered
        /// </summary>
        /// <returns></returns>
        public int GetErrorCode()
        {
            // Set only when a cached login fails and not reset on success; 1 marks an
            // SRPCNoConnectionInfo failure.
            return m_iErrorCode;
        }

        /// <summary>
        /// Created on the first call and reused afterwards. _bViewSetup is copied at creation, so a
        /// later lite-mode DiscoverEntities does not change a rights object already handed out.
        /// </summary>
        public IUserRights UserRights()
        {
            if (_userRights == null)
            {
                _userRights = new CayugaUserRights();
                _userRights._parent = this;
                _userRights._bViewSetup = _bViewSetup;
            }

            return _userRights;
        }

        /// <summary>
        /// Grants log-off to every caller: the arguments are not checked and the result is always
        /// true.
        /// </summary>
        public bool GetClientLogOffPrivilege(string username, string password, byte type)
        {
            return true;
        }

        /// <summary>
        /// Access Cameras
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ICamera> Cameras()
        {
            // Returns a snapshot list, so callers can enumerate it while Refresh rebuilds the map.
            return _cameraMap.Values.ToList();
        }

        public IEnumerable<IHardwareDevice> HardwareDevices()
        {
            // Devices without cameras are hidden. Where is lazy, so the filter runs each time the
            // result is enumerated and reflects the map at that moment, not at the call.
            return _hardwareDevices.Values.Where(h => h.GetCameras().Count() != 0);
        }

        /// <summary>
        /// Unknown IDs give null rather than an exception.
        /// </summary>
        public ICamera GetCameraById(string id)
        {
            if (!_cameraMap.ContainsKey(id))
                return null;
            return _cameraMap[id];
        }

        /// <summary>
        /// Alerts, inputs and relays are not exposed at adapter level: each call returns a new
        /// empty list.
        /// </summary>
        public IEnumerable<IAlert> Alerts()
        {
            return new List<IAlert>();
        }

        public IEnumerable<IInput> Inputs()
        {
            return new List<IInput>();
        }

        /// <summary>
        /// Unlike Cameras, this returns the live Values view. Enumerating it while Refresh clears
        /// the map throws InvalidOperationException.
        /// </summary>
        public IEnumerable<IMicrophone> Mics()
        {
            return _mics.Values;
        }

        public IEnumerable<IRelay> Relays()
        {
            return new List<IRelay>();
        }

        public IEnumerable<ISpeaker> Speakers()
        {
            return _speakers.Values;
        }

        public IEnumerable<ITrigger> Triggers()
        {
            return _triggers.Values;
        }

        public IEnumerable<IStreamClassification> StreamClassifications()
        {
            return _streamClassifications.Values;
        }

        /// <summary>
        /// Null before login and after Logout or Clean. Code that uses it must run while a login is
        /// held.
        /// </summary>
        public InstallationFacade Install
        {
            get { return _install; }
        }

        /// <summary>
        /// Key of the synthetic "[Auto]" classification, such as "&lt;guid&gt;_autoClassification".
        /// It does not follow the CreateDeviceID pattern, so it cannot collide with an ID-based
        /// classification key such as "&lt;guid&gt;_5_classification".
        /// </summary>
        internal string AutoClassificationGUID {
            get { return _installationGuid+"_autoClassification"; }
        }

        /// <summary>
        /// Splits "host[:port]" into _host and _port, with 60000 as the default port. For
        /// "name:7000" the host is "name" and the port is 7000. With more than one colon only the
        /// first two pieces are used, so an IPv6 literal is split at its colons too. A non-numeric
        /// port makes Int32.Parse throw into the outer catch. The host is accepted if it parses as
        /// an IP address or DNS resolves it. Otherwise _lastError is set and false returned; _host
        /// and _port keep the parsed values.
        /// </summary>
        private bool GetHostAndPort(string host)
        {
            _host = host;
            _port = 60000;
            try
            {
                // Get the port separated from the host string
                string[] parts = host.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    _host = parts[0];
                    _port = Int32.Parse(parts[1]);
                }
                else
                {
                    if (parts.Length > 0)
                        _host = parts[0];
                }

                // Validate the sytanx of the IP address...

                bool isHostnameOrIP = false;
                try
                {
                    // Test based on IP address match...
                    System.Net.IPAddress ip = null;
                    if (System.Net.IPAddress.TryParse(_host, out ip))
                    {
                        isHostnameOrIP = true;
                    }
                }
                catch
                {
                }
                if (!isHostnameOrIP)
                {
                    // The other test is for a cases where the hosts file is set up or if the nvr is on a domain...
                    try
                    {
                        // The resolved addresses are discarded; all that matters is that DNS
                        // answered without throwing. The call can block for the resolver's
                        // timeout.
                        System.Net.Dns.GetHostAddresses(_host);
                        isHostnameOrIP = true;
                    }
                    catch
                    {
                    }
                }

                if (!isHostnameOrIP) throw new Exception("Invalid host entry.");
            }
            catch (Exception)
            {
                _lastError = "Invalid host entry.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method reads the Package data from the license
        /// and sets the strings which are reported back the player
        /// represent the different versions of the recording servers
        /// </summary>
        private void SetProductType()
        {
            // Maps the license package text to a product name and protocol tag. The tests run top
            // to bottom and the first match wins, so branch order decides the result when a
            // package string contains more than one tested substring. The options package is read
            // only inside one branch, to choose between two variants. A package that matches
            // nothing falls back to the same pair as the second branch.
            String ProductString = _nvrLicense.ProductPackage;
            String OptionsString = _nvrLicense.OptionsPackage;
           
            if (ProductString.Contains("Ocularis Professional"))
            {
                _productName = "Ocularis Professional Recorder";
                _protocol = "OCProfessional";
            }
            else if (ProductString.Contains("Ocularis Ultimate"))
            {
                _productName = "Ocularis Ultimate Recorder";
                _protocol = "OCUltimate";
            }
            else if (ProductString.Contains("Ocularis Enterprise"))
            {
                _productName = "Ocularis Enterprise Recorder";
                _protocol = "OCEnterprise";
            } 
            else if (ProductString.Contains("S100"))
            {
                _productName = "Cayuga S100";
                _protocol = "CayugaS100";
            }                
            else if (ProductString.Contains("S50"))
            {
                _productName = "Cayuga S50";
                _protocol = "CayugaS50";
            }
            else if (ProductString.Contains("Cayuga Infinity"))
            {
                if (OptionsString.Contains("Cayuga Infinity X"))
                {
                    _productName = "Cayuga Infinity X";
                    _protocol = "CayugaInfinityX";
                }
                else
                {
                    _productName = "Cayuga Infinity";
                    _protocol = "CayugaInfinityReg";
                }
            }
            else if (ProductString.Contains("Ocularis NVR 32"))
            {
                _productName = "Ocularis NVR 32";
                _protocol = "OcularisNVR32";
            }
            else if (ProductString.Contains("Ocularis NVR 64"))
            {
                _productName = "Ocularis NVR 64";
                _protocol = "OcularisNVR64";
            }
            else if (ProductString.Contains("Ocularis NVR 128"))
            {
                _productName = "Ocularis NVR 128";
                _protocol = "OcularisNVR128";
            }
            else
            {
                _productName = "Ocularis Ultimate Recorder";
                _protocol = "OCUltimate";
            }
            
        }

        /// <summary>
        /// Turns each camera ID of a triggered alarm into the adapter's map key. The camera
        /// entity's physical parent supplies the device ID, and CreateCameraID joins the two.
        /// Cameras not in _cameraMap, such as disabled ones or ones the user may not inspect, are
        /// skipped. When none match, the alarm's Where and CameraID stay empty.
        /// </summary>
        public void populateCamerasOnAlarm(Alarm a, AlarmTriggered alarmTriggered)
        {
            foreach (var cameraID in alarmTriggered.CameraIDs)
            {
                var cam = _install.EntityAgent.GetLightweightEntity(cameraID);
                var dev = _install.EntityAgent.GetLightweightEntity(cam.PhysicalParentID);
                string key = CreateCameraID(dev.ID, cam.ID);
                ICamera iterCam2;
                if (_cameraMap.TryGetValue(key, out iterCam2))
                    a._cameras.Add(iterCam2);
            }
        }

        /// <summary>
        /// Each call adds another subscription to the heavyweight event. The alarm manager is
        /// created and initialised once per adapter. At that moment the installation's currently
        /// triggered alarms become Alarm objects and are queued, so a REST client's first poll sees
        /// the alarms already open. Always returns true.
        /// </summary>
        public bool SubscribeEvents()
        {
            _install.HeavyweightEventReceived += _install_HeavyweightEventReceived; ;
            //subscribe to events for alarm manager

            if (null == _alarmManager)
            {
                _alarmManager = AlarmManager.GetInstance();
                _alarmManager.InitClient();

                List<ITriggeredAlarm> alarmList = _alarmManager.GetTriggeredAlarmsForInstallation(_install.InstallationID);
                foreach (ITriggeredAlarm a in alarmList)
                {
                    Alarm cimAlarm = new Alarm(a.Event, a.Alarm);
                    var alarmTriggered = a.Event as AlarmTriggered;
                    if (alarmTriggered != null)
                        populateCamerasOnAlarm(cimAlarm, alarmTriggered);

                    addAlarmToQueue(cimAlarm);
                }
            }
            
            return true;
        }


        /// <summary>
        /// Queue keyed by event ID. Alarms with no mapped camera are dropped. An open alarm (ACTIVE
        /// or EPHEMERAL) is added with Dictionary.Add, which throws ArgumentException if its ID is
        /// already queued. A closing alarm (AUTO_REMOVED or CLOSED) removes a queued alarm with the
        /// same ID, so a client that has not polled sees neither; if none is queued, the closing
        /// alarm itself is queued. Other states are not queued.
        /// </summary>
        private void addAlarmToQueue(Alarm a)
        {
            if (string.IsNullOrEmpty(a.Where))
            {
                //dont put a in the queue
                Console.WriteLine("filtered out alarm as there is no camera associated with it : " + a.Rule.ToString());
            }
            else
            {
                lock (_outboundEventQueueLock)
                {
                    if (a._state == STATE.ACTIVE || a._state == STATE.EPHEMERAL)
                    {
                        _outboundAlarmQueue.Add(a.ID, a);
                    }
                    else if (a._state == STATE.AUTO_REMOVED || a._state == STATE.CLOSED)
                    {
                        if (_outboundAlarmQueue.ContainsKey(a.ID))
                        {
                            _outboundAlarmQueue.Remove(a.ID);
                        }
                        else
                        {
                            _outboundAlarmQueue.Add(a.ID, a);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Drains the queue. The values are copied and the queue cleared under one lock, so an
        /// alarm added concurrently lands in either this batch or the next.
        /// </summary>
        public List<IAlarm> GetRESTAlarmList()
        {

            System.Console.WriteLine("--- get alarm list ---");
            var aList = new List<IAlarm>();
            lock (_outboundEventQueueLock)
            {
                aList.AddRange(_outboundAlarmQueue.Values);
                _outboundAlarmQueue.Clear();
            }
            return aList;
        }

        /// <summary>
        /// Writes one JSON object for an alarm and reports whether it wrote one. Open alarms
        /// without a camera are skipped with false; closed ones are written even with an empty
        /// "where". "when" is UTC in the sortable "s" pattern plus a literal Z. ACTIVE and
        /// EPHEMERAL become "Open", CLOSED and AUTO_REMOVED "Closed", and other states omit the
        /// field. The comma after "where_id" still precedes "prio", so the object stays well formed
        /// either way.
        /// </summary>
        private bool AppendAlarmAsJSON(StringBuilder sb, Alarm alarm)
        {

            //Cayuga has events that currently dont map to a camera (tourality for example)
            //In which case, we will just filter these out based on there being no camera associated with the alarm
            if (alarm.AlarmState == STATE.ACTIVE || alarm.AlarmState == STATE.EPHEMERAL)
            {
                if (string.IsNullOrEmpty(alarm.Where))
                {

                    System.Console.WriteLine("filtered out alarm as there is no camera associated with it : " + alarm.Rule.ToString());
                    return false;
                }
            }
            sb.Append("{");
            sb.Append("\"id\": \"" + alarm.ID.ToString() + "\",");
            sb.Append("\"when\": \"" + alarm.When.ToString("s") + "Z\",");
            sb.Append("\"what\": \"" + alarm.What.ToString() + "\",");
            sb.Append("\"rule\": \"" + alarm.Rule.ToString() + "\",");
            sb.Append("\"where\": \"" + alarm.Where.ToString() + "\",");
            sb.Append("\"where_id\": \"" + alarm.CameraID.ToString() + "\",");
            switch (alarm.AlarmState)
            {
                case STATE.ACTIVE:
                case STATE.EPHEMERAL:
                    sb.Append("\"state\": \"Open\",");
                    break;
                case STATE.CLOSED:
                case STATE.AUTO_REMOVED:
                    sb.Append("\"state\": \"Closed\",");
                    break;
            }
            sb.Append("\"prio\": \"" + alarm.Priority.ToString() + "\"");
            sb.Append("}");
            return true;
        }



        /// <summary>
        /// Drains the queue like GetRESTAlarmList, then wraps the alarms as {"transaction_id": ...,
        /// "Events": [...]}. A ", " separator goes before every alarm except the first, and an
        /// empty queue gives an empty Events array.
        /// </summary>
        public string GetRESTAlarmListAsString()
        {


            var aList = new List<IAlarm>();
            lock (_outboundEventQueueLock)
            {
                aList.AddRange(_outboundAlarmQueue.Values);
                _outboundAlarmQueue.Clear();
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("{ \"transaction_id\": \"" + _restEventsTransactionId.ToString() + "\", ");
            sb.Append("  \"Events\": [");

            bool first = true;

            foreach (var alarm in aList)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                first = false;
                AppendAlarmAsJSON(sb, alarm as Alarm);
            }

            sb.Append("  ]");
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Pairs a heavyweight alarm event with the alarm scenario entity behind it. The event
        /// supplies ID, time and state, and the scenario supplies name, rule ID and priority.
        /// _cameras, filled by populateCamerasOnAlarm, supplies the place.
        /// </summary>
        [ComVisible(true)]
        public class Alarm : IAlarm
        {
            public HeavyweightEvent _baseAlarm;
            public SolneDor.BusinessLogic.HeavyweightEntities.Alarm _alarmScenario;
            internal STATE _state;

            /// <summary>
            /// Maps the installation's priority linearly onto 1..10: x = (p - 10) / 181 and the
            /// result is 9x + 1 rounded. p = 10 gives x = 0 and 1. p = 100 gives x ≈ 0.497 and 9x +
            /// 1 ≈ 5.47, which rounds to 5. p = 191 gives exactly 10, and p = 200 gives 10.45, also
            /// 10. Convert.ToInt32 rounds exact halves to the even neighbour.
            /// </summary>
            private int ConvertCayugaToOcularisPriority(int cayuga_priority)
            {
                //convert as per Cayuga Content Editor / Event Integration Interface
                //10-200 in the installation. Cayuga Standard = 100.
                var x = ((cayuga_priority - 10.0) / (181.0));
                return Convert.ToInt32((9 * x) + 1);

            }

            /// <summary>
            /// Leaves both references null, so ID, When and the scenario-based properties throw
            /// until the fields are set.
            /// </summary>
            public Alarm() { }
            /// <summary>
            /// Derives the state from the event type: started and triggered give ACTIVE, an
            /// automatic stop gives STOPPED, a confirmation gives CONFIRMED, and anything else
            /// gives UNKNOWN. None of these is EPHEMERAL, CLOSED or AUTO_REMOVED. So, unless _state
            /// is changed afterwards, addAlarmToQueue queues an alarm built here only when it is
            /// ACTIVE.
            /// </summary>
            public Alarm(HeavyweightEvent baseAlarm, SolneDor.BusinessLogic.HeavyweightEntities.Alarm scenario)
            {

                _baseAlarm = baseAlarm;
                _alarmScenario = scenario;
                switch (_baseAlarm.Type)
                {
                    case (EventType)EventTypes.AlarmStarted:
                        _state = STATE.ACTIVE;
                        break;
                    case (EventType)EventTypes.AlarmTriggered:
                        _state = STATE.ACTIVE;
                        break;
                    case (EventType)EventTypes.AlarmAutomaticallyStopped:
                        _state = STATE.STOPPED;
                        break;
                    case (EventType)EventTypes.AlarmConfirmed:
                        _state = STATE.CONFIRMED;
                        break;
                    default:
                        _state = STATE.UNKNOWN;
                        break;
                }
            }

            public long ID
            {
                get { return _baseAlarm.EventID; }
            }


            public STATE AlarmState
            {
                get { return _state; }
            }

            /// <summary>
            /// Converted to UTC so AppendAlarmAsJSON can append a literal Z.
            /// </summary>
            public DateTimeOffset When
            {
                get { return _baseAlarm.Time.ToUniversalTime(); }
            }

            public string What
            {
                get { return _alarmScenario.Name; }
            }
            public long Rule
            {
                get { return _alarmScenario.ID; }
            }
            /// <summary>
            /// Display name of the first associated camera, or an empty string when none was
            /// mapped. That empty string is what filters an alarm out of the queue and the JSON.
            /// </summary>
            public string Where
            {
                get
                {
                    if (this._cameras.Count != 0)
                        return this._cameras.FirstOrDefault().GetDisplayName();
                    else
                        return "";
                }
            }

            public int Priority
            {
                get
                {
                    return ConvertCayugaToOcularisPriority(_alarmScenario.Priority);
                }
            }

            /// <summary>
            /// The map key of the first camera as built by CreateCameraID, not the installation's
            /// numeric entity ID.
            /// </summary>
            public string CameraID
            {
                get
                {
                    if (this._cameras.Count != 0)
                        return this._cameras.FirstOrDefault().GetID();
                    else
                        return "";
                }
            }

            public List<ICamera> _cameras = new List<ICamera>();
        }

        /// <summary>
        /// ACTIVE and EPHEMERAL count as open, and CLOSED and AUTO_REMOVED as closed, in
        /// addAlarmToQueue and AppendAlarmAsJSON. STOPPED, CONFIRMED and UNKNOWN are neither, so
        /// such alarms are not queued.
        /// </summary>
        public enum STATE
        {
            UNKNOWN = 0,
            ACTIVE = 1,
            EPHEMERAL = 2,
            STOPPED = 3,
            CLOSED = 4,
            CONFIRMED = 5,
            AUTO_REMOVED = 6,
        }

        /// <summary>
        /// Minimal COM-visible view of an alarm. The JSON path reaches the other properties by
        /// casting to Alarm, as GetRESTAlarmListAsString does.
        /// </summary>
        [ComVisible(true)]
        public interface IAlarm
        {
            long ID
            {
                get;
            }

            STATE AlarmState
            {
                get;
            }
        }
        /// <summary>
        /// Finds an alarm by numeric ID and applies a classification: "0" confirms it with the
        /// comment, "1" rejects it, and any other number or non-numeric text returns false without
        /// action. Int64.Parse throws FormatException or OverflowException for an alarm ID that is
        /// not a 64-bit integer. An unknown alarm returns false. The alarm manager is created here
        /// if SubscribeEvents has not run.
        /// </summary>
        public bool HandleAlarmById(string alarm_id, string case_id, string tag_ids, string classification_id, string comment)
        {

            if (null == _alarmManager)
            {
                _alarmManager = AlarmManager.GetInstance();
                _alarmManager.InitClient();
            }

            long alarmID = Int64.Parse(alarm_id);
            ITriggeredAlarm alarm = _alarmManager.GetTriggeredAlarm(_install.InstallationID, alarmID);
            if (alarm == null)
                return false;

            if (int.TryParse(classification_id, out int result))
            {

                if (result == 0)
                {
                    _alarmManager.AlarmConfirmed(alarm, comment);
                    return true;
                }
                else if (result == 1)
                {
                    _alarmManager.AlarmRejected(alarm, comment);
                    Console.WriteLine("--> alarm rejection attempt " + alarmID);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Inverse of SDKErrorCode, built on first use by buildValueToNameMap and kept afterwards.
        /// </summary>
        Dictionary<int, String> valueToName = null;

        //Create a inverted dictionary to find the NAME of an SDKError given its INT value.
        private void buildValueToNameMap()
        {
            // Each enum name is parsed back to its number and stored under that number. When two
            // names share a value, as -33513 does, the later assignment overwrites the earlier
            // one, so only one name survives for that number.
            if (null == valueToName)
            {
                valueToName = new Dictionary<int, String>();

                foreach (var name in Enum.GetNames(typeof(SDKErrorCode)))
                {
                    int value = (int)Enum.Parse(typeof(SDKErrorCode), name);
                    valueToName[value] = name;
                }
            }
        }

        /// <summary>
        /// Prints an entity's new status by its SDKErrorCode name and reports whether the event was
        /// a status change. The status number must be a value of SDKErrorCode; any other number
        /// makes the dictionary lookup throw KeyNotFoundException, which propagates out of the
        /// event handler.
        /// </summary>
        bool handleEntityChanged(HeavyweightEvent obj)
        {
            if (!(obj is EntityStatusChanged))
                return false;


            this.buildValueToNameMap();


            EntityStatusChanged statusEvent = obj as EntityStatusChanged;
            LightweightEntity en = _install.EntityAgent.GetLightweightEntity(statusEvent.SourceID);
            System.Console.WriteLine("entity changed : " + statusEvent.SourceID.ToString() + " " + valueToName[statusEvent.NewStatus] + " > " + en.Name);
            return true;
        }

        /// <summary>
        /// Same pattern for an unavailable video source: print the entity's name and report true;
        /// other event types return false.
        /// </summary>
        bool handleCMVideoSourceNotAvailable(HeavyweightEvent obj)
        {
            if (!(obj is CMVideoSourceNotAvailable))
                return false;

            LightweightEntity en = _install.EntityAgent.GetLightweightEntity(obj.SourceID);
            System.Console.WriteLine("video source not available : " + en.Name);
            return true;
        }

        /// <summary>
        /// Handles every heavyweight event of the installation. A password change or dropped entity
        /// on an IP video source reloads the PTZ presets of every camera rather than only the
        /// affected one. So does a successful PTZ move whose source is a known preset. Alarm
        /// parsing follows, then the two diagnostic handlers.
        /// </summary>
        private void _install_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            //Camera Password Change 
            if (obj.Type == (SolneDor.Base.EventType)EventTypes.PasswordChanged || obj.Type == (SolneDor.Base.EventType)EventTypes.EntityDropped)
            {
                LightweightEntity en = Install.EntityAgent.GetLightweightEntity(obj.SourceID);
                if (null != en && en.Type == SolneDor.Base.EntityType.IPVideoSource)
                {
                    RefreshCache();
                }

            }

            //PTZ Preset Changed Event
            else if (obj.Type == (SolneDor.Base.EventType)EventTypes.PTZPositionSucceeded && WasAPreset(obj.SourceID))
            {
                RefreshCache();
            }

            parseAlarm(obj);

            bool handled = false;
            // The single | runs both handlers instead of stopping at the first true. Each checks
            // the event type itself, so at most one prints, and an event neither handles is
            // printed with ToString.
            handled = handleEntityChanged(obj) | handleCMVideoSourceNotAvailable(obj);
            if (!handled)
                System.Console.WriteLine(obj.ToString());


            // This local variable has the field's name, so the statements below use the singleton
            // directly and leave the _alarmManager field untouched.
            AlarmManager _alarmManager = AlarmManager.GetInstance();
            _alarmManager.AlarmConfirmed(_alarmManager.GetTriggeredAlarm(_install.InstallationID, 0), null);
        }



        /// <summary>
        /// True when any camera lists the source ID among its presets. This is a linear scan over
        /// all cameras.
        /// </summary>
        private bool WasAPreset(long SourceID)
        {
            foreach (KeyValuePair<string, ICamera> kvp in _cameraMap)
            {
                CayugaCamera cam = kvp.Value as CayugaCamera;
                if (null != cam)
                {
                    if (cam.HasPreset(SourceID))
                    {
                        return true;
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Reloads the preset list of every camera; entries that are not CayugaCamera are skipped.
        /// </summary>
        private void RefreshCache()
        {
            foreach (KeyValuePair<string, ICamera> kvp in _cameraMap)
            {
                CayugaCamera cam = kvp.Value as CayugaCamera;
                if (null != cam)
                {
                    cam.GetPTZPresets();
                }
            }
        }

        /// <summary>
        /// Rebuilds the adapter's view of the installation, and the order matters. Video servers
        /// must be registered first, because DumpEntity creates only cameras whose parent device is
        /// known. Metadata camera IDs must be collected before that walk sets _hasMetadata. Cameras
        /// must exist before DiscoverSequences marks patrols and DiscoverTriggers attaches camera
        /// triggers. In lite mode, viewing setup needs both rights and layouts are discovered. The
        /// first exception stops everything, records its message and returns false with partly
        /// filled maps.
        /// </summary>
        private bool DiscoverEntities()
        {
            // Only the camera map is cleared here. The other maps are emptied by CleanMaps in
            // Refresh and Clean, and on the first login they start empty from their initialisers.
            _cameraMap.Clear();
            try
            {
                _log.Info("DiscoverEntities() started.");
                DiscoverVideoServers();
                DiscoverMetadataDevices();
                DiscoverDeviceDefinitions();
                DiscoverIOPeers();
                DiscoverStreamClassifications();
                LightweightEntity rootEntity = _install.EntityAgent.GetRootEntity();
                DumpEntity(rootEntity, "  ", _install.EntityAgent);
                DiscoverSequences();
                DiscoverBranches();
                DiscoverTriggers();
                DiscoverSEIDevices(); //discover either ONSSI event triggers or metadata triggers
                if (_bIsLiteMode)
                {
                    _bViewSetup = rootEntity.CurrentUserHasRight(RightType.CCShowConfigConnect) &&
                                  rootEntity.CurrentUserHasRight(RightType.CCShowQuickConfigConnect);
                    DiscoverLayouts();
                }

                // Attached last, after the cameras and event items that the handler updates are in
                // place.
                Install.ConnectionStateChanged += Install_ConnectionStateChanged;
                _log.Info("DiscoverEntities() finished.");
            }
            catch (Exception e)
            {
                _lastError = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps each enabled event interface item entity, loads it with this adapter and the
        /// logger, and adds it to the top-level list. GetEventInterfaceItems derives the flat list
        /// from that list later.
        /// </summary>
        private void DiscoverSEIDevices()
        {
            List<LightweightEntity> seiDevices = Install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.EventInterfaceItem);
            foreach (var sei in seiDevices)
            {
                if (!sei.Enabled)
                    continue;
                CayugaEventInterfaceItem eii = new CayugaEventInterfaceItem();
                eii.Load(sei, this, _log, null);

                _cayugaEventInterfaceDevicesTree.Add(eii);

            }
        }

        /// <summary>
        /// Pushes the installation's connection state to event interface items and cameras.
        /// Disconnected and Error mark them offline, Connected and Reconnected mark them online,
        /// and other states are ignored. Only the flat item list is walked, and it stays empty
        /// until GetEventInterfaceItems has been called. Every camera in the map must be a
        /// CayugaCamera, or the cast throws.
        /// </summary>
        private void Install_ConnectionStateChanged(Guid arg1, ConnectionState arg2)
        {
            _log.Info("Received new installation connection state. ", arg2);
            if (arg2.Equals(ConnectionState.Disconnected) || arg2.Equals(ConnectionState.Error))
            {
                //update event interface item connection state
                foreach (CayugaEventInterfaceItem eii in _cayugaEventInterfaceDevices)
                {
                    eii.UpdateConnectionState(false);
                }
                foreach (var camera in _cameraMap.Values)
                {
                    ((CayugaCamera)camera).UpdateInstallationConnectionState(false);
                }

            }
            else if (arg2.Equals(ConnectionState.Reconnected) || arg2.Equals(ConnectionState.Connected))
            {
                foreach (CayugaEventInterfaceItem eii in _cayugaEventInterfaceDevices)
                {
                    eii.UpdateConnectionState(true);
                }
                foreach (var camera in _cameraMap.Values)
                {
                    ((CayugaCamera)camera).UpdateInstallationConnectionState(true);
                }
            }
        }

        /// <summary>
        /// Event Integration Interface: Get the EventInterfaceItems including sub-Devices
        /// in a hierarchical tree structure
        /// Returns an IEnumerable of the top level devices
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IEventInterfaceItem> GetEventInterfaceItemsTree()
        {
            return _cayugaEventInterfaceDevicesTree;
        }

        /// <summary>
        /// Event Integration Interface: Get the EventInterfaceItems including sub-Devices
        /// in a flat list representing all the devices in hierarchy
        /// Returns an IEnumerable of alle the devices
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IEventInterfaceItem> GetEventInterfaceItems()
        {
            // Builds the flat list once, the first time the tree has items: each top-level item is
            // followed by all of its descendants from GetAllChildDevices. While the flat list has
            // entries it is not rebuilt; CleanMaps empties both lists, so the next call after a
            // refresh builds it again.
            if (_cayugaEventInterfaceDevicesTree.Any() && !_cayugaEventInterfaceDevices.Any())
            {
                foreach (CayugaEventInterfaceItem eii in _cayugaEventInterfaceDevicesTree)
                {
                    _cayugaEventInterfaceDevices.Add(eii);
                    _cayugaEventInterfaceDevices.AddRange(eii.GetAllChildDevices());
                }
            }
            return _cayugaEventInterfaceDevices;
        }
        /// <summary>
        /// Classification 7, for example, becomes "&lt;guid&gt;_7_classification".
        /// </summary>
        internal string CreateStreamClassificationID(long id)
        {
            return CreateDeviceID(id.ToString(), "classification");
        }

        /// <summary>
        /// Takes a numeric classification ID and returns an empty string when it is unknown. The
        /// string overload below indexes the dictionary directly and throws KeyNotFoundException
        /// for an unknown key.
        /// </summary>
        internal string GetStreamName(int classId)
        {
            var guid = CreateStreamClassificationID(classId);
            if (_streamClassifications.ContainsKey(guid))
                return _streamClassifications[guid].GetDisplayName();
            return string.Empty;
        }
        internal string GetStreamName(string guid)
        {
            return _streamClassifications[guid].GetDisplayName();
        }


        /// <summary>
        /// Adds the synthetic "[Auto]" entry first, then every classification of every
        /// VideoClassifications entity. Dictionary.Add of the auto entry relies on CleanMaps having
        /// emptied the map before a repeat discovery. Any exception is swallowed, so a failed load
        /// keeps only what was added before it.
        /// </summary>
        private void DiscoverStreamClassifications()
        {
            try
            {
                _log.Info("DiscoverStreamClassifications() started.");

                _streamClassifications.Add(AutoClassificationGUID, new CayugaStreamClassification(){
                    _adapter = this,
                    _guid = AutoClassificationGUID,
                    _name = "[Auto]"
                });
                MethodResult<List<VideoClassifications>> videoClassResult =
                    Install.EntityAgent.GetHeavyweightEntitiesByType<VideoClassifications>(SolneDor.Base.EntityType.VideoClassifications);
                if (videoClassResult.Result == Error.OK)
                {
                    AddStreamClassifications(videoClassResult.ReturnValue.SelectMany(s=> s.Classifications).ToList());
                }
                _log.Info("DiscoverStreamClassifications finished.");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Skips IDs already present, so the first entity listing an ID wins. The display name is
        /// the classification's ToString.
        /// </summary>
        private void AddStreamClassifications(List<VideoClassification> classifications)
        {
            foreach (VideoClassification videoClass in classifications)
            {
                string GUID = CreateStreamClassificationID(videoClass.ID);
                if (!_streamClassifications.ContainsKey(GUID))
                {
                    _streamClassifications.Add(GUID, new CayugaStreamClassification(){
                        _guid = GUID, 
                        _name=videoClass.ToString(), 
                        _adapter = this});
                    _log.Info("AddStreamClassification(GIUD = " + GUID + "; Name = " + videoClass.ToString() + ")");
                }
            }
        }


        /// <summary>
        /// Stores the input/output correspondence map only when the lookup succeeds. On failure or
        /// exception the previous map remains, and after CleanMaps that map is empty.
        /// </summary>
        private void DiscoverIOPeers()
        {
            try
            {
                _log.Info("DiscoverIOPeers() started.");
                var result = EntityHelper.GetCorrespondingEntities(_installationGuid, (SolneDor.Base.EntityType)EntityTypes.CorrespondingIOEntity);
                if (result.Result != Error.OK)
                {

                }
                else
                {
                    _outputPeers = result.ReturnValue;
                }
                _log.Info("DiscoverIOPeers finished.");
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Every video server entity, enabled or not, goes through AddDevice, which applies the
        /// filters.
        /// </summary>
        private void DiscoverVideoServers()
        {
            _log.Info("DiscoverVideoServers() started.");
            List<LightweightEntity> devices = _install.EntityAgent.GetLightweightEntitiesByType(SolneDor.Base.EntityType.VideoServer);
            foreach (LightweightEntity en in devices)
            {
                AddDevice(en);
            }
            _log.Info("DiscoverVideoServers finished.");
        }

        /// <summary>
        /// The root group is assigned before Discover, so after an exception RootGroup returns a
        /// partly discovered group rather than null. Exceptions are swallowed.
        /// </summary>
        private void DiscoverLayouts()
        {
            try
            {
                m_rootLayout = new CayugaLayoutGroup();
                m_rootLayout.Discover(this, _install);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Finds a camera by its video entity ID with a linear scan. Cameras without a video entity
        /// are skipped, and null is returned when none matches.
        /// </summary>
        internal CayugaCamera GetCameraByCameraID(long cameraID)
        {

            foreach (ICamera cam in this._cameraMap.Values)
            {
                var ccam = cam as CayugaCamera;
                if (ccam._lwVideoEntity != null && ccam._lwVideoEntity.ID == cameraID)
                    return ccam;
            }

            return null;
        }
        /// <summary>
        /// Never returns null; it creates an empty map when needed. Keys and values are entity IDs
        /// from GetCorrespondingEntities.
        /// </summary>
        internal Dictionary<long, long> GetOutputPeers()
        {
            if (_outputPeers == null)
                _outputPeers = new Dictionary<long, long>();
            return _outputPeers;
        }

        /// <summary>
        /// Marks every camera that is the target of a tour action entry as having a patrol. The
        /// entry's ServiceID is matched against video entity IDs, and unmatched IDs are ignored. A
        /// failed tour query leaves every flag unchanged.
        /// </summary>
        private void DiscoverSequences()
        {
            var tourResult = _install.EntityAgent.GetHeavyweightEntitiesByType<Tour>(SolneDor.Base.EntityType.Tour);
            if (tourResult.Result != Error.OK)
                return;

            foreach (Tour t in tourResult.ReturnValue)
            {
                foreach (TourGroup grp in t.TourGroups)
                {
                    foreach (var entry in grp.TourEntries)
                    {
                        if (entry is TourActionEntry)
                        {
                            var tourActionEntry = (TourActionEntry)entry;
                            CayugaCamera cam = GetCameraByCameraID(tourActionEntry.ServiceID);
                            if (cam != null)
                            {
                                cam._hasPatrol = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists every branch except the one holding the first event recorder service. A branch
        /// with a branch manager service becomes a CayugaBranch whose ID is built from the
        /// manager's entity ID, not the branch ID. Branches without one are left out.
        /// Dictionary.Add throws if two branches yield the same manager ID.
        /// </summary>
        private void DiscoverBranches()
        {
            var branchesEntity = Install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.Branch);

            if (null != branchesEntity)
            {
                long masterBranchID = Install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.EventRecorderService).FirstOrDefault().GetBranchID();

                var branches = branchesEntity.Where(b => b.ID != masterBranchID);
                foreach (var b in branches)
                {

                    var branchManger = Install.EntityAgent.GetLightweightEntitiesByTypeInBranch(
                        (SolneDor.Base.EntityType)EntityTypes.BranchManagerService, b.ID).FirstOrDefault();
                    if (null != branchManger)
                    {
                        CayugaBranch convertedBranch = new CayugaBranch
                        {
                            _id = CreateBranchID(branchManger.ID)
                        };
                        convertedBranch.Load(b, branchManger);
                        _branchMap.Add(convertedBranch._id, convertedBranch);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the buttons the user may use as triggers. A button assigned to a camera is
        /// attached to that camera only, so it appears in neither Triggers nor TriggerCount;
        /// failures while attaching are ignored. Other buttons go into _triggers, skipping IDs
        /// already present. A button whose heavyweight lookup fails is left out.
        /// </summary>
        private void DiscoverTriggers()
        {
            List<LightweightEntity> buttons = Install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.Button);
            if (null != buttons)
            {
                foreach (var button in buttons)
                {
                    if (button.CurrentUserHasRight(RightType.UseSysConfigButtons))
                    {
                        MethodResult<Button> triggerResult = Install.EntityAgent.GetHeavyweightEntityByID<Button>(button.ID);
                        if (triggerResult.Result.Code == ErrorCode.OK)
                        {
                            Button buttonEntity = triggerResult.ReturnValue;
                            CayugaTrigger trigger = new CayugaTrigger();
                            trigger.Load(button, this, buttonEntity);

                            if (buttonEntity.AssignCam)
                            {
                                //find trigger in camera
                                try
                                {
                                    CayugaCamera cam = FindCameraByVideoEntityID(buttonEntity.AssignedCam);
                                    if (null != cam)
                                    {
                                        cam.LoadTrigger(trigger);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                if (!_triggers.ContainsKey(trigger.GetID()))
                                    _triggers.Add(trigger.GetID(), trigger);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the camera IDs of enabled video analytics channels. DumpEntity later checks
        /// each camera's CayugaID against this set to set _hasMetadata. CleanMaps does not clear
        /// the set, so IDs from earlier discoveries remain in it.
        /// </summary>
        private void DiscoverMetadataDevices()
        {
            var videoAnalyticsResult = Install.EntityAgent.GetHeavyweightEntitiesByType<VcaApiChannelEntity>(SolneDor.Base.EntityType.VCAApiChannel);
            if (videoAnalyticsResult.Result != Error.OK)
                return;

            foreach (VcaApiChannelEntity e in videoAnalyticsResult.ReturnValue)
            {
                if (!e.Enabled)
                    continue;

                if (!_metaDataCameraIDs.Contains(e.CameraID))
                    _metaDataCameraIDs.Add(e.CameraID);
            }
        }

        /// <summary>
        /// Registers an enabled video server, or one of its subtypes, as a hardware device keyed by
        /// CreateDeviceID; entity 12, for example, becomes "&lt;guid&gt;_12_device". Disabled
        /// servers and repeated IDs are skipped. DumpEntity creates no cameras under a skipped
        /// server.
        /// </summary>
        private void AddDevice(LightweightEntity en)
        {
            if (en.IsEqualOrSubtypeOf((SolneDor.Base.EntityType)EntityTypes.VideoServer))
            {
                if (en.Enabled == true)
                {
                    {
                        string id = CreateDeviceID(en.ID);
                        if (!_hardwareDevices.ContainsKey(id))
                        {
                            CayugaHardwareDevice device = new CayugaHardwareDevice();
                            device.Init(id, en, this);
                            _hardwareDevices.Add(id, device);
                            _log.Info("AddDevice(DeviceId = " + id + "; DisplayName = " + device.GetDisplayName() + ")");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same search as GetCameraByCameraID, but the foreach casts every map value to
        /// CayugaCamera.
        /// </summary>
        private CayugaCamera FindCameraByVideoEntityID(long id)
        {
            foreach (CayugaCamera cam in _cameraMap.Values)
            {
                if (cam._lwVideoEntity != null)
                {
                    if (cam._lwVideoEntity.ID == id)
                        return cam;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive walk of the logical tree from the root. A logical camera, or subtype, ends the
        /// descent. It becomes a camera only when the user may inspect it, its physical parent is a
        /// registered device and it is enabled. The camera is then loaded, added to the map and to
        /// its device, and flagged for metadata. Every other entity is searched through its logical
        /// children; indent and agent are only passed down.
        /// </summary>
        private void DumpEntity(LightweightEntity en, string indent, IEntityAgent agent)
        {
            if (en.IsEqualOrSubtypeOf((SolneDor.Base.EntityType)EntityTypes.LogicalCamera))
            {
                if (en.CurrentUserHasRight(RightType.Inspect))
                {
                    string devid = CreateDeviceID(en.PhysicalParentID);
                    if (_hardwareDevices.ContainsKey(devid))
                    {
                        if (en.Enabled == true)
                        {
                            CayugaCamera cam = new CayugaCamera();
                            cam.SetEntities(en, _hardwareDevices[devid] as CayugaHardwareDevice);
                            cam.SetAdapter(this);
                            cam.Load();
                            cam.LoadAlerts(en);
                            _cameraMap.Add(cam.GetID(), cam);
                            _hardwareDevices[devid].AddCamera(cam);
                            cam._hasMetadata = _metaDataCameraIDs.Contains(cam.CayugaID);
                        }
                    }
                }
            }
            else
            {
                foreach (LightweightEntity l in en.GetLogicalChildren())
                {
                    DumpEntity(l, indent + "  ", agent);
                }
            }
        }

        /// <summary>
        /// Pairs each enabled logical camera that has an enabled physical parent with that server,
        /// keyed by the camera entity. SetVideoServerDeviceDefinitions then resolves one definition
        /// per camera.
        /// </summary>
        private void DiscoverDeviceDefinitions()
        {
            _log.Info("DiscoverDeviceDefinitions() started.");
            var videoSources = new Dictionary<LightweightEntity, LightweightEntity>();
            var videoSourcesResult = _install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.LogicalCamera);
            foreach (var videoSourceEntity in videoSourcesResult)
            {
                LightweightEntity videoSrvLightWeightEnitiy = videoSourceEntity.GetPhysicalParent();
                if (videoSourceEntity.Enabled && videoSrvLightWeightEnitiy.Enabled)
                    videoSources.Add(videoSourceEntity, videoSrvLightWeightEnitiy);
            }
            SetVideoServerDeviceDefinitions(videoSources);
            _log.Info("DiscoverDeviceDefinitions finished.");
        }

        /// <summary>
        /// Keys are camera entity IDs. Cameras without a definition, or with a null one stored,
        /// give null.
        /// </summary>
        internal DeviceDefinition GetDeviceDefinition(long id)
        {
            if (DeviceDefinitions.ContainsKey(id))
                return DeviceDefinitions[id];
            return null;
        }
        /// <summary>
        /// Retrieve every device definition used in the recording server installation
        /// A device definition specifies what the device is (manufacturer, model) but
        /// perhaps more importantly which capabilities the device has.
        /// A device might not provide anything for the customer or may have defined
        /// capabilities that the NVR software does not support e.g. 'GoToHomePosition'
        /// </summary>
        /// <param name="entities"></param>
        private void SetVideoServerDeviceDefinitions(Dictionary<LightweightEntity, LightweightEntity> entities)
        {
            // Called with map CamID -> VSID
            var videoSourcesWithWrongDeviceDefinitionType = new Dictionary<long, LightweightEntity>();
            // Cameras whose server type maps to a camera-group definition are set aside by server
            // ID; every other camera gets its type definition directly, null included. The
            // set-aside map keeps one camera per server. For server 5 with cameras 7 and 8 it ends
            // as 5 → 8. GetDefinitionsFromEntities stores server 5's own definition under 8, and
            // the second loop gives camera 7 a Copy of it.
            foreach (var item in entities)
            {
                var definition = Definitions.GetDeviceDefinition(item.Value.Type);
                if (IsGenericVideoServer(definition))
                {
                    videoSourcesWithWrongDeviceDefinitionType[item.Value.ID] = item.Key;
                }
                else
                {
                    if (!DeviceDefinitions.ContainsKey(item.Key.ID))
                        DeviceDefinitions.Add(item.Key.ID, definition);
                }
            }
            GetDefinitionsFromEntities(videoSourcesWithWrongDeviceDefinitionType);
            foreach (var item in entities)
            {
                LightweightEntity source;
                DeviceDefinition serverDefinition;
                // The source.ID check skips the camera that already received the server's
                // definition directly.
                if (videoSourcesWithWrongDeviceDefinitionType.TryGetValue(item.Value.ID, out source) && source.ID != item.Key.ID
                    && DeviceDefinitions.TryGetValue(source.ID, out serverDefinition))
                    DeviceDefinitions[item.Key.ID] = serverDefinition.Copy();
            }

        }

        /// <summary>
        /// Fetches all recorded servers in one call and stores a copy of each server's own
        /// definition under the camera recorded for it, replacing any earlier entry. A server
        /// without a definition, a result that is not a VideoServerEntity, a failed query or a null
        /// Install leaves the map unchanged.
        /// </summary>
        private void GetDefinitionsFromEntities(Dictionary<long, LightweightEntity> videoServerIDsToVideoSource)
        {
            if (videoServerIDsToVideoSource.Count > 0)
            {
                if (Install != null)
                {
                    LightweightEntity videoSourceEntity;
                    MethodResult<List<HeavyweightEntity>> hwResult = Install.EntityAgent.GetHeavyweightEntitiesByID(videoServerIDsToVideoSource.Keys.ToList());
                    if (hwResult.Result == Error.OK)
                        foreach (var videoServer in hwResult.ReturnValue)
                        {
                            VideoServerEntity videoServerEntity = videoServer as VideoServerEntity;
                            if (null != videoServerEntity && null != videoServerEntity.DeviceDefinition )
                            {
                            
                                if (videoServerIDsToVideoSource.TryGetValue(videoServer.ID, out videoSourceEntity))
                                {
                                    if (!DeviceDefinitions.ContainsKey(videoSourceEntity.ID))
                                    {
                                        DeviceDefinitions.Add(videoSourceEntity.ID, videoServerEntity.DeviceDefinition.Copy());
                                    }
                                    else
                                    {
                                        DeviceDefinitions[videoSourceEntity.ID] = videoServerEntity.DeviceDefinition.Copy();
                                    }
                                }
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Check if a given device definition corresponds to a 'generic camera' or
        /// 'generic video server'
        /// </summary>
        /// <param name="definition"></param>
        /// <returns></returns>
        private bool IsGenericVideoServer(DeviceDefinition definition)
        {
            if (definition == null)
            {
                return false; // Check in first place to prevent unnecessary methods calls on null obj
            }
            // "Generic" here means membership in the camera device group.
            return definition.IsMemberOfDeviceGroup(DeviceGroups.CameraGroup);
        }

        /// <summary>
        /// Gathers the microphones of all cameras into one map and keeps the first entry for each
        /// ID. It always returns true, so the failure branches after it in Login and Refresh are
        /// never taken because of it.
        /// </summary>
        private bool LoadMics()
        {
            foreach (ICamera cam in _cameraMap.Values)
            {
                List<IMicrophone> camMics = cam.Mics().ToList();
                if (camMics.Count > 0)
                {
                    foreach (IMicrophone mic in camMics)
                    {
                        if (!_mics.ContainsKey(mic.GetID())) _mics.Add(mic.GetID(), mic);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same gathering for speakers, also keeping the first entry per ID.
        /// </summary>
        private bool LoadSpeakers()
        {
            foreach (ICamera cam in _cameraMap.Values)
            {
                List<ISpeaker> camSpeakers = cam.Speakers().ToList();
                if (camSpeakers.Count > 0)
                {
                    foreach (ISpeaker sp in camSpeakers)
                    {
                        if (!_speakers.ContainsKey(sp.GetID())) _speakers.Add(sp.GetID(), sp);
                    }
                }

            }
            return true;
        }

        public int UserID
        {
            // The profile ID is narrowed to int by a cast; _install must be set.
            get { return (int)_install.CurrentUserProfile.ID; }
        }

        internal string CreateDeviceID(long id)
        {
            return CreateDeviceID(id.ToString(), "device");
        }

        /// <summary>
        /// Device 12 and camera 34, for example, give "&lt;guid&gt;_12_34_camera".
        /// populateCamerasOnAlarm rebuilds the same key from entity IDs to find a camera.
        /// </summary>
        internal string CreateCameraID(long deviceid, long cameraid)
        {
            return CreateDeviceID(deviceid.ToString() + "_" + cameraid.ToString(), "camera");
        }

        /// <summary>
        /// Built from the parent camera's camera and video entity IDs, so 3 and 4 give
        /// "&lt;guid&gt;_3_4_mic". Both entities must be set.
        /// </summary>
        internal string CreateMicrophoneID(CayugaMicrophone mic)
        {
            CayugaCamera camera = mic._parentCamera;
            return CreateDeviceID(camera._lwCameraEntity.ID.ToString() + "_" + camera._lwVideoEntity.ID.ToString(),
                "mic");
        }
        /// <summary>
        /// Same scheme with the "speaker" suffix, so a camera's microphone and speaker differ only
        /// in suffix.
        /// </summary>
        internal string CreateSpeakerID(CayugaSpeaker speaker)
        {
            CayugaCamera camera = speaker._parentCamera;
            return CreateDeviceID(camera._lwCameraEntity.ID.ToString() + "_" + camera._lwVideoEntity.ID.ToString(),
                "speaker");
        }

        internal string CreateOutputID(string id)
        {
            return CreateDeviceID(id, "output");
        }

        internal string CreateTriggerID(long id)
        {
            return CreateDeviceID(id.ToString(), "trigger");
        }

        internal string CreatePTZPresetID(long id)
        {
            return CreateDeviceID(id.ToString(), "ptz_preset");
        }

        internal string CreateBranchID(long id)
        {
            return CreateDeviceID(id.ToString(), "branch");
        }

        internal string CreateSEIItemID(long id)
        {
            return CreateDeviceID(id.ToString(), "event_item");
        }
        internal string CreateSEIActionID(long id)
        {
            return CreateDeviceID(id.ToString(), "event_action");
        }
        /// <summary>
        /// Every adapter ID has the form installation GUID, underscore, id, underscore, type
        /// suffix. The GUID separates installations, and the suffix separates devices, cameras and
        /// the other kinds when their numbers coincide. The GUID is set by the private Login before
        /// discovery, so IDs built earlier do not match later ones.
        /// </summary>
        internal string CreateDeviceID(string id, string typepostfix)
        {
            return _installationGuid + "_" + id + "_" + typepostfix;
        }

        public String GetGUID()
        {
            return _installationGuid.ToString();
        }

        public void SetUIDispatch(object dispatch)
        {
            // Registration is delegated to DelegateUtils.SetDispatcherThread; failures are logged
            // and not rethrown.
            try
            {
                DelegateUtils.SetDispatcherThread();
            }
            catch (Exception e)
            {
                _log.Error("SetUIDispatch failed. (Error = " + e.Message + ";");
            }
        }

        /// <summary>
        /// Clears the field only; the PTZ manager keeps the camera agent it was given last.
        /// </summary>
        internal void ClearActivePTZCamera()
        {
            _activePTZCamera = null;
        }

        internal CayugaCamera ActivePTZCamera
        {
            get { return _activePTZCamera; }
            // Assigning the current camera is a no-op. A different camera's agent is registered
            // with the PTZ manager singleton before the field changes.
            set
            {
                if (_activePTZCamera == value) return;
                IPTZManager manager = PTZManagerFactory.GetInstance();
                manager.RegisterActiveCamera(value.CamAgent);
                _activePTZCamera = value;
            }
        }
        #region OnNVRStatusChanged Event Management
        //implementation required for error interface
        private event NVRStatusMessage _OnNVRStatusChanged;

        /// <summary>
        /// Explicit add and remove forward to the private event, which Login raises with status
        /// text and a message type.
        /// </summary>
        public event NVRStatusMessage OnNVRStatusChanged
        {
            add { _OnNVRStatusChanged += value; }
            remove { _OnNVRStatusChanged -= value; }
        }
        #endregion
        /// <summary>
        /// Empties every discovery map before a rebuild. Event interface items in the flat list are
        /// disposed when disposable, but that list is filled only by GetEventInterfaceItems. The
        /// video flag, device manager and metadata-ID caches are not reset here.
        /// </summary>
        private void CleanMaps()
        {
            _hardwareDevices.Clear();
            _cameraMap.Clear();
            _triggers.Clear();
            _mics.Clear();
            _speakers.Clear();
            _outputPeers.Clear();
            _streamClassifications.Clear();
            _branchMap.Clear();
            DeviceDefinitions.Clear();
            foreach(IEventInterfaceItem eii in _cayugaEventInterfaceDevices)
            {
                if(eii is IDisposable disposable)
                    disposable.Dispose();
            }
            _cayugaEventInterfaceDevices.Clear();
            _cayugaEventInterfaceDevicesTree.Clear();
        }

        // IRefreshable interface
        public bool Refresh()
        {
            // Repeats the discovery half of login on the current connection: clear and rebuild the
            // maps, drop cameras without video entities, then gather microphones and speakers.
            // Failover detection, license reading and event subscription are not redone. Any
            // exception returns false.
            try
            {
                _log.Info("Refresh() started.");
                CleanMaps();
                if (!DiscoverEntities())
                    return false;
     
                List<ICamera> badCameras = new List<ICamera>();
                foreach (KeyValuePair<string, ICamera> kvp in _cameraMap)
                {
                    if (((CayugaCamera)kvp.Value)._lwVideoEntity == null)
                        badCameras.Add(kvp.Value);
                }
                foreach (ICamera cam in badCameras)
                    _cameraMap.Remove(cam.GetID());
                if (!LoadMics())
                    return false;
                LoadSpeakers();
                _log.Info("Refresh finished.");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ILayoutGroup RootGroup()
        {
            // Null unless a lite-mode discovery created the layout tree.
            return m_rootLayout;
        }

        public LayoutDescription[] GetLayoutTypes()
        {
            return CayugaLayoutTemplate.GetLayoutTemplates();
        }

        public ContentDescription[] GetContentTypes()
        {
            return CayugaViewPort.GetContentTypes();
        }

        /// <summary>
        /// Indicates whether the GroupViews of the adapter layout have changes
        /// that need to be saved back to the NVR
        /// </summary>
        /// <returns>Always false</returns>
        public bool HasChanges()
        {
            return false;
        }

        /// <summary>
        /// This method does the work of saving the GroupViews of the adapter layout back to
        /// the NVR
        /// </summary>
        public void Save()
        {
            // Exceptions, including the null root outside lite mode, are swallowed.
            try
            {
                m_rootLayout.Save();
            }
            catch (Exception)
            {
            }
         }

        // ICleanable interface
        public void Clean()
        {
            // Works like Logout, but also resets the preferred branch so the next login connects
            // without one, and clears every map. The cache entry is released if one is held.
            ShutdownCameras();
            _clientInfo = null;
            _install = null;
            _loginBranch = false;
            _prefferedBranchID = 0;
            CleanMaps();
            if (_loginEntry != null) _loginCache.RegisterLogout(_loginEntry);
        }

        // Cleanup used by Clean and Logout
        private void ShutdownCameras()
        {
            // Shuts down every CayugaCamera in the map; other camera types are skipped.
            foreach (ICamera cam in _cameraMap.Values)
            {
                CayugaCamera cayugaCamera = cam as CayugaCamera;
                if (cayugaCamera != null) cayugaCamera.Shutdown();
            }
        }

        /// <summary>
        /// Provide a collection of branch locations which are accessible via the branch manager service
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IBranch> Branches()
        {
            return _branchMap.Values;
        }

        /// <summary>
        /// Specifies a branch id the adapter should login to.
        /// Usually this is used for branches connected via wide area network (WAN) links.
        /// </summary>
        /// <param name="branchId"></param>
        public void SetPrefferedBranchID(long branchId)
        {
            // Takes effect at the next SetClientInfo, that is, the next Login; Clean resets it.
            _loginBranch = true;
            _prefferedBranchID = branchId;
        }

        /// <summary>
        /// old signature v1 Adapter
        /// </summary>
        /// <param name="host"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="auth"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Login(string host, string username, string password, Authentication auth, int timeout)
        {
            // Older boolean form: any result other than Failed counts as success.
            return (Login(host, username, password, auth, TimeSpan.FromSeconds(timeout)) != LoginResult.Failed);
        }

        public int GetCameraCount()
        {
            return _cameraMap.Count;
        }

        public ICamera GetCamera(int cameraoffset)
        {
            ICamera cam = null;
            // Copies the values to an array on every call. The offset follows the dictionary's
            // enumeration order and must lie in 0..GetCameraCount()-1, otherwise
            // IndexOutOfRangeException is thrown.
            cam = _cameraMap.Values.ToArray()[cameraoffset];
            return cam;
        }

        /// <summary>
        /// Login specifying a proxyForIP.
        ///
        /// Some NVRs (X-Protect) redirect additional data connections to public IPs, 
        /// causing coms issues in external networks.  In these situations, the Player
        /// (and therefore the adapters) may need the connection to be proxied through
        /// a publically addressable IP.
        /// 
        /// </summary>
        /// <param name="host"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="auth"></param>
        /// <param name="timeout"></param>
        /// <param name="proxyForIP"></param>
        /// <returns></returns>
        public bool Login(string host, string username, string password, Authentication auth, int timeout, string proxyForIP)
        {
            // Forwards to the overload without the proxy address.
            return Login(host, username, password, auth, timeout);
        }

        public JSONViewContentInfo getContentInfo(ViewContent viewContent)
        {
            // Both fields stay null unless the content is video with a first carousel entry that
            // has a camera. In that case the name and ID of that camera are returned.
            JSONViewContentInfo viewContentInfo = new JSONViewContentInfo() { id = null, name = null };
            if (viewContent is VideoContent)
            {
                VideoContent videoContent = viewContent as VideoContent;
                if (videoContent.Carousel.Count > 0)
                {
                    ICamera cam = videoContent.Carousel[0].Camera;
                    if (cam == null) return viewContentInfo;
                    viewContentInfo.name = videoContent.Carousel[0].Camera.GetDisplayName();
                    viewContentInfo.id = videoContent.Carousel[0].Camera.GetID();
                }
            }
            return viewContentInfo;
        }

        public string GetLayoutsJson()
        {
            ILayoutGroup rootLayout = RootGroup();
            // The formatter receives this adapter both as the layout server and as the content
            // probe.
            return JSONLayoutFormatter.formatLayout(this, this);
        }

        /// <summary>
        /// Both overloads grant every privilege without examining their arguments.
        /// </summary>
        public bool ValidatePrivilege(string username, string password, byte loginType, PrivilegeTypes privilegeType)
        {
            return true;
        }

        public bool ValidatePrivilege(string host, string username, string password, Authentication loginType,
            PrivilegeTypes privilegeType, ClientTypes clientType)
        {
            return true;
        }

        public void CancelValidation()
        {
        }
        /// <summary>
        /// Provides the number of triggers that this NVR Adapter has.
        /// </summary>
        /// <returns>The number of triggers currently loaded.</returns>
        public int TriggerCount()
        {
            return _triggers.Count;
        }

        /// <summary>
        ///Returns the trigger specified by offset, valid offset values can be anything
        ///from 0 to TriggerCount - 1
        /// </summary>
        /// <param name="offset">offset of the trigger to return</param>
        /// <returns>the trigger at the specified offset</returns>
        public ITrigger GetTrigger(int offset)
        {
            // Same ordering and range rules as GetCamera: the index follows dictionary enumeration
            // order and must be below TriggerCount.
            return _triggers.Values.ToArray()[offset];
        }


        public int GetServerLicenceCameraCount()
        {
            // Zero until a license has been read at login.
            if (null == _nvrLicense)
                return 0;
            return _nvrLicense.NumberOfCameras;
        }
        public int GetServerLicenceCameraCountInUse()
        {
            // Counts hardware devices that have at least one camera, not the cameras themselves.
            return HardwareDevices().Count<IHardwareDevice>();
        }

        /// <summary>
        /// Shared by every adapter in the AppDomain, so adapters logging into the same host with
        /// the same credentials and preferred core reuse one installation connection.
        /// </summary>
        private static LoginCache _loginCache = new LoginCache();

        /// <summary>
        /// Static like the cache, so it serialises logins across all instances.
        /// </summary>
        private static Object _loginLock = new Object();

        /// <summary>
        /// Cache record for one connection. Equality uses host, user, password and preferred core
        /// only. count is the number of adapters holding the record. GetHashCode is not overridden,
        /// so only the list search in Find relies on this equality.
        /// </summary>
        private class LoginEntry : IEquatable<LoginEntry>
        {
            internal string host;
            internal string username;
            internal string password;
            internal Guid installguid;
            internal InstallationFacade install;
            internal int count = 0;
            internal bool isNATed = false;
            internal string errorMessage;
            internal int errorCode;
            internal long? prefferedCoreID = 0;

            public bool Equals(LoginEntry other)
            {
                if (this.host == other.host &&
                    this.username == other.username &&
                    this.password == other.password &&
                    this.prefferedCoreID == other.prefferedCoreID)
                    return true;
                return false;
            }
        }

        private class LoginCache
        {
            internal LoginCache() { }

            /// <summary>
            /// Linear search with LoginEntry.Equals over the plain list.
            /// </summary>
            private LoginEntry Find(LoginEntry existingEntry)
            {
                return _entries.Find(x => x.Equals(existingEntry));
            }

            /// <summary>
            /// Returns null instead of throwing when the manager cannot provide the installation.
            /// </summary>
            private InstallationFacade GetInstallObject(LoginEntry entry)
            {
                try
                {
                    return InstallationManager.GetInstance().GetInstallation(entry.installguid);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// Reads the NAT list entity with the fixed ID given in the call and inspects only its
            /// first entry. When that entry has a non-empty original host that differs from the
            /// host used to log in, the connection is marked as NATed. An empty list leaves isNATed
            /// false.
            /// </summary>
            private void CheckNAT(LoginEntry entry)
            {
                var natListResult = entry.install.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntityBase>(1056L);
                List<NatListEntry> natLists = (natListResult.ReturnValue as NatList).Entries;
                if (natLists.Count > 0)
                {
                    NatListEntry natEntry = natLists.ElementAt(0);
                    string target = natEntry.OriginalAddress.Host;
                    if (target != string.Empty)
                    {
                        entry.isNATed = (!natEntry.OriginalAddress.Host.Equals(entry.host));
                    }
                }
            }


            /// <summary>
            /// Opens, disconnects and disposes a connection 100 times, printing to the console,
            /// then blocks the calling thread until a key is pressed.
            /// </summary>
            internal void memLoopTest(ClientLoginInfo clientInfo)
            {
                for (int i = 0; i < 100; i++)
                {
                    Console.WriteLine("memloop test #1");
                    MethodResult<Guid> installationGuid =
                              SolneDor.BusinessLogic.InstallationManager.GetInstance().Init(clientInfo, false);
                    SolneDor.BusinessLogic.InstallationFacade installation =
                                  SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(installationGuid.ReturnValue);
                    SolneDor.BusinessLogic.InstallationManager.GetInstance().Disconnect(installationGuid.ReturnValue);
                    installation.Dispose();
                    installation = null;
                }
                Console.WriteLine("test complete");
                Console.ReadKey();
            }

            /// <summary>
            /// Returns the existing entry with its count raised when host, user, password and
            /// preferred core match; otherwise opens a new connection. A failed entry is returned
            /// uncached, without an install and with an error message. IllegalArgument gets a NAT
            /// hint, and SRPCNoConnectionInfo also sets errorCode to 1. A successful entry starts
            /// with count 1, is checked for NAT and is added to the list. Login calls this under
            /// _loginLock.
            /// </summary>
            internal LoginEntry GetCachedEntry(ClientLoginInfo clientInfo)
            {
                LoginEntry entry = new LoginEntry();
                entry.host = clientInfo.Host;
                entry.username = clientInfo.User;
                entry.password = clientInfo.Password;
                entry.prefferedCoreID = clientInfo.PreferredCoreID;

                LoginEntry existingEntry = Find(entry);
                if (existingEntry != null)
                {
                    existingEntry.count++;
                    return existingEntry;
                }

                AppContext.SetSwitch("Switch.System.Security.Cryptography.AesCryptoServiceProvider.DontCorrectlyResetDecryptor", false);

                MethodResult<Guid> installationGuid =
                              SolneDor.BusinessLogic.InstallationManager.GetInstance().Init(clientInfo, false);
                if (installationGuid.Result.Code != ErrorCode.OK)
                {
                    if (installationGuid.Result.Code == (ErrorCode)SDKErrorCode.IllegalArgument)
                    {
                        entry.errorMessage =
                            "Possible conflict if using NAT.\r\nMake sure Internal/External addresses match NAT configuration in recorder.";
                    }
                    else if (installationGuid.Result.Code == (ErrorCode)SDKErrorCode.SRPCNoConnectionInfo)
                    {
                        entry.errorCode = 1;
                        entry.errorMessage = String.Format("({0}) {1}", installationGuid.Result.Code, installationGuid.Result);
                    }
                    else entry.errorMessage = String.Format("({0}) {1}", installationGuid.Result.Code, installationGuid.Result);
                    return entry;
                }
               
                entry.installguid = installationGuid.ReturnValue;
                entry.install = GetInstallObject(entry);
                entry.count = 1;
                CheckNAT(entry);

                // In NAT environments, the IP visible to the remote client adapters may be different from
                // the server's local IP.
                if (entry.isNATed)
                {
                    // UseNat is set on the caller's ClientLoginInfo object itself. This adapter's
                    // _clientInfo therefore keeps the flag for later logins through the same
                    // object, such as LoginFailoverHost.
                    clientInfo.UseNat = true;

                    // must reinit the installation (to force the remoting host to the use the external network address).  
                    //The 'using NAT' options can't be specified prior to login because we don't discover 
                    //NAT until after first login.
                    entry.install.ReconnectHandler.Reconnect();
                }
                _entries.Add(entry);
                return entry;
            }
            /// <summary>
            /// Decrements the share count. The last holder disconnects the connection and removes
            /// the entry, so a later login with the same credentials opens a new one.
            /// </summary>
            internal void RegisterLogout(LoginEntry entry)
            {
                entry.count--;
                if (entry.count == 0)
                {
                    SolneDor.BusinessLogic.InstallationManager.GetInstance().Disconnect(entry.installguid);
                    entry.install = null;
                    _entries.Remove(entry);
                }
            }

            private List<LoginEntry> _entries = new List<LoginEntry>();
        }

        /// <summary>
        /// Flags are loaded from the server on the first request for any camera. An unknown camera
        /// gets a new empty list, so adding to that list does not store a flag.
        /// </summary>
        internal List<IVideoFlag> GetVideoFlagsByCameraID(long cameraID)
        {
            if (_videoFlagsMap == null)
                DiscoverVideoFlags();

            if (_videoFlagsMap.ContainsKey(cameraID))
            {
                return _videoFlagsMap[cameraID];
            }
            else
                return new List<IVideoFlag>();
        }
        private void DiscoverVideoFlags()
        {
            // The map is assigned before the loop, because InsertVideoFlag, called for each
            // comment, checks it for null and would otherwise start discovery again. A failed
            // query leaves an empty map that is not queried again.
            _videoFlagsMap = new Dictionary<long, List<IVideoFlag>>();
            var videoFlagReports = Install.EventAgent.GetSingleEvents(new long[] { }, new EventType[] { (EventType)EventTypes.UserComment }, new long[] { }, new long[] { }, "");
            if (videoFlagReports.Result == Error.OK)
            {
                foreach (var data in videoFlagReports.ReturnValue.OfType<UserComment>())
                {
                    InsertVideoFlag(data);
                }
            }
        }

        private CayugaVideoFlag GetVideoFlag(UserComment flagData)
        {
            CayugaVideoFlag prop = new CayugaVideoFlag();
            prop.Load(flagData);
            return prop;
        }

        /// <summary>
        /// Adds a flag under the comment's source ID, creating that list if needed, and returns the
        /// wrapper it built.
        /// </summary>
        internal IVideoFlag InsertVideoFlag(UserComment uc)
        {
            if (_videoFlagsMap == null)
                    DiscoverVideoFlags();

            if (!_videoFlagsMap.ContainsKey(uc.SourceID))
                _videoFlagsMap.Add(uc.SourceID, new List<IVideoFlag>());
            IVideoFlag prop = GetVideoFlag(uc);
            _videoFlagsMap[uc.SourceID].Add(prop);
            return prop;
        }

        /// <summary>
        /// Deletes the flag on the server, then from the cached list. A camera with no cached list
        /// returns true without contacting the server. A server error or an exception returns false
        /// and keeps the cached flag.
        /// </summary>
        internal bool DeleteVideoFlag(long cameraID, CayugaVideoFlag flag)
        {
            if (_videoFlagsMap == null)
                DiscoverVideoFlags();
            try
            {
                if (_videoFlagsMap.ContainsKey(cameraID))
                {
                    var err = Install.EventAgent.DeleteSingleEvent(flag.GetFlagID(), VmsTimeout.Default);
                    if (err == Error.OK)
                    {
                        _videoFlagsMap[cameraID].Remove(flag);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        internal LightweightEntity GetDeviceManagerEntity(long deviceManagerID)
        {
            // Device manager entities are read once into a dictionary by ID and reused afterwards;
            // an unknown ID gives null. ToDictionary throws if two entities share an ID.
            if (_deviceManagers == null)
                _deviceManagers = _install.EntityAgent.GetLightweightEntitiesByType((SolneDor.Base.EntityType)EntityTypes.DeviceManager).ToDictionary(d => d.ID, d => d);
            
            if (_deviceManagers.ContainsKey(deviceManagerID))
                return _deviceManagers[deviceManagerID];

            return null;
        }

        /// <summary>
        /// Creates a separate AppDomain rooted at the adapter's folder and builds a new adapter in
        /// it. Because the class derives from MarshalByRefObject, the caller receives a proxy, and
        /// its calls cross into that domain. Each call adds the general resolve handler to the
        /// current domain again. Any failure is printed and returns null.
        /// </summary>
        public INVRAdapter GetIsolatedInstance(string instanceName)
        {
            try
            {
                string appName = instanceName;

                Assembly assembly = Assembly.GetExecutingAssembly();
                string assemblyLocation = assembly.Location;
                string assemblyRootDirectory = System.IO.Path.GetDirectoryName(assemblyLocation);

                AppDomainSetup setup = new AppDomainSetup();
                setup.ApplicationName = instanceName;
                setup.ApplicationBase = assemblyRootDirectory;
                setup.DynamicBase = assemblyRootDirectory;
                setup.PrivateBinPath = assemblyRootDirectory;       // comma separated list if multiple paths

                AppDomain domain = AppDomain.CreateDomain(appName, new Evidence(), setup);
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                INVRAdapter instance = (INVRAdapter)domain.CreateInstanceAndUnwrap(typeof(CayugaAdapter).Assembly.FullName, typeof(CayugaAdapter).FullName);
                return instance;
            } 
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
            
        }

        /// <summary>
        /// ThreadStatic makes the reentry guard per thread. Assembly.Load inside the handler can
        /// raise AssemblyResolve again on the same thread, and the flag turns that nested request
        /// into null instead of endless recursion.
        /// </summary>
        [ThreadStatic]
        private static bool _resolvingAssembly;

        /// <summary>
        /// Tries a normal load by the full name first. If that throws, it loads "&lt;simple
        /// name&gt;.dll" from the adapter's folder; a request named "Foo, Version=…,
        /// Culture=neutral" falls back to Foo.dll there. An exception from LoadFrom escapes the
        /// handler. The guard is reset in finally on every path.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            //This handler is called only when the common language runtime tries to bind to the assembly and fails.
            if (_resolvingAssembly)
                return null;
            _resolvingAssembly = true;
            try
            {
                Assembly MyAssembly = Assembly.Load(args.Name);

                //If assembly found, return it, if not generate exception
                if (MyAssembly != null) return MyAssembly;

                Console.WriteLine("assembly not found, returning null");
                return null;

            } catch
            {
                string[] parts = args.Name.Split(',');
                string file = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + parts[0].Trim() + ".dll";

                return Assembly.LoadFrom(file);
            }
            finally
            {
                _resolvingAssembly = false;
            }
        }

        private AppDomain _childDomain = null;
        /// <summary>
        /// Adapter-level logger; the SolneDor library logger is configured separately in the
        /// constructor.
        /// </summary>
        private ILogger _log = DortaVo.LoggerFactory.GetOrCreateLogger("CayugaAdapter");
        internal MethodResult<HeavyweightEntity> _natlist = null;
        private bool _bIsLiteMode = false;
        private int m_iErrorCode = 0;
        private License _nvrLicense = null;
        private CayugaLayoutGroup m_rootLayout = null;
        /// <summary>
        /// This adapter's share in the static login cache, released by Logout and Clean.
        /// </summary>
        private LoginEntry _loginEntry = null;
        private bool _hasFailover = false;
        private bool _loginBranch = false;
        private long _prefferedBranchID;
        private CayugaUserRights _userRights = null;
        private string _lastError = "";
        private string _host = "";
        /// <summary>
        /// Same default as GetHostAndPort applies when the host string has no port.
        /// </summary>
        private int _port = 60000;
        private ClientLoginInfo _clientInfo = null;
        private InstallationFacade _install = null;
        private Guid _installationGuid = Guid.Empty;
        /// <summary>
        /// Keyed by IDs from CreateDeviceID; only enabled video servers are added.
        /// </summary>
        private Dictionary<string, IHardwareDevice> _hardwareDevices = new Dictionary<string, IHardwareDevice>();
        /// <summary>
        /// Keyed by CreateCameraID IDs. Values are CayugaCamera instances, which the casts
        /// throughout the class rely on.
        /// </summary>
        private Dictionary<string, ICamera> _cameraMap = new Dictionary<string, ICamera>();
        private Dictionary<string, ITrigger> _triggers = new Dictionary<string, ITrigger>();
        private Dictionary<string, IMicrophone> _mics = new Dictionary<string, IMicrophone>();
        private Dictionary<string, ISpeaker> _speakers = new Dictionary<string, ISpeaker>();
        private Dictionary<string, IBranch> _branchMap = new Dictionary<string, IBranch>();
        private HashSet<long> _metaDataCameraIDs = new HashSet<long>();
        /// <summary>
        /// Per camera source ID; null until first use and not reset by CleanMaps.
        /// </summary>
        private Dictionary<long, List<IVideoFlag>> _videoFlagsMap = null;
        private Dictionary<long, long> _outputPeers = new Dictionary<long, long>();
        private Dictionary<long, LightweightEntity> _deviceManagers = null;
        internal Dictionary<string, IStreamClassification> _streamClassifications = new Dictionary<string, IStreamClassification>();
        private List<IEventInterfaceItem> _cayugaEventInterfaceDevicesTree = new List<IEventInterfaceItem>();
        private List<IEventInterfaceItem> _cayugaEventInterfaceDevices = new List<IEventInterfaceItem>();

        private string _productName = "";
        private string _protocol = "";
        private bool _bUsingNAT = false;
        private bool _bViewSetup = true;

        // Object used to lock Event queue operations...

        private object _outboundEventQueueLock = new object();
        /// <summary>
        /// Pending alarm changes keyed by event ID, read and written only under
        /// _outboundEventQueueLock.
        /// </summary>
        private Dictionary<long, IAlarm> _outboundAlarmQueue = new Dictionary<long, IAlarm>();
        private AlarmManager _alarmManager = null;
        /// <summary>
        /// Written as the transaction_id of the JSON alarm list.
        /// </summary>
        private int _restEventsTransactionId = 0;
        /// <summary>
        /// Device definitions keyed by camera entity ID, filled by SetVideoServerDeviceDefinitions
        /// and cleared by CleanMaps.
        /// </summary>
        private Dictionary<long, DeviceDefinition> DeviceDefinitions = new Dictionary<long, DeviceDefinition>();
        private CayugaCamera _activePTZCamera = null;
    }


}
