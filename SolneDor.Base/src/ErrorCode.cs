using System;

namespace SolneDor.Base
{
    /// <summary>
    /// Collection of the Errorcodes
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Every member has an explicit value, so the order of declaration has no effect on the
        /// numbers. All codes except OK are negative. They are grouped into numeric ranges by the
        /// component that reports them. Since components pass these codes between each other as
        /// numbers, changing an existing value changes the meaning of codes that are already stored
        /// or in transit. New members need unused values.
        /// </summary>
        Exception = -33000,                 // Client - SolneDor Exception
        EntityNotFound = -33001,            // Client - Entity not found
        IllegalArgument = -33002,           // Client - Argument invalid
        Disconnected = -33003,              // Client - Several communications problems
        UnexpectedRequest = -33004,         // Client - Recieved old answers that cannot belong to any request
        Disposed = -33005,                  // Client - Used entity already disposed
        ArgInvalid = -33008,                // Client - Internal argument problem.
        AnswerInvalid = -33009,             // Client - Wrong answer from server. This should not happen.
        ClientAbortLocate = -33010,         // Client - Aborted to locate server
        ClientAbortUser = -33011,           // Client - Aborted to input user data
        ClientAbortProfile = -33012,        // Client - Aborted to select a profile
        InvalidEntity = -33013,             // Client - Encountered invalid entity while creating entity tree
        NoProfileFound = -33014,            // Client - No profile found to handstart database
        /// <summary>
        /// NotSupported has no [Obsolete] attribute, so using it produces no compiler warning. Only
        /// this comment marks it as unused.
        /// </summary>
        NotSupported = -33017,              // Client - OBSOLET no longer used !!!
        CacheLocked = -33018,               // Client - CA cache is locked
        UDPPortError = -33019,              // Client - Sending UDP packet failed
        ClientInsufficientRights = -33020,  // Client - Insufficient user rights
        ClientZiplib = -33021,              // Client - Zip library internal error
        ClientMultiInstallationLoginNotLicensed = -33022,  // Client - Multi Installation Login not permitted
        PasswordMustBeChanged = -33023,     // Client - Password must be changed before login (an attempt to login using a credential with temporary password set will trigger this error at least once)
        BackupPasswordMissing = -33024,     // Client - Pasword for system backup missing
        ClientTokenInvalid = -33025,        // Client - Token invalid
        DefaultPasswordEnforced = -33026,   // Client - Default password enforced
        ExportPasswordMissing = -33027,     // Client - Export password missing
        Canceled = -33030,                  // Client - Canceled for auto completion ???
        ContentStreamTCPConnectionBroken= -33041,// Client - Content stream TCP connection broken
        LowSystemResources = -33042,        // Client - Low physical memory
        ImageFormatNotSupported64 = -33043, // Client - Image format not supported by SiPass integrated device
        AudioFormatNotSupported64 = -33044, // Client - Audio format not supported by SiPass integrated device
        NoConfigMode64 = -33045,            // Client - SiPass integrated device cannot be switched to config mode
        NoImage = -33047,                   // Client - No image data available to create snapshot etc.
        NoSiPass64 = -33048,                // Client - No SiPass64 instance found
        MediaFormatNotSupported = -33049,   // Client - Media (temporary File) format not supported
        NotSupportedInOfflineMode = -33050, // Client - Operation cannot be performed in offline mode

		// for internal purpose
        NotEmpty = -33098,					// Client - Cannot delete as it still references subentities
        NoFreeIDAvailable = -33099,			// -33099 TEMP UND ZWANGSAUSSCHLUSS wegen Interferenz mit VC -> Umstellung auf anderen Bereich
        
        // Generic CLIENT exceptions
        ClientAviExportError = -33100,          	// Client - Unable to export avi-file, no supported compression codec found
        ClientAviExportFileAccess = -33101,     	// Client - Unable to create file for avi-export, error accessing target path
        ClientAviExportDirectoryAccess = -33102,	// Client - Unable to create directory for avi-export, error accessing target path
        ClientAviExportDirectoryDoesNotExist = -33103,  // Client - Directory for avi-export doesn't exist
        ClientAviExportAborted = -33104,            	// Client - Avi export aborted
        ClientAviExportOpenError = -33110,          	// Client - Unable to open avi file for video export, file already exists or wrong access rights
        ClientAviExportAddFrameError = -33111,      	// Client - No video frame could be added to avi file while performing video export 
        ClientAviExportCloseError = -33112,         	// Client - Unable to close avi file while performing video export  
        ClientMPEG4ExportNotSupported = -33113,     	// Client - MPEG4 export not supported; content has to be converted to avi format
        ClientGeneralExportError = -33114,          	// Client - General export error; see log for details
        ClientExportMissingDefaultPath = -33115,     	// Client - Default export path needs to be specified
        ClientExportUseDefaultPath = -33116,            // Client - Export use default path
		ClientArchiveNoContent = -33150,			// Client - Archive: exchanged content has no video frames
		ClientArchiveNoImage = -33151,				// Client - Archive: no image available
		ClientArchiveRangesNotYetValid = -33152,	// Client - Archive: ranges not yet available
        ClientArchivecCacheMiss = -33153,           // Client - Archive: Cache miss, data will be requested by Server

        // Generic <--ACTIVE DIRECTORY--> exceptions
        AutPActiveDirectory = -33330,       // Generic ActiveDirectory Exception
        AutPADUnavailable = -33331,         // Cannot connect to the Active Directory server
        AutPADNoEntry = -33332,             // No entry found for the specified account name
        AutPADManyEntries = -33333,         // Multiple entries found for the specified account name
        AutPADNoGroups = -33334,             // No groups are assigned to the user
        AutPADNoLocalGroups = -33335,             // No local groups are assigned to the user
        AutPADError = -33336,               // Error using native interface -> "Thread.GetData"

        DatabaseInfoCSVExportFailed = -33499,// Client - Cannot export CSV flat-database file.

        // Camera Manager Errors
        CmInvalidEntityType = -33501,       // Camera Manager - Invalid entity type
        CmTimeout = -33502,                 // Camera Manager - Waiting on signal timed out
        CmQueueOverflow = -33503,           // Camera Manager - Overflow of the input buffer
        CmAnswerInvalid = -33504,					
        CmParameterInvalid = -33505,        // Camera Manager - Invalid parameter
        CmNotRunning = -33506,              // Camera Manager - Camera Manager is not running
        CmInitSRPC = -33507,                // Camera Manager - SRPC initialization failed
        CmPresetPosition = -33508,
        CmEntityMgrBusy = -33509,           // Camera Manager - Entity manager is still busy
        CmNotInitialized = -33510,          // Camera Manager - not initialized
        CmReadMultipleFrames = -33511,      // Camera Manager - read frames from more than one camera requested
        CmInvalidPresetPosition = -33512,   // Camera Manager - invalid preset position gets loaded from GUI
        CmGetJpegSnapshot = -33513,         // Camera Manager - getting JPEG snapshot from device failed
        CmInvalidPresetName = -33514,       // Camera Manager - invalid preset name gets loaded from GUI

        //Device Manager
        DMAudioSendfailed = -33515,         // Camera Manager - Transmitting audio data from talk module to camera failed
        DMStartTalkingFailed = -33516,      // Camera Manager - Open audio channel to camera for talking failed
        DMStopTalkingFailed = -33517,       // Camera Manager - Closing audio channel to camera failed
        DMThresholdExceeded = -33518,       // Camera Manager - Number of g_Queues.m_OutboundTxMessageQueue exceeds allowed limit
         
        // Generic Exceptions
        CameraNoReferenceImage = -33596,    // Camera - No reference image available
        EntityAccessDenied = -33597,        // Camera - Access denied to entity
        VideoSourceOrServerDeactivated = -33598,//Camera - Video source or video source server is deactivated
        CameraAccessDenied = -33599,        // Camera - Access to camera denied ( licensing)

		// Sip Errors - Client
        ClientSipNotLicensed = -33600,      // Client - SIP functionality not licensed
        ClientSipInvalidVaxVoipKey = -33601,// Client - Invalid SvAx SOIP license key
        ClientSipVaxVoipException = -33602, // Client - SvAx Exception
        ClientSipVaxVoipError = -33603,     // Client - Generic SvAx Error
        ClientSipInitializing = -33604,     // Client - SIP component is initializing but SIP accounts can't be instantiated yet since SipMgr isn't yet ready
        ClientSipPortUsed = -33605,         // Client - SIP extension/user is already used by another PC
        ClientSipOpening = -33606,
        ClientSipRegistering = -33607,

        #region DirectShow Error Codes
        DSAddingMPEG4DecoderError = -33701,  // Client
        DSAddingGenericSourceFilterError = -33702,// Client
        DSRenderVideoError = -33703,         // Client
        DSGetVideoSizeError = -33704,        // Client
        DSConfigureVideoWindowError = -33705,// Client
        DSGeneralRenderGraphError = -33706,  // Client
        DSSetupGraphError = -33707,          // Client
        DSSamplegrabberError = -33708,       // Client
        DSConfigureGenericSourceFilterError = -33709,// Client
        DSAddingMJPEGDecoderError = -33710,  // Client
        DSUnknownError = -33711,             // Client
        DSPushNewSampleTimeout = -33712,     // Client
        DSCodecNotSupported = -33713,        // Client
        DSUnsupportedEntityTypeForDirectShow = -33714,	// Client
        DSNoVideoSourceTypeSelected = -33715,			// Client
        DSInvalidResolution = -33716,				// Client
        DSPrivacyMaskNotAvailable = -33717,             // Client
        DSAddingBitmapScramblerDMOError = -33718,		// Client
        DSAddingJPEGDecoderError = -33719,				// Client
        DSPrivacyMaskOnlyWithDirectShow = -33720,		// Client
        DSAddingFilterError = -33721,                   // Client
        DSFilterConnectError = -33722,                  // Client
        DSAddingAviScalerError = -33723,                // Client
        DSImmervisionInitError = -33724,                // Client
        #endregion

        // Samsung Dewarping Error Codes
        DewarpingSamsungNullPointer = -33725,		// dewarping - SamsungNullPointer
        DewarpingSamsungInvalidInput = -33726,		// dewarping - SamsungInvalidInput
        DewarpingSamsungInvalidColorFormat = -33727,		// dewarping - SamsungInvalidColorFormat
        DewarpingSamsungInvalidParameterType = -33728,		// dewarping - SamsungInvalidParameterType
        DewarpingSamsungInvalidImageRange = -33729,		// dewarping - SamsungInvalidImageRange
        DewarpingSamsungInvalidCameraPosition = -33730,		// dewarping - SamsungInvalidCameraPosition
        DewarpingSamsungInvalidViewType = -33731,		// dewarping - SamsungInvalidViewType
        DewarpingSamsungInvalidDisplayIndex = -33732,		// dewarping - SamsungInvalidDisplayIndex
        DSRenderInitializing = -33733,      		// dewarping - Dewarping Plugin not ready yet for rendering - just a warning 
        DewarpingErrorLoadingPlugin = -33734,		// dewarping - DewarpingErrorLoadingPlugin
        DewarpingNotInitialized = -33735,           // dewarping - not initialized
        DSUnknownVideoError = -33739,       // Client
        DSNoAudioSourceTypeSelected = -33740, // Client
        DSRenderAudioError = -33741,        // Client
        DSAddingAudioDecoderError = -33742, // Client
        DSAudioVolumeError = -33743,        // Client
        DSAudioCodecNotSupported = -33744,  // Client
        NoVideoOnlyAudio = -33745,          // Client
        ImageHandlerNotSet = -33746,        // ImageHandler is not set. UDimage cannot be set
        DSUnknownAudioError = -33750,       // Client

        // ImageSearch
        ISearchError = -33751,
        ISearchWizardError = -33752,
        ISearchWildClickin = -33753,
        ISearchWrongFormat = -33754,
        ISearchTimeout = -33755,
        ISearchConnectionLost = -33756,
        ISearchThreadChaos = -33757,
        ISearchVideoCodec = -33758,

        // INR Manager
        InrNotFound = -33801,   // INR is not correct or the INR server could not be reached.
        AlreadyPersonalized = -33802,   // Product is already personalized and could not be personalized again.
        NotPersonalized     = -33803,   // Product is not personalized.
        ProductIdChanged = -33804,   // Product Id changed, this might happen if expert mode changed within BSP Config tool. The Entity Manager needs to be re-created so it fetches the correct product ids.
        LicenseWebServiceFailed = -33810, // Web service request for device licenses failed.
        LicenseUploadFailed = -33811 ,    // Uploading the new license failed
        // Excel export 
        ExcelExportDirectoryDoesNotExist = -33851,			// Excel Export file directory does not exist
        ExcelExportUnableCreateDocument = -33852,			// Excel Export unable to create "NEW" document
        ExcelExportOutputFolderNotSet = -33853,				// Excel Export output folder not set
        ExcelExportOutputFilenameNotSet = -33854,			// Excel Export output file name not set
        ExcelExportNoExcelInstalled = -33855,				// Excel Export no excel installed (No excel application found)
        ExcelExportUnableCreateWorksheet = -33856,			// Excel Export unable to create wrksheet
        ExcelExportUnableToInitExcelWriter = -33857,		// Excel Export unable to initiate excelwriter class
        ExcelExportInteropObjectDoesNotExist = -33858,		// Excel Export interop object doesnt exist
        ExcelExportExcelWriterIsnull = -33859,				// Excel Export Excelwriter class is null
        ExcelExportUnableToSaveTheFile = -33860,			// Excel Export unable to save the file
        ExcelExportNoWorkbookExists = -33861,				// Excel Export Work book not opened or created.
        ExcelExportWorkSheetDoesNotExist = -33862,			// Excel Work sheet does not exist
        ExcelExportUnableToFormatCellOrRow = -33863,		// Excel Export unable to format cell or row or Column

        // Persistent data storage profile errors
        CSIUnknown = -33900,
        CSIProfileNotFound = -33901,
        CSIProfileNotEnabled = -33902,
        CSIWrongProfile = -33903,
     
		// general IO errors
	    PathNotSet				    = -33910,
        FolderDoesNotExist		    = -33911,
		FileStreamIsNull		    = -33912,
		TooManySubfolders		    = -33913,

        //temp fix off system containing more than 999.999 event blobs (which lead to removal of BLOBs for new event
        EmbeddedException           = -33920,

        // PTV errors
        PTZPresetPtzCamObjectNotSet	    = -33922,
        PTZMgrActiveEntityNotSet        = -33923,
        PTZNoInstallationID             = -33924,	
        PTZInstallationMgrNotSet        = -33925,
        PTZPresetNameInvalid            = -33926,	
        PTZCallbackNotSet               = -33927,
        PTZUnableMoveToPresetPosition   = -33928,

        // CMS Errors
        CMSExceptionError           = -33930,
        CMSDisplayAddError          = -33931,
        CMSPerspectiveAddError      = -33932,
        AlarmZoneNotDefined         = -33933,
        CurrentZoneNotDefined       = -33934,
        AlarmEventNotFound          = -33935,
        StartAlarmRecordingError    = -33936,
        StopAlarmRecordingError     = -33937,
        DisplayMappingInComplete    = -33938,

        // SOAP Session Errors
        SOAPSessionTimeout          = -33940,

        ConfigurationSingleConfigNotAllowed = -33941,

        // Dewarping Code
        DewarpingCheckFrameFailed = -33942,
        DewarpingDewarpFrameFailed = -33943,
        DewarpingDewarpFrameException = -33944,

        /// <summary>
        /// OK is the only member with value 0. That makes it default(ErrorCode), so an ErrorCode
        /// field or array element that is never assigned reads as OK, not as a failure.
        /// </summary>
        OK = 0,	// Common
        /// <summary>
        /// Unknown is -1 and sits outside every component range. It is the generic fallback, apart
        /// from the per-range "Unknown" members.
        /// </summary>
        Unknown = -1,	// Common - 1

        /// <summary>
        /// The Ssl* block uses -20001 onward. Within this block, each sub-range is a separate
        /// group: connection and setup, file handling, configuration, logging, mail, and database.
        /// </summary>
        SslUnknown = -20001,	// Core Server 01 501 - 510 (all Core)
        SslInvalidArgument = -20002,	// Core Server 02 511 
        SslMissingMandatoryArgument = -20003,	// Core Server 03 512 
        SSlObjectAlreadyShutdown = -20004,	// Core Server 04 513 
        SslCreatingConnector = -20005,	// Core Server 05 514 
        SslCreatingSrpcConnection = -20006,	// Core Server 06 515 
        SslSrpcRejected = -20007,	// Core Server 07 516 
        SslTimeout = -20008,	// Core Server 08 517 
        SslNotImplemented = -20009,	// Core Server 09 518 
        SslEstablishingServerSocket = -20010,	// Core Server 0A 519 
        SslClosingServerSocket = -20011,	// Core Server 0B 520 

        SslCertificateDoesNotMatch = -20012,	// Core Server OC 521 "certificate does not match"
        
        SslFileDoesNotExist = -20020,	// Core Server 14 521 
        SslFileTooLarge = -20021,	// Core Server 15 522 
        SslFileIO = -20022,	// Core Server 16 523 
        SslFileZip = -20023,	// Core Server 17 524 
        
        CameraDefinitionsUnmodified = -20024,	// Core Server 18 525 

        SslReadingConfFileFailed = -20030,	// Core Server 1E 531 
        SslWritingConfFileFailed = -20031,	// Core Server 1F 532 
        SslConfTypeUnknown = -20032,	// Core Server 20 533 
        SslConfWrongType = -20033,	// Core Server 21 534 
        SslConfMinValue = -20034,	// Core Server 22 535 
        SslConfMaxValue = -20035,	// Core Server 23 536 
        SslConfInvalidValue = -20036,	// Core Server 24 537 
        SslConfSettingValue = -20037,	// Core Server 25 538 
        SslSrpcQueueOversized = -20038,	// Core Server 26 539 
        SslCreatingConfFileFailed = -20039,	// Core Server 27 540 
        SslNoSmnpLoggerSpecified = -20040,	// Core Server 28 541 
        SslNoNtLoggerSpecified = -20041,	// Core Server 29 542 
        SslSnmpNotInitialized = -20042,	// Core Server 2A 543 
        SslNtNotInitialized = -20043,	// Core Server 2B 544 
        SslNtAndSnmpNotInitialized = -20044,	// Core Server 2C 545 
        SslSendingMail = -20050,	// Core Server 32 551 
        SslEmailQueueFull = -20051,	// Core Server 33 552 
        SslSmtpHostUnknown = -20052,	// Core Server 34 553 
        SslAuthenticationFailed = -20053,	// Core Server 35 554 
        SslFloodProtection = -20054,	// Core Server 36 555 
        SslRetrievingMetadata = -20060,	// Core Server 3C 561 
        SslMissingDiagTable = -20061,	// Core Server 3D 562 
        SslConnectionNull = -20062,	// Core Server 3E 563 
        SslNoFreeConnection = -20063,	// Core Server 3F 564 
        SslCannotInitializeConnectionMgr = -20064,	// Core Server 40 565 
        SslLogonFailed = -20065,	// Core Server 41 566 
        /// <summary>
        /// [Obsolete] with no message gives only a warning at each use. The member still compiles
        /// and keeps its value, so received codes of -20066 still map to this name.
        /// </summary>
        [Obsolete] SslCannotRestore = -20066,	// Core Server 42 567 
        [Obsolete] SslCannotAddValue = -20067,	// Core Server 43 568 
        [Obsolete] SslCannotWriteVolumeInf = -20068,	// Core Server 44 569 
        [Obsolete] SslCannotSetState = -20069,	// Core Server 45 570 
        [Obsolete] SslCannotGetVolumeInfo = -20070,	// Core Server 46 571 
        [Obsolete] SslCannotGetState = -20071,	// Core Server 47 572 
        [Obsolete] SslCannotGetCache = -20072,	// Core Server 48 573 
        /// <summary>
        /// SslCannotSetCache sits between obsolete neighbours but is not marked obsolete, so it is
        /// still meant to be used.
        /// </summary>
        SslCannotSetCache = -20073,	// Core Server 49 574 
        [Obsolete] SslCannotGetUsedSize = -20074,	// Core Server 4a 575 
        SslCannotAnalyzeOrRepairDB = -20075, // Core Server 4b 576 SystemCshl::analyzeSystemDB
        [Obsolete] SslCannotRecognizeError = -20076,	// Core Server 4c 577 
        SslTcpNotReachable = -20100,	// Core Server 64 601 
        SslHttpUnauthorized = -20101,	// Core Server 65 602 
        SslHttpNoValidServerPushStream = -20102,	// Core Server 66 603 
        SslHttpServerPushStreamClosed = -20103,	// Core Server 67 604 
        SSlIdNotFound = -20110,	// Core Server 6e 611 

        /// <summary>
        /// The SRPC block starts at -20200. Its numbering has gaps, which leave room for new codes
        /// near their group.
        /// </summary>
        SRPCUnknown = -20200,	// Core Server c8 701 
        SRPCInternal = -20201,	// Core Server c9 702 
        SRPCArgInvalid = -20202,	// Core Server ca 703 
        SRPCTimeout = -20203,	// Core Server cb 704 
        SRPCWrongTypeException = -20204,	// Core Server cc 705 
        SRPCRequestUnknown = -20205,	// Core Server cd 706 
        SRPCObjectAlreadyShutdown = -20206,	// Core Server ce 707 
        SRPCDisposed = -20207,	// Core Server cf 708 
        SRPCNoConnectionInfo = -20208,	// Core Server d0 709 
        
        SRPCIOException = -20210,	// Core Server d2 711 
        SRPCSocketNotAvailable = -20211,	// Core Server d3 712 
        
        SRPCNotConnected = -20214,	// Core Server d6 715 
        
        SRPCConnectionClosed = -20219,	// Core Server db 720 
        SRPCResponseNotValid = -20220,	// Core Server dc 721 
        SRPCProtocolFailure = -20221,	// Core Server dd 722 
        SRPCCryptoInitFailed = -20230,	// Core Server e6 731 
        SRPCEncryptionFailed = -20231,	// Core Server e7 732 
        SRPCDecryptionFailed = -20232,	// Core Server e8 733 
        SRPCUnencrptedMessage = -20233,	// Core Server e9 734 
        SRPCUnexpectedEncryption = -20234,	// Core Server ea 735 

        /// <summary>
        /// All Proxy* codes except ProxyInitializationFailed are obsolete. Code that still refers
        /// to them compiles, with a warning at each use.
        /// </summary>
        [Obsolete] ProxyUnknown = -20300,	// Core Server 12c 801 (obsolete)
        [Obsolete] ProxyInternal = -20301,	// Core Server 12d 802 (obsolete)
        [Obsolete] ProxyArgInvalid = -20302,	// Core Server 12e 803 (obsolete)
        [Obsolete] ProxyTimeout = -20303,	// Core Server 12f 804 (obsolete)
        [Obsolete] ProxyObjectAlreadyShutdown = -20304,	// Core Server 130 805 (obsolete)
        ProxyInitializationFailed = -20310,	// Core Server 136 811 

        /// <summary>
        /// Every Emp* code in this block is obsolete, including EmpInitializationFailed.
        /// </summary>
        [Obsolete] EmpUnknown = -20400,	// Core Server 190 901 (obsolete)
        [Obsolete] EmpInternal = -20401,	// Core Server 191 902 (obsolete)
        [Obsolete] EmpArgInvalid = -20402,	// Core Server 192 903 (obsolete)
        [Obsolete] EmpTimeout = -20403,	// Core Server 193 904 (obsolete)
        [Obsolete] EmpObjectAlreadyShutdown = -20404,	// Core Server 194 905 (obsolete)
        [Obsolete] EmpInitializationFailed = -20410,	// Core Server 19a 911 (obsolete)

        /// <summary>
        /// The License* block runs from -20900. -20936 is unused, so LicenseTooManyUsers is
        /// followed directly by -20937.
        /// </summary>
        LicenseFileInvalid = -20900,	// Core Server 384 1301 
        LicenseInvalid = -20901,	// Core Server 385 1302 
        LicenseIPDoesNotMatch = -20902,	// Core Server 386 1303 
        LicenseTooMuchRemoteConnections = -20903,	// Core Server 387 1304 
        LicenseTooMuchCameras = -20904,	// Core Server 388 1305 
        LicenseTooMuchClients = -20905, // Core Server 389 1306 
        LicenseNoRemoteAccess = -20906,	// Core Server 38a 1307 
        LicenseExpired = -20907,	// Core Server 38b 1308 
        LicenseWrongVersion = -20908,	// Core Server 38c 1309 
        LicenseNotValidFor51 = -20909,	// Core Server 38d 1310 
        LicenseNotValidFeatureList = -20910,	// Core Server 38e 1311 
        LicenseNotValidFor52 = -20911,	// Core Server 38f 1312 
        LicenseTooMuchIOs = -20912,	// additional IOs Core Server 390 1313 
        LicenseTooMuchVOIPs = -20913,	// VOIP amount Core Server 391 1314 
        LicenseNotValidForThisVersion = -20914,	// not valid for this BSP version core server 1315 
        LicenseActiveDirectoryNotAllowed = -20915,	// Active Directory login not allowed 1316 
        LicenseTooManyVideoFileReader = -20916,// license could not be set, because more video file readers are now available than licensed 1317 
        LicenseTooManySeiItemsAccessControl = -20917,//license could not be set, because more decoded Items are now available within the access server
        LicenseTooManySeiItemsOther = -20918,//license could not be set, because more decoded Items are now available within other systems than access server
        LicenseTooManyLPRLanes = -20919,//packet license is missing for LPR system
        LicenseTooManyMotionScramblings = -20920,//decoded items datapoint set motion scramblings above licenced value
        LicenseTrialPeriodExceeded = -20921, //trial period of an evaluation license has been exceeded
        LicenseTrialMachineIDNotValid = -20922,//MachineID did not match the evaluation license
        LicenseTooManySAEnterprise = -20923,//more SA channels in use than licensed
        LicenseTooManySAPremium = -20924,//more SA channels in use than licensed
        LicenseTooMany3rdPartyDisplayAgents = -20925,//more 3rd Party Display Agents in use than licensed
        LicenseOpcNotAllowed = -20926,//license does not allow OPC protocol usage
        LicenseTooManySABasic = -20927,//more SA channels in use than licensed
        LicenseNoAccessControl = -20928,//no Access Control licensed, but requind by at least one camera to be enabled
        LicenseTooManyChannelCountingEnterprise = -20929,//more channel counting channels in use than licensed
        LicenseAccessIntercomNotAllowed = -20930,//no access intercom licensed
        LicenseTooManyDisplayAgents = -20931,
        LicenseTooManyMotionDetection = -20932,//not enough channels for motion detection available
        LicenseIntrusionDetectionNotAllowed = -20933,//no license for intrusion detection in license
        LicenseTooManyVcaApiChannels = -20934 ,//license does not allow DataPoint_Vvca
        LicenseTooManyUsers = -20935,
        LicenseTooManyMirroredServers = -20937,//"Vms_MirroredServer" allowed mirror server users exceeded -> license denied
        LicenseTooManyItemsAdvancedMap = -20938,//Maps_VMS_Advanced some items are added as view items but only one map allowed -> license denied
        LicenseCameraSharingNotAllowed = -20939,
        LicenseTooManyBodyWornChannels= -20940,//more body worn video channels in use than licensed

        /// <summary>
        /// RE* codes are -21000 to -21019, and CM* codes begin at -21600. Values in between belong
        /// to no named member.
        /// </summary>
        REUnknown = -21000,	// Core Server 41a 2001 
        REArgInvalid = -21001,	// Core Server 41b 2002 
        REConfInvalid = -21002,	// Core Server 41c 2003 
        REInitConnector = -21010,// Core Server 422 2011 
        REEstablishingDaemon = -21011,	// Core Server 423 2012 
        REReqUnknown = -21012,	// Core Server 424 2013 
        REDeviceAlreadyStarted = -21013,	// Core Server 425 2014 
        RECannotCreateDevice = -21014,	// Core Server 426 2015 
        REDeviceUnknown = -21015,	// Core Server 427 2016 
        RECreatingConnector = -21016,	// Core Server 428 2017 
        REAlreadyShuttingDown = -21017,	// Core Server 429 2018 
        RECreatingCnfMgr = -21018,	// Core Server 42a 2019 
        REDeviceNotSupported = -21019,	// Core Server 42b 2020 

        CMUnknown = -21600,	// Core Server 546 2601 
        CMArgInvalid = -21601,	// Core Server 547 2602 
        CMConfInvalid = -21602,	// Core Server 548 2603 Error in configuration
        CMNetwork = -21603,	// Core Server 549 2604 Error in communication with the camera or camera server
        CMCreatingConnector = -21604,	// Core Server 54a 2605 
        CMCreatingTcpDaemon = -21605,	// Core Server 54b 2606 
        CMCReatingLogger = -21606,	// Core Server 54c 2607 
        CMCreatingEntMgr = -21607,	// Core Server 54d 2608 
        CMReqUnknown = -21608,	// Core Server 54e 2609 
        CMAlreadyShuttingDown = -21609,	// Core Server 54f 2610 
        CMServerSocketBinding = -21610,	// Core Server 550 2611 
        CMNotSupported = -21611,	// Core Server 551 2612 
        CMNotAllowed = -21612,	// Core Server 552 2613 

        CMNoComputerEntityFound = -21620,//Core Server 55c 2621 
        CMEntMgrNotReached = -21621,//Core Server 55d 2622 
        CMRegisteringEntity = -21622,//Core Server 55e 2623 
        CMDBAccessFailed = -21630, //Core Server 566 2631 
        CMLocatingDBFailed = -21631, //Core Server 567 2632 
        CMInvalidOpeningMode = -21632, //Core Server 568 2633 
        CMCRHNotRegistered = -21640, //Core Server 570 2641 
        CMNoValidServerPushStream = -21650,	// Core Server 57a 2651 
        CMServerPushStreamClosed = -21651, // Core Server 57b 2652 
        CMCreatingServerPushClient = -21652, // Core Server 57c 2653 
        CMInvalidPTZParameters = -21653, // Core Server 57d 2654 

        CMHttpGETRequestFailed = -21654,	// Core Server 57e 2655 
        CMTcpNotReachable = -21656,	// Core Server 580 2657 
        CMHttpNotAuthorized = -21657,	// Core Server 581 2658 
        CMCannotCreateDevice = -21658,	// Core Server 582 2659 

        CMRtspRequestFailed = -21659,	// Core Server 583 2660 
        CMRtspNoSessionIDAcquired = -21660,	// Core Server 584 2661 
        CMMobotixNoFrameAvailable = -21661,	// Core Server 585 2662 
        CMRtspNotReachable = -21662,	// Core Server 586 2663 
        CMVideoLoss = -21663,	// Core Server 587 2664 
        CMInsufficientFirmwareVersion = -21668,// Camera version does not fit
        CMTimeNotSynchronizedWithCamera = -21669,	// Time out of sync with camera (time sync failed)

        //Action 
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
		
		/// <summary>
		/// From here on, some lines are indented with tabs rather than spaces. This has no effect
		/// on the values.
		/// </summary>
		CMSPSDiagnosis = -21685,  // Temporaeres Ausnahmecode fuer SPSDiagnosis
		CMReadingContentFrame = -21686,  // Temporaeres Ausnahmecode fuer Content
		CMInvalidContentFrame = -21687,  // Temporaeres Ausnahmecode fuer Content
		CMFtpExportFailed = -21688,  // ASFtpExport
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
        CMFirmwareUploadFailed = -21702,
        CMInvalidResolution = -21710,
        CMInvalidImage = -21711,
        CameraDisabled = -21712,

        ExportFailedProductive = -21800,
        ExportFailedFailover = -21801,
        ExportFailedProductiveAndFailover = -21802,
        StoreRestrictionFailedFailover = -21803,

        // Message Distributer error codes

        MDUnknown = -23000,	// Core Server 1002 3001 unknown
        MDInternal = -23001,	// Core Server 1003 3002 internal error
        MDArgInvalid = -23002,	// Core Server 1004 3003 invalid argument
        MDConfInvalid = -23003,	// Core Server 1005 3004 invalid message distributer configuration
        MDAlreadyShuttingDown = -23004,	// Core Server 1004 3005 shutdown in progress
        MDFileTooLargs = -23010,	// Core Server 100a 3011 
        MDTooManyClients = -23020,	// Core Server 1014 3021 
        MDTooManyLogins = -23021,	// Core Server 1015 3022 
        MDNetwork = -23030,	// Core Server 101e 3031 
        MDReqInvalid = -23031,	// Core Server 101f 3032 
        MDReqFailed = -23032,	// Core Server 1020 3033 
        MDReqUnknown = -23033,	// Core Server 1021 3034 
        MDRPCProtocol = -23034,	// Core Server 1022 3035 
        MDReqTimeout = -23035,	// Core Server 1023 3036 

        // Storage Manager error codes
        MDSUnknown = -23100,	// Core Server 105c 3101 unknown error code
        MDSArgsInvalid = -23101,//Core Server 105d 3102 invalid input arguments
        MDSInternal = -23102,	// Core Server 105e 3103 error in storage management sys.
        MDSConfInvalid = -23103,//Core Server 105F 3104 invalid storage service configuration
        MDSAlreadyShuttingDown = -23104,	//Core Server 1060 3105 storage/archive manager is alread being shutdown 
        MDSEstablishingDaemon = -23105,//Core Server 1061 3106 error establishing main daemon
        MDSCreatingTcpDaemon = -23106,//Core Server 1062 3107 error creating tcp-server
        MDSCreatingLogger = -23107,//Core Server 1063 3108 error creating system logger
        MDSReqUnknown = -23108,	//Core Server 1064 3109 unknown request
        MDSCreatingDeviceFailed = -23110,//Core Server 1066 3111 failure creating this device
        MDSCreatingConnector = -23111, // Core Server 1067 3112 failure initializing core server connector object
        MDSEntMgrNotReached = -23112, // Core Server 1068 3113 failure communication with entitymanager
        MDSCreatingEntMgr = -23113, // Core Server 1069 3114 failure creating entity manager
        MDSNoComputerEntityFound = -23114, // Core Server 106a 3115 entity can't be located
        MDSRegistering = -23115, // Core Server 106b 3116 cannot register archive computer entity at entity manager
        MDSCannotAccessArchiveMgr = -23120,		// Core Server 1070 3121 cannot communicate with archivemanager - termination not possible
        MDSMntZone = -23121, //Core Server 1071 3122 failure mounting zone
        MDSZoneAlreadyExists = -23122, //Core Server 1072 3123 configuration invalid, there exists zones with the same zone id
        MDSZoneNotFound = -23123, //Core Server 1073 3124 referenced zone does not exist
        MDSCreatingSeqDir = -23124, //Core Server 1074 3125 failure creating sequence directory
        MDSCreatingDir = -23125, //Core Server 1075 3126 failure creating directory
        MDSInvalidDir = -23126, //Core Server 1076 3127 invalid directory/files structure
        MDSNoWritableZone = -23128, //Core Server 1078 3129 storage does not have writable zones (ERROR!or WARNING!) 
        MDSContentUnknown = -23129, //Core Server 1079 3130 failure getting content item list (due to unknow content type)
        MDSGetContentListFailed = -23130, //Core Server 107A 3131 failure getting content item list (due to invalid configuration)
        MDSCreatingContent = -23131, //Core Server 107B 3132 future error/unsupported type
        MDSOpeningContentFailed = -23132, //Core Server 107C 3133 failure opening content
        MDSRecordingModeInvalid = -23133,//Core Server 107D 3134 invalid recording mode (calar space or local dir)?
        MDSSeqInfoAlreadyExists = -23140, //Core Server 1084 3141 sequence info block already exists
        MDSSeqInfoNotAvailable = -23141, //Core Server 1085 3142 failure accessing sequence info
        MDSSeqInfoInvalid = -23142, //Core Server 1086 3143 invalid sequence info
        MDSIndexDoesNotExist = -23150, //Core Server 108E 3151 index does not exist on harddisk
        MDSIndexInvalid = -23151, //Core Server 108F 3152 corrupt index
        MDSIndexNotReadable = -23152, //Core Server 1090 3153 read error in index
        MDSIndexNotWritable = -23153, //Core Server 1091 3154 write error in index
        MDSTileAlreadyExists = -23160, //Core Server 1098 3161 index entry already exists
        MDSTileNotValid = -23161, //Core Server 1099 3162 index entry not valid (does not exist)
        MDSTileAlreadyClosed = -23162, //Core Server 109a 3163 index already closed
        MDSClosingTile = -23163, //Core Server 109b 3164 closing the index failed
        MDSWrongAccessMode = -23164, //Core Server 109A 3165 wrong access mode for seek
        MDSCreatingTile = -23165, //Core Server 109B 3166 failure creating new index
        MDSGettingTile = -23166, //Core Server 109C 3167 failure retrieving index info
        MDSRemovingTileFailed = -23167, //Core Server 109d 3168 failure removing index
        MDSFrameNotAvailable = -23168, //Core Server 109e 3169 failure seek frame not available
        MDSWriteFrameFailed = -23169, //Core Server 109f 3170 failure writing frame
        MDSReadNextFrameFailed = -23170, //Core Server 10a0 3171 failure reading next frame
        MDSReadPrevFrameFailed = -23171, //Core Server 10a1 3172 failure reading previous frame
        MDSReadNearFrameFailed = -23172, //Core Server 10a2 3173 failure reading nearest frame
        MDSTileIsEmpty = -23173, //Core Server 10a3 3174 index is empty
        MDSTileIsFull = -23174, //Core Server 10a4 3175 index is full
        MDSRemovingFile = -23180, //Core Server 10ac 3181 failure removing file
        MDSDirectoryDoesNotExist = -23181, //Core Server 10ad 3182 directory does not exist
        MDSNoDirectory = -23182, //Core Server 10ae 3183 directory does not exist
        MDSNotWritable = -23183, //Core Server 10af 3184 no write access
        MDSFileAccess = -23184, //Core Server 10B0 3185 
        MDSDirectoryInvalid = -23185, //Core Server 10B1 3186 invalid archive directory
        MDSExportDirDoesNotExist = -23190, //Core Server 10B6 3191 export directory does not exist
        MDSExportDirNotWritable = -23191, //Core Server 10B7 3192 export directory not writable
        MDSExportDirInvalid = -23192, //Core Server 10B8 3193 no valid export directory configured in archive manager
        MDSExportNoContentData = -23193, //Core Server 10B9 3194 no data selected for export
        MDSExportMissingDefaultPassword = -23194, //Core Server 10BA 3195 installation manager does not have a default password setting
        /// <summary>
        /// MDSRemovingDataFailed jumps to -23226, which leaves -23195 to -23225 unused within the
        /// MDS range.
        /// </summary>
        MDSRemovingDataFailed = -23226,    // Core Server 10DA 3227 Failure removing parts of an index (will keep index and close it)
        MDSRecordingAlreadyStopped = -23227,// Core Server 10DB 3228 Trying to stop recording twice
        MDSLastFullFrameTooOld = -23228,   // Core Server 10DC 3229 Error reading next frame: current I-frame too old (OBSOLETE??)
		
        // MDCS: Error codes for configuration manager
        MDCSUnknown = -23400,	// Core Server 1106 3401 unknown
        MDCSArgInvalid = -23401,	// Core Server 1107 3402 invalid argument(s)
        MDCSConfInvalid = -23410,	// Core Server 1110 3411 invalid config file format
        MDCSConfFileDoesNotExist = -23411,	// Core Server 1110 3411 invalid config file format
        MDCSCreatingCnfMgr = -23412,	// Core Server 1111 3412 failed creating configuration manager

        // Core error codes (SEID, ...)
        [Obsolete("Use StartupNotFinished")] CoreStartupNotFinished          = -25000, // Core Server 184E 6001 [ECore] StartupNotFinished
        /// <summary>
        /// This member and CoreDBUpdate and CoreArgInvalidOrMissing are obsolete but name no
        /// replacement member.
        /// </summary>
        [Obsolete] CoreArgumentNull                = -25001, // Core Server 1851 6002 [ECore] ArgumentNull
		[Obsolete("Use FunctionUnsupported")] CoreFunctionUnsupported			= -25002,	// Core Server 1852 6003 [ECore] FunctionUnsupported
		/// <summary>
		/// The replacement named here, CoreInBufferOverflow, is -50050, not near -25101.
		/// </summary>
		[Obsolete("Use CoreInBufferOverflow")] CoreInQueueOverflow 			= -25101,	// Core Server 18B5 6102 [ECore] InQueueOverflow
		[Obsolete("Use CoreCouldNotDeliverResponse")] CoreCannotDeliverResponse 		= -25102,	// Core Server 18B6 6103 [ECore] CannotDeliverResponse
		[Obsolete("Use ResponseIsNull")] CoreResponseNull 				= -25103,	// Core Server 18B7 6104 [ECore] ResponseNull
		[Obsolete("Use RequestSourceIsNull")] CoreRequestSourceNull			= -25104,	// Core Server 18B8 6105 [ECore] RequestSourceNull
        [Obsolete("Use CoreDatabase")] CoreDB                          = -25200, // Core Server 1878 6201 [ECore] DatabaseError
        [Obsolete("Use CoreDatabaseInsert")] CoreDBInsert                    = -25201, // Core Server 1879 6202 [ECore] DatabaseOperationInsertFailed
        [Obsolete] CoreDBUpdate                    = -25202, // Core Server 187A 6203 [ECore] DatabaseOperationUpdateFailed
        [Obsolete("Use CoreDatabaseDelete")] CoreDBDelete                    = -25203, // Core Server 187B 6204 [ECore] DatabaseOperationDeleteFailed
        [Obsolete("Use DataObjectNull")] CoreDataObjectNull              = -25401, // Core Server 1964 6402 [ECore] DataObjectNull
        [Obsolete("Use DataObjectInvalid")] CoreDataObjectInvalid           = -25402, // Core Server 1965 6403 [ECore] DataObjectInvalid
        [Obsolete] CoreArgInvalidOrMissing         = -25403, // Core Server 1966 6404 [ECore] ArgInvalidOrMissing

        /// <summary>
        /// AT* codes use -34000 to -34103. Their names overlap with the obsolete Ssl* volume codes,
        /// but their values are distinct.
        /// </summary>
        ATInternal                      = -34000, // Core Server 3300 13001 "[EAT] internal error" 
        ATParameterNull                 = -34001, // Core Server 3301 13002 "[EAT] parameter null" 
        ATLogonFailed                   = -34100, // Core Server 3370 13101 "[EAT] logon failed" 
        ATCannotAddVolume               = -34101, // Core Server 3371 13102 "[EAT] cannot add volume" 
        ATCannotRestore                 = -34102, // Core Server 3372 13103 "[EAT] cannot restore volume (maybe somebody else accesses the drive)" 
        ATCannotWriteVolumeInf          = -34103, // Core Server 3373 13104 "[EAT] cannot write volume information" 

        /// <summary>
        /// LM* codes use -35000 to -35202. Members here are not declared in value order: -35100
        /// follows -35103. The values are explicit, so this is harmless.
        /// </summary>
        LMInternal                      = -35000, // Core Server 36B0 14001 [LM]
        LMTooFewArguments               = -35101, // Core Server 373D 14102 [LM]
        LMIngnoredRemoteShutdown        = -35102, // Core Server 373E 14103 [LM]
        LMFunctionUnsupported 			= -35103,	// Core Server 373F 14104 [LM] FunctionUnsupported Not implemented yet
        // new codes 2006-12-19:
        LMINRMustBeSpecified = -35100,					// Core Server 373C 14101 [LM]
        LMCannotObtainNewINR = -35200,					// Core Server 3780 14201 [LM]
        LMINRDoesNotExist = -35201,						// Core Server 3781 14202 [LM]
        LMCannotRetrieveFeatures = -35202,				// Core Server 3782 14203 [LM]

        // LPR
        LPRGeneralError						= -39000,	// Core Server 99B8 39001
        LPRNoHardwareFound					= -39001,	// Core Server 99B9 39002
        LPRWrongEngine						= -39002,	// Core Server 99BA 39003
        LPRHardwareError					= -39003,	// Core Server 99BB 39004
        LPRBadConfig						= -39010,	// Core Server 99C2 39011
        LPRNoVideo							= -39011,	// Core Server 99C3 39012
        LPROutOfMemory						= -39020,	// Core Server 99CC 39021
        LPRShutDown							= -39021,	// Core Server 99CD 39022
        LPRTimeOut							= -39022,	// Core Server 99CE 39023
        LPRNoExtConnection					= -39023,	// Core Server 99CF 39024
        LPRSQLNoRights						= -39024,	// Core Server 99D0 39025
        LPRSQLNoContent						= -39025,	// Core Server 99D1 39026
        LPRSQLQueryFail						= -39026,	// Core Server 99D2 39027
        LPRSQLUpdateFail					= -39027,	// Core Server 99D3 39028
        LPRToManyEvents						= -39028,	// Core Server 99D4 39029
        LPRNoEvents							= -39029,	// Core Server 99D5 39030
        LPRLicensePlateAlreadyExists		= -39030,	// Core Server 99D6 39031
        LPRLicensePlateDoesNotExist			= -39031,	// Core Server 99D7 39032

        LPRSetMasterDataError				= -39032,

        #region VideoAnalytics Errors
        /// <summary>
        /// The video analytics, transcoding, videowall, third-party and event interface groups each
        /// take their own hundred inside -39000 to -39599.
        /// </summary>
        VA_SignalError = -39051,
        VA_VideoError = -39052,
        VA_ThirdPartyCommunicationError = -39053,
        VA_ThirdPartyCreateChannelError = -39054,
        VA_BodyWornOffloadUnsuccessfulError = -39055,
        VA_BodyWornCertificateValidation = -39056,
        #endregion

        NoFreeTranscodingChannel = -39101,
        TranscodingChannelNotFound = -39102,
        TranscodingError = -39103,
        TranscodingErrorTimeout = -39104,

        VideowallInstanceForTileNotFound = -39201,
        VideowallTileNumberNotFound = -39202,
        VideowallTileNumberMismatch = -39203,
        VideowallInstanceForModuleIDNotFound = -39204,  // No 3wrap/Videowall instance found that responsible for a CMS module
        VideowallLayerLocked = -39205,//LockMonitor

        DigitalBarriersGeneralError = -39400,   // General error occurred
        DigitalBarriersChannelNotYetReady = -39401, // Channel not ready, please try again
        DigitalBarriersInitializing = -39402, // Digital barries instance not yet started
        DigitalBarriersCommunicationError = -39403, // Communication with 3rd party server not possible
        
        EventInterfaceDeviceInitializationFailed = -39501,  // Opening event interface device failed (e.g. due to required parameters missing)
        EventInterfaceDeviceRequiredParameterMissing = -39502,  // Required parameter for accessing interface device missing (e.g. password)

        // Webclient 401 - 540
        WebClientUnknown                    = -40001,   
        WebClientSOAP                       = -40100,   // [EWC] soap exception
        WebClientCannotCreateSOAP           = -40101, 
        WebClientCannotCreateGateway        = -40102, 
        WebClientAlgorithm                  = -40103,   // [EWC] algorithm not supported

        GatewayUnknown                      = -40200,   // [EG]
        GatewayMethodError                  = -40201,   // [EG] unexpected behavior on remote site
        GatewayMethodException              = -40202,   // [EG] exception during remote method call
        GatewayClosed                       = -40203,   // [EG] connection closed (by remote site)
        GatewayNotYetConnected              = -40204,   // [EG] 
        GatewayAlreadyConnected             = -40205,   // [EG] 
        GatewayValueNull                    = -40206,   // [EG]
        GatewayMethodObsolete               = -40207,   // [EG]

        RtspRequestFailed                   = -40301,   // [RTSP] request failed, no answer received
        RtspNotReachable                    = -40302,   // [RTSP] host is not reachable
        RtspNoSessionID                     = -40303,   // [RTSP] no session id received
        RtspClosedByRemoteHost              = -40304,   // [RTSP] connection closed by remote host

        // Network mainly for streaming (Sockets, TCPClient) 601 - 620
        TcpConnectionClosed                 = -40401,
        NetworkRequestNull                  = -40402,
        NetworkSocketNull                   = -40403,
        NetworkOutstreamNull                = -40404,

        // "NEUE" ERRORS AUF GUERTEL BEI NEWS
        CoreInBufferOverflow                = -50050,
        CoreCouldNotDeliverResponse         = -50051,
        ResponseIsNull                      = -50052,
        RequestSourceIsNull                 = -50053,
        CoreDatabase                        = -50054,
        CoreDatabaseInsert                  = -50055,
        CoreDatabaseDelete                  = -50056,

        /// <summary>
        /// This group is declared after the -50050 block but uses -50000 to -50005. Declaration
        /// order has no effect.
        /// </summary>
        StartupNotFinished                  = -50000,
        FunctionUnsupported                 = -50001,
        DataObjectNull                      = -50002,
        DataObjectInvalid                   = -50003,
        SingletonCrashed                    = -50004,
        CoreTooFewArguments                 = -50005,   // Number of Arguments was too few

        // FOLLOWING NEW LICENSING UUID ERROR CAODES [-50100..-50125]
        CoreProfileMustBeSpecified          = -50100,   // Core Server 4444 50101
        CoreASIDMustBeSpecified             = -50101,   // Core Server 4445 50102
        CoreETYIDMustBeSpecified            = -50102,   // Core Server 4446 50103
        CoreEntityNameBeSpecified           = -50103,   // Core Server 4447 50104
        CoreETTIDMustBeSpecified            = -50104,   // Core Server 4448 50105
        CoreParentMustBeSpecified           = -50105,   // Core Server 4449 50106
        CoreTreeTypeMustBeSpecified         = -50106,   // Core Server 444A 50107
        CoreMIDMustBeSpecified              = -50107,   // Core Server 444B 50108
        CoreTypeMustBeSpecified             = -50108,   // Core Server 444C 50109
        CoreHostMustBeSpecified             = -50109,   // Core Server 444D 50110
        CorePortMustBeSpecified             = -50110,   // Core Server 444E 50111
        CoreStatusMustBeSpecified           = -50111,   // Core Server 444F 50112
        CoreExtendMustBeSpecified           = -50112,   // Core Server 4450 50113
        CoreVectorMustBeSpecified           = -50113,   // Core Server 4451 50114
        CoreBackupNameMustBeSpecified       = -50114,   // Core Server 4452 50115
        CoreActiveMustBeSpecified           = -50115,   // Core Server 4453 50116
        CoreStatusCodeMustBeSpecified       = -50116,   // Core Server 4454 50117
        CoreSMTPMustBeSpecified             = -50117,   // Core Server 4455 50118
        CoreSenderMustBeSpecified           = -50118,   // Core Server 4456 50119
        CoreMgmtHostMustBeSpecified         = -50119,   // Core Server 4457 50120
        CoreListenPortMustBeSpecified       = -50120,   // Core Server 4458 50121
        CoreSendPortMustBeSpecified         = -50121,   // Core Server 4459 50122
        CoreLicenseMustBeSpecified          = -50122,   // Core Server 445A 50123
        CoreSyncIDMustBeSpecified           = -50123,   // Core Server 445B 50124
        CoreForwardedMustBeSpecified        = -50124,   // Core Server 445C 50125
        CoreCallerIDMustBeSpecified         = -50125,   // Core Server 445D 50126
        CoreUserIDMustBeSpecified           = -50126,   // Core Server 445E 50127
        CoreUserMustBeSpecified             = -50127,   // Core Server 445F 50128
        CorePasswordIDMustBeSpecified       = -50128,   // Core Server 4460 50129
        CoreEIDMustBeSpecified              = -50129,   // Core Server 4461 50130
        CoreSIDMustBeSpecified              = -50130,   // Core Server 4462 50131
        CoreCIDMustBeSpecified              = -50131,   // Core Server 4463 50132
        CoreTimeMustBeSpecified             = -50132,   // Core Server 4464 50133
        CoreLicenseTypeMustBeSpecified      = -50133,   // Core Server 4465 50134
        CoreActionIDMustBeSpecified         = -50134,   // Core Server 4466 50135
        CoreClientIDMustBeSpecified         = -50135,   // Core Server 4467 50136

        /// <summary>
        /// ClearSyncCounter shares the -50200 hundred with the CSM-related codes that follow it.
        /// </summary>
        ClearSyncCounter                    = -50200,   // Core Server 4510 50201
	       
        CoreCSMUnreachable                  = -50201,
        CoreFunctionalityOnlyAvailableAsCSS = -50202,
        CoreFunctionalityOnlyAvailableAsCSM = -50203,
        CoreFunctionalityOnlyAvailableWithWorkingCSM = -50204,

        /// <summary>
        /// Datastore and database codes are -50300 to -50311, and backup codes are -50330 to
        /// -50332. The values between are unused.
        /// </summary>
        CoreEDMDeletionError                    = -50300,	// Core Server 6794 51301
        CoreDatastoreEntryUpdated               = -50301,	// Core Server 6795 51302
        CoreDatastoreEntryInserted              = -50302,	// Core Server 6796 51303
        CoreDatastoreEntryNull                  = -50303,	// Core Server 6797 51304
        CoreCannotSetDatabaseVersion            = -50304,	// Core Server 6798 51305
        CoreCheckingForVersionTable             = -50305,	// Core Server 6799 51306
        CoreCreatingVersionTable                = -50306,	// Core Server 679A 51307
        CoreCannotWriteUpdate                   = -50307,	// Core Server 679B 51308
        CoreRDS                                 = -50308,	// Core Server 679C 51309
        CoreKeyNotInRDS                         = -50309,	// Core Server 679D 51310
        CoreDatabaseLoadWarning                 = -50310,	// Core Server 679E 51311
        CoreDatabaseEmergencyShutdown           = -50311,	// Core Server 679F 51312

        CoreBackupDirectoryInvalid              = -50330,	// Core Server 67B6 51331
        CoreBackDirectoryNotReadable            = -50331,	// Core Server 67B7 51332
        CoreCreatingBackup                      = -50332,	// Core Server 67B8 51333

		CoreREInvalidStatus						= -50340,	// Core Server 67C0 51341
        CoreWatchdogDied                        = -50341,   // Core Server 67C1 51342

		// Security encryption and Key management (moved from 10910)
		CoreKeyManagerNotInitialzed					= -50350,	// Core Server 67D6 51351
		CorePreparePublicKey						= -50351,	// Core Server 67D7 51352

        /// <summary>
        /// -50400 to -50429 form a contiguous block, then -50430 is skipped and
        /// CoreAuthorizationFailed is -50431.
        /// </summary>
        CoreASIDNotFound                        = -50400,	// Core Server 682E 51401
        CoreNoAlarmsToBeConfirmed               = -50401,	// Core Server 682F 51402
        CoreETIDNotExisting                     = -50402,	// Core Server 6830 51403
        CoreLimitExceed                         = -50403,	// Core Server 6831 51404
        CoreUserNotAutheticated                 = -50404,	// Core Server 6821 51405
        CoreUserDeactivated                     = -50405,	// Core Server 6822 51406
        CorePasswordWrong                       = -50406,	// Core Server 6823 51407
        CoreCallingUserUnknown                  = -50407, // Core Server 6801 51408
        CoreMarkedAsDeleted                     = -50408, // Core Server 6802 51409
        CoreTypeNotFound                        = -50409,	// Core Server 6803 51410
        CoreMIDNotFound                         = -50410,	// Core Server 6804 51411
        CoreNotAValidParent                     = -50411,	// Core Server 6805 51412
        CoreIDNotRegistered                     = -50412,	// Core Server 6806 51413
        CoreCyclesInTreeNotAllowed              = -50413,	// Core Server 6809 51414

        CoreCannotGetActiveFlag                 = -50414,	// Core Server 680A 51415

        CoreNumberOfBlobsAreDifferent           = -50415,	// Core Server 680B 51416
        CoreVersionNumberInvalid                = -50416,	// Core Server 680C 51417

        CoreSocketNull                          = -50417,	// Core Server 680D 51418
        CoreOnlyViaSSL                          = -50418,	// Core Server 680E 51419

        CoreCannotAuthorizeUser                 = -50419,	// Core Server 680F 51420
        CoreCannotObtainMachineID               = -50420,	// Core Server 6810 51421
        CoreVersionUuidInvalid                  = -50421,	// Core Server 6811 51422
        CoreVersionSaltInvalid                  = -50422,	// Core Server 6812 51423
        CoreCannotSetLicense                    = -50423,	// Core Server 6813 51424

        CoreDefinitionsUnmodified               = -50424,	// Core Server 6814 51425

        CoreNoSuitableAndRunningREFound         = -50425,	// Core Server 6815 51426
        CoreNoConfigurationFound                = -50426,	// Core Server 6816 51427 
        CoreNoPreferredREFound                  = -50427,	// Core Server 6817 51428

        CoreCannotStartDisabledDevice           = -50428,	// Core Server 6818 51429
        CoreCannotStopDisabledDevice            = -50429,	// Core Server 6819 51430
        CoreAuthorizationFailed                 = -50431,

        /// <summary>
        /// Token codes use -50500 to -50503.
        /// </summary>
        CoreTokenCreationError                  = -50500,	// Core Server 683B 51501
        CoreTokenInvalid                        = -50501,	// Core Server 683C 51502
        CoreTokenExpired                        = -50502,	// Core Server 683D 51503
        CoreTokenNotSpecified                   = -50503,	// Core Server 683E 51504

        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Aborted = -50504,
        AccessControlDeviceNotSupported = -50505,
        AccessControlSettingsChangedFailed = -50506,
        AccessControlUploadFailed = -50507,
        AccessDenied = -50508,
        ACS_ERROR_CODE_COMMON_POSSIBLE_MANIPULATION = -50509,
        AlarmCameraNotFound = -50510,
        ALoose_GeneralFailure = -50511,
        AmViBadChannel = -50512,
        AmViBadRequest = -50513,
        AmViNoFittingNetworkSlotFound = -50514,
        AmViNoFittingPortFound = -50515,
        AmViNoMediaServerAvailable = -50516,
        AmViNotImplemented = -50517,
        API_THIS_CAM_IS_DISPOSED = -50518,
        APPLICATIONERROR = -50519,
        APPLY_CONFIGURATION_FAILED = -50520,
        ARGUMENT_NULL_ERROR = -50521,
        AUDIO_DATA_SEND_FAILED = -50522,
        AUTH_CANTLOGIN = -50523,
        AUTH_USERNAMENOTEXISTS = -50524,
        AUTH_WRONGPASSWORD = -50525,
        AuthenticationFailed = -50526,
        AuthorizationFailedForUserAction = -50527,
        AxisBodyCamConnectorNotReachableError = -50528,
        Backend_Response_Error = -50529,
        BRIDGE___PERMISSION_DENIED = -50530,
        C_SUCCESS = OK,
        CACHE_LOCKED = CacheLocked,
        CAM_ARGUMENT_OUT_OF_RANGE = -50531,
        Cameras_NoCameraRetrieved = -50532,
        CameraViewNotSupportedEntityType = -50533,
        CannotDeserializeLicense = -50534,
        CannotRetrieveEntity = -50535,
        CANT_CALL_FUNCTION = -50536,
        CLIENT_PATH_NOT_FOUND = -50537,
        CLIENT_TEST_TERMINATE = -50538,
        CLIENTSERVICE_NOT_CONNECTED = -50539,
        Codec_PCH_SAMPLE_FORMAT = -50540,
        CodecPrivacyModeLoadPrivacyMaskFailed = -50541,
        COM_NotImplemented = -50542,
        COM_REMOTING = -50543,
        COM_Unexpected = -50544,
        ConfigLayer_DataNotValid = -50545,
        ConfigPageChanged = -50546,
        ConfigPageError = -50547,
        CONFIGURATION_TOOL_NOT_AVAILABLE = -50548,
        CONNECTION_NOT_OPEN = -50549,
        ConnectionFail = -50550,
        ContentServiceDemuxSocketError = -50551,
        ContentServiceGetAudioDataError = -50552,
        COR_ERR_UNKNOWN = -50553,
        CORE_ERROR = -50554,
        CORE_ERROR_EXPORTCONTROL_FILEWRITER = -50555,
        CORE_ERROR_EXPORTGRAPHCONTROL_AVIENCODERNOTFOUND = -50556,
        CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_ADD_FILTER_TO_PIPELINE = -50557,
        CORE_ERROR_EXPORTGRAPHCONTROL_ERROR_AVIFILEWRITER = -50558,
        Core_UnknownExceptionFromCore = -50559,
        CouldNotAccessService = -50560,
        CouldNotCreateAdvancedMapCamerasLimitationsNotValid = -50561,
        CouldNotOpenConfigLayer = -50562,
        COULDNOTOPENPORT = -50563,
        DataNotFoundInRange = -50564,
        DEVICE_MANAGEMENT_LOAD_DATABASE_FAILED = -50565,
        DeviceManagement_GetStatisticsFailed = -50566,
        DewarpingSsiPluginCheckFailed = -50567,
        DewarpingSsiPluginDewarpException = -50568,
        DewarpingSsiPluginDewarpFailed = -50569,
        DewarpingSsiPluginNotFound = -50570,
        DewarpingSsiPluginNotInitialized = -50571,
        DM_AGENT_NO_PROXY = -50572,
        E33008 = -50573,
        E_ACSPLUGIN_GET_IMG_FAILED = -50574,
        E_BL_ACTIVE_DIRECTORY_AUTH = -50575,
        E_BL_ACTIVE_DIRECTORY_LICENSE = -50576,
        E_BL_NO_GROUP_ASSIGNED = -50577,
        E_BL_USER_NOT_VALID = -50578,
        E_JPEG_CONVERSION_FAILED = -50579,
        E_SUCCESS = OK,
        E_VMS_InvalidArgument = -50580,
        EBAD = -50581,
        eEC_ANALYTICS = -50582,
        eEC_MEDIA_PIPELINE = -50583,
        eEC_OK = OK,
        eEC_RENDER_IMAGE_DATA = -50584,
        eEC_USER_CANCEL = -50585,
        EERDOTNET = -50586,
        EINVAL = -50587,
        EINVALIDSTATE = -50588,
        EndOfVideoSource = -50589,
        ENOTINITIALIZED = -50590,
        EntityIsNotEnabled = -50591,
        EntityIsNotInstanceOf = -50592,
        EntityNameNotFound = -50593,
        EntryCouldNotFound = -50594,
        ERR_ENTITY_EXISTS = -50595,
        ERR_MEDIA_INIT_CONNECT_FILTERS_FAILED = -50596,
        ERR_NOERROR = OK,
        ERR_USER_RESTICTED_TIMEFRAME = -50597,
        ERR_VCA_CONFIG_COMPATIBLITY = -50598,
        ERR_VCA_MESSAGE_PARAM_INVALID = -50599,
        ERROR_DVS_AUDIO_UPLOAD_DATAGRAM_SENT_FAILED = -50600,
        ERROR_DX_NO_INTERFACE = -50601,
        ERROR_INVALID_PARAMETER = -50602,
        ERROR_NETWORK_AUTHENTICATION_FAILED = -50603,
        ERROR_NETWORK_CONNECTION_LOST = -50604,
        ERROR_NETWORK_NOT_CONNECTED_RECONNECTION_EXCEEDED = -50605,
        ERROR_NETWORK_OPERATION_ABORTED = -50606,
        ERROR_NETWORK_PROTOCOL_METHOD_COMPLEX = -50607,
        ERROR_NETWORK_PROTOCOL_METHOD_TIMEOUT = -50608,
        ERROR_NETWORK_PROTOCOL_OBJECT_DISPOSED = -50609,
        ERROR_NETWORK_SEND_BUFFER_CORRUPTED = -50610,
        ERROR_NOT_CONNECTED = -50611,
        ERROR_VMS_START_STREAM_PORT_IS_INUSE = -50612,
        ErrorVideoWallInterfaceWithEntityNumberNotFoundOrNotDefined = -50613,
        ESENDEROR = -50614,
        ESOCKETNOTCONNECTED = -50615,
        ETIMEOUTGW = -50616,
        EventInterfaceInvalidTrigger = -50617,
        Exception_NoDeviceDefinition = -50618,
        ExceptionOccured = -50619,
        Export_CreateAgentForCameraFailed = -50620,
        EXPORT_DOWNLOADING_ERROR = -50621,
        Export_ExportReturnedNoData = -50622,
        Export_MissingUserRights = -50623,
        Export_PasswordEmpty = -50624,
        Export_PasswordOnlyUsernameRequired = -50625,
        Exportfailure = -50626,
        FA_DEVICE_DISABLED = -50627,
        FA_DEVICE_NOT_RECORDING = -50628,
        FA_ENTITY_DISABLED = -50629,
        FA_FRAME_NOT_FOUND = -50630,
        FA_RESSOURCE_NOT_AVAILABLE = -50631,
        FA_TRANSCODING_PRIVACY_RIGHT_FAILED = -50632,
        FAILED = -50633,
        FailedToCreateProxy = -50634,
        FailedToCreateServiceData = -50635,
        FILE_COULD_NOT_BE_CREATED = -50636,
        FindOperationMaxResultItemsReached = -50637,
        FTFrameRequesterFrameNotFound = -50638,
        Gateway_CameraDeactivated = -50639,
        Gateway_CameraEntityNotFound = -50640,
        Gateway_NoArchiveImageAvailable = -50641,
        Gateway_NoCameraImageAvailable = -50642,
        Gateway_NotWebclient = -50643,
        Gateway_TranscodingConfigurationFailed = -50644,
        Gateway_UnknownError = -50645,
        Gateway_UserAuthorizationNeeded = -50646,
        Gateway_UserAuthorizationProhibited = -50647,
        GENERAL = -50648,
        General = GENERAL,
        GENERAL_ERROR = -50649,
        GENERAL_RECURSIVE_SEARCH_TIMEOUT = -50650,
        GENERAL_UNEXPECTEDERROR = -50651,
        GeneralParameterInvalid = -50652,
        GeneralUnspecifiedError = -50653,
        GeneralUserCanceled = -50654,
        Generic = -50655,
        Generic_ConnectionError = -50656,
        GENERIC_ERROR = -50657,
        GenericProxyRequestError = -50658,
        GenericServiceError = -50659,
        GetLiveImageFailed = -50660,
        goErr_AlreadyDisposed = -50661,
        goErr_InvalidMediaCodec = -50662,
        goErr_OK = OK,
        goErr_VGAddAudioDecoderFailed = -50663,
        goErr_VGAddEncoderToGraphFailed = -50664,
        goErr_VGAddFilterToGraphFailed = -50665,
        goErr_VGAddSampleGrabberFailed = -50666,
        goErr_VGAddVideoSourceFilterFailed = -50667,
        goErr_VGAudioCodecUndefined = -50668,
        goErr_VGConnectFiltersFailed = -50669,
        goErr_VGFilterGraphSetupFailed = -50670,
        goErr_VGGraphNotInitialized = -50671,
        goErr_VGPusherCreationFailed = -50672,
        goErr_VGRenderGraphFailed = -50673,
        goErr_VGRenderGraphOutOfMemory = -50674,
        goErr_VGSampleBufferOverflow = -50675,
        goErr_VGStartGraphAudioStreamingFailed = -50676,
        goErr_VGStartGraphStreamingFailed = -50677,
        goErr_VGTreeInvalidSampleSizeForGraphInit = -50678,
        goErr_VGVideoCodecUndefined = -50679,
        goErr_VGVolumeSetFailed = -50680,
        GS_AS_UNSUPPORTED_MODE = -50681,
        GS_INVALID_ARGUMENT = -50682,
        GS_SESSION_NOT_EXISTING = -50683,
        GUI_UNABLETOOPENUDPPORT = -50684,
        IMAGEOVERLAY_FAILED_TO_GET_CAMERA_PERMISSION = -50685,
        IMAGESTREAM_INIT_RETURNED_WITH_ERROR = -50686,
        ImageStreamParameterMissing = -50687,
        ImageStreamWatchdogConnectionBroken = -50688,
        INSTALLATION_LOGOUTFAILED = -50689,
        InstallationFacadeCantInitPassivVideoServerCommunicationProtocol = -50690,
        InstallationNotInitialized = -50691,
        InternalError = -50692,
        InternalServerError = -50693,
        INVALID_ANSWER = -50694,
        INVALID_OBJECT = -50695,
        INVALID_OBJECT_TYPE = -50696,
        INVALID_PARAMETERS = -50697,
        INVALID_REQUEST = -50698,
        INVALIDARG = -50699,
        InvalidOperation = -50700,
        InvalidPacket = -50701,
        InvalidParameter = INVALID_PARAMETERS,
        InvalidSequence = -50702,
        InvalidValue = -50703,
        IsDisposed = -50704,
        ISearchStopFullSearchFailed = -50705,
        kOKCode = OK,
        Lanratra_GenCP_Codec_InvalidFrameSize = -50706,
        LastFrame = -50707,
        LAYER_EXPORT_TO_CLIENT_NOT_ALLOWED = -50708,
        LAYER_INVALID_ENTITY = -50709,
        LibWebGrabNotEnoughMemory = -50710,
        LICENCE_KEYNOTFOUND = -50711,
        LicensesReduced = -50712,
        LoginFailed = -50713,
        LoginWindow_LoginFailed = -50714,
        LPR_IRET_PLATE_DOES_NOT_EXIST = -50715,
        LPR_IRET_PLATE_EXISTS = -50716,
        MaintainanceCompressionQueueFull = -50717,
        MapNotFound = -50718,
        MediaCacheImageNotFound = -50719,
        MediaCacheLocked = -50720,
        MediaCacheLockedByOtherProcess = MediaCacheLocked,
        MediaExportDefaultClientSideExportPathNotSet = -50722,
        MediaExportErrorAviFileWrite = -50723,
        MediaExportFilenameMustBeRelative = -50724,
        MediaResult_InvalidArgument = -50725,
        MetaDataNotAvailableYet = -50726,
        MethodFailedDatabase = -50727,
        MethodFailedMedia = -50728,
        MethodReturnedUnknownResult = -50729,
        MISSING_PARAMETER = -50730,
        MISSING_REFERENCE = -50731,
        MSG_ACSPLUGIN_EVENT_GENERATED = -50732,
        Network_NotConnected = -50733,
        Network_WriteReadError = -50734,
        NO_VALID_ENTITY_ID = -50735,
        NoConnection = -50736,
        NoEnabledProfileAssigned = -50737,
        NoError = OK,
        NoFrameInRange = -50738,
        NoLicense = -50739,
        NONE = OK,
        None = NONE,
        Noright_SearchExecuteEntityFunction = -50741,
        Noright_SearchList = -50742,
        NoRightsOnWebPage = -50743,
        NOT_INITIALIZED = -50744,
        NotAuthorised = -50745,
        NotImplemented = -50746,
        NotInitialized = NOT_INITIALIZED,
        OBJECT_NOT_FOUND = -50747,
        ObjectNotFound = OBJECT_NOT_FOUND,
        OBJECTNOTINSERVICE = -50748,
        Ok = OK,
        OKAY = OK,
        ONVIF_SHUTTLE_CONTROL_FUNCTIONALITY_REMOVED = -50749,
        OPERATION_INTERRUPTED = -50750,
        OperationCanceled = -50751,
        OperationDenied = -50752,
        OUTOFMEMORY = -50753,
        ParameterIsNull = -50754,
        PasswordExpired = -50755,
        PlatformError = -50756,
        PluginAuthenticationFailed = -50757,
        PluginDeviceCommunicationFailed = -50758,
        PluginExternalLibraryLoadFailed = -50759,
        PluginLicenseFailure = -50760,
        PluginServerNotFound = -50761,
        PluginVendorSDKBindingSizeMismatch = -50762,
        ProcessCacheLockDelete = -50763,
        ProcessCacheLockWrite = CacheLocked,
        ProfileNotFound = -50765,
        ReceivedGObjectHasWrongFormat = -50766,
        RemoteInvocationError = -50767,
        RendererAbortedError = -50768,
        ReplacementImagePluginNeedsDecodedImage = -50769,
        REQUEST_ABORTED = -50770,
        RequiredLicenseMissing = -50771,
        RetryConnectionAfterHalfMinute = -50772,
        RETYPE_NO_RIGHT_TO_ACCESS = -50773,
        RPC_TIMEOUT = -50774,
        RPL_MEDIACACHE_ERROR = -50775,
        RuntimeNotAvailable = -50776,
        S_UNEXPECTED_MESSAGE_RECEIVED = -50777,
        SafeZoneSetupToolNotExistent = -50778,
        SD_NO_VALID_USER_CREDENTIALS = -50779,
        // The core's refusals of a login (-50404 to -50406), under the names the client's start reads them.
        SERVER_AUTHORIZATION_INCORRECT_INSTALLATION_CREDENTIALS = CorePasswordWrong,
        SERVER_AUTHORIZATION_INSUFFICIENT_USER_RIGHTS = CoreUserDeactivated,
        SERVER_AUTHORIZATION_LOGIN_FAILED_DOMAIN = CoreUserNotAutheticated,
        Server_InternalError = -50783,
        SERVERDISCONNECT = -50784,
        ServerInvalidCredentials = -50785,
        ServiceDisconnected = -50786,
        SOK = OK,
        SolneDorWindowsClientAdvancedMapLicenseExceeded = -50787,
        SORTCLIENT_INSUFFICIENT_MEMORY = -50788,
        Srpc_AlreadyConnected = -50789,
        SRPC_CONNECTION_TIMEOUT = -50790,
        SRPC_ERROR_CAMERA_OFFLINE = -50791,
        SRPC_ERROR_CONNECTION_FAILED = -50792,
        SRPC_ERROR_INVALID_PARAM = -50793,
        SRPC_InvalidGObject = -50794,
        SRPC_InvalidRequest = -50795,
        Srpc_RequestNotFound = -50796,
        SRPC_UNKNOWN_REQUEST = -50797,
        SrpcmsgMethodNotSupported = -50798,
        SS_INCOMPLETE_SEARCHRESULT = -50799,
        StoreConfigurationFailed = -50800,
        STREAM_REQUEST_TIMED_OUT = -50801,
        Success = OK,
        SWCouldNotCreateVideoRendererError = -50802,
        TCPAgentCantSendImage = -50803,
        TCPAgentFrameCorrupt = -50804,
        TIMEOUT = -50805,
        TimeOutWaitingForExportToRead = -50806,
        TooLittleResourcesAvailable = -50807,
        TransactionIdOutdated = -50808,
        TRANSCODING_SKIPPED_AS_TARGET_FAME_RATE_NOT_TIMELY = -50809,
        Unauthorized = -50810,
        UndefinedFailure = -50811,
        UNKNOWN = Unknown,
        UNKNOWN_ERROR = Unknown,
        UNKNOWN_EXCEPTION = -50812,
        UnknownEntity = -50813,
        UnknownError = Unknown,
        UnknownFault = -50814,
        UNKNOWNRESPONSEFORMAT = -50815,
        UserAbort = -50816,
        UserAuthorisationFault = -50817,
        UserCancel = -50818,
        UserHasNoAccessRight = -50819,
        UserInputDataAbortedByUser = -50820,
        UserInputDataNoSelectionMade = -50821,
        UserSaltMissing = -50822,
        UserWrongPassword = -50823,
        VA_DonglemissingEngine_Error = -50824,
        VCA_API_ERROR_CHANNEL_DOES_NOT_EXIST_IN_PLUGIN = -50825,
        VcaBadSignal = -50826,
        VerificationErrorAlreadyDefined = -50827,
        VFW_E_BUFFER_OVERFLOW = -50828,
        VideoContentAnalysisBadSignal = -50829,
        VMS_APP_ERROR_EXPORT_CANCELLED = -50830,
        VMS_APP_ERROR_EXPORT_CANT_CREATE_TEMP_PATH = -50831,
        VMS_APP_ERROR_EXPORTPATH_DOES_NOT_EXIST = -50832,
        VMS_APP_ERROR_NO_ADMINISTRATOR_PERMISSION = -50833,
        VMS_REMOVED_MULTIMEDIA_DATABASE_ERROR = -50834,
        VMS_V6_NOT_SUPPORTED = -50835,
        WebPage_NotExisting = -50836,
        WrongOldPassword = -50837,
        WrongParameter = -50838,
        ExportedFilesLocked = -50839,
        CannotCreateXpTempDir = VMS_APP_ERROR_EXPORT_CANT_CREATE_TEMP_PATH,
        CannotAccessXpTempDir = -50840,
        NoXpTempDir = -50841,
    }
}
