using System;

namespace SolneDor.Base
{

	/// <summary>
	/// The numeric codes are exchanged between server and clients, so an existing value must never
	/// be changed or given to another meaning. Obsolete members keep their numbers so that stored
	/// and received codes still map to a name. Several names share one value on purpose.
	/// Enum.ToString and Enum.GetName return only one of them, and which one is not specified, so
	/// compare values rather than names.
	/// </summary>
	public enum EntityType : long
	{

        /// <summary>
        /// The three negative codes sit below Entity (0) and are kept apart from every real item
        /// kind.
        /// </summary>
        AdminRightCategory = -3,

        /// <summary>
        /// None (-2) and Unknown (-1) are two different codes, so a check for one does not match
        /// the other.
        /// </summary>
        None = -2,

		Unknown = -1,

		Entity = 0,

		LayerTemplate = 25,

		// new since R11

		AlarmClassifications = 26,

		// new since R11

		Button = 27,

		// new since R11

		VideoClassifications = 28,

		// new since R13

		LicensePlateGroup = 29,

		Path = 30,

		/// <summary>
		/// Path sub-kinds use the Path code times 100 plus an index, for example Path 30 gives 3001
		/// to 3014. They are not declared in numeric order.
		/// </summary>
		PathBranch = 3012,

		PathBranchGroup = 3013,

		PathTimeManagement = 3001,

		PathPatrols = 3002,

		PathProfiles = 3003,

		PathSequences = 3004,

		PathSystems = 3005,

		PathUsers = 3006,

		PathGroups = 3007,

		PathREs = 3008,

		PathDevices = 3010,

		PathAlarms = 3011,

		PathCompanyCalendar = 3014,

		/// <summary>
		/// Declared here but numbered 52, between ThirdParty (51) and SharingInformation (53). The
		/// declaration order in this enum does not follow the numbers.
		/// </summary>
		ConfigurationLock = 52,

		ActiveDirectoryGroupUser = 40,

		User = 41,

		UserProfile = 42,

		Group = 43,

		GroupProfile = 44,

		BlobEntityRelation = 45,

		MobileCamStatus = 46,

		EntityNumbers = 47,

		[Obsolete("Obsolete since R14")]
		BranchGroupRelation = 48,

		ReportTemplates = 49,

		Service = 50, // New since R9

		ThirdParty = 51, // new since R10

		SharingInformation = 53, // new since R10.1

		RestrictingInformation = 54, // new since 11.0

		Calendar = 55, // new since R13

		OperatingDays = 56, // new since R13

		TimeRange = 60, // new since R13

		CustomMedia = 61, // new since R13

        SecuritySettings = 62, // new since R14.4

        EntityLabels = 63, // new since R21

        PersonalGridLayer = 64,  // new since R22

        GridLayer = 65, // new since R22
        
        AdditionalConfiguration = 66, // new since 5.1.0

        /// <summary>
        /// This code and VaDeviceCommand are AdditionalConfiguration (66) times 10 plus an index:
        /// 661 and 662.
        /// </summary>
        VaDeviceInfo = 661, // Since 5.3.0

        VaDeviceCommand = 662, // Since 5.3.0

		Alarm = 70,

		Patrol = 72,

		Tour = 73,

        /// <summary>
        /// TourStart and TourStop use 9935 and 9936. That is inside the Action 99xx block, not a
        /// code derived from Tour (73).
        /// </summary>
        TourStart = 9935, // New since R13

        TourStop = 9936, // New since R13

		WebPage = 74,

		Layout = 75,

		/// <summary>
		/// VideowallLayout and AdvancedMap extend Layout 75 by one digit, giving 751 and 752.
		/// </summary>
		VideowallLayout = 751, // New since R14

		AdvancedMap = 752, // New since R16

		Email = 76, // New since R9

		/// <summary>
		/// The Email sub-kinds are 76 times 10 plus an index, giving 761 to 763.
		/// </summary>
		EmailSmtp = 761, // New since R9

		EmailList = 762, // New since R9

		UserEmailList = 763, // New since R9

		Snmp = 77, // presumably new since R14

		SnmpServer = 771, // presumably new since R14

		NatList = 78, // new since R9

		Ebues = 79, // new since R10

		/// <summary>
		/// Like AlarmWatchDogServer 811, this is a sub-kind code made from its parent (79 or 81)
		/// times 10 plus 1.
		/// </summary>
		EbuesServer = 791, // new since R10 // DO NOT USE

		AlarmWatchDog = 81, // new since R10

		AlarmWatchDogServer = 811, // new since R10 // DO NOT USE

		AdvancedMapElementList = 82, // new since R16

		ExportPreparation = 83,

		ArchiveLayer = 85, // New since R9

		Device_BARCO_ScreenScraping = 86,

		VideowallScreen = 88, // New since R13

		/// <summary>
		/// The Barco, Eyevis and SolneDor screens use VideowallScreen 88 times 10 plus 1, 2 and 3.
		/// VideowallScreenModule 89 follows the same scheme with 891 to 893.
		/// </summary>
		VideowallScreenBarco = 881, // Supported since R13

		VideowallScreenEyevis = 882, // Supported since R13

		VideowallScreenSolneDor = 883, // Supported since R13

		VideowallScreenModule = 89,

		VideowallScreenModuleBarco = 891, // Supported since R13

		VideowallScreenModuleEyevis = 892, // Supported since R13

		VideowallScreenModuleSolneDor = 893, // Supported since R13

		TraceRecording = 91,

		Backup = 95,

		ImageBackup = 96,

		/// <summary>
		/// Runtime is 10, and runtime kinds use 100 and up (104 to 125). They are declared after
		/// other groups, so look up the numbers before adding one to avoid a clash.
		/// </summary>
		Runtime = 10,

		RuntimeMDB = 104,

		RuntimeDM = 105,

		[Obsolete("Do not use this type anymore. If you try to SetEntity with this type, you will get a server error")]
		RuntimeLPR_OLD = 106, // DO NOT USE!!! will cause exception in server! Replaced by 110!

		RuntimeCCR = 108,

		RuntimeTransCoding = 109,

		RuntimeLPR = 110,

		RuntimeSSA = 111,

		LogisticModule = 112, // new since R10

		RuntimeVcaApi = 113, // new since 4.3.0

		RuntimeAnalyticsPipeline = 114, // new since 5.2.0

		RuntimeOPC = 115, // new since 5.1.1

		AxisBodyCamConnector = 117,

		RuntimeGenericAccessControl = 118,

		RuntimeAnalyticsDigitalBarriers = 119, // new since 7.3.0

		BviServer = 120, // new since 7.3.0

		RuntimeEventInterface = 121, // new since 7.3.0

		RuntimeMetadataManager = 122, // new since 7.4.0

		RuntimeWebPlayerStreamer = 123, // new since 7.5.0

		RuntimeWebApi = 124, // new since 7.5.0

		BviVmsService = 125, // new since 7.5.0

		/// <summary>
		/// CoreServiceMaster has the same value as CoreServiceMain (201). The obsolete name keeps
		/// old code compiling, with a warning, while it sends the same number.
		/// </summary>
		[Obsolete("This type is deprecated. Use CoreServiceMain instead.")]
		CoreServiceMaster = 201,

		/// <summary>
		/// Same value as CoreServiceSub (206).
		/// </summary>
		[Obsolete("This type is deprecated. Use CoreServiceSub instead.")]
		CoreServiceSlave = 206,

		/// <summary>
		/// Same value as CoreServiceSubNewlyAdded (208).
		/// </summary>
		[Obsolete("This type is deprecated. Use CoreServiceSubNewlyAdded instead.")]
		CoreServiceSlaveNewlyAdded = 208,

		/// <summary>
		/// This code and the two after it reuse the values of the obsolete names above. Both names
		/// must keep the same number.
		/// </summary>
		CoreServiceMain = 201,

		CoreServiceSub = 206,

		CoreServiceSubNewlyAdded = 208,

		AuthorizationMgr = 202,

		EventMgr = 203,

		MDB = 204, // New since R14

		CITMgr = 207,

		/// <summary>
		/// LPRMgr and GlobalOcrSettings are both 211, so either name yields the same wire code.
		/// </summary>
		[Obsolete("This type is deprecated. Use GlobalOcrSettings instead.")]
		LPRMgr = 211,

		GlobalOcrSettings = 211, // New since R13

		OPCDevice = 215, // new since 5.1.1

		AVExportService = 233, // new since 5.1

		/// <summary>
		/// Actions use three levels. Action is 99. A category is 99 times 10 plus a digit (990 to
		/// 998). A concrete action is usually the category times 10 plus a digit, for example
		/// ActionRecording 990 gives RecordingStart 9901.
		/// </summary>
		Action = 99,

		ActionRecording = 990,

		RecordingStart = 9901,

		RecordingStop = 9902,

		AlertRecordingStart = 9903,

		AlertRecordingStop = 9904,

		ExportFtp = 9905,

		DisableStream = 9906, // New since R11

		EnableStream = 9907, // New since R11

		ActionIO = 991,

		DigitalOutputHigh = 9911,

		DigitalOutputLow = 9912,

		SerialOutput = 9913,

		ActionSPS = 992,

		SPSOutputOn = 9921,

		SPSOutputOff = 9922,

		ActionPreset = 993,

		/// <summary>
		/// Preset 9931 and DigitalPreset 9932 are ActionPreset 993 times 10 plus 1 and 2. TourStart
		/// and TourStop continue this series at 9935 and 9936.
		/// </summary>
		Preset = 9931, // Supported since R10b

		DigitalPreset = 9932,

		ActionEmail = 994, // New since R9

		ActionSendEmail = 9941,

		ActionGND = 995,

		GNDOutput = 9951,

		ActionLPR = 996,

		/// <summary>
		/// This code is 9960 and ActionLPRStartRecognition is 9961, both under ActionLPR 996. The
		/// access-control actions continue this series at 9962 to 9970.
		/// </summary>
		ActionEdgeStorageImport = 9960, // Supported since R10

		ActionLPRStartRecognition = 9961, // Supported since R10

		ActionEbues = 997, // new since R10

		/// <summary>
		/// ActionEbuesTCP, ActionAlarmWatchDogTCP and ActionSNMP use 9971 to 9973, under the
		/// ActionEbues category 997.
		/// </summary>
		ActionEbuesTCP = 9971, // new since 5.1.0

		ActionAlarmWatchDogTCP = 9972, // new since 5.1.0

		ActionSNMP = 9973, // new since R9.1

		ActionCCR = 998,

		ActionCCRStartRecognition = 9981,

		/// <summary>
		/// The SPC actions use 9982 to 9989 and follow ActionCCRStartRecognition 9981 in the
		/// ActionCCR 998 series.
		/// </summary>
		ActionSPCResetAllAlarms = 9982, // new since R10

		ActionSPCAreaArm = 9983, // new since R10

		ActionSPCAreaForceArm = 9984, // new since R10

		ActionSPCAreaDisArm = 9985, // new since R10

		ActionSPCZoneInhibit = 9986, // new since R10

		ActionSPCZoneDeInhibit = 9987, // new since R10

		ActionSPCZoneIsolate = 9988, // new since R10

		ActionSPCZoneDeIsolate = 9989, // new since R10

		/// <summary>
		/// ActionSTEStart and DmDataExport use 9991 and 9992. ActionEventInterfaceItemAction uses
		/// 9993. There is no category code 999 declared for these.
		/// </summary>
		ActionSTEStart = 9991, // NEW SINCE 5.1.2

		DmDataExport = 9992, // NEW SINCE 5.1.2
        
        /// <summary>
        /// The access-control actions fill 9962 to 9970, right after ActionLPRStartRecognition
        /// 9961. A new action here must avoid that whole run.
        /// </summary>
        ActionAccessControlAccessAccessPoint = 9962, // NEW SINCE 5.2.0
        
        ActionAccessControlLockAccessPoint = 9963, // NEW SINCE 5.2.0
        
        ActionAccessControlUnlockAccessPoint = 9964, // NEW SINCE 5.2.0
        
        ActionAccessControlBlockAccessPoint = 9965, // NEW SINCE 5.2.0
        
        ActionAccessControlLockDownAccessPoint = 9966, // NEW SINCE 5.2.0
        
        /// <summary>
        /// The value is on the next line, and it is still 9967.
        /// </summary>
        ActionAccessControlLockDownReleaseAccessPoint =
            9967, // NEW SINCE 5.2.0
        
        ActionAccessControlLockOpenAccessPoint = 9968, // NEW SINCE 5.2.0
        
        /// <summary>
        /// The value is on the next line, and it is still 9969.
        /// </summary>
        ActionAccessControlLockOpenReleaseAccessPoint =
            9969, // NEW SINCE 5.2.0
        
        ActionAccessControlReleaseAccessPoint = 9970, // NEW SINCE 5.2.0

        ActionEventInterfaceItemAction = 9993, // Since 7.3.0

		/// <summary>
		/// Triggers follow the same scheme as actions. Trigger is 98, categories are 980 to 989,
		/// and concrete triggers are 98xx.
		/// </summary>
		Trigger = 98,

		/// <summary>
		/// The obsolete trigger categories 980 to 989 keep their numbers so older stored or
		/// received codes can still be read. The concrete 98xx triggers below stay in use.
		/// </summary>
		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerIO = 980,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerAudio = 981,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerCountingMachine = 982,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerLicensePlateRecognition = 983,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerPointOfSale = 984,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerAutomaticTellingMachine = 985,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerVA = 986,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerCCR = 987,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerAccessControl = 988,

		[Obsolete("Removed in 5.4.0. Do not use anymore")]
		TriggerIntercom = 989,

		/// <summary>
		/// Concrete IO triggers start at 9801. The codes in the 9801 to 9819 range are spread
		/// across several declarations further down, so check all of them before picking a new
		/// number.
		/// </summary>
		DigitalInputHigh = 9801,

		DigitalInputLow = 9802,

		TriggerTCP = 9803, // Supported since R10b

		SPSInputOn = 9804,

		SPSInputOff = 9805,

		AudioStart = 9811,

		AudioStop = 9812,

		GenericEventTriggerEntity = 9813,

		TriggerMotionDetectionS = 9814,

		TriggerIntrusionDetectionSPCActive = 9815, // new since R10

		TriggerIntrusionDetectionSPCInactive = 9816, // new since R10

		TriggerIntrusionDetectionATSActive = 9817, // new since 5.1.0

		TriggerIntrusionDetectionATSInactive = 9818, // new since 5.1.0

		/// <summary>
		/// Counting-machine triggers are 9821 and 9822. The third-from-last digit is 2, matching
		/// TriggerCountingMachine 982.
		/// </summary>
		TriggerCountingMachineStart = 9821,

		TriggerCountingMachineStop = 9822,

		/// <summary>
		/// The licence-plate triggers are 9831 to 9834. Their _Calibration variants are 9835 to
		/// 9838, which is the same order plus 4.
		/// </summary>
		TriggerLicensePlateUnknown = 9831,

		TriggerLicensePlateInList = 9832,

		TriggerLicensePlateWrongTime = 9833,

		TriggerLicensePlateWrongLane = 9834,

		/// <summary>
		/// The calibration variant is 4 higher than TriggerLicensePlateUnknown (9831 + 4 = 9835).
		/// </summary>
		TriggerLPRUnknown_Calibration = 9835,

		TriggerLPRInList_Calibration = 9836,

		TriggerLPRWrongTime_Calibration = 9837,

		TriggerLPRWrongLane_Calibration = 9838,

		/// <summary>
		/// 9851 falls in the 985x range, matching the obsolete TriggerAutomaticTellingMachine 985.
		/// The ATS intrusion triggers at 9852 to 9859 share this 985x range.
		/// </summary>
		TriggerAutomaticTellingMachineStart = 9851,

		/// <summary>
		/// The CCR triggers are 9871 to 9873. Their _Calibration variants are 9874 to 9876, which
		/// is the same order plus 3.
		/// </summary>
		TriggerCCRUnknown = 9871,

		TriggerCCRInList = 9872,

		TriggerCCRCodeFailed = 9873,

		TriggerCCRUnknown_Calibration = 9874,

		TriggerCCRInList_Calibration = 9875,

		TriggerCCRCodeFailed_Calibratio = 9876,

		/// <summary>
		/// The VA triggers are 9861 to 9863. Their calibration variants are 9864 to 9866, which is
		/// the same order plus 3. They are declared after the CCR block even though their numbers
		/// are lower.
		/// </summary>
		TriggerVAAlert = 9861,

		TriggerVABadSignal = 9862,

		TriggerVAUnknownView = 9863,

		TriggerVAAlertCalibration = 9864,

		TriggerVABadSignalCalibration = 9865,

		TriggerVAUnknownViewCalibration = 9866,

		/// <summary>
		/// 9881 is in the 988x range of TriggerAccessControl 988. TriggerIntrusionDetectionSPCEvent
		/// also uses that range at 9885.
		/// </summary>
		TriggerAccessControlTDSI = 9881,

		[Obsolete("Native SiPass integration no longer supported. SiPass can be used via event interface plugin.")]
		TriggerAccessControlSiPass = 9886,
		
		TriggerIntrusionDetectionSPCEvent = 9885, // new since R10

		//Formerly known as Arrows IDS mapped to ATS
		TriggerIntrusionDetectionATSEvent = 9852, // new since 5.1.0
		TriggerIntrusionDetectionATSAll = 9852, // new since R10 // DO NOT USE, MAPPED TO TriggerIntrusionDetectionATSEvent for compatibility
		TriggerIntrusionDetectionATSAlarm = 9853, // new since 5.1.0
		TriggerIntrusionDetectionATSSabotage = 9854, // new since 5.1.0
		TriggerIntrusionDetectionATSMask = 9855, // new since 5.1.0
		TriggerIntrusionDetectionATSExcluded = 9856, // new since 5.1.0
		TriggerIntrusionDetectionATSArm =  9857, // new since 5.1.0
		TriggerIntrusionDetectionATSArmForced =  9858, // new since 5.1.0
		TriggerIntrusionDetectionATSDisarm =  9859, // new since 5.1.0

		/// <summary>
		/// The access-control and event-interface triggers below use 9890 and 9892 to 9899 around
		/// this code. 9891 is the only value they leave free for it.
		/// </summary>
		TriggerIntercomSchneider = 9891, // New since R12 (Supported since R12.2)

		/// <summary>
		/// GNDInput, the motion and tampering inputs, and TriggerVideoLoss use codes 9806 to 9819.
		/// They are declared here, away from the 9801 to 9805 triggers above.
		/// </summary>
		GNDInput = 9806, // new since R7

		MotionDetectionInput = 9807, // new since R7

		HWMotionDetectionInput = 9808, // new since R7

		TriggerTampering = 9809, // new since R7

		TriggerTamperingS = 9817, // new since R7

		TriggerRefImageComparison = 9818, // new since R7

		TriggerRefImageComparisonValid = 9819, // new since R7

		/// <summary>
		/// 9810 is declared after 9819 even though it is a lower number.
		/// </summary>
		TriggerVideoLoss = 9810, // new since R8

        TriggerAccessControlAccessPointStateChanged = 9892, // NEW SINCE 5.2.0
        
        TriggerAccessControlAccessPointAccessGranted = 9893, // NEW SINCE 5.2.0
        
        TriggerAccessControlAccessPointAccessTaken = 9894, // NEW SINCE 5.2.0
        
        TriggerAccessControlAccessPointAccessNotTaken = 9895, // NEW SINCE 5.2.0
        
        TriggerAccessControlAccessPointAccessDenied = 9896, // NEW SINCE 5.2.0
        
        TriggerAccessControlAccessPointSabotaged = 9897, // NEW SINCE 5.2.0

        TriggerEventInterfaceItemState = 9898, // Since 7.3.0

        TriggerEventInterfaceItemEvent = 9899, // Since 7.3.0

        /// <summary>
        /// 9890 is declared after 9899. The event-interface triggers take 9890, 9898 and 9899, and
        /// 9891 to 9897 lie between them.
        /// </summary>
        TriggerEventInterfaceRule = 9890, // Since 6.3.0

		/// <summary>
		/// Device kinds use a prefix chain. A device family is a three-digit code (for example SPS
		/// 220). A maker is the family times 10 plus a digit (SPS_ADVANTECH 2201). A model is the
		/// maker times 100 plus a two-digit index (SPS_ADVANTECH_6050 220100).
		/// </summary>
		Device = 20,

		/// <summary>
		/// The BARCO_GIS chain shows the scheme. Maker 2098, times 10, is 20980 for the model
		/// group, and times 10 again is 209800 for the device.
		/// </summary>
		BARCO_GIS_Manufacturer = 2098, // new since R10

		BARCO_GIS_Manufacturer_Model = 20980, // new since R10

		BARCO_GIS = 209800, // new since R10

		SPS = 220,

		SPS_ADVANTECH = 2201,

		SPS_ADVANTECH_6050 = 220100,

		SPS_ADVANTECH_6052 = 220101,

		SPS_ADVANTECH_6060 = 220102,

		SPS_WAGO_SYSTEM_750 = 2202,

		SPS_WandT_WEBIO_2x = 2203,

		SPS_AXIS = 2204,

		/// <summary>
		/// AXIS SPS models follow SPS_AXIS 2204 times 100, starting at 220400.
		/// </summary>
		SPS_AXIS_A9161 = 220400,

		SPS_AXIS_A9188 = 220401,

		SPS_MODBUS = 2205, // New since R11

		GND = 230,

		TDSIDevice = 231,

		SchneiderIntercomICXDevice = 232, // new since 5.1

		SPCDevice = 234, // new since R9

		ATSDevice = 235, // new since 5.1.0

		[Obsolete("Native SiPass integration no longer supported. SiPass can be used via event interface plugin.")]
		SiPassDevice = 236,

		[Obsolete("Native SiPass integration no longer supported. SiPass can be used via event interface plugin.")]
		SiPassDoorset = 2361,

		AccessControlDevice = 237, // new since 5.2.0

		/// <summary>
		/// The controller and access point are AccessControlDevice 237 times 10 plus 1 and 2 (2371,
		/// 2372).
		/// </summary>
		AccessControlDeviceController = 2371, // NEW SINCE 5.2.0

		AccessControlDeviceAccessPoint = 2372, // NEW SINCE 5.2.0

        EventInterface = 238, // new since 7.3.0

        /// <summary>
        /// The event-interface sub-kinds are EventInterface 238 times 10 plus 1 to 3 (2381 to
        /// 2383).
        /// </summary>
        EventInterfaceDevice = 2381, // new since 7.3.0

        EventInterfaceItemOther = 2382, // new since 7.3.0

        EventInterfaceItemAccessControl = 2383, // new since 7.3.0

		AudioServer = 240,

		/// <summary>
		/// This code and AudioSource_Brekeke are their family code times 10 (240 → 2400, 250 →
		/// 2500).
		/// </summary>
		AudioServer_Brekeke = 2400,

		AudioSource = 250,

		AudioSource_Brekeke = 2500,

		/// <summary>
		/// Vertical solution cit (cash in transit) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution cit (cash in transit) is not supported in Cayuga")]
		CountingMachine = 260,

		/// <summary>
		/// Vertical solution cit (cash in transit) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution cit (cash in transit) is not supported in Cayuga")]
		CountingMachineReis = 2600,

		ConnectivityDevices = 270,

		/// <summary>
		/// ConnectivityDevices 270 times 10 gives the sub-families 2700 to 2709. Each of these
		/// times 100 gives its models, for example 2700 → 270000.
		/// </summary>
		LicensePlateRecognition = 2700,

		LicensePlateRecognitionARH = 270000,

		/// <summary>
		/// This code breaks the times-100 pattern. It is 2700 times 10 plus 1, giving 27001. Its
		/// channel and lane are 27001 times 10 plus 0 and 1 (270010, 270011).
		/// </summary>
		LicensePlateRecognitionSAI = 27001,

		LicensePlateRecognitionSAIChannel = 270010,

		LicensePlateRecognitionSAILane = 270011,

		/// <summary>
		/// Vertical solution pos (point of sale) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution pos (point of sale) is not supported in Cayuga")]
		PointOfSale = 2701,

		/// <summary>
		/// Vertical solution pos (point of sale) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution pos (point of sale) is not supported in Cayuga")]
		PointOfSaleHibis = 270100,

		/// <summary>
		/// Vertical solution pos (point of sale) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution pos (point of sale) is not supported in Cayuga")]
		PointOfSaleDFPro = 270101,

		/// <summary>
		/// Vertical solution pos (point of sale) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution pos (point of sale) is not supported in Cayuga")]
		PointOfSaleGeneric = 270102,

		/// <summary>
		/// Vertical solution atm (automatic telling machine) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution atm (automatic telling machine) is not supported in Cayuga")]
		AutomaticTellingMachine = 2702,

		/// <summary>
		/// Vertical solution atm (automatic telling machine) is not supported in Cayuga
		/// </summary>
		[Obsolete("Vertical solution atm (automatic telling machine) is not supported in Cayuga")]
		AutomaticTellingMachineDP3N = 270200,

		VideoAnalysis = 2703,

		/// <summary>
		/// The VideoAnalysis models are 2703 times 100 plus an index, for example 270301, 270306
		/// and 270307.
		/// </summary>
		VideoAnalysis_Viasys_Channel = 270301,

		VideoAnalytics_DigitalBarriers_Server_2D = 270306, // new since 7.3

		VideoAnalytics_DigitalBarriers_Server_3D = 270307, // new since 7.3

		/// <summary>
		/// Unimplemented functionality
		/// </summary>
		[Obsolete("Unimplemented functionality")]
		ContainerCodeRecognition = 2704,

		/// <summary>
		/// Unimplemented functionality
		/// </summary>
		[Obsolete("Unimplemented functionality")]
		ContainerCodeRecognitionARH = 270400,

		TransCodingGatewayDevice = 2705,

		TransCodingGatewayChannelSolneDor = 270500,

		VideoAnalysisApi = 2706, // new since 4.3.0

		VideoAnalysisApiChannel = 270600, // new since 4.3.0

		VideoAnalysisSolneDorMotionDetection = 2707, // new since 4.3.0

		VideoAnalysisSMDChannel = 270700, // new since 4.3.0

		AlarmManagerExtensionDevice = 2709, // new since 4.3.0

		AlarmManagerExtensionDeviceScenario = 270900, // new since 4.3.0

		/// <summary>
		/// VideoServer makers are 2000 to 2099. A maker's models are the maker code times 100 plus
		/// an index, for example AXIS 2000 gives 200000 and up. Codec entries such as
		/// VideoServer_AXIS_JPG are the maker code times 10 (20000).
		/// </summary>
		VideoServer = 200,

		VideoServer_AXIS = 2000, // NEW SINCE R10

		/// <summary>
		/// AXIS OVERFLOW MJPEG CNTRLER
		/// </summary>
		VideoServer_AXIS_OVERFLOW = 2023, // NEW SINCE R11

		VideoServer_AXIS_JPG = 20000,

		VideoServer_AXIS_2100 = 200000,

		VideoServer_AXIS_2110 = 200001,

		VideoServer_AXIS_2120 = 200002,

		VideoServer_AXIS_2130 = 200003,

		VideoServer_AXIS_2130R = 200004,

		VideoServer_AXIS_2400 = 200005,

		VideoServer_AXIS_2401 = 200006,

		VideoServer_AXIS_2411 = 200007,

		VideoServer_AXIS_2420 = 200008,

		VideoServer_AXIS_205 = 200009,

		VideoServer_AXIS_241S = 200010,

		VideoServer_AXIS_241Q = 200011,

		VideoServer_AXIS_210 = 200012,

		VideoServer_AXIS_200_PLUS = 200013,

		VideoServer_AXIS_206M = 200014,

		VideoServer_AXIS_206W = 200015,

		VideoServer_AXIS_211 = 200016,

		VideoServer_AXIS_206 = 200017,

		VideoServer_AXIS_213 = 200018,

		VideoServer_AXIS_231 = 200019,

		VideoServer_AXIS_232 = 200020,

		VideoServer_AXIS_221 = 200021,

		VideoServer_AXIS_207 = 200022,

		VideoServer_AXIS_225FD = 200023,

		VideoServer_AXIS_240Q = 200024,

		VideoServer_AXIS_214 = 200025,

		VideoServer_AXIS_216FD = 200026,

		VideoServer_AXIS_212 = 200027,

		VideoServer_AXIS_223 = 200028,

		VideoServer_AXIS_243S = 200029,

		VideoServer_AXIS_209 = 200030,

		VideoServer_AXIS_211M = 200031,

		VideoServer_AXIS_216M = 200032,

		VideoServer_AXIS_215 = 200033,

		VideoServer_AXIS_233 = 200034,

		VideoServer_AXIS_207M = 200035,

		VideoServer_AXIS_Q7401 = 200036, // NEW SINCE R11

		VideoServer_AXIS_209M = 200037,

		VideoServer_AXIS_207W = 200038,

		VideoServer_AXIS_210A = 200039,

		VideoServer_AXIS_211A = 200040,

		VideoServer_AXIS_211W = 200041,

		VideoServer_AXIS_241SA = 200042,

		VideoServer_AXIS_247S = 200044,

		VideoServer_AXIS_P3301 = 200045,

		VideoServer_AXIS_Q7406 = 200046,

		VideoServer_AXIS_Q1755 = 200047,

		VideoServer_AXIS_M1011 = 200048,

		VideoServer_AXIS_M1031 = 200049,

		VideoServer_AXIS_282 = 200050, // NEW SINCE R13

		VideoServer_AXIS_282A = 200051, // NEW SINCE R13

		VideoServer_AXIS_P1311 = 200052, // NEW SINCE R14

		VideoServer_AXIS_M3011 = 200053, // new in SDK v4.30

		VideoServer_AXIS_M7001 = 200054, // new in SDK v4.30

		VideoServer_AXIS_243Q = 200055, // NEW SINCE R14

		VideoServer_AXIS_Q6032 = 200056, // NEW SINCE R14

		VideoServer_AXIS_P3343 = 200057, // NEW SINCE R14

		VideoServer_AXIS_P3344 = 200058, // NEW SINCE R14

		VideoServer_AXIS_M3014 = 200059, // NEW SINCE R14

		VideoServer_AXIS_Q7404 = 200060, // NEW SINCE R14

		VideoServer_AXIS_P1343 = 200061, // NEW SINCE R14

		VideoServer_AXIS_P1344 = 200062, // NEW SINCE R14

		VideoServer_AXIS_P5534 = 200063, // NEW SINCE R14

		VideoServer_AXIS_P1346 = 200064, // NEW SINCE R14

		VideoServer_AXIS_Q1910 = 200065, // NEW SINCE R14

		VideoServer_AXIS_M3203 = 200066, // NEW SINCE R15

		VideoServer_AXIS_M3204 = 200067, // NEW SINCE R15

		VideoServer_AXIS_M3113 = 200068, // NEW SINCE R15

		VideoServer_AXIS_M3114 = 200069, // NEW SINCE R15

		VideoServer_AXIS_M1103 = 200070, // NEW SINCE R15

		VideoServer_AXIS_M1104 = 200071, // NEW SINCE R15

		VideoServer_AXIS_M1113 = 200072, // NEW SINCE R15

		VideoServer_AXIS_M1114 = 200073, // NEW SINCE R15

		VideoServer_AXIS_M1054 = 200074, // NEW SINCE R15

		VideoServer_AXIS_Q6034 = 200075, // NEW SINCE R15

		VideoServer_AXIS_P3304 = 200076, // NEW SINCE R15

		VideoServer_AXIS_P1347 = 200077, // NEW SINCE R15

		VideoServer_AXIS_P5532 = 200078, // NEW SINCE R15

		VideoServer_AXIS_Q1921 = 200079, // NEW SINCE R15

		VideoServer_AXIS_P3346 = 200080, // NEW SINCE R15

		VideoServer_AXIS_P8221 = 200081, // NEW SINCE R15

		VideoServer_AXIS_P5512 = 200082, // NEW SINCE R15

		VideoServer_AXIS_P5512E = 200083, // NEW SINCE R15

		VideoServer_AXIS_P5522 = 200084, // NEW SINCE R16

		VideoServer_AXIS_P5522E = 200085, // NEW SINCE R16

		VideoServer_AXIS_Q6035 = 200086, // NEW SINCE R16

		VideoServer_AXIS_Q6035E = 200087, // NEW SINCE R16

		VideoServer_AXIS_P5532E = 200088, // NEW SINCE R16

		VideoServer_AXIS_P5534E = 200089, // NEW SINCE R16

		VideoServer_AXIS_Q6032E = 200090, // NEW SINCE R16

		VideoServer_AXIS_Q6034E = 200091, // NEW SINCE R16

		VideoServer_AXIS_M5013 = 200092, // NEW SINCE R16

		VideoServer_AXIS_M5014 = 200093, // NEW SINCE R16

		VideoServer_AXIS_M7010_M7014 = 200095, // NEW SINCE R16

		VideoServer_AXIS_P3367 = 200096, // NEW SINCE R16

		VideoServer_AXIS_P5544 = 200097, // NEW SINCE R16

		/// <summary>
		/// 200099 is the last slot under maker 2000. Later AXIS models continue in the overflow
		/// range 2023xx.
		/// </summary>
		VideoServer_AXIS_P7210_P7214_P7224 = 200099, // NEW SINCE R16

		VideoServer_AXIS_Q1602 = 202302, // NEW SINCE R11.1

		VideoServer_AXIS_Q7414 = 202303, // new since R11

		VideoServer_AXIS_M1143 = 202304, // SDK v4.30

		VideoServer_AXIS_M1144 = 202305, // SDK v4.30

		VideoServer_AXIS_P1357 = 202306, // SDK v4.30

		VideoServer_AXIS_M1044W = 202307, // SDK v4.30

		VideoServer_AXIS_Q1922E = 202309, // SDK v5.5.0

		VideoServer_AXIS_P8513 = 202310, // SDK v5.4.0

		VideoServer_AXIS_P8514 = 202311, // SDK v5.4.0

		VideoServer_AXIS_Q1604E = 202312, // SDK v5.5.0

		VideoServer_AXIS_Q7424R = 202313, // SDK v5.6.0

		VideoServer_AXIS_P3363 = 202314, // SDK v5.6.0

		VideoServer_AXIS_P3364 = 202315, // SDK v5.6.0

		VideoServer_AXIS_P3353 = 202316, // SDK v5.6.0

		VideoServer_AXIS_P3354 = 202317, // SDK v5.6.0

		VideoServer_AXIS_M1013 = 202318, // SDK v5.6.0

		VideoServer_AXIS_M1014 = 202319, // SDK v5.6.0

		VideoServer_AXIS_P3384 = 202320, // SDK v5.6.0

		VideoServer_AXIS_M3004 = 202321, // SDK v5.6.0

		VideoServer_AXIS_M3005 = 202322, // SDK v5.6.0

		VideoServer_AXIS_M1034W = 202323, // SDK v5.6.0

		VideoServer_AXIS_M1033W = 202324, // SDK v5.6.0

		VideoServer_AXIS_M3007 = 202325, // SDK v5.6.0

		VideoServer_AXIS_M3006 = 202326, // SDK v5.6.0

		VideoServer_AXIS_P1204 = 202327, // SDK v5.6.0

		VideoServer_AXIS_Q6034C = 202328, // SDK v5.6.0

		VideoServer_AXIS_P1354 = 202329, // SDK v5.6.0

		VideoServer_AXIS_Q7411 = 202330, // SDK v5.6.0

		VideoServer_AXIS_Q6032C = 202331, // SDK v5.6.0

		VideoServer_AXIS_Q6035C = 202332, // SDK v5.6.0

		VideoServer_AXIS_P1353 = 202333, // SDK v5.6.0

		VideoServer_AXIS_GENERIC = 202334, // SDK v5.6.0

		VideoServer_AXIS_M1004W = 202335, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_M3024 = 202336, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_M3025 = 202337, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_M3026VE = 202338, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_M7016 = 202339, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P1355E = 202340, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P1564LE = 202341, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P3356 = 202342, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P5414E = 202343, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q1614E = 202344, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q1765LE = 202345, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q6045E = 202346, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q1931E = 202347, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q6045 = 202348, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q1615E = 202349, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P3215VE = 202350, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P5415 = 202355, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_Q7436 = 202356, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_P3365 = 202357, // Added for SDK v6.3.0/SDK v6.2.0

		VideoServer_AXIS_M1025 = 202358, // Added for 6.3.0

		VideoServer_AXIS_P3904 = 202359, // Added for 6.3.0

		VideoServer_AXIS_P3905 = 202360, // Added for 6.3.0

		/// <summary>
		/// P3915 and Q1932E share 202361. The older name resolves to the same device code.
		/// </summary>
		VideoServer_AXIS_P3915 = 202361, // Added for 6.4.0

		VideoServer_AXIS_Q1932E = 202361, // Renamed to P3915

		VideoServer_AXIS_Q1756 = 202363, // Added for 6.4.0

		VideoServer_AXIS_M3027 = 202364, // Added for 6.4.0

		VideoServer_AXIS_M1145 = 202365,

		VideoServer_AXIS_P1405E_LE = 202366,

		VideoServer_AXIS_P1425E_LE = 202367,

		VideoServer_AXIS_P1427E_LE = 202368,

		VideoServer_AXIS_P1428E = 202369,

		VideoServer_AXIS_Q1625 = 202370,

		VideoServer_AXIS_Q1941E = 202371,

		VideoServer_AXIS_Q8765E = 202372,

		VideoServer_AXIS_M3037 = 202373,

		VideoServer_AXIS_Q8731 = 202374,

		VideoServer_AXIS_M3047 = 202375,
		
		/// <summary>
		/// Makers are not declared in numeric order. AcutVista 2028 comes before Ganz 2001, so
		/// check the whole list before taking a new maker code.
		/// </summary>
		VideoServer_AcutVista = 2028, // New since R11.1

		VideoServer_AcutVista_6000A = 202800, // New since R11.1

		VideoServer_Ganz = 2001, // New since R11

		VideoServer_GANZ_ZN_VS801P = 200100, // New since R11

		VideoServer_GANZ_ZN_S1000VE = 200120, // New since R11.1

		VideoServer_GANZ_ZN_NH21VE = 200121, // New since R11.1

		VideoServer_GANZ_ZN_D100VE = 200122, // New since R11.1

		VideoServer_GANZ_ZN_NH11VPE_NHW11VPE_DT350VPE_DNT350VPE_DWNT350VPE = 200123, // New since R11.1

		VideoServer_GANZ_ZN_PTZW36VP_PTZ37VP = 200124, // New since R11.1

		VideoServer_GANZ_ZN_PTZ500VPE = 200125, // New since R11.1

		VideoServer_GANZ_ZN_S4000L = 200126, // New since R12

		VideoServer_MOBOTIX = 2002, // New since R11

		VideoServer_MOBOTIX_JPG = 20020, // New since R11

		VideoServer_MOBOTIX_M1M = 200201, // New since R11

		VideoServer_MOBOTIX_M1D = 200202, // New since R11

		VideoServer_MOBOTIX_M10M = 200203, // New since R11

		VideoServer_MOBOTIX_M10D = 200204, // New since R11

		VideoServer_MOBOTIX_M22_SEC = 200205, // New since R11

		VideoServer_MOBOTIX_M22_IT = 200206, // New since R11

		VideoServer_MOBOTIX_M12_SEC = 200207, // New since R11

		VideoServer_MOBOTIX_M12_IT = 200208, // New since R11

		VideoServer_MOBOTIX_M22_3MP = 200209, // New since R11

		VideoServer_MOBOTIX_M12_3MP = 200210, // New since R11

		VideoServer_MOBOTIX_Q22_SEC = 200211, // New since R11

		VideoServer_MOBOTIX_Q24_SEC = 200212, // New since R11

		VideoServer_MOBOTIX_Q22_BASIC = 200213, // New since R11

		VideoServer_MOBOTIX_Q24_BASIC = 200214, // New since R11

		VideoServer_MOBOTIX_D24_SEC = 200215, // New since R11

		VideoServer_MOBOTIX_D24_IT = 200216, // New since R11

		VideoServer_MOBOTIX_M24M_SEC = 200217, // New since R11

		VideoServer_MOBOTIX_M24M_IT = 200218, // New since R11

		VideoServer_MOBOTIX_T24_SEC_D11 = 200219, // New since R11

		VideoServer_MOBOTIX_T24_SEC_N11 = 200220, // New since R11

		VideoServer_MOBOTIX_D14_SEC = 200221, // New since R11

		VideoServer_MOBOTIX_D14_IT = 200222, // New since R11

		VideoServer_MOBOTIX_M15 = 200223, // New since R11

		VideoServer_MOBOTIX_M25 = 200224, // New since R11

		VideoServer_MOBOTIX_Q25 = 200225, // New since R11

		VideoServer_JVC = 2003, // New since R10

		/// <summary>
		/// This is the codec entry for JVC maker 2003, which is the maker code times 10 (20030).
		/// </summary>
		VideoServer_JVP_JPG = 20030, // New since R10

		VideoServer_JVC_VN_V25U = 200305, // New since R10

		VideoServer_JVC_VN_V26U = 200306, // New since R10

		VideoServer_JVC_VN_V686U = 200307, // New since R10

		VideoServer_JVC_VN_C655UB = 200308, // New since R10

		VideoServer_JVC_VN_X35U = 200309, // New since R10

		VideoServer_JVC_VN_V225U = 200310, // New since R10

		VideoServer_JVC_VN_X235U = 200311, // New since R10

		VideoServer_JVC_VN_H37U_H137U_H237U = 200312, // NEW SINCE R14

		VideoServer_JVC_VN_H57U_H157WPU_H257VPU = 200313, // NEW SINCE R14

		VideoServer_JVC_VN_T16U_T216U_T216VPU = 200314, // NEW SINCE R14

		VideoServer_JVC_VN_H657U_H657WPU = 200315, // NEW SINCE R14

		VideoServer_JVC_SUPERLOLUX_HD_1 = 200316, // NEW SINCE R14

		VideoServer_JVC_SUPERLOLUX_HD_4 = 200317, // NEW SINCE R14

		VideoServer_PANASONIC = 2005, // New since R10

		VideoServer_PANASONIC_JPG = 20050, // New since R10

		VideoServer_PANASONIC_NP472 = 200500, // NEW SINCE R14

		VideoServer_PANASONIC_NM100 = 200501, // NEW SINCE R14

		VideoServer_PANASONIC_NS320 = 200502, // NEW SINCE R14

		VideoServer_PANASONIC_NW470 = 200503, // NEW SINCE R14

		VideoServer_PANASONIC_NW474 = 200507, // NEW SINCE R15

		VideoServer_PANASONIC_NP240 = 200508, // NEW SINCE R15

		VideoServer_PANASONIC_NP1000 = 200509, // NEW SINCE R15

		VideoServer_PANASONIC_BLC1_BLC20 = 200510, // NEW SINCE R15

		VideoServer_PANASONIC_BLC10_BLC30 = 200511, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM381_BBHCE481_T = 200512, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM331_BBHCM311 = 200513, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM381_BBHCE481_C = 200514, // NEW SINCE R15

		VideoServer_PANASONIC_NS202 = 200515, // NEW SINCE R15

		VideoServer_PANASONIC_NF284 = 200516, // NEW SINCE R15

		VideoServer_PANASONIC_NT304 = 200517, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM581 = 200518, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM515 = 200519, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM511_BBHCM531 = 200520, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM403 = 200521, // NEW SINCE R15

		VideoServer_PANASONIC_BLC111_BLC131 = 200522, // NEW SINCE R15

		VideoServer_PANASONIC_NS950 = 200523, // NEW SINCE R15

		VideoServer_PANASONIC_NF302 = 200524, // NEW SINCE R15

		VideoServer_PANASONIC_NP304 = 200525, // NEW SINCE R15

		VideoServer_PANASONIC_NT314 = 200526, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM527 = 200527, // NEW SINCE R15

		VideoServer_PANASONIC_NW502 = 200528, // NEW SINCE R15

		VideoServer_PANASONIC_NP502 = 200529, // NEW SINCE R15

		VideoServer_PANASONIC_BBHCM701 = 200530, // NEW SINCE R15

		VideoServer_PANASONIC_GXE500 = 200531, // NEW SINCE R15

		VideoServer_PANASONIC_SP302_SF332 = 200532, // NEW SINCE R15

		VideoServer_PANASONIC_SP30x_SF33x = 200533, // NEW SINCE R15

		VideoServer_PANASONIC_SP102 = 200534, // NEW SINCE R15

		VideoServer_PANASONIC_SP105 = 200535, // NEW SINCE R15

		VideoServer_PANASONIC_SC385 = 200536, // NEW SINCE R15

		VideoServer_PANASONIC_BLC121 = 200537, // NEW SINCE R15

		VideoServer_PANASONIC_BLC140_BLC160 = 200538, // NEW SINCE R15

		VideoServer_PANASONIC_BLC230 = 200539, // NEW SINCE R15

		VideoServer_PANASONIC_BLC101 = 200540, // NEW SINCE R15

		VideoServer_PANASONIC_BLC210 = 200541, // NEW SINCE R15

		VideoServer_PANASONIC_SP508 = 200542, // NEW SINCE R15

		VideoServer_PANASONIC_SP509 = 200543, // NEW SINCE R15

		VideoServer_PANASONIC_SW152 = 200544, // NEW SINCE R15

		VideoServer_PANASONIC_SW172_ST162 = 200545, // NEW SINCE R15

		VideoServer_PANASONIC_SW175_ST165_SW174W = 200546, // NEW SINCE R15

		VideoServer_PANASONIC_SF438_SF448_SW458M = 200547, // NEW SINCE R15

		VideoServer_PANASONIC_SW598_SC588 = 200548, // NEW SINCE R15

		VideoServer_PANASONIC_SW158_SF138 = 200549, // NEW SINCE R15

		VideoServer_PANASONIC_SFN611L_SFR611L_SFV611L = 200550, // NEW SINCE R15

		VideoServer_PANASONIC_SFN631L_SFR631L_SFV631L = 200551, // NEW SINCE R15

		VideoServer_PANASONIC_BL_VT164 = 200552, // NEW SINCE R15

		VideoServer_PANASONIC_BL_VT104 = 200553, // NEW SINCE R15

		VideoServer_PANASONIC_BL_VT101 = 200554, // NEW SINCE R15

		VideoServer_PANASONIC_GENERIC = 200555, // NEW SINCE R15.1

		VideoServer_SONY = 2006, // New since R10

		VideoServer_SONY_JPG = 20060, // New since R10

		VideoServer_SONY_CS3 = 200600, // NEW SINCE R15

		VideoServer_SONY_RZ30P = 200601, // NEW SINCE R15

		VideoServer_SONY_Z20P = 200602, // NEW SINCE R15

		VideoServer_SONY_RZ25P = 200603, // NEW SINCE R15

		VideoServer_SONY_DF40P = 200604, // NEW SINCE R15

		VideoServer_SONY_DF70P = 200605, // NEW SINCE R15

		VideoServer_SONY_P1 = 200606, // NEW SINCE R15

		VideoServer_SONY_P5 = 200607, // NEW SINCE R15

		VideoServer_SONY_RX550P = 200610, // NEW SINCE R15

		VideoServer_SONY_RZ50P = 200611, // NEW SINCE R15

		VideoServer_SONY_CS50P = 200612, // NEW SINCE R15

		VideoServer_SONY_DF50P = 200613, // NEW SINCE R15

		VideoServer_SONY_DF80P = 200614, // NEW SINCE R15

		VideoServer_SONY_CS10P = 200615, // NEW SINCE R15

		VideoServer_SONY_CS11P = 200616, // NEW SINCE R15

		VideoServer_SONY_CM120 = 200617, // NEW SINCE R15

		VideoServer_SONY_DM110 = 200618, // NEW SINCE R15

		VideoServer_SONY_DM160 = 200619, // NEW SINCE R15

		VideoServer_SONY_CS20 = 200620, // NEW SINCE R15

		VideoServer_SONY_DS10 = 200621, // NEW SINCE R15

		VideoServer_SONY_DS60 = 200622, // NEW SINCE R15

		VideoServer_SONY_V704 = 200623, // NEW SINCE R15

		VideoServer_SONY_SNC_xH120 = 200624, // NEW SINCE R15

		VideoServer_SONY_SNC_xH160 = 200625, // NEW SINCE R15

		VideoServer_SONY_SNC_CH210 = 200626, // NEW SINCE R15

		VideoServer_SONY_SNC_xH240 = 200627, // NEW SINCE R15

		VideoServer_SONY_SNC_RH124_164 = 200628, // NEW SINCE R15

		VideoServer_SONY_SNC_RS4xP_8xP = 200629, // NEW SINCE R15

		VideoServer_SONY_SNT_EX101 = 200630, // NEW SINCE R15

		VideoServer_SONY_SNT_EX104 = 200631, // NEW SINCE R15

		VideoServer_SONY_SNT_EX154 = 200632, // NEW SINCE R15

		VideoServer_SONY_SNT_EP104_154 = 200633, // NEW SINCE R15

		VideoServer_SONY_SNC_xH140 = 200634, // NEW SINCE R15

		VideoServer_SONY_SNC_xH180 = 200635, // NEW SINCE R15

		VideoServer_SONY_SNC_xH280 = 200636, // NEW SINCE R15

		VideoServer_SONY_SNC_xH220 = 200637, // NEW SINCE R15

		VideoServer_SONY_SNC_CH110 = 200638, // NEW SINCE R15

		VideoServer_SONY_SNC_xH260 = 200639, // NEW SINCE R15

		VideoServer_SONY_SNC_EP_ER520 = 200640, // NEW SINCE R15

		VideoServer_SONY_SNC_EP_ER521 = 200641, // NEW SINCE R15

		VideoServer_SONY_SNC_EP_ER550 = 200642, // NEW SINCE R15

		VideoServer_SONY_SNC_EP_ER580 = 200643, // NEW SINCE R15

		VideoServer_SONY_SNC_EB520_EM520_EM521 = 200644, // NEW SINCE R15

		VideoServer_SONY_SNC_VB600_VM600_VM601 = 200645, // NEW SINCE R15

		VideoServer_SONY_SNC_VB630_VM630_VM631 = 200646, // NEW SINCE R15

		VideoServer_SONY_SNC_VB600B_VM600B_VM601B = 200647, // NEW SINCE R15

		VideoServer_SONY_SNC_EB600B_EM600_EM601_EM602R = 200648, // NEW SINCE R15

		VideoServer_SONY_SNC_EB630B_EM630_EM631_EM632R = 200649, // NEW SINCE R15

		VideoServer_SONY_SNC_HM662 = 200650, // NEW SINCE R15

		VideoServer_SONY_SNC_CX600W = 200651, // NEW SINCE R15

		VideoServer_SONY_SNC_WR630_632 = 200652, // NEW SINCE R15

		VideoServer_SONY_XM632_636_637 = 200653, // NEW SINCE R15

		VideoServer_SONY_SNC_WR600_WR602 = 200654, // NEW SINCE R15

		VideoServer_SONY_GENERIC = 200655, // NEW SINCE R15.1

		VideoServer_SONY_SNC_XM631 = 200656, // NEW SINCE R15

		VideoServer_SONY_SMART_GENERATION_X = 200657, // NEW SINCE 6.3

		VideoServer_ARECONT = 2009, // New since R10

		VideoServer_ARECONT_JPG = 20090, // New since R10

		VideoServer_ARECONT_AV_1300 = 200900, // NEW SINCE R14

		VideoServer_ARECONT_AV_2100 = 200901, // NEW SINCE R14

		VideoServer_ARECONT_AV_3100 = 200902, // NEW SINCE R14

		VideoServer_ARECONT_AV_3130 = 200903, // NEW SINCE R14

		VideoServer_ARECONT_AV_5100 = 200904, // NEW SINCE R14

		VideoServer_ARECONT_AV_8180 = 200905, // NEW SINCE R14

		VideoServer_ARECONT_AV_8360 = 200906, // NEW SINCE R14

		VideoServer_ARECONT_AV_3105 = 200907, // NEW SINCE R15

		VideoServer_ARECONT_AV_1305 = 200908, // NEW SINCE R15

		VideoServer_ARECONT_AV_2105 = 200909, // NEW SINCE R15

		VideoServer_ARECONT_AV_5105 = 200910, // NEW SINCE R15

		VideoServer_ARECONT_AV_1355 = 200911, // NEW SINCE R15

		VideoServer_ARECONT_AV_2155 = 200912, // NEW SINCE R15

		VideoServer_ARECONT_AV_3155 = 200913, // NEW SINCE R15

		VideoServer_ARECONT_AV_5155 = 200914, // NEW SINCE R15

		VideoServer_ARECONT_AV_8185 = 200915, // NEW SINCE R15

		VideoServer_ARECONT_AV_8365 = 200916, // NEW SINCE R15

		VideoServer_ARECONT_AV_1310 = 200917, // NEW SINCE R15

		VideoServer_ARECONT_AV_2110 = 200918, // NEW SINCE R15

		VideoServer_ARECONT_AV_3110 = 200919, // NEW SINCE R15

		VideoServer_ARECONT_AV_5110 = 200920, // NEW SINCE R15

		VideoServer_ARECONT_AV_10005 = 200921, // NEW SINCE R15

		VideoServer_ARECONT_AV_1315 = 200922, // NEW SINCE R15

		VideoServer_ARECONT_AV_1325 = 200923, // NEW SINCE R15

		VideoServer_ARECONT_AV_2805 = 200924, // NEW SINCE R15

		VideoServer_ARECONT_AV_2815 = 200925, // NEW SINCE R15

		VideoServer_ARECONT_AV_2825 = 200926, // NEW SINCE R15

		VideoServer_ARECONT_AV_3135 = 200927, // NEW SINCE R15

		VideoServer_ARECONT_AV_1115 = 200928, // NEW SINCE R15

		VideoServer_ARECONT_AV_2115 = 200929, // NEW SINCE R15

		VideoServer_ARECONT_AV_10115 = 200930, // NEW SINCE R15

		VideoServer_ARECONT_AV_3115 = 200931, // NEW SINCE R15

		VideoServer_ARECONT_AV_5115 = 200932, // NEW SINCE R15

		VideoServer_ARECONT_AV_1125 = 200933, // NEW SINCE R15

		VideoServer_ARECONT_AV_2125 = 200934, // NEW SINCE R15

		VideoServer_ARECONT_AV_3125 = 200935, // NEW SINCE R15

		VideoServer_ARECONT_AV_5125 = 200936, // NEW SINCE R15

		VideoServer_ARECONT_AV_20185 = 200937, // NEW SINCE R15

		VideoServer_ARECONT_AV_20365 = 200938, // NEW SINCE R15

		VideoServer_ARECONT_AV_1255AM = 200939, // NEW SINCE R15

		VideoServer_ARECONT_AV_2255AM = 200940, // NEW SINCE R15

		VideoServer_ARECONT_AV_3255AM = 200941, // NEW SINCE R15

		VideoServer_ARECONT_AV_5255AM = 200942, // NEW SINCE R15

		VideoServer_ARECONT_AV_3116_3146_3226_3246_3256_3456 = 200943, // NEW SINCE R15

		VideoServer_ARECONT_AV_2116_2146_2226_2246_2256_2456 = 200944, // NEW SINCE R15

		VideoServer_ARECONT_AV_12186 = 200945, // NEW SINCE R15

		VideoServer_ARECONT_AV_40185 = 200946, // NEW SINCE R15

		VideoServer_ARECONT_AV_1455_F = 200947, // NEW SINCE R15

		VideoServer_ARECONT_AV_2145_2225_2255_2256_A_F = 200948, // NEW SINCE R15

		VideoServer_ARECONT_AV_3226_3255_3256_A_F = 200949, // NEW SINCE R15

		VideoServer_ARECONT_AV_5225_5255_5455_A_F = 200950, // NEW SINCE R15

		VideoServer_ARECONT_VS_GENERIC = 200951, // NEW SINCE R15.1

		VideoServer_ACTI = 2010, // New since R10

		/// <summary>
		/// ACTi uses an MPEG codec entry at 20100, which is the maker code 2010 times 10. Most
		/// other makers have a JPG entry in that position.
		/// </summary>
		VideoServer_ACTI_MPEG = 20100, // New since R10

		VideoServer_ACTI_ACM_11xxP = 201001, // NEW SINCE R14

		VideoServer_ACTI_ACM_11xxN = 201002, // NEW SINCE R14

		VideoServer_ACTI_ACM_13xx_ACM_14xx_P = 201003, // NEW SINCE R14

		VideoServer_ACTI_ACM_13xx_ACM_14xx_N = 201004, // NEW SINCE R14

		VideoServer_ACTI_CAM_52xxP = 201005, // NEW SINCE R14

		VideoServer_ACTI_CAM_52xxN = 201006, // NEW SINCE R14

		VideoServer_ACTI_CAM_53xxP = 201007, // NEW SINCE R14

		VideoServer_ACTI_CAM_53xxN = 201008, // NEW SINCE R14

		VideoServer_ACTI_CAM_65xx_ACM_66xx_P = 201010, // NEW SINCE R14

		VideoServer_ACTI_ACD_2100 = 201011, // NEW SINCE R14

		VideoServer_ACTI_ACD_2200 = 201012, // NEW SINCE R14

		VideoServer_ACTI_SED_2120P = 201013, // NEW SINCE R14

		VideoServer_ACTI_SED_2320QP = 201014, // NEW SINCE R14

		VideoServer_ACTI_SED_2610P = 201015, // NEW SINCE R14

		VideoServer_ACTI_ACM_31xxP = 201016, // NEW SINCE R15

		VideoServer_ACTI_ACM_31xxN = 201017, // NEW SINCE R15

		VideoServer_ACTI_ACM_32xx_ACM_33xx_P = 201018, // NEW SINCE R15

		VideoServer_ACTI_ACM_32xx_ACM_33xx_N = 201019, // NEW SINCE R15

		VideoServer_ACTI_CAM_72xxP = 201020, // NEW SINCE R15

		VideoServer_ACTI_CAM_72xxN = 201021, // NEW SINCE R15

		VideoServer_ACTI_CAM_73xxP = 201022, // NEW SINCE R15

		VideoServer_ACTI_CAM_73xxN = 201023, // NEW SINCE R15

		VideoServer_ACTI_ACM_40xx_ACM_41xx_P = 201024, // NEW SINCE R15

		VideoServer_ACTI_ACM_40xx_ACM_41xx_N = 201025, // NEW SINCE R15

		VideoServer_ACTI_ACM_42xx = 201026, // NEW SINCE R15

		VideoServer_ACTI_CAM_65xx_ACM_66xx_N = 201027, // NEW SINCE R15

		VideoServer_ACTI_SED_2120N = 201028, // NEW SINCE R15

		VideoServer_ACTI_SED_2320QN = 201029, // NEW SINCE R15

		VideoServer_ACTI_SED_2610N = 201030, // NEW SINCE R15

		VideoServer_ACTI_ACM_56xx = 201031, // NEW SINCE R15

		VideoServer_ACTI_ACM_57xxP = 201032, // NEW SINCE R15

		VideoServer_ACTI_ACM_57xxN = 201033, // NEW SINCE R15

		VideoServer_ACTI_ACM_12xx_ACM_15xx = 201034, // NEW SINCE R15

		VideoServer_ACTI_SED_2140P = 201035, // NEW SINCE R15

		VideoServer_ACTI_SED_2140N = 201036, // NEW SINCE R15

		VideoServer_ACTI_ACM_34xx = 201037, // NEW SINCE R15

		VideoServer_ACTI_ACM_74xx = 201038, // NEW SINCE R15

		VideoServer_ACTI_ACM_35xx = 201039, // NEW SINCE R15

		VideoServer_ACTI_TCM_4301 = 201040, // NEW SINCE R15

		VideoServer_ACTI_TCM_53xx = 201041, // NEW SINCE R15

		VideoServer_ACTI_ACM_1011 = 201042, // NEW SINCE R15

		VideoServer_ACTI_ACM_30xx = 201043, // NEW SINCE R15

		VideoServer_ACTI_ACM_36xx = 201044, // NEW SINCE R15

		VideoServer_ACTI_ACM_37xx = 201045, // NEW SINCE R15

		VideoServer_ACTI_ACM_5001 = 201046, // NEW SINCE R15

		VideoServer_ACTI_ACM_58xx = 201047, // NEW SINCE R15

		VideoServer_ACTI_ACM_75xx = 201048, // NEW SINCE R15

		VideoServer_ACTI_TCM_12xx_TCM_15xx = 201049, // NEW SINCE R15

		VideoServer_ACTI_TCM_30xx = 201050, // NEW SINCE R15

		VideoServer_ACTI_TCM_34xx = 201051, // NEW SINCE R15

		VideoServer_ACTI_TCM_35xx = 201052, // NEW SINCE R15

		VideoServer_ACTI_TCM_56xx = 201053, // NEW SINCE R15

		VideoServer_ACTI_TCM_74xx = 201054, // NEW SINCE R15

		VideoServer_ACTI_TCD_2100 = 201055, // NEW SINCE R15

		VideoServer_ACTI_TCD_2500 = 201056, // NEW SINCE R15

		VideoServer_ACTI_ACM_82xx = 201057, // NEW SINCE R15

		VideoServer_ACTI_ACM_85xxP = 201058, // NEW SINCE R15

		VideoServer_ACTI_ACM_85xxN = 201059, // NEW SINCE R15

		VideoServer_ACTI_KCM_3211 = 201060, // NEW SINCE R15

		VideoServer_ACTI_KCM_5111 = 201061, // NEW SINCE R15

		VideoServer_ACTI_KCM_5211 = 201062, // NEW SINCE R15

		VideoServer_ACTI_KCM_5311 = 201063, // NEW SINCE R15

		VideoServer_ACTI_KCM_7111 = 201064, // NEW SINCE R15.1

		VideoServer_ACTI_KCM_7211 = 201065, // NEW SINCE R15.1

		VideoServer_ACTI_TCM_4201 = 201066, // NEW SINCE R15.1

		VideoServer_ACTI_TCM_6610_6630 = 201067, // NEW SINCE R15.1

		VideoServer_ACTI_TCM_7811 = 201068, // NEW SINCE R15.1

		VideoServer_ACTI_KCM_3911 = 201069, // NEW SINCE R15.1

		VideoServer_ACTI_TCM_1111_3111_4511_5111 = 201070, // NEW SINCE R15.1

		VideoServer_ACTI_ACD_2300 = 201071,  // NEW SINCE R15.1

		VideoServer_ACTI_ACD_2400 = 201072,  // NEW SINCE R15.1

		VideoServer_ACTI_KCM_5611 = 201073, // NEW SINCE R15.1

		VideoServer_ACTI_KCM_3311 = 201074, // NEW SINCE R15.1

		VideoServer_ACTI_KCM_7311 = 201075, // NEW SINCE R15.1

		VideoServer_ACTI_KCM_5401 = 201076, // NEW SINCE R15.1

		VideoServer_ACTI_KCM_5511 = 201077, // NEW SINCE R15.1

		VideoServer_ACTI_D11_D51_E31_E51_E52 = 201078, // NEW SINCE R15.1

		VideoServer_ACTI_E11 = 201079, // NEW SINCE R15.1

		VideoServer_ACTI_E12 = 201080, // NEW SINCE R15.1

		VideoServer_ACTI_E13 = 201081, // NEW SINCE R15.1

		VideoServer_ACTI_D52_E32_E53 = 201082, // NEW SINCE R15.1

		VideoServer_ACTI_E33_E34 = 201083, // NEW SINCE R15.1

		VideoServer_ACTI_KCM8111 = 201085, // NEW SINCE R16.0

		VideoServer_ACTI_D61_E25_E57_E66_E94 = 201086, // NEW SINCE R16.0

        VideoServer_ACTI_D62_E23_E44_E58_E67_E84_E95 = 201087, // NEW SINCE R16.0

		VideoServer_ACTI_E27_E6A_E77_E89 = 201088, // NEW SINCE R16.0

		VideoServer_ACTI_E37_E59_E97 = 201089, // NEW SINCE R16.0

		VideoServer_ACTI_E47_E68_E88 = 201090, // NEW SINCE R16.0

		VideoServer_ACTI_E69 = 201091, // NEW SINCE R16.0

		VideoServer_ACTI_E96 = 201092, // NEW SINCE R16.0

        VideoServer_CONVISION = 2011, // New since R10

		VideoServer_CONVISION_JPG = 20110, // New since R10

		VideoServer_CONVISION_V400 = 201100, // NEW SINCE R14

		VideoServer_CONVISION_V410 = 201101, // NEW SINCE R14

		VideoServer_CONVISION_V600 = 201102, // NEW SINCE R14

		VideoServer_CONVISION_V200 = 201108, // NEW SINCE R15.1

		VideoServer_CONVISION_CC_6331_6337_6400 = 201109, // NEW SINCE 6.1

		VideoServer_CONVISION_CC_6000 = 201110, // NEW SINCE 6.3

		VideoServer_CONVISION_CC_6004 = 201111, // NEW SINCE 6.3

		VideoServer_CONVISION_CC_6306_6357_6363 = 201112, // NEW SINCE 6.3

		VideoServer_CONVISION_CC_6353_6358 = 201113, // NEW SINCE 6.3

		VideoServer_CONVISION_CC_6355_6361 = 201114, // NEW SINCE 6.3

		VideoServer_CONVISION_CC_7131 = 201115, // NEW SINCE 6.3

		VideoServer_CONVISION_CC_7200 = 201116, // NEW SINCE 6.3

		VideoServer_CONVISION_SMART_HIKVISION_OEM = 201117, // NEW SINCE 6.3

		VideoServer_PCS = 2027, // New since R14.1

		VideoServer_PCS_CC_6331_6337_6400 = 202700, // NEW SINCE R14.1

		VideoServer_PCS_CC_6000 = 202701, // NEW SINCE 6.3

		VideoServer_PCS_CC_6004 = 202702, // NEW SINCE 6.3

		VideoServer_PCS_CC_6306_6357_6363 = 202703, // NEW SINCE 6.3

		VideoServer_PCS_CC_6353_6358 = 202704, // NEW SINCE 6.3

		VideoServer_PCS_CC_6355_6361 = 202705, // NEW SINCE 6.3

		VideoServer_PCS_CC_7131 = 202706, // NEW SINCE 6.3

		VideoServer_PCS_CC_7200 = 202707, // NEW SINCE 6.3

		VideoServer_PELCO = 2008, // NEW SINCE R11

		VideoServer_PELCO_IDE20x_IXE20x_IEE20x = 200800, // NEW SINCE R11

		VideoServer_PELCO_IDS0x_IXS0X_IES0x = 200801, // NEW SINCE R11

		VideoServer_PELCO_ID30x_IX30x_IE30x = 200803, // NEW SINCE R11

		VideoServer_PELCO_IDE10x_IXE10x_IEE10x = 200804, // NEW SINCE R11

		VideoServer_PELCO_ID10x_IX10x_IE10x = 200805, // NEW SINCE R11

		VideoServer_PELCO_S5118_Spectra_HD = 200806, // NEW SINCE R11

		VideoServer_PELCO_SD423_Spectra_IV_IP = 200807, // NEW SINCE R11

		VideoServer_PELCO_IMS0x = 200808, // NEW SINCE R11

		VideoServer_PELCO_IM10x = 200809, // NEW SINCE R11

		VideoServer_PELCO_SD427_435_4H35_Spectra_IV_IP = 200810, // NEW SINCE R11

		VideoServer_PELCO_IL10 = 200811, // NEW SINCE R11

		VideoServer_PELCO_IXPS1_IMPS110_1X_IMPS110_1x = 200812, // NEW SINCE R11

		VideoServer_PELCO_IXES1_IMES19_1x = 200813, // NEW SINCE R11

		VideoServer_PELCO_IXP11_IMP1110_1X_IBP1110_ER = 200814, // NEW SINCE R11

		VideoServer_PELCO_IXE11_IME119_1X = 200815, // NEW SINCE R11

		VideoServer_PELCO_IXP21_IMP219_1X_IBP219_ER = 200816, // NEW SINCE R11

		VideoServer_PELCO_IXE21_IME219_1X = 200817, // NEW SINCE R11

		VideoServer_PELCO_IXP31_IMP319_1X_IBP319_ER = 200818, // NEW SINCE R11

		VideoServer_PELCO_IXE31_IME319_1X_IME3122_1X = 200819, // NEW SINCE R11

		VideoServer_PELCO_IXP51_IMP519_1X_IBP519_ER = 200820, // NEW SINCE R11

		VideoServer_PELCO_ESPRIT_IP = 200821, // NEW SINCE R11

		VideoServer_PELCO_SPECTRA_HD_1080p_D5220_D5230 = 200822, // NEW SINCE R11

		VideoServer_PELCO_EXSITE_IP_FIXED = 200823, // NEW SINCE R12

		VideoServer_PELCO_EXSITE_IP_PTZ = 200824, // NEW SINCE R12

		VideoServer_PELCO_TI2 = 200825, // new in 5.2.0

		VideoServer_PELCO_TI3 = 200826, // new in 5.2.0

		VideoServer_PELCO_TI6 = 200827, // new in 5.2.0

		VideoServer_PELCO_ESTI3 = 200828, // new in 5.2.0

		VideoServer_PELCO_ESTI6 = 200829, // new in 5.2.0

		VideoServer_GRANDEYE = 2012, // New since R11

		VideoServer_GRANDEYE_JPG = 20120, // New since R11

		VideoServer_GRANDEYE_HALOCAM_IPC = 201200, // NEW SINCE R12

		VideoServer_GRANDEYE_HALOCAM_IPW = 201201, // NEW SINCE R13

		VideoServer_GRANDEYE_HALOCAM_IPC_H264 = 201202, // NEW SINCE R13

		VideoServer_GRANDEYE_EVOLUTION = 201204, // NEW SINCE R14

		VideoServer_IQINVISION = 2013, // New since R11

		VideoServer_IQINVISION_JPG = 20130, // New since R11

		VideoServer_IQINVISION_IQ_510 = 201300, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_511 = 201301, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_701 = 201302, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_702 = 201303, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_703 = 201304, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_705 = 201305, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_751 = 201306, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_752 = 201307, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_753 = 201308, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_755 = 201309, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_710DI = 201310, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_711DI = 201311, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_712DI = 201312, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_40SI = 201313, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_41SI = 201314, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_42SI = 201315, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_A13S = 201316, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_A15S = 201317, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_732 = 201318, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_540SI = 201319, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_541SI = 201320, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_542SI = 201321, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_832 = 201322, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_D32_M32 = 201323, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_D31_M31 = 201324, // NEW SINCE R13

		VideoServer_IQINVISION_IQ_D30_M30 = 201325, // NEW SINCE R13

		VideoServer_IQINVISION_IQ861 = 201326, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ862 = 201327, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ863 = 201328, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ865 = 201329, // Added for SDK v4.30

		VideoServer_IQINVISION_IQA30 = 201330, // Added for SDK v4.30

		VideoServer_IQINVISION_IQA31 = 201331, // Added for SDK v4.30

		VideoServer_IQINVISION_IQA32 = 201332, // Added for SDK v4.30

		VideoServer_IQINVISION_IQA33 = 201333, // Added for SDK v4.30

		VideoServer_IQINVISION_IQA35 = 201334, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ761 = 201335, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ762 = 201336, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ763 = 201337, // Added for SDK v4.30

		VideoServer_IQINVISION_IQ765 = 201338, // Added for SDK v4.30

		VideoServer_IQINVISION_IQD52_M52 = 201339, // Added for SDK v5.0

		VideoServer_IQINVISION_IQM65 = 201340, // Added for SDK v5.0

		VideoServer_IQINVISION_IQD51_D61_M51_M61 = 201341, // Added for SDK v5.0

		VideoServer_IQINVISION_IQD53_D63_M53_M63 = 201342, // Added for SDK v5.0

		VideoServer_HIKVISION = 2004, // New since R12

		/// <summary>
		/// This has the same value as VideoServer_HIKVISION_2DF1_570A_57A_573A (200402). Both names
		/// decode to that model.
		/// </summary>
		VideoServer_HIKVISION_2DF1_57x = 200402,

		VideoServer_HIKVISION_2CD7133_E = 200400, // NEW SINCE R12

		VideoServer_HIKVISION_2CD7153_E = 200401, // NEW SINCE R12

		VideoServer_HIKVISION_2DF1_570A_57A_573A = 200402, // NEW SINCE R12

		VideoServer_HIKVISION_2CD853F_E = 200403, // NEW SINCE R12

		VideoServer_HIKVISION_2CD8133 = 200404, // NEW SINCE R15

		VideoServer_HIKVISION_2CD8153 = 200405, // NEW SINCE R15

		VideoServer_HIKVISION_2CD8253 = 200406, // NEW SINCE R15

		VideoServer_HIKVISION_2CD8254 = 200407, // NEW SINCE R15

		VideoServer_HIKVISION_2CD733 = 200408, // NEW SINCE R15

		VideoServer_HIKVISION_2CD833 = 200409, // NEW SINCE R15

		VideoServer_HIKVISION_2CD752 = 200410, // NEW SINCE R15

		VideoServer_HIKVISION_2CD852 = 200411, // NEW SINCE R15

		VideoServer_HIKVISION_2CD753 = 200412, // NEW SINCE R15

		VideoServer_HIKVISION_2CD754 = 200413, // NEW SINCE R15

		VideoServer_HIKVISION_2CD854 = 200414, // NEW SINCE R15

		VideoServer_HIKVISION_2CD762_862 = 200415, // NEW SINCE R15

		VideoServer_HIKVISION_2CD763 = 200416, // NEW SINCE R15

		VideoServer_HIKVISION_2CD863 = 200417, // NEW SINCE R15

		VideoServer_HIKVISION_2CD876 = 200418, // NEW SINCE R15

		VideoServer_HIKVISION_2CD783 = 200419, // NEW SINCE R15

		VideoServer_HIKVISION_2CD883 = 200420, // NEW SINCE R15

		VideoServer_HIKVISION_2CD886 = 200421, // NEW SINCE R15

		VideoServer_HIKVISION_2CD793 = 200422, // NEW SINCE R15

		VideoServer_HIKVISION_2CD893 = 200423, // NEW SINCE R15

		VideoServer_HIKVISION_2DF1_5xx_2DM1_5xx = 200424, // NEW SINCE R15

		VideoServer_HIKVISION_2DF1_5702_572_5732 = 200425, // NEW SINCE R15

		VideoServer_HIKVISION_6101 = 200426, // NEW SINCE R15

		VideoServer_HIKVISION_2DF1_401H = 200427, // NEW SINCE R15

		VideoServer_HIKVISION_2DF1_71x = 200428, // NEW SINCE R15

		VideoServer_HIKVISION_2CD7253 = 200429, // NEW SINCE R15

		VideoServer_HIKVISION_2CD7254 = 200430, // NEW SINCE R15

		VideoServer_HIKVISION_2CD7283 = 200431, // NEW SINCE R15

		VideoServer_HIKVISION_2CD8233 = 200432, // NEW SINCE R15

		VideoServer_HIKVISION_2CD8283 = 200433, // NEW SINCE R15

		VideoServer_HIKVISION_2CD7264_8264 = 200434, // NEW SINCE R15

		VideoServer_HIKVISION_2DF5284A = 200435, // NEW SINCE R15

		VideoServer_HIKVISION_GENERIC = 200436, // NEW SINCE R15.1

		VideoServer_LUMENERA = 2014, // New since R11

		VideoServer_LUMENERA_JPG = 20140, // New since R11

		VideoServer_LUMENERA_LI045 = 201400, // NEW SINCE R14

		VideoServer_LUMENERA_LE045 = 201401, // NEW SINCE R14

		VideoServer_LUMENERA_LE075 = 201402, // NEW SINCE R14

		VideoServer_LUMENERA_LE165 = 201403, // NEW SINCE R14

		VideoServer_LUMENERA_LE175 = 201404, // NEW SINCE R14

		VideoServer_LUMENERA_LE259 = 201405, // NEW SINCE R14

		VideoServer_LUMENERA_LE275 = 201406, // NEW SINCE R14

		VideoServer_LUMENERA_LE375 = 201407, // NEW SINCE R14

		VideoServer_LUMENERA_LE575 = 201408, // NEW SINCE R14

		VideoServer_LUMENERA_LE11059 = 201409, // NEW SINCE R14

		VideoServer_DALLMEIER = 2015, // New since R11

		VideoServer_DALLMEIER_JPG = 20150, // New since R11

		VideoServer_DALLMEIER_DF3000IP = 201500, // NEW SINCE R11

		VideoServer_Dallmeier_DF4510HD_DDF4510HDV = 201501,

		VideoServer_Dallmeier_DF4910HD_DDF4910HDV = 201502,

		VideoServer_Dallmeier_DDF4010HDV = 201503, // new since 5.2.0

		VideoServer_Dallmeier_DDZ4010YY_HS_HD = 201504, // new since 5.2.0

		VideoServer_BASLER = 2016, // New since R11

		VideoServer_BASLER_JPG = 20160, // New since R11

		VideoServer_BASLER_1000C = 201600, // NEW SINCE R14

		VideoServer_BASLER_640C = 201601, // NEW SINCE R14

		VideoServer_BASLER_750C = 201602, // NEW SINCE R14

		VideoServer_BASLER_1300C = 201603, // NEW SINCE R14

		VideoServer_BASLER_1600C = 201604, // NEW SINCE R14

		VideoServer_BASLER_D1000C = 201605, // NEW SINCE R14

		VideoServer_BASLER_D1300C = 201606, // NEW SINCE R14

		VideoServer_BASLER_BIP2_640C = 201607, // NEW SINCE R14

		VideoServer_BASLER_BIP2_1000C = 201608, // NEW SINCE R14

		VideoServer_BASLER_BIP2_1280C = 201609, // NEW SINCE R14

		VideoServer_BASLER_BIP2_1300C = 201610, // NEW SINCE R14

		VideoServer_BASLER_BIP2_1600C = 201612, // NEW SINCE R14

		VideoServer_BASLER_BIP2_1920C = 201613, // NEW SINCE R14

		VideoServer_BASLER_BIP2_2500C = 201614, // NEW SINCE R14

		VideoServer_BASLER_BIP2_D1000C = 201615, // NEW SINCE R14

		VideoServer_BASLER_BIP2_D1300C = 201616, // NEW SINCE R14

		VideoServer_BASLER_BIP2_D1920C = 201617, // NEW SINCE R14

		VideoServer_BASLER_BIP2_1600C_25c = 201618, // NEW SINCE R14

		VideoServer_BOSCH = 2017, // New since R10

		VideoServer_BOSCH_MPEG = 20170, // New since R10

		VideoServer_BOSCH_NWC_0455 = 201700, // NEW SINCE R11

		VideoServer_BOSCH_VIDEOJET_X10 = 201701, // NEW SINCE R11

		VideoServer_BOSCH_VIDEOJET_X20 = 201702, // NEW SINCE R11

		VideoServer_BOSCH_VIDEOJET_X40 = 201703, // NEW SINCE R11

		VideoServer_BOSCH_VIDEOJET_10 = 201704, // NEW SINCE R11

		VideoServer_BOSCH_VIDEOJET_1000 = 201705, // NEW SINCE R11

		VideoServer_BOSCH_VG4_AutoDome = 201706, // NEW SINCE R11.1

		VideoServer_BOSCH_VIP_X1 = 201707, // NEW SINCE R12

		VideoServer_BOSCH_VIP_X2 = 201708, // NEW SINCE R12

		VideoServer_BOSCH_NWC_0495 = 201709, // NEW SINCE R12

		VideoServer_BOSCH_EX30_IP = 201710, // NEW SINCE R12.1

		VideoServer_BOSCH_EX80_IP = 201711, // NEW SINCE R12.1

		VideoServer_BOSCH_EX36_IP = 201712, // NEW SINCE R12.1

		VideoServer_BOSCH_VIDEOJET_X1600 = 201713, // NEW SINCE R13

		VideoServer_BOSCH_VIP_10 = 201714, // NEW SINCE R13

		VideoServer_BOSCH_VIDEOJET_X1600XF = 201715, // NEW SINCE R14

		VideoServer_BOSCH_NBC_255_P = 201716, // NEW SINCE R15

		VideoServer_BOSCH_NBC_455 = 201717, // NEW SINCE R15

		VideoServer_BOSCH_VG4_AutoDome_XF = 201718, // NEW SINCE R15

		VideoServer_BOSCH_VIP_X1XF = 201719, // NEW SINCE R15

		VideoServer_BOSCH_NBC_NDC_265 = 201720, // NEW SINCE R15.1

		VideoServer_BOSCH_NBN_NDN_921 = 201721, // NEW SINCE R15.1

		VideoServer_BOSCH_VJR_811 = 201722, // NEW SINCE R15.1

		VideoServer_BOSCH_VG5_815 = 201723, // NEW SINCE R15.1

		VideoServer_BOSCH_VEZ_211 = 201724, // NEW SINCE R15.1

		VideoServer_BOSCH_VOT_320VxxxL = 201725, // NEW SINCE R15.1

		VideoServer_BOSCH_VOT_320VxxxH = 201726, // NEW SINCE R15.1

		VideoServer_BOSCH_VJR_F801 = 201727, // NEW SINCE R15.1

		VideoServer_BOSCH_NBN_832 = 201728, // NEW SINCE R15.1

		VideoServer_BOSCH_NBN_NII_NDI_NDN_NTI_40012 = 201729, // NEW SINCE R15.1

		VideoServer_BOSCH_VG5_700 = 201730, // NEW SINCE R15.1

		VideoServer_BOSCH_X20_XF = 201731, // NEW SINCE R16.0

		VideoServer_BOSCH_X40_XF = 201732, // NEW SINCE R16.0

		VideoServer_BOSCH_NDC_274 = 201733, // NEW SINCE R16.0

		VideoServer_BOSCH_NDC_284 = 201735,

		VideoServer_BOSCH_NEI_30 = 201736,

		VideoServer_BOSCH_NER_L2 = 201737,

		VideoServer_BOSCH_NBN_NDN_733 = 201738,

		VideoServer_BOSCH_VIPX16XF_E = 201739,

		VideoServer_BOSCH_Nxx50022V3_NCN90022F1 = 201741,

		VideoServer_BOSCH_NxN50051V3 = 201742,

		VideoServer_BOSCH_NxC20002F2 = 201744,

		VideoServer_BOSCH_NxC20012F2 = 201745,

		VideoServer_BOSCH_VG5_70xx = 201746,

		VideoServer_BOSCH_VG5_72xx = 201747,

		VideoServer_BOSCH_GENERIC = 201748,

		VideoServer_BOSCH_NxN_80122 = 201749,

		VideoServer_BOSCH_NxN_80052 = 201750,

		VideoServer_BOSCH_MIC_7130_XXX = 201751,

		VideoServer_BOSCH_MIC_7230_XXX = 201752,

		VideoServer_BOSCH_NIN_70122_FOA = 201753,

		VideoServer_SANTEC = 2025, // NEW SINCE R12.2

		VideoServer_SANTEC_SVE_ST1000SA = 202500, // NEW SINCE R12.2

		VideoServer_SANTEC_SVE_ST100SA = 202501, // NEW SINCE R12.2

		VideoServer_SANTEC_SVE_ST4003B = 202502, // NEW SINCE R12.2

		VideoServer_SANTEC_SVE_ST4010B = 202503, // NEW SINCE R12.2

		VideoServer_VIVOTEK = 2024, // NEW SINCE R12.2

		VideoServer_VIVOTEK_JPG = 20240, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7131_32 = 202400, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7138_39 = 202401, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7151_52 = 202402, // NEW SINCE R12.2

		VideoServer_VIVOTEK_FD7131_32 = 202403, // NEW SINCE R12.2

		VideoServer_VIVOTEK_FD7141 = 202404, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7142 = 202405, // NEW SINCE R12.2

		VideoServer_VIVOTEK_SD7151 = 202406, // NEW SINCE R12.2

		VideoServer_VIVOTEK_VS7100 = 202407, // NEW SINCE R12.2

		VideoServer_VIVOTEK_PZ7111_12_21_22 = 202408, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7135_7137 = 202409, // NEW SINCE R12.2

		VideoServer_VIVOTEK_PT7135_37 = 202410, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7161 = 202411, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7133_34 = 202412, // NEW SINCE R12.2

		VideoServer_VIVOTEK_IP7330 = 202413, // NEW SINCE R13

		VideoServer_VIVOTEK_IP8161 = 202414, // NEW SINCE R13.1

		VideoServer_VIVOTEK_IP8332 = 202416, // NEW SINCE 13.1

		VideoServer_VIVOTEK_MD7530 = 202417, // NEW SINCE 13.1

		VideoServer_VIVOTEK_MD7560 = 202418, // NEW SINCE 13.1

		VideoServer_VIVOTEK_IP8151_8151P = 202419, // NEW SINCE R15

		VideoServer_VIVOTEK_FD8133_FD8134 = 202420, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8162_IP8362_FD8162_FD8362 = 202421, // NEW SINCE R15

		VideoServer_VIVOTEK_FE8171V = 202422, // NEW SINCE R15

		VideoServer_VIVOTEK_MD8562 = 202423, // NEW SINCE R15

		VideoServer_VIVOTEK_SD8362E = 202424, // NEW SINCE R15

		VideoServer_VIVOTEK_SD8111_8121 = 202425, // NEW SINCE R15

		VideoServer_VIVOTEK_SD83xx = 202426, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8330 = 202427, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8331 = 202428, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8352 = 202429, // NEW SINCE R15

		VideoServer_VIVOTEK_PZ8111_8121 = 202430, // NEW SINCE R15

		VideoServer_VIVOTEK_VS8401 = 202431, // NEW SINCE R15

		VideoServer_VIVOTEK_VS8801 = 202432, // NEW SINCE R15

		VideoServer_VIVOTEK_FD8136 = 202433, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8172P_IP8372_FD8372 = 202434, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8335H_FD8135H_FD8335H = 202435, // NEW SINCE R15

		VideoServer_VIVOTEK_PD8136 = 202436, // NEW SINCE R15

		VideoServer_VIVOTEK_FE8172 = 202437, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8152 = 202438, // NEW SINCE R15

		VideoServer_VIVOTEK_IP8173H = 202439, // NEW SINCE R15

		VideoServer_VIVOTEK_SD8326E = 202440, // NEW SINCE R15

		VideoServer_VIVOTEK_FD8164 = 202441, // NEW SINCE R15

		VideoServer_VIVOTEK_SMART_DRIVER = 202442, // NEW SINCE 6.2.0

		VideoServer_SAMSUNG = 2018, // NEW SINCE R12.2

		VideoServer_SAMSUNG_JPEG = 20180, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SNC570 = 201805, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SND560 = 201806, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SND3080 = 201807, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SND5080 = 201808, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SNV3080 = 201809, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SNV5080 = 201810, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SNP3430 = 201811, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SNB5000 = 201812, // NEW SINCE R12.2

		VideoServer_SAMSUNG_SNB3000 = 201813, // NEW SINCE R13

		VideoServer_SAMSUNG_SNP3120 = 201814, // NEW SINCE R13

		VideoServer_SAMSUNG_SNP5190 = 201815, // NEW SINCE R13

		VideoServer_SAMSUNG_SNB2000 = 201817, // NEW SINCE R13

		VideoServer_SAMSUNG_SNV3120 = 201819, // NEW SINCE R13

		VideoServer_SAMSUNG_SNV5010 = 201820, // NEW SINCE R13

		VideoServer_SAMSUNG_SPE100 = 201821, // NEW SINCE R13

		VideoServer_SAMSUNG_SPE400 = 201822, // NEW SINCE R13

		VideoServer_SAMSUNG_SPE400B = 201823, // NEW SINCE R13

		VideoServer_SAMSUNG_SNB7000 = 201824, // NEW SINCE R13

		VideoServer_SAMSUNG_SNO5080R = 201825, // NEW SINCE R13

		VideoServer_SAMSUNG_SNZ5200 = 201827, // NEW SINCE R13

		VideoServer_SAMSUNG_SNV7080 = 201828, // NEW SINCE R13

		VideoServer_SAMSUNG_SNP3371P = 201829, // NEW SINCE R13

		VideoServer_SAMSUNG_SNB3002 = 201830, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB1001 = 201831, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNP6200 = 201833, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB5001 = 201835, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SND1011 = 201836, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB7001 = 201838, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB6003_6004_SND6083_6084 = 201840, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SPE101 = 201841, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB7002P = 201842, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SND5010P = 201843, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNV6012M = 201844, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNP5300H = 201845, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNF7010V = 201846, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB5003_SNB5004_SND5083_SND5084_SNV5084 = 201847, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNP6201H = 201848, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SND6011R_SNO6011R = 201849, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB6010 = 201850, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SND6013_SNV6013 = 201851, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNP6320_SNP6320H = 201852, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_SNB7004_SND_7084_SNV7084_SNO7084R_SND7084R_SNV7084R = 201853, // NEW SINCE 6.0.0

		VideoServer_SAMSUNG_GENERIC = 201854, // NEW SINCE 6.0.0 R15.1

		/// <summary>
		/// These codes sit in the Samsung model range 2018xx, from 201892 upward. No maker code is
		/// declared for them.
		/// </summary>
		VideoServer_DVR_SRD_1653_D = 201892, // NEW SINCE R13

		VideoServer_DVR_SRD_1670_D = 201893, // NEW SINCE R13

		VideoServer_DVR_SRD_470_D = 201894, // NEW SINCE R13

		VideoServer_DVR_SRD_476_D = 201895, // NEW SINCE R13

		VideoServer_DVR_SRD_1673_D = 201896, // NEW SINCE R14

		VideoServer_DVR_SRD_1650_D = 201897, // NEW SINCE R14

		VideoServer_DVR_SHR_7162 = 201898, // NEW SINCE R15

		VideoServer_DVR_SHR_7160 = 201899, // NEW SINCE R15

		VideoServer_SANYO = 2019, // NEW SINCE R12.2

		VideoServer_SANYO_JPEG = 20190, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_HD4000 = 201900, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_XZN600P = 201901, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_HD2100 = 201902, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_HD2300 = 201903, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_HD2500 = 201904, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_HD3100 = 201905, // NEW SINCE R12.2

		VideoServer_SANYO_VCC_HD3300 = 201906, // NEW SINCE R13

		VideoServer_SANYO_VCC_HD3500 = 201907, // NEW SINCE R13

		VideoServer_SANYO_VCC_HD4600 = 201908, // NEW SINCE R14

		VideoServer_SANYO_VCC_HD5400 = 201909, // NEW SINCE R14

		VideoServer_SANYO_VCC_HD5600 = 201910, // NEW SINCE R14

		VideoServer_SANYO_VCC_HD2100N = 201911, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD2300N = 201912, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD2500N = 201913, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD3100N = 201914, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD3300N = 201915, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD3500N = 201916, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD4600N = 201917, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD5400N = 201918, // NEW SINCE R15

		VideoServer_SANYO_VCC_HD5600N = 201919, // NEW SINCE R15

		VideoServer_SANYO_VCC_9x00P = 201920, // NEW SINCE R15

		VideoServer_SANYO_VCC_N6695P = 201921, // NEW SINCE R15

		VideoServer_SCHNEIDER_INTERCOM = 2020, // NEW SINCE R12.2

		VideoServer_SCHNEIDER_INTERCOM_JPEG = 20200, // NEW SINCE R12.2

		VideoServer_SCHNEIDER_INTERCOM_SIP_2110 = 202000, // NEW SINCE R12.2

		VideoServer_SCHNEIDER_INTERCOM_SI_Cam_2106 = 202001, // NEW SINCE R12.2

		VideoServer_COMMEND = 2021, // NEW SINCE R12.2

		VideoServer_COMMEND_JPEG = 20210, // NEW SINCE R12.2

		VideoServer_COMMEND_B_CP_CAM = 202100, // NEW SINCE 5.3.0

		VideoServer_COMMEND_WS_200_CA = 202101, // NEW SINCE 5.3.0

		VideoServer_BEHNKE = 2026, // NEW SINCE R13.1

		VideoServer_BEHNKE_BT_43x = 202600, // NEW SINCE R13.1

		VideoServer_SIEMENS = 2022, // NEW SINCE R12.2

		VideoServer_SIEMENS_CCIx1345 = 202200, // NEW SINCE R12.2

		VideoServer_SIEMENS_CxIS1425 = 202201, // NEW SINCE R12.2

		VideoServer_SIEMENS_CxMW1025 = 202202, // NEW SINCE R12.2

		VideoServer_SIEMENS_CCMx1315 = 202203, // NEW SINCE R12.2

		VideoServer_SIEMENS_CxMS2025 = 202204, // NEW SINCE R13

		VideoServer_SIEMENS_CCID_CCDA1445 = 202206, // NEW SINCE 5.3.0

		VideoServer_SIEMENS_CNE1000 = 202207,

		VideoServer_SIEMENS_SISTORE_CX = 202208, // NEW SINCE 6.1.0

		VideoServer_SIEMENS_CxMW3025 = 202209, // NEW SINCE 6.1.0

		VideoServer_SIQURA = 2032, // NEW SINCE R13

		VideoServer_SIQURA_S60E = 203200, // NEW SINCE R13

		VideoServer_SIQURA_S64E = 203201, // NEW SINCE R13

		VideoServer_SIQURA_S68E = 203202, // NEW SINCE R13

		VideoServer_SIQURA_BC62FD62 = 203203, // new since 4.3.1

		VideoServer_SIQURA_FD67FD68 = 203204, // NEW SINCE R14

		VideoServer_SIQURA_BC64FD64 = 203205, // NEW SINCE R15

		VideoServer_SIQURA_MSD620_622_HSD620_622_626 = 203206, // NEW SINCE 6.3

		VideoServer_APER = 2033, // NEW SINCE R13.1

		VideoServer_APER_Nxxx_4205 = 203300, // NEW SINCE R13.1

		VideoServer_APER_Nxxx_4105 = 203301, // NEW SINCE R13.1

		VideoServer_UDP = 2034, // NEW SINCE R13.1

		VideoServer_UDP_IPE1100 = 203400, // NEW SINCE R13.1

		VideoServer_UDP_IPE4100 = 203401, // NEW SINCE R13.1

		VideoServer_UDP_IPE55x0 = 203402, // NEW SINCE R14

		VideoServer_UDP_IPE100 = 203403, // NEW SINCE R14

		VideoServer_UDP_IPE1100M = 203404, // NEW SINCE R15

		VideoServer_UDP_IPE1202HD = 203405,

		VideoServer_UDP_IPN1202HD_IPN2102HD_IPN3102HD_IPN3502HD_IPN6602HD_IPX3302HD_IPX3702HD = 203406,

		VideoServer_UDP_NVC1000_4000 = 203407,

		VideoServer_UDP_NVC4000L = 203408, // NEW SINCE 6.0.0

		VideoServer_IQLE = 2036, // NEW SINCE R13.1

		VideoServer_IQLE_IQ8010_IQ8040_IQ8066_IQ8095 = 203600, // NEW SINCE R13.1

		VideoServer_ARH = 2037, // NEW SINCE R14

		VideoServer_ARH_ParkIT = 203700, // NEW SINCE R14

		VideoServer_ARH_FREEWAY_CAM = 203701, // NEW SINCE R19

		VideoServer_RIVA = 2038, // NEW SINCE R15

		VideoServer_RIVA_RC1100_3500_3510_6500_6700_7500 = 203800, // NEW SINCE R15

		VideoServer_RIVA_RC4100 = 203801, // NEW SINCE R15

		VideoServer_RIVA_RC5500_5510 = 203802, // NEW SINCE R15

		VideoServer_RIVA_RC100_200 = 203803, // NEW SINCE R15

		VideoServer_RIVA_RC1100M_3500M_3100M = 203804, // NEW SINCE R15

		VideoServer_RIVA_RC1202HD_3502HD_3602HD = 203805, // NEW SINCE R15

		VideoServer_RIVA_REC1000_4000 = 203806, // NEW SINCE R15.1

		VideoServer_RIVA_REC1000_4000L = 203807, // NEW SINCE 6.0

		VideoServer_LG = 2039, // NEW SINCE R15

		VideoServer_LG_LW342_LW6424 = 203900, // NEW SINCE R15

		VideoServer_LG_LW332_LW6324 = 203901, // NEW SINCE R15

		VideoServer_LG_LW352 = 203902, // NEW SINCE R15

		VideoServer_LG_LW9422 = 203903, // NEW SINCE R15

		VideoServer_LG_LW130W = 203904, // NEW SINCE R15

		VideoServer_LG_LSW900_LVW900_LVW700 = 203905, // NEW SINCE R15

		VideoServer_LG_LSW2010_LDW2010 = 203906, // NEW SINCE R15

		VideoServer_LG_LW9226_LW9228 = 203907, // NEW SINCE R15

		VideoServer_LG_LVS311_LSV301 = 203908, // NEW SINCE R15

		VideoServer_LG_LVS201 = 203909, // NEW SINCE R15

		VideoServer_IDS = 2040, // NEW SINCE R15

		VideoServer_IDS_VSE = 204000, // NEW SINCE R15

		VideoServer_IDS_VSS = 204001, // NEW SINCE R15

		VideoServer_GRUNDIG = 2041, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_K0322V_K0503B_K0523T = 204100, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_K0512W = 204101, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_H0522V_H0602B = 204102, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_H0503B = 204103, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_C0735P_C0745PT = 204104, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_K0779P_K1779P = 204105, // New since 5.3.0

		VideoServer_GRUNDIG_GEC_D2201AR = 204106,

		VideoServer_GRUNDIG_GCI_K1523V = 204107, // New since 6.0.0

		VideoServer_GRUNDIG_GCI_K1526V_K1585V_K1586V_K1526T_K0589T_K0589T = 204108, // New since 6.0.0

        VideoServer_GRUNDIG_GCI_K1523V_K1526V = 204111, //new since 6.3.0

        VideoServer_GRUNDIG_GCI_K1603B_K1607B = 204112, // new since v6.3.0

		VideoServer_GRUNDIG_GCI_C0735P_C0745PT_DynaColor = 204150, // New since 5.3.0

		VideoServer_GRUNDIG_GCI_K0779P_K1779P_DynaColor = 204151, // New since 5.3.0

		VideoServer_GRUNDIG_SMART_HIKVISION_OEM = 204190, // NEW SINCE 6.2.0

		VideoServer_CANON = 2042, // NEW SINCE R12.2

		VideoServer_CANON_VB_M40 = 204200, // NEW SINCE R12.2

		VideoServer_CANON_VB_M600_700 = 204201, // NEW SINCE R12.2

		VideoServer_CANON_VM_S30D = 204202, // NEW SINCE R12.2

		VideoServer_CANON_GENERIC = 204203, // NEW SINCE R12.2.2

		VideoServer_LTV = 2043, // NEW SINCE R14

		VideoServer_LTV_ICDM1_423_623LH_723_823H = 204300, // NEW SINCE R14

		VideoServer_LTV_ICDM2_423_623LH_723_823H = 204301, // NEW SINCE R14

		VideoServer_UTC = 2044, // NEW SINCE R14

		VideoServer_UTC_TVC_N220_1_P = 204400, // NEW SINCE R14

		VideoServer_UTC_TVC_N240_1P = 204401, // NEW SINCE R14

		VideoServer_UTC_TVC_M1220_1_P = 204402, // NEW SINCE R14

		VideoServer_UTC_TVC_M2220_1_P = 204403, // NEW SINCE R14

		VideoServer_UTC_TVC_M3220_1_P = 204404, // NEW SINCE R14

		VideoServer_UTC_TVC_M5220_1_P = 204405, // NEW SINCE R14

		VideoServer_UTC_TVD_N210V_2_P = 204406, // NEW SINCE R14

		VideoServer_UTC_TVD_N245V_2_P = 204407, // NEW SINCE R14

		VideoServer_UTC_TVD_M1210V_M1225V_2_P = 204408, // NEW SINCE R14

		VideoServer_UTC_TVD_M2210V_M2225V_2_P = 204409, // NEW SINCE R14

		VideoServer_UTC_TVD_M3210V_M3225V_2_P = 204410, // NEW SINCE R14

		VideoServer_UTC_TVD_M5225V_4_P = 204411, // NEW SINCE R14

		VideoServer_UTC_TVD_N210W_4_P = 204412, // NEW SINCE R14

		VideoServer_UTC_TVD_M2210W_4_P = 204413, // NEW SINCE R14

		VideoServer_UTC_UVP_N120P_36X_P = 204414, // NEW SINCE R14

		VideoServer_UTC_TVC_M1245E_2M_P = 204415, // NEW SINCE R14

		VideoServer_UTC_TVC_N225E_2M_P = 204416, // NEW SINCE R14

		VideoServer_UTC_TVE_1600 = 204419, // NEW SINCE 5.3.0

		VideoServer_UTC_TVE_400 = 204420, // NEW SINCE 5.3.0

		VideoServer_UTC_TVE_800 = 204421, // NEW SINCE 5.3.0

		VideoServer_UTC_UVP_M1120P_18X_P = 204422, // NEW SINCE R14

		VideoServer_UTC_TVB1101_TVD1101_TVW1101 = 204423, // NEW SINCE R14

		VideoServer_UTC_TVD1103 = 204424, // NEW SINCE R14

		VideoServer_UTC_TVP1101_1102_1103 = 204425, // NEW SINCE R14

		VideoServer_UTC_TVP1104_1105_1106 = 204426, // NEW SINCE R14

		VideoServer_UTC_TVB1102_TVD1102_TVW1102 = 204427, // NEW SINCE R14

		VideoServer_UTC_TVD1104 = 204428, // NEW SINCE R14

		VideoServer_UTC_GENERIC = 204429, // NEW SINCE R15.1

		VideoServer_AMERICANDYNAMICS = 2045, // NEW SINCE R14

		VideoServer_AMERICANDYNAMICS_ILLUSTRA_210 = 204500, // NEW SINCE R14

		VideoServer_AMERICANDYNAMICS_ILLUSTRA_400 = 204501, // NEW SINCE R14

		VideoServer_AMERICANDYNAMICS_ILLUSTRA_600 = 204502, // NEW SINCE R14

		VideoServer_AMERICANDYNAMICS_ILLUSTRA_610 = 204503, // NEW SINCE R14

		VideoServer_AMERICANDYNAMICS_ILLUSTRA_610LT = 204504, // NEW SINCE R14

		VideoServer_ETROVISION = 2046, // NEW SINCE R14

		VideoServer_ETROVISION_EV8180A_8581AC_8580AC_8781AC_8782A_8582AD = 204600, // NEW SINCE R14

		VideoServer_ETROVISION_EV8180U_8581UC_8580UC_8781UC_8581UB = 204601, // NEW SINCE R14

		VideoServer_ETROVISION_EV8180Q_8581QBD_8580QCD_8781QCD_8782QBD = 204602, // NEW SINCE R14

		VideoServer_ETROVISION_EV8180F = 204603, // NEW SINCE R14

		VideoServer_ETROVISION_EV8280UMD = 204604, // NEW SINCE 5.3.0

		VideoServer_ETROVISION_EV3151_3150A = 204605,

		/// <summary>
		/// This OEM maker code (2047) is separate from VideoServer_CONVISION (2011). Its models are
		/// in 2047xx.
		/// </summary>
		VideoServer_CONVISION_OEM_ETROVISION = 2047, // NEW SINCE R14

		VideoServer_CONVISION_CC_8111_8213_8313_8413 = 204700, // NEW SINCE R14

		VideoServer_CONVISION_CC_8131_8233_8333_8433 = 204701, // NEW SINCE R14

		VideoServer_CONVISION_CC_8151_8253_8453 = 204702, // NEW SINCE R14

		VideoServer_CONVISION_CC_8171 = 204703, // NEW SINCE R14

		VideoServer_CONVISION_CC_8644_5 = 204704, // NEW SINCE R14

		VideoServer_CONVISION_CC_8012 = 204705, // NEW SINCE R14

		VideoServer_PCS_OEM_ETROVISION = 2048, // NEW SINCE R14.1

		VideoServer_PCS_CC_8111_8213_8313_8413 = 204800, // NEW SINCE R14.1

		VideoServer_PCS_CC_8131_8233_8333_8433 = 204801, // NEW SINCE R14.1

		VideoServer_PCS_CC_8151_8253_8453 = 204802, // NEW SINCE R14.1

		VideoServer_PCS_CC_8171 = 204803, // NEW SINCE R14.1

		VideoServer_PCS_CC_8644_5 = 204804, // NEW SINCE R14.1

		VideoServer_PCS_CC_8012 = 204805, // NEW SINCE R14.1

		VideoServer_NORBAIN = 2049, // NEW SINCE R13.1

		VideoServer_NORBAIN_VK2_2MPBXCM_2MPBXDN_2MPVRD = 204900, // NEW SINCE R13.1

		VideoServer_NORBAIN_VK2_540BX_540VRD = 204901, // NEW SINCE R13.1

		VideoServer_NORBAIN_VK2_600PTZ = 204902, // NEW SINCE R13.1

		VideoServer_NORBAIN_VK2_ENCODER = 204903, // new since 4.3.0

		VideoServer_NORBAIN_VK2_VGABX_VGAVFD = 204904, // NEW SINCE R14

		VideoServer_NORBAIN_VK2_1080VRD = 204905, // NEW SINCE R14

		VideoServer_DLINK = 2050, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS2130 = 205000, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS2210_2230 = 205001, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS2310L_2332L = 205002, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS3010 = 205003, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS3112_3710B1 = 205004, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS3716 = 205005, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6010L = 205006, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6112_6113 = 205007, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6210_7413 = 205008, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6314_7513 = 205009, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6511 = 205010, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6513 = 205011, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6616_6815B1_6817B1_6818B1 = 205012, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS6915 = 205013, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS7010L = 205014, // NEW SINCE 5.3.0

		VideoServer_DLINK_DCS7110 = 205015, // NEW SINCE 5.3.0

		
		VideoServer_HONEYWELL = 2051, // NEW SINCE 5.3.0

		VideoServer_HONEYWELL_SMART_DRIVER = 205100, // NEW SINCE 5.3.0
        
		VideoServer_SENTRY360 = 2053, // NEW SINCE R13.1

		VideoServer_SENTRY360_FS_IP3000_M = 205300, // NEW SINCE R13.1

		VideoServer_SENTRY360_FS_IP4180 = 205301, // NEW SINCE R13.1

		VideoServer_AVIGILON = 2054, // new since 4.3.1

		VideoServer_AVIGILON_ENC_4P_H264 = 205400, // new since 4.3.1

		VideoServer_FLIR = 2055, // NEW SINCE R13.1

		VideoServer_FLIR_TRAFIBOTHD = 205500, // NEW SINCE R13.1

		VideoServer_FLIR_PT_SERIES = 205501, // NEW SINCE R22.05

		VideoServer_DAHUA = 2056,

		VideoServer_DAHUA_DH_IPC_HDBW5300_5302 = 205600,

		VideoServer_DAHUA_DH_IPC_HF8301E = 205601,

		VideoServer_DAHUA_DH_SD6AW230_HNI = 205602,

		VideoServer_DAHUA_DH_SMART_DRIVER = 205603, // SINCE 6.1.0

		VideoServer_ABUS = 2057, // NEW SINCE R15

		VideoServer_ABUS_TVIP91x00 = 205700, // NEW SINCE R15

		VideoServer_ABUS_TVIP92x00 = 205701, // NEW SINCE R15

		VideoServer_STRETCH = 2058, // NEW SINCE R15

		VideoServer_STRETCH_GENERIC = 205800, // NEW SINCE R15.1

		VideoServer_NORTHERN = 2059, // new since 4.3.0

		VideoServer_NORTHERN_GENERIC = 205900, // new since 4.3.0

		VideoServer_WBOX = 2060, // new since 4.3.0

		VideoServer_WBOX_GENERIC = 206000, // new since 4.3.0

		VideoServer_ALLNET = 2061, // new since 4.3.0

		VideoServer_ALLNET_GENERIC_ALLCAM23xx = 206100, // new since 4.3.0

		VideoServer_VIDERA = 2062, // new since 4.3.0

		VideoServer_VIDERA_L803IP = 206200, // new since 4.3.0

		VideoServer_TKH = 2063, // NEW SINCE 5.1.0

		VideoServer_TKH_SMART_HIKVISION_OEM = 206300, // NEW SINCE R18

		VideoServer_HANWHA = 2064, // NEW SINCE 5.3.0

		VideoServer_HANWHA_SMART = 206400, // NEW SINCE 5.3.0

		VideoServer_UNIVIEW = 2065, // NEW SINCE 5.3.0

		VideoServer_UNIVIEW_SMART = 206500, // NEW SINCE 5.3.0

		VideoServer_ECLIPSE = 2066, // NEW SINCE 6.0.0

		VideoServer_ECLIPSE_SMART = 206600, // NEW SINCE 6.0.0

		VideoServer_VANDERBILT = 2067, // NEW SINCE 6.1.0

		VideoServer_VANDERBILT_SMART = 206700, // NEW SINCE 6.1.0

		VideoServer_LANRATRA = 2068, // NEW SINCE 6.3.0

		VideoServer_LANRATRA_NVE3016 = 206800,  // NEW SINCE 6.3.0

		VideoServer_LANRATRA_NVE1008 = 206801,  // NEW SINCE 6.3.0

		VideoServer_LANRATRA_VIDEOFILE = 206802,  // NEW SINCE 6.3.0

		/// <summary>
		/// Digigram 2094 up to archive 2099 sit at the top of the 20xx maker range. Generic and
		/// ONVIF are 2096 and 2097, so new named makers take codes below these.
		/// </summary>
		VideoServer_Digigram = 2094, // NEW SINCE R13.1

		VideoServer_Digigram_IQOYA = 209401, // NEW SINCE R13.1

		VideoServer_Mobile = 2095, // NEW SINCE R17.1

		VideoServer_MobileCam = 209500, // NEW SINCE R17.1
		
		VideoServer_ONVIF = 2096, 

		VideoServer_ONVIF_VS = 209600,

		VideoServer_ONVIF_V6 = 209601,

		VideoServer_Generic = 2097, // NEW SINCE R12

		VideoServer_Generic_VS = 209700, // NEW SINCE R12

		VideoServer_Generic_RTP = 209701, // NEW SINCE 5.1.0
        
		/// <summary>
		/// This code and the emulator use indexes 60 and 70 under the ONVIF/Generic maker codes,
		/// leaving gaps after the low indexes.
		/// </summary>
		VideoServer_Generic_NVR_DEVICE = 209760, // NEW SINCE 6.3.0

		VideoServer_JPEG_Camera_Emulator = 209770, // NEW SINCE 6.3.0

		/// <summary>
		/// The archive chain is the maker 2099, times 10 for 20990, and times 10 again for 209900.
		/// This is the same three-step pattern as BARCO_GIS.
		/// </summary>
		VideoServer_ARCHIVE_Manufacturer = 2099, // NEW SINCE R15

		VideoServer_ARCHIVE_Manufacturer_Model = 20990, // NEW SINCE R15

		VideoServer_ARCHIVE = 209900, // NEW SINCE R15

		/// <summary>
		/// VideoSource mirrors VideoServer one family up. The family is 210, makers are 21xx, and
		/// models are 21xx times 100. The maker digits usually match the VideoServer maker, for
		/// example AXIS 2000 and 2100, or MOBOTIX 2002 and 2102.
		/// </summary>
		VideoSource = 210, // NEW SINCE R12.2

		VideoSource_AXIS = 2100, // NEW SINCE R12.2

		/// <summary>
		/// This is the source-side AXIS overflow maker (2123). Its models take 212300 and up once
		/// 210000 to 210099 is full.
		/// </summary>
		VideoSource_AXIS_OVERFLOW = 2123, // NEW SINCE R12.2

		VideoSource_AXIS_2100 = 210000, // NEW SINCE R12.2

		VideoSource_AXIS_2110 = 210001, // NEW SINCE R12.2

		VideoSource_AXIS_2120 = 210002, // NEW SINCE R12.2

		VideoSource_AXIS_2130 = 210003, // NEW SINCE R12.2

		VideoSource_AXIS_2130R = 210004, // NEW SINCE R12.2

		VideoSource_AXIS_2420 = 210008, // NEW SINCE R12.2

		VideoSource_AXIS_205 = 210009, // NEW SINCE R12.2

		VideoSource_AXIS_210 = 210012, // NEW SINCE R12.2

		VideoSource_AXIS_200_PLUS = 210013, // NEW SINCE R12.2

		VideoSource_AXIS_206M = 210014, // NEW SINCE R12.2

		VideoSource_AXIS_206W = 210015, // NEW SINCE R12.2

		VideoSource_AXIS_211 = 210016, // NEW SINCE R12.2

		VideoSource_AXIS_206 = 210017, // NEW SINCE R12.2

		VideoSource_AXIS_213 = 210018, // NEW SINCE R12.2

		VideoSource_AXIS_231 = 210019, // NEW SINCE R12.2

		VideoSource_AXIS_232 = 210020, // NEW SINCE R12.2

		VideoSource_AXIS_221 = 210021, // NEW SINCE R12.2

		VideoSource_AXIS_207 = 210022, // NEW SINCE R12.2

		VideoSource_AXIS_225FD = 210023, // NEW SINCE R12.2

		VideoSource_AXIS_214 = 210024, // NEW SINCE R12.2

		VideoSource_AXIS_216FD = 210025, // NEW SINCE R12.2

		VideoSource_AXIS_212 = 210026, // NEW SINCE R12.2

		VideoSource_AXIS_223 = 210027, // NEW SINCE R12.2

		VideoSource_AXIS_209 = 210028, // NEW SINCE R12.2

		VideoSource_AXIS_211M = 210029, // NEW SINCE R12.2

		VideoSource_AXIS_216M = 210030, // NEW SINCE R12.2

		VideoSource_AXIS_215 = 210031, // NEW SINCE R12.2

		VideoSource_AXIS_233 = 210032, // NEW SINCE R12.2

		VideoSource_AXIS_207M = 210033, // NEW SINCE R12.2

		VideoSource_AXIS_209M = 210034, // NEW SINCE R12.2

		VideoSource_AXIS_207W = 210035, // NEW SINCE R12.2

		VideoSource_AXIS_210A = 210036, // NEW SINCE R12.2

		VideoSource_AXIS_211A = 210037, // NEW SINCE R12.2

		VideoSource_AXIS_211W = 210038, // NEW SINCE R12.2

		VideoSource_AXIS_P3301 = 210039, // NEW SINCE R12.2

		VideoSource_AXIS_Q1755 = 210040, // NEW SINCE R12.2

		VideoSource_AXIS_M1011 = 210041, // NEW SINCE R12.2

		VideoSource_AXIS_M1031 = 210042, // NEW SINCE R12.2

		VideoSource_AXIS_M3011 = 210043, // NEW SINCE R12.2

		VideoSource_AXIS_P1311 = 210044, // NEW SINCE R14

		VideoSource_AXIS_Q6032 = 210045, // NEW SINCE R14

		VideoSource_AXIS_P3343 = 210046, // NEW SINCE R14

		VideoSource_AXIS_P3344 = 210047, // NEW SINCE R14

		VideoSource_AXIS_M3014 = 210048, // NEW SINCE R14

		VideoSource_AXIS_P1343 = 210049, // NEW SINCE R14

		VideoSource_AXIS_P1344 = 210050, // NEW SINCE R14

		VideoSource_AXIS_P5534 = 210051, // NEW SINCE R14

		VideoSource_AXIS_P1346 = 210052, // NEW SINCE R14

		VideoSource_AXIS_Q1910 = 210053, // NEW SINCE R14

		VideoSource_AXIS_M3203 = 210054, // NEW SINCE R15

		VideoSource_AXIS_M3204 = 210055, // NEW SINCE R15

		VideoSource_AXIS_M3113 = 210056, // NEW SINCE R15

		VideoSource_AXIS_M3114 = 210057, // NEW SINCE R15

		VideoSource_AXIS_M1103 = 210058, // NEW SINCE R15

		VideoSource_AXIS_M1104 = 210059, // NEW SINCE R15

		VideoSource_AXIS_M1113 = 210060, // NEW SINCE R15

		VideoSource_AXIS_M1114 = 210061, // NEW SINCE R15

		VideoSource_AXIS_M1054 = 210062, // NEW SINCE R15

		VideoSource_AXIS_Q6034 = 210063, // NEW SINCE R15

		VideoSource_AXIS_P3304 = 210064, // NEW SINCE R15

		VideoSource_AXIS_P1347 = 210065, // NEW SINCE R15

		VideoSource_AXIS_P5532 = 210066, // NEW SINCE R15

		VideoSource_AXIS_Q1921 = 210067, // NEW SINCE R15

		VideoSource_AXIS_P3346 = 210068, // NEW SINCE R15

		VideoSource_AXIS_P8221 = 210069, // NEW SINCE R15

		VideoSource_AXIS_P5512 = 210070, // NEW SINCE R15

		VideoSource_AXIS_P5512E = 210071, // NEW SINCE R15

		VideoSource_AXIS_P5522 = 210072, // NEW SINCE R16

		VideoSource_AXIS_P5522E = 210073, // NEW SINCE R16

		VideoSource_AXIS_Q6035 = 210074, // NEW SINCE R16

		VideoSource_AXIS_Q6035E = 210075, // NEW SINCE R16

		VideoSource_AXIS_P5532E = 210076, // NEW SINCE R16

		VideoSource_AXIS_P5534E = 210077, // NEW SINCE R16

		VideoSource_AXIS_Q6032E = 210078, // NEW SINCE R16

		VideoSource_AXIS_Q6034E = 210079, // NEW SINCE R16

		VideoSource_AXIS_M5013 = 210080, // NEW SINCE R16

		VideoSource_AXIS_M5014 = 210081, // NEW SINCE R16

		VideoSource_AXIS_P3367 = 210082, // NEW SINCE R16

		VideoSource_AXIS_P5544 = 210083, // NEW SINCE R16

		VideoSource_AXIS_Q1602 = 210084, // NEW SINCE R12.2

		VideoSource_AXIS_M1143 = 210085, // Added for SDK v4.30

		VideoSource_AXIS_M1144 = 210086, // Added for SDK v4.30

		VideoSource_AXIS_P1357 = 210087, // Added for SDK v4.30

		VideoSource_AXIS_M1044W = 210088, // Added for SDK v4.30

		VideoSource_AXIS_Q1922E = 210090, // Added for SDK v5.5.0

		VideoSource_AXIS_P8513 = 210091, // Added for SDK v5.4.0

		VideoSource_AXIS_P8514 = 210092, // Added for SDK v5.4.0

		VideoSource_AXIS_Q1604E = 210093, // Added for SDK v5.5.0

		VideoSource_AXIS_P3363 = 210094, // Added for SDK v5.6.0

		VideoSource_AXIS_P3364 = 210095, // Added for SDK v5.6.0

		VideoSource_AXIS_P3353 = 210096, // Added for SDK v5.6.0

		VideoSource_AXIS_P3354 = 210097, // Added for SDK v5.6.0

		VideoSource_AXIS_M1013 = 210098, // Added for SDK v5.6.0

		VideoSource_AXIS_M1014 = 210099, // Added for SDK v5.6.0

		/// <summary>
		/// This is the first source AXIS model in the overflow range: 2123 times 100 = 212300.
		/// </summary>
		VideoSource_AXIS_P3384 = 212300, // Added for SDK v5.6.0

		VideoSource_AXIS_M3004 = 212301, // Added for SDK v5.6.0

		VideoSource_AXIS_M3005 = 212302, // Added for SDK v5.6.0

		VideoSource_AXIS_MXXXX = 212303, // Added for SDK v5.6.0

		VideoSource_AXIS_M1033W = 212304, // Added for SDK v5.6.0

		VideoSource_AXIS_M3007 = 212305, // Added for SDK v5.6.0

		VideoSource_AXIS_M3006 = 212306, // Added for SDK v5.6.0

		VideoSource_AXIS_P1204 = 212307, // Added for SDK v5.6.0

		VideoSource_AXIS_Q6034C = 212308, // Added for SDK v5.6.0

		VideoSource_AXIS_P1354 = 212309, // Added for SDK v5.6.0

		VideoSource_AXIS_Q6032C = 212310, // Added for SDK v5.6.0

		VideoSource_AXIS_Q6035C = 212311, // Added for SDK v5.6.0

		VideoSource_AXIS_P1353 = 212312, // Added for SDK v5.6.0

		VideoSource_AXIS_GENERIC = 212313, // Added for SDK v5.6.0

		VideoSource_AXIS_M1004W = 212314, // Added for 6.3.0

		VideoSource_AXIS_M3024 = 212315, // Added for 6.3.0

		VideoSource_AXIS_M3025 = 212316, // Added for 6.3.0

		VideoSource_AXIS_M3026VE = 212317, // Added for 6.3.0

		VideoSource_AXIS_P1355E = 212318, // Added for 6.3.0

		VideoSource_AXIS_P1564LE = 212319, // Added for 6.3.0

		VideoSource_AXIS_P3356 = 212320, // Added for 6.3.0

		VideoSource_AXIS_P5414E = 212321, // Added for 6.3.0

		VideoSource_AXIS_Q1614E = 212322, // Added for 6.3.0

		VideoSource_AXIS_Q1765LE = 212323, // Added for 6.3.0

		VideoSource_AXIS_Q6045E = 212324, // Added for 6.3.0

		VideoSource_AXIS_Q1931E = 212325, // Added for 6.3.0

		VideoSource_AXIS_Q6045 = 212326, // Added for 6.3.0

		VideoSource_AXIS_Q1615E = 212327, // Added for 6.3.0

		VideoSource_AXIS_P3215VE = 212328, // Added for 6.3.0

		VideoSource_AXIS_P5415 = 212333, // Added for 6.3.0

		VideoSource_AXIS_P3365 = 212334, // Added for 6.3.0

		VideoSource_AXIS_M1025 = 212335, // Added for 6.3.0

		VideoSource_AXIS_P3904 = 212336, // Added for 6.3.0

		VideoSource_AXIS_P3905 = 212337, // Added for 6.3.0

		VideoSource_AXIS_P3915 = 212338, // Added for 6.4.0

		/// <summary>
		/// Unlike the VideoServer side, this name has its own value here and is not an alias of
		/// P3915 (212338).
		/// </summary>
		VideoSource_AXIS_Q1932E = 212339, // Replaced by P3915

		VideoSource_AXIS_Q1756 = 212340, // Added for 6.4.0

		VideoSource_AXIS_M3027 = 212341, // Added for 6.4.0

		VideoSource_AXIS_M1145 = 212342, 

		VideoSource_AXIS_P1405E_LE = 212343,

		VideoSource_AXIS_P1425E_LE = 212344,

		VideoSource_AXIS_P1427E_LE = 212345,

		VideoSource_AXIS_P1428E = 212346,

		VideoSource_AXIS_Q1625 = 212347,

		VideoSource_AXIS_Q1941E = 212348,

		VideoSource_AXIS_Q8765E = 212349,

		VideoSource_AXIS_M3037 = 212350,

		VideoSource_AXIS_Q8731 = 212351,

		VideoSource_AXIS_M3047 = 212352,

		VideoSource_MOBOTIX = 2102, // NEW SINCE R12.2

		VideoSource_MOBOTIX_BASIC = 210200, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M1M = 210201, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M1D = 210202, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M10M = 210203, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M10D = 210204, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M22_SEC = 210205, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M22_IT = 210206, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M12_SEC = 210207, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M12_IT = 210208, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M22_3MP = 210209, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M12_3MP = 210210, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q22_SEC = 210211, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q24_SEC = 210212, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q22_BASIC = 210213, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q24_BASIC = 210214, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q22_PTZ = 210215, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q24_PTZ = 210216, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D24_SEC = 210217, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D24_IT = 210218, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M24M_SEC = 210219, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M24M_IT = 210220, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D24_SEC_PTZ = 210221, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D24_IT_PTZ = 210222, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M24M_SEC_PTZ = 210223, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M24M_IT_PTZ = 210224, // NEW SINCE R12.2

		VideoSource_MOBOTIX_T24_SEC_D11 = 210225, // NEW SINCE R12.2

		VideoSource_MOBOTIX_T24_SEC_D11_PTZ = 210226, // NEW SINCE R12.2

		VideoSource_MOBOTIX_T24_SEC_N11 = 210227, // NEW SINCE R12.2

		VideoSource_MOBOTIX_T24_SEC_N11_PTZ = 210228, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D14_SEC = 210229, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D14_IT = 210230, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D14_SEC_PTZ = 210231, // NEW SINCE R12.2

		VideoSource_MOBOTIX_D14_IT_PTZ = 210232, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M15 = 210233, // NEW SINCE R12.2

		VideoSource_MOBOTIX_M25 = 210234, // NEW SINCE R12.2

		VideoSource_MOBOTIX_Q25 = 210235, // NEW SINCE R12.2

		VideoSource_JVC = 2103, // NEW SINCE R12.2

		VideoSource_JVC_VN_C1U = 210300, // NEW SINCE R12.2

		VideoSource_JVC_VN_V25U = 210305, // NEW SINCE R12.2

		VideoSource_JVC_VN_V26U = 210306, // NEW SINCE R12.2

		VideoSource_JVC_VN_V686U = 210307, // NEW SINCE R12.2

		VideoSource_JVC_VN_C655UB = 210308, // NEW SINCE R12.2

		VideoSource_JVC_VN_X35U = 210309, // NEW SINCE R12.2

		VideoSource_JVC_VN_V225U = 210310, // NEW SINCE R12.2

		VideoSource_JVC_VN_X235U = 210311, // NEW SINCE R12.2

		VideoSource_JVC_VN_H37U_H137U_H237U = 210312, // NEW SINCE R12.2

		VideoSource_JVC_VN_H57U_H157WPU_H257VPU = 210313, // NEW SINCE R12.2

		VideoSource_JVC_VN_T16U_T216U_T216VPU = 210314, // NEW SINCE R12.2

		VideoSource_JVC_VN_H657U_H657WPU = 210315, // NEW SINCE R12.2

		VideoSource_WEBGATE = 2104, // NEW SINCE R12.2

		VideoSource_WEBEYE_E10 = 210400, // NEW SINCE R12.2

		VideoSource_WEBEYE_E104 = 210401, // NEW SINCE R12.2

		VideoSource_WEBEYE_SPD160 = 210402, // NEW SINCE R12.2

		VideoSource_SONY = 2105, // NEW SINCE R12.2

		VideoSource_SONY_EVI_D31 = 210500, // NEW SINCE R12.2

		VideoSource_SONY_EVI_D100 = 210501, // NEW SINCE R12.2

		VideoSource_SONY_CS3 = 210502, // NEW SINCE R12.2

		VideoSource_SONY_RZ30P = 210503, // NEW SINCE R12.2

		VideoSource_SONY_Z20P = 210504, // NEW SINCE R12.2

		VideoSource_SONY_RZ25P = 210505, // NEW SINCE R12.2

		VideoSource_SONY_DF40P = 210506, // NEW SINCE R12.2

		VideoSource_SONY_DF70P = 210507, // NEW SINCE R12.2

		VideoSource_SONY_EVI_D70 = 210508, // NEW SINCE R12.2

		VideoSource_SONY_P1 = 210509, // NEW SINCE R12.2

		VideoSource_SONY_P5 = 210510, // NEW SINCE R12.2

		VideoSource_SONY_RX550P = 210513, // NEW SINCE R12.2

		VideoSource_SONY_RZ50P = 210514, // NEW SINCE R12.2

		VideoSource_SONY_CS50P = 210515, // NEW SINCE R12.2

		VideoSource_SONY_DF50P = 210516, // NEW SINCE R12.2

		VideoSource_SONY_DF80P = 210517, // NEW SINCE R12.2

		VideoSource_SONY_CS10P = 210518, // NEW SINCE R12.2

		VideoSource_SONY_CS11P = 210519, // NEW SINCE R12.2

		VideoSource_SONY_CM120 = 210520, // NEW SINCE R12.2

		VideoSource_SONY_DM110 = 210521, // NEW SINCE R12.2

		VideoSource_SONY_DM160 = 210522, // NEW SINCE R12.2

		VideoSource_SONY_CS20 = 210523, // NEW SINCE R12.2

		VideoSource_SONY_DS10 = 210524, // NEW SINCE R12.2

		VideoSource_SONY_DS60 = 210525, // NEW SINCE R12.2

		VideoSource_SONY_SNC_xH120 = 210526, // NEW SINCE R12.2

		VideoSource_SONY_SNC_xH160 = 210527, // NEW SINCE R12.2

		VideoSource_SONY_SNC_CH210 = 210528, // NEW SINCE R12.2

		VideoSource_SONY_SNC_xH240 = 210529, // NEW SINCE R12.2

		VideoSource_SONY_SNC_RH124_164 = 210530, // NEW SINCE R12.2

		VideoSource_SONY_SNC_RS4xP_8xP = 210531, // NEW SINCE R12.2

		VideoSource_SONY_SNC_xH140 = 210532, // NEW SINCE R14

		VideoSource_SONY_SNC_xH180 = 210533, // NEW SINCE R14

		VideoSource_SONY_SNC_xH280 = 210534, // NEW SINCE R14

		VideoSource_SONY_SNC_xH220 = 210535, // NEW SINCE R14

		VideoSource_SONY_SNC_CH110 = 210536, // NEW SINCE R14

		VideoSource_SONY_SNC_xH260 = 210537, // NEW SINCE R14

		VideoSource_SONY_SNC_EP_ER520 = 210538, // NEW SINCE R15

		VideoSource_SONY_SNC_EP_ER521 = 210539, // NEW SINCE R15

		VideoSource_SONY_SNC_EP_ER550 = 210540, // NEW SINCE R15

		VideoSource_SONY_SNC_EP_ER580 = 210541, // NEW SINCE R15

		VideoSource_SONY_SNC_EB520_EM520_EM521 = 210542, // NEW SINCE R15

		VideoSource_SONY_SNC_VB600_VM600_VM601 = 210543, // NEW SINCE R15

		VideoSource_SONY_SNC_VB630_VM630_VM631 = 210544, // NEW SINCE R15

		VideoSource_SONY_SNC_VB600B_VM600B_VM601B = 210545, // NEW SINCE R15

		VideoSource_SONY_SNC_EB600B_EM600_EM601_EM602R = 210546, // NEW SINCE R15

		VideoSource_SONY_SNC_EB630B_EM630_EM631_EM632R = 210547, // NEW SINCE R15

		VideoSource_SONY_SNC_HM662 = 210548, // NEW SINCE R15

		VideoSource_SONY_SNC_CX600W = 210549, // NEW SINCE R15

		VideoSource_SONY_SNC_WR630_632 = 210550, // NEW SINCE R15

		VideoSource_SONY_XM632_636_637 = 210551, // NEW SINCE R15

		VideoSource_SONY_SNC_WR600_WR602 = 210552, // NEW SINCE R15

		VideoSource_SONY_GENERIC = 210553, // NEW SINCE R15.1

		VideoSource_SONY_SNC_XM631 = 210554, // NEW SINCE R15

		VideoSource_SONY_SMART_GENERATION_X = 210555, // NEW SINCE 6.3

		VideoSource_PANASONIC = 2106, // NEW SINCE R12.2

		VideoSource_PANASONIC_CS850 = 210600, // NEW SINCE R12.2

		VideoSource_PANASONIC_NP472 = 210601, // NEW SINCE R14

		VideoSource_PANASONIC_NM100 = 210602, // NEW SINCE R14

		VideoSource_PANASONIC_NS320 = 210603, // NEW SINCE R14

		VideoSource_PANASONIC_NW470 = 210604, // NEW SINCE R14

		VideoSource_PANASONIC_NW474 = 210608, // NEW SINCE R15

		VideoSource_PANASONIC_NP240 = 210609, // NEW SINCE R15

		VideoSource_PANASONIC_NP1000 = 210610, // NEW SINCE R15

		VideoSource_PANASONIC_BLC1_BLC20 = 210611, // NEW SINCE R15

		VideoSource_PANASONIC_BLC10_BLC30 = 210612, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM381_BBHCE481_T = 210613, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM331_BBHCM311 = 210614, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM381_BBHCE481_C = 210615, // NEW SINCE R15

		VideoSource_PANASONIC_NS202 = 210616, // NEW SINCE R15

		VideoSource_PANASONIC_NF284 = 210617, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM581 = 210618, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM515 = 210619, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM511_BBHCM531 = 210620, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM403 = 210621, // NEW SINCE R15

		VideoSource_PANASONIC_BLC111_BLC131 = 210622, // NEW SINCE R15

		VideoSource_PANASONIC_NS950 = 210623, // NEW SINCE R15

		VideoSource_PANASONIC_NF302 = 210624, // NEW SINCE R15

		VideoSource_PANASONIC_NP304 = 210625, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM527 = 210626, // NEW SINCE R15

		VideoSource_PANASONIC_NW502 = 210627, // NEW SINCE R15

		VideoSource_PANASONIC_NP502 = 210628, // NEW SINCE R15

		VideoSource_PANASONIC_BBHCM701 = 210629, // NEW SINCE R15

		VideoSource_PANASONIC_SP302_SF332 = 210630, // NEW SINCE R15

		VideoSource_PANASONIC_SP30x_SF33x = 210631, // NEW SINCE R15

		VideoSource_PANASONIC_SP102 = 210632, // NEW SINCE R15

		VideoSource_PANASONIC_SP105 = 210633, // NEW SINCE R15

		VideoSource_PANASONIC_SC385 = 210634, // NEW SINCE R15

		VideoSource_PANASONIC_BLC121 = 210635, // NEW SINCE R15

		VideoSource_PANASONIC_BLC140_BLC160 = 210636, // NEW SINCE R15

		VideoSource_PANASONIC_BLC230 = 210637, // NEW SINCE R15

		VideoSource_PANASONIC_BLC101 = 210638, // NEW SINCE R15

		VideoSource_PANASONIC_BLC210 = 210639, // NEW SINCE R15

		VideoSource_PANASONIC_SP508 = 210640, // NEW SINCE R15

		VideoSource_PANASONIC_SP509 = 210641, // NEW SINCE R15

		VideoSource_PANASONIC_SW152 = 210642, // NEW SINCE R15

		VideoSource_PANASONIC_SW172_ST162 = 210643, // NEW SINCE R15

		VideoSource_PANASONIC_SW175_ST165_SW174W = 210644, // NEW SINCE R15

		VideoSource_PANASONIC_SF438_SF448_SW458M = 210645, // NEW SINCE R15

		VideoSource_PANASONIC_SW598_SC588 = 210646, // NEW SINCE R15

		VideoSource_PANASONIC_SW158_SF138 = 210647, // NEW SINCE R15

		VideoSource_PANASONIC_SFN611L_SFR611L_SFV611L = 210648, // NEW SINCE R15

		VideoSource_PANASONIC_SFN631L_SFR631L_SFV631L = 210649, // NEW SINCE R15

		VideoSource_PANASONIC_BL_VT164 = 210650, // NEW SINCE R15

		VideoSource_PANASONIC_BL_VT104 = 210651, // NEW SINCE R15

		VideoSource_PANASONIC_BL_VT101 = 210652, // NEW SINCE R15

		VideoSource_PANASONIC_GENERIC = 210653, // NEW SINCE R15.1

		VideoSource_ULTRAK = 2107, // NEW SINCE R13.1

		VideoSource_ULTRAK_KD6_DOME = 210700, // NEW SINCE R13.1

		VideoSource_PELCO = 2108, // NEW SINCE R14

		VideoSource_PELCO_V6_DOME = 210800, // NEW SINCE R14

		VideoSource_PELCO_IDE20x_IXE20x_IEE20x = 210801, // NEW SINCE R13.1

		VideoSource_PELCO_IDS0x_IXS0X_IES0x = 210802, // NEW SINCE R13.1

		VideoSource_PELCO_ID30x_IX30x_IE30x = 210804, // NEW SINCE R13.1

		VideoSource_PELCO_IDE10x_IXE10x_IEE10x = 210805, // NEW SINCE R13.1

		VideoSource_PELCO_ID10x_IX10x_IE10x = 210806, // NEW SINCE R13.1

		VideoSource_PELCO_S5118_Spectra_HD = 210807, // NEW SINCE R13.1

		VideoSource_PELCO_SD423_Spectra_IV_IP = 210808, // NEW SINCE R13.1

		VideoSource_PELCO_IMS0x = 210809, // NEW SINCE R13.1

		VideoSource_PELCO_IM10x = 210810, // NEW SINCE R13.1

		VideoSource_PELCO_SD427_435_4H35_Spectra_IV_IP = 210811, // NEW SINCE R13.1

		VideoSource_PELCO_IL10 = 210812, // NEW SINCE R13.1

		VideoSource_PELCO_IXPS1_IMPS110_1X_IMPS110_1x = 210813, // NEW SINCE R13.1

		VideoSource_PELCO_IXES1_IMES19_1x = 210814, // NEW SINCE R13.1

		VideoSource_PELCO_IXP11_IMP1110_1X_IBP1110_ER = 210815, // NEW SINCE R13.1

		VideoSource_PELCO_IXE11_IME119_1X = 210816, // NEW SINCE R13.1

		VideoSource_PELCO_IXP21_IMP219_1X_IBP219_ER = 210817, // NEW SINCE R13.1

		VideoSource_PELCO_IXE21_IME219_1X = 210818, // NEW SINCE R13.1

		VideoSource_PELCO_IXP31_IMP319_1X_IBP319_ER = 210819, // NEW SINCE R13.1

		VideoSource_PELCO_IXE31_IME319_1X_IME3122_1X = 210820, // NEW SINCE R13.1

		VideoSource_PELCO_IXP51_IMP519_1X_IBP519_ER = 210821, // NEW SINCE R13.1

		VideoSource_PELCO_ESPRIT_IP = 210822, // NEW SINCE R13.1

		VideoSource_PELCO_SPECTRA_HD_1080p_D5220_D5230 = 210823, // NEW SINCE R13.1

		VideoSource_PELCO_EXSITE_IP_FIXED = 210824, // NEW SINCE R13.1

		VideoSource_PELCO_EXSITE_IP_PTZ = 210825, // NEW SINCE R13.1

		VideoSource_PELCO_TI2 = 210826, // new in 5.2.0

		VideoSource_PELCO_TI3 = 210827, // new in 5.2.0

		VideoSource_PELCO_TI6 = 210828, // new in 5.2.0

		VideoSource_PELCO_ESTI3 = 210829, // new in 5.2.0

		VideoSource_PELCO_ESTI6 = 210830, // new in 5.2.0

		VideoSource_ARECONT = 2110, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_1300 = 211000, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_2100 = 211001, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_3100 = 211002, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_3130 = 211003, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_5100 = 211004, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_8180 = 211005, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_8360 = 211006, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_3105 = 211007, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_1305 = 211008, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_2105 = 211009, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_5105 = 211010, // NEW SINCE R12.2

		VideoSource_ARECONT_AV_1355 = 211011, // NEW SINCE R14

		VideoSource_ARECONT_AV_2155 = 211012, // NEW SINCE R14

		VideoSource_ARECONT_AV_3155 = 211013, // NEW SINCE R14

		VideoSource_ARECONT_AV_5155 = 211014, // NEW SINCE R14

		VideoSource_ARECONT_AV_8185 = 211015, // NEW SINCE R14

		VideoSource_ARECONT_AV_8365 = 211016, // NEW SINCE R14

		VideoSource_ARECONT_AV_1310 = 211017, // NEW SINCE R15

		VideoSource_ARECONT_AV_2110 = 211018, // NEW SINCE R15

		VideoSource_ARECONT_AV_3110 = 211019, // NEW SINCE R15

		VideoSource_ARECONT_AV_5110 = 211020, // NEW SINCE R15

		VideoSource_ARECONT_AV_10005 = 211021, // NEW SINCE R15

		VideoSource_ARECONT_AV_1315 = 211022, // NEW SINCE R15

		VideoSource_ARECONT_AV_1325 = 211023, // NEW SINCE R15

		VideoSource_ARECONT_AV_2805 = 211024, // NEW SINCE R15

		VideoSource_ARECONT_AV_2815 = 211025, // NEW SINCE R15

		VideoSource_ARECONT_AV_2825 = 211026, // NEW SINCE R15

		VideoSource_ARECONT_AV_3135 = 211027, // NEW SINCE R15

		VideoSource_ARECONT_AV_1115 = 211028, // NEW SINCE R15

		VideoSource_ARECONT_AV_2115 = 211029, // NEW SINCE R15

		VideoSource_ARECONT_AV_10115 = 211030, // NEW SINCE R15

		VideoSource_ARECONT_AV_3115 = 211031, // NEW SINCE R15

		VideoSource_ARECONT_AV_5115 = 211032, // NEW SINCE R15

		VideoSource_ARECONT_AV_1125 = 211033, // NEW SINCE R15

		VideoSource_ARECONT_AV_2125 = 211034, // NEW SINCE R15

		VideoSource_ARECONT_AV_3125 = 211035, // NEW SINCE R15

		VideoSource_ARECONT_AV_5125 = 211036, // NEW SINCE R15

		VideoSource_ARECONT_AV_20185 = 211037, // NEW SINCE R15

		VideoSource_ARECONT_AV_20365 = 211038, // NEW SINCE R15

		VideoSource_ARECONT_AV_1255AM = 211039, // NEW SINCE R15

		VideoSource_ARECONT_AV_2255AM = 211040, // NEW SINCE R15

		VideoSource_ARECONT_AV_3255AM = 211041, // NEW SINCE R15

		VideoSource_ARECONT_AV_5255AM = 211042, // NEW SINCE R15

		VideoSource_ARECONT_AV_3116_3146_3226_3246_3256_3456 = 211043, // NEW SINCE R15

		VideoSource_ARECONT_AV_2116_2146_2226_2246_2256_2456 = 211044, // NEW SINCE R15

		VideoSource_ARECONT_AV_12186 = 211045, // NEW SINCE 5.6.0

		VideoSource_ARECONT_AV_40185 = 211046, // NEW SINCE 5.6.0

		VideoSource_ARECONT_AV_1455_F = 211047, // NEW SINCE 5.6.0

		VideoSource_ARECONT_AV_2145_2225_2255_2256_A_F = 211048, // NEW SINCE 5.6.0

		VideoSource_ARECONT_AV_3226_3255_3256_A_F = 211049, // NEW SINCE 5.6.0

		VideoSource_ARECONT_AV_5225_5255_5455_A_F = 211050, // NEW SINCE 5.6.0

		VideoSource_ARECONT_GENERIC = 211051, // NEW SINCE R15.1

		VideoSource_ACTI = 2111, // NEW SINCE R12.2

		VideoSource_ACTI_ACM_11xxP = 211101, // NEW SINCE R14

		VideoSource_ACTI_ACM_11xxN = 211102, // NEW SINCE R14

		VideoSource_ACTI_ACM_13xx_ACM_14xx_P = 211103, // NEW SINCE R14

		VideoSource_ACTI_ACM_13xx_ACM_14xx_N = 211104, // NEW SINCE R14

		VideoSource_ACTI_CAM_52xxP = 211105, // NEW SINCE R14

		VideoSource_ACTI_CAM_52xxN = 211106, // NEW SINCE R14

		VideoSource_ACTI_CAM_53xxP = 211107, // NEW SINCE R14

		VideoSource_ACTI_CAM_53xxN = 211108, // NEW SINCE R14

		VideoSource_ACTI_CAM_65xx_ACM_66xx_P = 211110, // NEW SINCE R14

		VideoSource_ACTI_ACM_31xxP = 211111, // NEW SINCE R15

		VideoSource_ACTI_ACM_31xxN = 211112, // NEW SINCE R15

		VideoSource_ACTI_ACM_32xx_ACM_33xx_P = 211113, // NEW SINCE R15

		VideoSource_ACTI_ACM_32xx_ACM_33xx_N = 211114, // NEW SINCE R15

		VideoSource_ACTI_CAM_72xxP = 211115, // NEW SINCE R15

		VideoSource_ACTI_CAM_72xxN = 211116, // NEW SINCE R15

		VideoSource_ACTI_CAM_73xxP = 211117, // NEW SINCE R15

		VideoSource_ACTI_CAM_73xxN = 211118, // NEW SINCE R15

		VideoSource_ACTI_ACM_40xx_ACM_41xx_P = 211119, // NEW SINCE R15

		VideoSource_ACTI_ACM_40xx_ACM_41xx_N = 211120, // NEW SINCE R15

		VideoSource_ACTI_ACM_42xx = 211121, // NEW SINCE R15

		VideoSource_ACTI_CAM_65xx_ACM_66xx_N = 211122, // NEW SINCE R15

		VideoSource_ACTI_ACM_56xx = 211123, // NEW SINCE R15

		VideoSource_ACTI_ACM_57xxP = 211124, // NEW SINCE R15

		VideoSource_ACTI_ACM_57xxN = 211125, // NEW SINCE R15

		VideoSource_ACTI_ACM_12xx_ACM15xx = 211126, // NEW SINCE R15

		VideoSource_ACTI_ACM_34xx = 211127, // NEW SINCE R15

		VideoSource_ACTI_ACM_74xx = 211128, // NEW SINCE R15

		VideoSource_ACTI_ACM_35xx = 211129, // NEW SINCE R15

		VideoSource_ACTI_TCM_4301 = 211130, // NEW SINCE R15

		VideoSource_ACTI_TCM_53xx = 211131, // NEW SINCE R15

		VideoSource_ACTI_ACM_1011 = 211132, // NEW SINCE R15

		VideoSource_ACTI_ACM_30xx = 211133, // NEW SINCE R15

		VideoSource_ACTI_ACM_36xx = 211134, // NEW SINCE R15

		VideoSource_ACTI_ACM_37xx = 211135, // NEW SINCE R15

		VideoSource_ACTI_ACM_5001 = 211136, // NEW SINCE R15

		VideoSource_ACTI_ACM_58xx = 211137, // NEW SINCE R15

		VideoSource_ACTI_ACM_75xx = 211138, // NEW SINCE R15

		VideoSource_ACTI_TCM_12xx_TCM_15xx = 211139, // NEW SINCE R15

		VideoSource_ACTI_TCM_30xx = 211140, // NEW SINCE R15

		VideoSource_ACTI_TCM_34xx = 211141, // NEW SINCE R15

		VideoSource_ACTI_TCM_35xx = 211142, // NEW SINCE R15

		VideoSource_ACTI_TCM_56xx = 211143, // NEW SINCE R15

		VideoSource_ACTI_TCM_74xx = 211144, // NEW SINCE R15

		VideoSource_ACTI_ACM_82xx = 211145, // NEW SINCE R15

		VideoSource_ACTI_ACM_85xxP = 211146, // NEW SINCE R15

		VideoSource_ACTI_ACM_85xxN = 211147, // NEW SINCE R15

		VideoSource_ACTI_KCM_3211 = 211148, // NEW SINCE R15

		VideoSource_ACTI_KCM_5111 = 211149, // NEW SINCE R15

		VideoSource_ACTI_KCM_5211 = 211150, // NEW SINCE R15

		VideoSource_ACTI_KCM_5311 = 211151, // NEW SINCE R15

		VideoSource_ACTI_KCM_7111 = 211152, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_7211 = 211153, // NEW SINCE R15.1

		VideoSource_ACTI_TCM_4201 = 211154, // NEW SINCE R15.1

		VideoSource_ACTI_TCM_6610_6630 = 211155, // NEW SINCE R15.1

		VideoSource_ACTI_TCM_7811 = 211156, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_3911 = 211157, // NEW SINCE R15.1

		VideoSource_ACTI_TCM_1111_3111_4511_5111 = 211158, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_5611 = 211159, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_3311 = 211160, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_7311 = 211161, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_5401 = 211162, // NEW SINCE R15.1

		VideoSource_ACTI_KCM_5511 = 211163, // NEW SINCE R15.1

		VideoSource_ACTI_D11_D51_E31_E51_E52 = 211164, // NEW SINCE R15.1

		VideoSource_ACTI_E11 = 211165, // NEW SINCE R15.1

		VideoSource_ACTI_E12 = 211166, // NEW SINCE R15.1

		VideoSource_ACTI_E13 = 211167, // NEW SINCE R15.1

		VideoSource_ACTI_D52_E32_E53 = 211168, // NEW SINCE R15.1

		VideoSource_ACTI_E33_E34 = 211169, // NEW SINCE R15.1

		VideoSource_ACTI_KCM8111 = 211171, // NEW SINCE R16.0

		VideoSource_ACTI_D61_E25_E57_E66_E94 = 211172, // NEW SINCE R16.0

        VideoSource_ACTI_D62_E23_E44_E58_E67_E84_E95 = 211173, // NEW SINCE R16.0

		VideoSource_ACTI_E27_E6A_E77_E89 = 211174, // NEW SINCE R16.0

		VideoSource_ACTI_E37_E59_E97 = 211175, // NEW SINCE R16.0

		VideoSource_ACTI_E47_E68_E88 = 211176, // NEW SINCE R16.0

		VideoSource_ACTI_E69 = 211177, // NEW SINCE R16.0

		VideoSource_ACTI_E96 = 211178, // NEW SINCE R16.0

        VideoSource_GRANDEYE = 2112, // NEW SINCE R12.2

		VideoSource_GRANDEYE_FISHEYE = 211200, // NEW SINCE R12.2

		VideoSource_GRANDEYE_VCAM = 211201, // NEW SINCE R12.2

		VideoSource_GRANDEYE_PANORAMA_180 = 211202, // NEW SINCE R12.2

		VideoSource_GRANDEYE_PANORAMA_360 = 211203, // NEW SINCE R12.2

		VideoSource_GRANDEYE_EVOLUTION = 211208, // NEW SINCE R14

		VideoSource_IQINVISION = 2113, // NEW SINCE R12.2

		// KEEP ORDER!!!!
		VideoSource_IQINVISION_IQ_510 = 211300, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_511 = 211301, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_701 = 211302, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_702 = 211303, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_703 = 211304, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_705 = 211305, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_751 = 211306, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_752 = 211307, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_753 = 211308, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_755 = 211309, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_710DI = 211310, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_711DI = 211311, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_712DI = 211312, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_40SI = 211313, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_41SI = 211314, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_42SI = 211315, // NEW SINCE R13

		VideoSource_IQINVISION_IQ_A13S = 211316, // New since R13

		VideoSource_IQINVISION_IQ_A15S = 211317, // New since R13

		VideoSource_IQINVISION_IQ_732 = 211318, // New since R13

		VideoSource_IQINVISION_IQ_540SI = 211319, // New since R13

		VideoSource_IQINVISION_IQ_541SI = 211320, // New since R13

		VideoSource_IQINVISION_IQ_542SI = 211321, // New since R13

		VideoSource_IQINVISION_IQ_832 = 211322, // New since R13

		VideoSource_IQINVISION_IQ_D32_M32 = 211323, // New since R13

		VideoSource_IQINVISION_IQ_D31_M31 = 211324, // New since R13

		VideoSource_IQINVISION_IQ_D30_M30 = 211325, // New since R13

		VideoSource_IQINVISION_IQ861 = 211326, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ862 = 211327, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ863 = 211328, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ865 = 211329, // Added for SDK v4.30

		VideoSource_IQINVISION_IQA30 = 211330, // Added for SDK v4.30

		VideoSource_IQINVISION_IQA31 = 211331, // Added for SDK v4.30

		VideoSource_IQINVISION_IQA32 = 211332, // Added for SDK v4.30

		VideoSource_IQINVISION_IQA33 = 211333, // Added for SDK v4.30

		VideoSource_IQINVISION_IQA35 = 211334, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ761 = 211335, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ762 = 211336, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ763 = 211337, // Added for SDK v4.30

		VideoSource_IQINVISION_IQ765 = 211338, // Added for SDK v4.30

		VideoSource_IQINVISION_IQD52_M52 = 211339, // Added for SDK v5.0

		VideoSource_IQINVISION_IQM65 = 211340, // Added for SDK v5.0

		VideoSource_IQINVISION_IQD51_D61_M51_M61 = 211341, // Added for SDK v5.0

		VideoSource_IQINVISION_IQD53_D63_M53_M63 = 211342, // Added for SDK v5.0 // Keep Order

		/// <summary>
		/// HIKVISION source models use 2104 times 100 plus an index, which gives 210400 and up.
		/// </summary>
		VideoSource_HIKVISION = 2104, // NEW SINCE R12

		VideoSource_HIKVISION_2CD7133_E = 210400, // NEW SINCE R12

		VideoSource_HIKVISION_2CD7153_E = 210401, // NEW SINCE R12

		VideoSource_HIKVISION_2DF1_570A_57A_573A = 210402, // NEW SINCE R12

		VideoSource_HIKVISION_2CD853F_E = 210403, // NEW SINCE R12

		VideoSource_HIKVISION_2CD8133 = 210404, // NEW SINCE R15

		VideoSource_HIKVISION_2CD8153 = 210405, // NEW SINCE R15

		VideoSource_HIKVISION_2CD8253 = 210406, // NEW SINCE R15

		VideoSource_HIKVISION_2CD8254 = 210407, // NEW SINCE R15

		VideoSource_HIKVISION_2CD733 = 210408, // NEW SINCE R15

		VideoSource_HIKVISION_2CD833 = 210409, // NEW SINCE R15

		VideoSource_HIKVISION_2CD752 = 210410, // NEW SINCE R15

		VideoSource_HIKVISION_2CD852 = 210411, // NEW SINCE R15

		VideoSource_HIKVISION_2CD753 = 210412, // NEW SINCE R15

		VideoSource_HIKVISION_2CD754 = 210413, // NEW SINCE R15

		VideoSource_HIKVISION_2CD854 = 210414, // NEW SINCE R15

		VideoSource_HIKVISION_2CD762_862 = 210415, // NEW SINCE R15

		VideoSource_HIKVISION_2CD763 = 210416, // NEW SINCE R15

		VideoSource_HIKVISION_2CD863 = 210417, // NEW SINCE R15

		VideoSource_HIKVISION_2CD876 = 210418, // NEW SINCE R15

		VideoSource_HIKVISION_2CD783 = 210419, // NEW SINCE R15

		VideoSource_HIKVISION_2CD883 = 210420, // NEW SINCE R15

		VideoSource_HIKVISION_2CD886 = 210421, // NEW SINCE R15

		VideoSource_HIKVISION_2CD793 = 210422, // NEW SINCE R15

		VideoSource_HIKVISION_2CD893 = 210423, // NEW SINCE R15

		VideoSource_HIKVISION_2DF1_5xx_2DM1_5xx = 210424, // NEW SINCE R15

		VideoSource_HIKVISION_2DF1_5702_572_5732 = 210425, // NEW SINCE R15

		VideoSource_HIKVISION_2DF1_401H = 210426, // NEW SINCE R15

		VideoSource_HIKVISION_2DF1_71x = 210427, // NEW SINCE R15

		VideoSource_HIKVISION_2CD7253 = 210428, // NEW SINCE R15

		VideoSource_HIKVISION_2CD7254 = 210429, // NEW SINCE R15

		VideoSource_HIKVISION_2CD7283 = 210430, // NEW SINCE R15

		VideoSource_HIKVISION_2CD8233 = 210431, // NEW SINCE R15

		VideoSource_HIKVISION_2CD8283 = 210432, // NEW SINCE R15

		VideoSource_HIKVISION_2CD7264_8264 = 210433, // NEW SINCE R15

		VideoSource_HIKVISION_2DF5284A = 210434, // NEW SINCE R15

		VideoSource_HIKVISION_GENERIC = 210435, // NEW SINCE R15.1

		VideoSource_LUMENERA = 2114, // NEW SINCE R12.2

		VideoSource_LUMENERA_LI045 = 211400, // NEW SINCE R14

		VideoSource_LUMENERA_LE045 = 211401, // NEW SINCE R14

		VideoSource_LUMENERA_LE075 = 211402, // NEW SINCE R14

		VideoSource_LUMENERA_LE165 = 211403, // NEW SINCE R14

		VideoSource_LUMENERA_LE175 = 211404, // NEW SINCE R14

		VideoSource_LUMENERA_LE259 = 211405, // NEW SINCE R14

		VideoSource_LUMENERA_LE275 = 211406, // NEW SINCE R14

		VideoSource_LUMENERA_LE375 = 211407, // NEW SINCE R14

		VideoSource_LUMENERA_LE575 = 211408, // NEW SINCE R14

		VideoSource_LUMENERA_LE11059 = 211409, // NEW SINCE R14

		VideoSource_DALLMEIER = 2115, // NEW SINCE R12.2

		VideoSource_DALLMEIER_DF3000IP = 211500, // NEW SINCE R12.2

		VideoSource_Dallmeier_DF4510HD_DDF4510HDV = 211501,

		VideoSource_Dallmeier_DF4910HD_DDF4910HDV = 211502,

		VideoSource_Dallmeier_DDF4010HDV = 211503,

		VideoSource_Dallmeier_DDZ4010YY_HS_HD = 211504,

		VideoSource_BASLER = 2116, // NEW SINCE R12.2

		VideoSource_BASLER_1000C = 211600, // NEW SINCE R14

		VideoSource_BASLER_640C = 211601, // NEW SINCE R14

		VideoSource_BASLER_750C = 211602, // NEW SINCE R14

		VideoSource_BASLER_1300C = 211603, // NEW SINCE R14

		VideoSource_BASLER_1600C = 211604, // NEW SINCE R14

		VideoSource_BASLER_D1000C = 211605, // NEW SINCE R14

		VideoSource_BASLER_D1300C = 211606, // NEW SINCE R14

		VideoSource_BASLER_BIP2_640C = 211607, // NEW SINCE R14

		VideoSource_BASLER_BIP2_1000C = 211608, // NEW SINCE R14

		VideoSource_BASLER_BIP2_1280C = 211609, // NEW SINCE R14

		VideoSource_BASLER_BIP2_1300C = 211610, // NEW SINCE R14

		VideoSource_BASLER_BIP2_1600C = 211612, // NEW SINCE R14

		VideoSource_BASLER_BIP2_1920C = 211613, // NEW SINCE R14

		VideoSource_BASLER_BIP2_2500C = 211614, // NEW SINCE R14

		VideoSource_BASLER_BIP2_D1000C = 211615, // NEW SINCE R14

		VideoSource_BASLER_BIP2_D1300C = 211616, // NEW SINCE R14

		VideoSource_BASLER_BIP2_D1920C = 211617, // NEW SINCE R14

		VideoSource_BASLER_BIP2_1600C_25c = 211618, // NEW SINCE R14

		VideoSource_BOSCH = 2117, // NEW SINCE R12.2

		VideoSource_BOSCH_NWC_0455 = 211700, // NEW SINCE R12.2

		VideoSource_BOSCH_VG4_AutoDome = 211701, // NEW SINCE R12.2

		VideoSource_BOSCH_NWC_0495 = 211702, // NEW SINCE R12.2

		VideoSource_BOSCH_NBC_255_P = 211706, // NEW SINCE R15

		VideoSource_BOSCH_NBC_455 = 211707, // NEW SINCE R15

		VideoSource_BOSCH_VG4_AutoDome_XF = 211708, // NEW SINCE R15

		VideoSource_Bosch_BICOM_GENERIC_DOME = 211709, // New since 5.1

		VideoSource_BOSCH_NBC_NDC_265 = 211710, // NEW SINCE R15.1

		VideoSource_BOSCH_NBN_NDN_921 = 211711, // NEW SINCE R15.1

		VideoSource_BOSCH_VJR_811 = 211712, // NEW SINCE R15.1

		VideoSource_BOSCH_VG5_815 = 211713, // NEW SINCE R15.1

		VideoSource_BOSCH_VEZ_211 = 211714, // NEW SINCE R15.1

		VideoSource_BOSCH_VJR_F801 = 211717, // NEW SINCE R15.1

		VideoSource_BOSCH_NBN_832 = 211718, // NEW SINCE R15.1

		VideoSource_BOSCH_VG5_700 = 211720, // NEW SINCE R15.1

		VideoSource_BOSCH_NDC_274 = 211722, // NEW SINCE R16.0

		VideoSource_BOSCH_NDC_284 = 211723,

		VideoSource_BOSCH_NEI_30 = 211724,

		VideoSource_BOSCH_NER_L2 = 211725,

		VideoSource_BOSCH_NBN_NDN_733 = 211726,

		VideoSource_BOSCH_Nxx50022V3_NCN90022F1 = 211728,

		VideoSource_BOSCH_NxN50051V3 = 211729,

		VideoSource_BOSCH_NxC20002F2 = 211731,

		VideoSource_BOSCH_NxC20012F2 = 211732,

		VideoSource_BOSCH_VG5_70xx = 211733,

		VideoSource_BOSCH_VG5_72xx = 211734,

		VideoSource_BOSCH_GENERIC = 211735,

		VideoSource_BOSCH_NxN_80122 = 211736,

		VideoSource_BOSCH_NxN_80052 = 211737,

		VideoSource_BOSCH_NBN_NII_NDI_NDN_NTI_40012 = 211738,

		VideoSource_BOSCH_MIC_7130_XXX = 211739,

		VideoSource_BOSCH_MIC_7230_XXX = 211740,

		VideoSource_BOSCH_NIN_70122_FOA = 211741,

		VideoSource_RoboScan = 2131, // NEW SINCE R12.2

		VideoSource_RoboScan_AS_RL96 = 213100, // NEW SINCE R12.2

		VideoSource_CONVISION = 2127, // NEW SINCE R12.2

		VideoSource_CONVISION_CC_6331_6337_6400 = 212700, // NEW SINCE R12.2

		VideoSource_CONVISION_CC_6306_6357_6362 = 212701, // NEW SINCE 6.3

		VideoSource_CONVISION_CC_6353_6358 = 212702, // NEW SINCE 6.3

		VideoSource_CONVISION_CC_6355_6361 = 212703, // NEW SINCE 6.3

		VideoSource_CONVISION_CC_7131 = 212704, // NEW SINCE 6.3

		VideoSource_CONVISION_CC_7200 = 212705, // NEW SINCE 6.3

		VideoSource_CONVISION_SMART_HIKVISION_OEM = 212706, // NEW SINCE 6.3

		VideoSource_PCS = 2128, // NEW SINCE R12.2

		VideoSource_PCS_CC_6331_6337_6400 = 212800, // NEW SINCE R12.2

		VideoSource_PCS_CC_6306_6357_6362 = 212801, // NEW SINCE 6.3

		VideoSource_PCS_CC_6353_6358 = 212802, // NEW SINCE 6.3

		VideoSource_PCS_CC_6355_6361 = 212803, // NEW SINCE 6.3

		VideoSource_PCS_CC_7131 = 212804,

		VideoSource_PCS_CC_7200 = 212805,

		VideoSource_SANTEC = 2125, // NEW SINCE R12.2

		/// <summary>
		/// There are no VIVOTEK source models at 212414. The numbers jump from 212413 to 212415.
		/// </summary>
		VideoSource_VIVOTEK = 2124, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7131_32 = 212400, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7138_39 = 212401, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7151_52 = 212402, // NEW SINCE R12.2

		VideoSource_VIVOTEK_FD7131_32 = 212403, // NEW SINCE R12.2

		VideoSource_VIVOTEK_FD7141 = 212404, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7142 = 212405, // NEW SINCE R12.2

		VideoSource_VIVOTEK_SD7151 = 212406, // NEW SINCE R12.2

		VideoSource_VIVOTEK_PZ7111_12_21_22 = 212407, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7135_7137 = 212408, // NEW SINCE R12.2

		VideoSource_VIVOTEK_PT7135_37 = 212409, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7161 = 212410, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7133_34 = 212411, // NEW SINCE R12.2

		VideoSource_VIVOTEK_IP7330 = 212412, // NEW SINCE R13

		VideoSource_VIVOTEK_IP8161 = 212413, // NEW SINCE R13.1

		VideoSource_VIVOTEK_IP8332 = 212415, // NEW SINCE 13.1

		VideoSource_VIVOTEK_MD7530 = 212416, // NEW SINCE 13.1

		VideoSource_VIVOTEK_MD7560 = 212417, // NEW SINCE 13.1

		VideoSource_VIVOTEK_IP8151_8151P = 212418, // NEW SINCE R15

		VideoSource_VIVOTEK_FD8133_FD8134 = 212419, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8162_IP8362_FD8162_FD8362 = 212420, // NEW SINCE R15

		VideoSource_VIVOTEK_FE8171V = 212421, // NEW SINCE R15

		VideoSource_VIVOTEK_MD8562 = 212422, // NEW SINCE R15

		VideoSource_VIVOTEK_SD8362E = 212423, // NEW SINCE R15

		VideoSource_VIVOTEK_SD8111_8121 = 212424, // NEW SINCE R15

		VideoSource_VIVOTEK_SD83xx = 212425, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8330 = 212426, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8331 = 212427, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8352 = 212428, // NEW SINCE R15

		VideoSource_VIVOTEK_PZ8111_8121 = 212429, // NEW SINCE R15

		VideoSource_VIVOTEK_FD8136 = 212430, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8172P_IP8372_FD8372 = 212431, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8335H_FD8135H_FD8335H = 212432, // NEW SINCE R15

		VideoSource_VIVOTEK_PD8136 = 212433, // NEW SINCE R15

		VideoSource_VIVOTEK_FE8172 = 212434, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8152 = 212435, // NEW SINCE R15

		VideoSource_VIVOTEK_IP8173H = 212436, // NEW SINCE R15

		VideoSource_VIVOTEK_SD8326E = 212437, // NEW SINCE R15

		VideoSource_VIVOTEK_FD8164 = 212438, // NEW SINCE R15

		VideoSource_VIVOTEK_SMART_DRIVER = 212439, // NEW SINCE 6.2.0

		VideoSource_SAMSUNG = 2118, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNC550 = 211800, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNP1000 = 211801, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNP3300 = 211802, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNC570 = 211803, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SND560 = 211804, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SND3080 = 211805, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SND5080 = 211806, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNV3080 = 211807, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNV5080 = 211808, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNP3430 = 211809, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNB5000 = 211810, // NEW SINCE R12.2

		VideoSource_SAMSUNG_SNB3000 = 211811, // NEW SINCE R13

		VideoSource_SAMSUNG_SNP3120 = 211812, // NEW SINCE R13

		VideoSource_SAMSUNG_SNP5190 = 211813, // NEW SINCE R13

		VideoSource_SAMSUNG_SNB2000 = 211815, // NEW SINCE R13

		VideoSource_SAMSUNG_SNV3120 = 211817, // NEW SINCE R13

		VideoSource_SAMSUNG_SNV5010 = 211818, // NEW SINCE R13

		VideoSource_SAMSUNG_SNB7000 = 211819, // NEW SINCE R13

		VideoSource_SAMSUNG_SNO5080R = 211820, // NEW SINCE R13

		VideoSource_SAMSUNG_SNZ5200 = 211822, // NEW SINCE R13

		VideoSource_SAMSUNG_SNV7080 = 211823, // NEW SINCE R13

		VideoSource_SAMSUNG_SNP3371P = 211824, // NEW SINCE R13

		VideoSource_SAMSUNG_SNB3002 = 211825, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB1001 = 211826, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNP6200 = 211828, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB5001 = 211830, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SND1011 = 211831, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB7001 = 211833, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB7002P = 211835, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SND5010P = 211836, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNV6012M = 211837, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB6003_6004_SND6083_6084 = 211838, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNP5300H = 211839, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNF7010V = 211840, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB5003_SNB5004_SND5083_SND5084_SNV5084 = 211841, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNP6201H = 211842, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SND6011R_SNO6011R = 211843, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB6010 = 211844, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SND6013_SNV6013 = 211845, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNP6320_SNP6320H = 211846, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_SNB7004_SND_7084_SNV7084_SNO7084R_SND7084R_SNV7084R = 211847, // NEW SINCE 6.0.0

		VideoSource_SAMSUNG_GENERIC = 211848, // NEW SINCE 6.0.0 R15.1

		VideoSource_SANYO = 2119, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_HD4000 = 211900, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_XZN600P = 211901, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_HD2100 = 211902, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_HD2300 = 211903, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_HD2500 = 211904, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_HD3100 = 211905, // NEW SINCE R12.2

		VideoSource_SANYO_VCC_HD3300 = 211906, // NEW SINCE R13

		VideoSource_SANYO_VCC_HD3500 = 211907, // NEW SINCE R13

		VideoSource_SANYO_VCC_HD4600 = 211908, // NEW SINCE R14

		VideoSource_SANYO_VCC_HD5400 = 211909, // NEW SINCE R14

		VideoSource_SANYO_VCC_HD5600 = 211910, // NEW SINCE R14

		VideoSource_SANYO_VCC_HD2100N = 211911, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD2300N = 211912, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD2500N = 211913, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD3100N = 211914, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD3300N = 211915, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD3500N = 211916, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD4600N = 211917, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD5400N = 211918, // NEW SINCE R15

		VideoSource_SANYO_VCC_HD5600N = 211919, // NEW SINCE R15

		VideoSource_SANYO_VCC_9x00P = 211920, // NEW SINCE R15

		VideoSource_SANYO_VCC_N6695P = 211921, // NEW SINCE R15

		VideoSource_SCHNEIDER_INTERCOM = 2120, // NEW SINCE R12.2

		VideoSource_SCHNEIDER_INTERCOM_SIP_2110 = 212000, // NEW SINCE R12.2

		VideoSource_SCHNEIDER_INTERCOM_SI_CAM_2106 = 212001, // NEW SINCE R12.2

		VideoSource_COMMEND = 2121, // NEW SINCE R12.2

		VideoSource_COMMEND_B_CP_CAM = 212100, // NEW SINCE 5.3.0

		VideoSource_COMMEND_WS_200_CA = 212101, // NEW SINCE 5.3.0

		VideoSource_BEHNKE = 2126, // NEW SINCE R13.1

		VideoSource_BEHNKE_BT_43x = 212600, // NEW SINCE R13.1

		VideoSource_SIEMENS = 2122, // NEW SINCE R12.2

		VideoSource_SIEMENS_CCIx1345 = 212200, // NEW SINCE R12.2

		VideoSource_SIEMENS_CxIS1425 = 212201, // NEW SINCE R12.2

		VideoSource_SIEMENS_CxMW1025 = 212202, // NEW SINCE R12.2

		VideoSource_SIEMENS_CCMx1315 = 212203, // NEW SINCE R12.2

		VideoSource_SIEMENS_CxMS2025 = 212204, // NEW SINCE R13

		VideoSource_SIEMENS_CCID_CCDA1445 = 212206, // NEW SINCE 5.3.0

		VideoSource_SIEMENS_SISTORE_CX = 212207, // NEW SINCE 6.1.0

		VideoSource_SIEMENS_CxMW3025 = 212208, // NEW SINCE 6.1.0

		VideoSource_GANZ = 2130, // NEW SINCE R12

		VideoSource_GANZ_ZN_NH21VE = 213000, // NEW SINCE R12

		VideoSource_GANZ_ZN_D100VE = 213001, // NEW SINCE R12

		VideoSource_GANZ_ZN_NH11VPE_NHW11VPE_DT350VPE_DNT350VPE_DWNT350VPE = 213002, // NEW SINCE R12

		VideoSource_GANZ_ZN_PTZW36VP_PTZ37VP = 213003, // NEW SINCE R12

		VideoSource_GANZ_ZN_PTZ500VPE = 213004, // NEW SINCE R12

		VideoSource_SIQURA = 2132, // NEW SINCE R13

		VideoSource_SIQURA_BC62FD62 = 213200, // new since 4.3.1

		VideoSource_SIQURA_FD67FD68 = 213201, // NEW SINCE R14

		VideoSource_SIQURA_BC64FD64 = 213202, // NEW SINCE R15

		VideoSource_SIQURA_MSD620_622_HSD620_622_626 = 213203, // NEW SINCE 6.3

		VideoSource_APER = 2133, // NEW SINCE R13.1

		VideoSource_APER_Nxxx_4205 = 213300, // NEW SINCE R13.1

		VideoSource_APER_Nxxx_4105 = 213301, // NEW SINCE R13.1

		VideoSource_UDP = 2134, // NEW SINCE R13.1

		VideoSource_UDP_IPE1100 = 213400, // NEW SINCE R13.1

		VideoSource_UDP_IPE4100 = 213401, // NEW SINCE R13.1

		VideoSource_UDP_IPE55x0 = 213402, // NEW SINCE R14

		VideoSource_UDP_IPE100 = 213403, // NEW SINCE R14

		VideoSource_UDP_IPE1100M = 213404, // NEW SINCE R15

		VideoSource_UDP_IPE1202HD = 213405,

		VideoSource_UDP_IPN1202HD_IPN1202HD_IPN2102HD_IPN3102HD_IPN3502HD_IPN6602HD_IPX3302HD_IPX3702HD = 213406,

		VideoSource_IQLE = 2136, // NEW SINCE R13.1

		VideoSource_IQLE_IQ8010_IQ8040_IQ8066_IQ8095 = 213600, // NEW SINCE R13.1

		VideoSource_ARH = 2137, // NEW SINCE R14

		VideoSource_ARH_ParkIT = 213700, // NEW SINCE R14

		VideoSource_ARH_FREEWAY_CAM = 213701, // NEW SINCE R19

		VideoSource_RIVA = 2138, // NEW SINCE R15

		VideoSource_RIVA_RC1100_3500_3510_6500_6700_7500 = 213800, // NEW SINCE R15

		VideoSource_RIVA_RC4100 = 213801, // NEW SINCE R15

		VideoSource_RIVA_RC5500_5510 = 213802, // NEW SINCE R15

		VideoSource_RIVA_RC100_200 = 213803, // NEW SINCE R15

		VideoSource_RIVA_RC1100M_3500M_3100M = 213804, // NEW SINCE R15

		VideoSource_RIVA_RC1202HD_3502HD_3602HD = 213805, // NEW SINCE R15

		VideoSource_LG = 2139, // NEW SINCE R15

		VideoSource_LG_LW342_LW6424 = 213900, // NEW SINCE R15

		VideoSource_LG_LW332_LW6324 = 213901, // NEW SINCE R15

		VideoSource_LG_LW352 = 213902, // NEW SINCE R15

		VideoSource_LG_LW9422 = 213903, // NEW SINCE R15

		VideoSource_LG_LW130W = 213904, // NEW SINCE R15

		VideoSource_LG_LSW900_LVW900_LVW700 = 213905, // NEW SINCE R15

		VideoSource_LG_LSW2010_LDW2010 = 213906, // NEW SINCE R15

		VideoSource_LG_LW9226_LW9228 = 213907, // NEW SINCE R15

		VideoSource_IDS = 2140, // NEW SINCE R15

		VideoSource_IDS_VSE = 214000, // NEW SINCE R15

		VideoSource_GRUNDIG = 2141, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_K0322V_K0503B_K0523T = 214100, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_K0512W = 214101, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_H0522V_H0602B = 214102, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_H0503B = 214103, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_C0735P_C0745PT = 214104, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_K0779P_K1779P = 214105, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_K1523V = 214106, // New since 6.0.0

		VideoSource_GRUNDIG_GCI_K1526V_K1585V_K1586V_K1526T_K0589T_K0589T = 214107, // New since 6.0.0

		VideoSource_GRUNDIG_GCI_K1523V_K1526V = 214110, // new since 6.3.0

		VideoSource_GRUNDIG_GCI_K1603B_K1607B = 214111, // new since 6.3.0

		VideoSource_GRUNDIG_GCI_C0735P_C0745PT_DynaColor = 214150, // New since 5.3.0

		VideoSource_GRUNDIG_GCI_K0779P_K1779P_DynaColor = 214151, // New since 5.3.0

		VideoSource_GRUNDIG_SMART_HIKVISION_OEM = 214190, // NEW SINCE 6.2.0

		VideoSource_CANON = 2142, // NEW SINCE R12.2

		VideoSource_CANON_VB_M40 = 214200, // NEW SINCE R12.2

		VideoSource_CANON_VB_M600_700 = 214201, // NEW SINCE R12.2

		VideoSource_CANON_VB_S30D = 214202, // NEW SINCE R12.2

		VideoSource_CANON_GENERIC = 214203, // NEW SINCE R12.2.2

		VideoSource_LTV = 2143, // NEW SINCE R14

		VideoSource_LTV_ICDM1_423_623LH_723_823H = 214300, // NEW SINCE R14

		VideoSource_LTV_ICDM2_423_623LH_723_823H = 214301, // NEW SINCE R14

		VideoSource_UTC = 2144, // NEW SINCE R14

		VideoSource_UTC_TVC_N220_1_P = 214400, // NEW SINCE R14

		VideoSource_UTC_TVC_N240_1P = 214401, // NEW SINCE R14

		VideoSource_UTC_TVC_M1220_1_P = 214402, // NEW SINCE R14

		VideoSource_UTC_TVC_M2220_1_P = 214403, // NEW SINCE R14

		VideoSource_UTC_TVC_M3220_1_P = 214404, // NEW SINCE R14

		VideoSource_UTC_TVC_M5220_1_P = 214405, // NEW SINCE R14

		VideoSource_UTC_TVD_N210V_2_P = 214406, // NEW SINCE R14

		VideoSource_UTC_TVD_N245V_2_P = 214407, // NEW SINCE R14

		VideoSource_UTC_TVD_M1210V_M1225V_2_P = 214408, // NEW SINCE R14

		VideoSource_UTC_TVD_M2210V_M2225V_2_P = 214409, // NEW SINCE R14

		VideoSource_UTC_TVD_M3210V_M3225V_2_P = 214410, // NEW SINCE R14

		VideoSource_UTC_TVD_M5225V_4_P = 214411, // NEW SINCE R14

		VideoSource_UTC_TVD_N210W_4_P = 214412, // NEW SINCE R14

		VideoSource_UTC_TVD_M2210W_4_P = 214413, // NEW SINCE R14

		VideoSource_UTC_UVP_N120P_36X_P = 214414, // NEW SINCE R14

		VideoSource_UTC_TVC_M1245E_2M_P = 214415, // NEW SINCE R14

		VideoSource_UTC_TVC_N225E_2M_P = 214416, // NEW SINCE R14

		VideoSource_UTC_UVP_M1120P_18X_P = 214417, // NEW SINCE R14

		VideoSource_UTC_TVB1101_TVD1101_TVW1101 = 214418, // NEW SINCE R14

		VideoSource_UTC_TVD1103 = 214419, // NEW SINCE R14

		VideoSource_UTC_TVP1101_1102_1103 = 214420, // NEW SINCE R14

		VideoSource_UTC_TVP1104_1105_1106 = 214421, // NEW SINCE R14

		VideoSource_UTC_TVB1102_TVD1102_TVW1102 = 214422, // NEW SINCE R14

		VideoSource_UTC_TVD1104 = 214423, // NEW SINCE R14

		VideoSource_UTC_GENERIC = 214424, // NEW SINCE R15.1

		VideoSource_AMERICANDYNAMICS = 2145, // NEW SINCE R14

		VideoSource_AMERICANDYNAMICS_ILLUSTRA_210 = 214500, // NEW SINCE R14

		VideoSource_AMERICANDYNAMICS_ILLUSTRA_400 = 214501, // NEW SINCE R14

		VideoSource_AMERICANDYNAMICS_ILLUSTRA_600 = 214502, // NEW SINCE R14

		VideoSource_AMERICANDYNAMICS_ILLUSTRA_610 = 214503, // NEW SINCE R14

		VideoSource_AMERICANDYNAMICS_ILLUSTRA_610LT = 214504, // NEW SINCE R14

		VideoSource_ETROVISION = 2146, // NEW SINCE R14

		VideoSource_ETROVISION_EV8180A_8581AC_8580AC_8781AC_8782A_8582AD = 214600, // NEW SINCE R14

		VideoSource_ETROVISION_EV8180U_8581UC_8580UC_8781UC_8581UB = 214601, // NEW SINCE R14

		VideoSource_ETROVISION_EV8180Q_8581QBD_8580QCD_8781QCD_8782QBD = 214602, // NEW SINCE R14

		VideoSource_ETROVISION_EV8180F = 214603, // NEW SINCE R14

		VideoSource_ETROVISION_EV8280UMD = 214604, // NEW SINCE 5.3.0

		VideoSource_CONVISION_OEM_ETROVISION = 2147, // NEW SINCE R14

		VideoSource_CONVISION_CC_8111_8213_8313_8413 = 214700, // NEW SINCE R14

		VideoSource_CONVISION_CC_8131_8233_8333_8433 = 214701, // NEW SINCE R14

		VideoSource_CONVISION_CC_8151_8253_8453 = 214702, // NEW SINCE R14

		VideoSource_CONVISION_CC_8171 = 214703, // NEW SINCE R14

		VideoSource_CONVISION_CC_8644_5 = 214704, // NEW SINCE R14

		VideoSource_PCS_OEM_ETROVISION = 2148, // NEW SINCE R14.1

		VideoSource_PCS_CC_8111_8213_8313_8413 = 214800, // NEW SINCE R14.1

		VideoSource_PCS_CC_8131_8233_8333_8433 = 214801, // NEW SINCE R14.1

		VideoSource_PCS_CC_8151_8253_8453 = 214802, // NEW SINCE R14.1

		VideoSource_PCS_CC_8171 = 214803, // NEW SINCE R14.1

		VideoSource_PCS_CC_8644_5 = 214804, // NEW SINCE R14.1

		VideoSource_NORBAIN = 2149, // NEW SINCE R13.1

		VideoSource_NORBAIN_VK2_2MPBXCM_2MPBXDN_2MPVRD = 214900, // NEW SINCE R13.1

		VideoSource_NORBAIN_VK2_540BX_540VRD = 214901, // NEW SINCE R13.1

		VideoSource_NORBAIN_VK2_600PTZ = 214902, // NEW SINCE R13.1

		VideoSource_NORBAIN_VK2_VGABX_VGAVFD = 214903, // NEW SINCE R14

		VideoSource_NORBAIN_VK2_1080VRD = 214904, // NEW SINCE R14

		VideoSource_DLINK = 2150, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS2130 = 215000, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS2210_2230 = 215001, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS2310L_2332L = 215002, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS3010 = 215003, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS3112_3710B1 = 215004, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS3716 = 215005, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6010L = 215006, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6112_6113 = 215007, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6210_7413 = 215008, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6314_7513 = 215009, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6511 = 215010, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6513 = 215011, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6616_6815B1_6817B1_6818B1 = 215012, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS6915 = 215013, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS7010L = 215014, // NEW SINCE 5.3.0

		VideoSource_DLINK_DCS7110 = 215015, // NEW SINCE 5.3.0

		VideoSource_HONEYWELL = 2151, // NEW SINCE 5.3.0

		VideoSource_HONEYWELL_SMART_DRIVER = 215100, // NEW SINCE 5.3.0

		VideoSource_SENTRY360 = 2153, // NEW SINCE R13.1

		VideoSource_SENTRY360_FS_IP3000_M = 215300, // NEW SINCE R13.1

		VideoSource_SENTRY360_FS_IP4180 = 215301, // NEW SINCE R13.1

		VideoSource_AVIGILON = 2154, // new since 4.3.1

		VideoSource_FLIR = 2155, // NEW SINCE R13.1

		VideoSource_FLIR_TRAFIBOTHD = 215500, // NEW SINCE R13.1

		VideoSource_FLIR_PT_SERIES = 215501, // NEW SINCE R22.05

		VideoSource_DAHUA = 2156,

		VideoSource_DAHUA_DH_IPC_HDBW5300_5302 = 215600,

		VideoSource_DAHUA_DH_IPC_HF8301E = 215601,

		VideoSource_DAHUA_DH_SD6AW230_HNI = 215602,

		VideoSource_DAHUA_DH_SMART_DRIVER = 215603, // SINCE 6.1.0

		VideoSource_ABUS = 2157, // NEW SINCE R15

		VideoSource_ABUS_TVIP91x00 = 215700, // NEW SINCE R15

		VideoSource_ABUS_TVIP92x00 = 215701, // NEW SINCE R15

		VideoSource_STRETCH = 2158, // NEW SINCE R15

		VideoSource_NORTHERN = 2159, // new since 4.3.0

		VideoSource_NORTHERN_GENERIC = 215900, // new since 4.3.0

		VideoSource_WBOX = 2160, // new since 4.3.0

		VideoSource_WBOX_GENERIC = 216000, // new since 4.3.0

		VideoSource_ALLNET = 2161, // new since 4.3.0

		VideoSource_ALLNET_GENERIC_ALLCAM23xx = 216100, // new since 4.3.0

		VideoSource_TKH = 2163, // NEW SINCE 5.1.0

		VideoSource_TKH_SMART_HIKVISION_OEM = 216300, // NEW SINCE R18

		VideoSource_HANWHA = 2164, // NEW SINCE 5.3.0

		VideoSource_HANWHA_SMART = 216400, // NEW SINCE 5.3.0

		VideoSource_UNIVIEW = 2165, // NEW SINCE 5.3.0

		VideoSource_UNIVIEW_SMART = 216500, // NEW SINCE 5.3.0

		VideoSource_ECLIPSE = 2166, // NEW SINCE 6.0.0

		VideoSource_ECLIPSE_SMART = 216600, // NEW SINCE 6.0.0

		VideoSource_VANDERBILT = 2167, // NEW SINCE 6.1.0

		VideoSource_VANDERBILT_SMART = 216700, // NEW SINCE 6.1.0

		VideoSource_LANRATRA = 2168, // NEW SINCE 6.2.0

		VideoSource_LANRATRA_NVE3016 = 216800,  // NEW SINCE 6.3.0

		VideoSource_LANRATRA_NVE1008 = 216801,  // NEW SINCE 6.3.0

		VideoSource_LANRATRA_VIDEOFILE = 216802,  // NEW SINCE 6.3.0

		VideoSource_Digigram = 2194, // NEW SINCE R13.1

		VideoSource_Digigram_IQOYA = 219401, // NEW SINCE R13.1

		VideoSource_Mobile = 2195, // NEW SINCE R17.1

		VideoSource_Mobile_Cam = 219500, // NEW SINCE R17.1
		
		/// <summary>
		/// The ONVIF source models are 2196 times 100 plus 0 to 2.
		/// </summary>
		VideoSource_ONVIF = 2196,  // NEW SINCE R12

		VideoSource_ONVIF_CAM = 219600,  // NEW SINCE R12

		VideoSource_ONVIF_PTZ = 219601,  // NEW SINCE R12

		VideoSource_ONVIF_CAM_V6 = 219602,

		VideoSource_Generic = 2197, // NEW SINCE R12

		VideoSource_Generic_CAM = 219700, // NEW SINCE R12

		VideoSource_Generic_RTP = 219701, // NEW SINCE 5.1.0

		VideoSource_JPEG_Camera_Emulator = 219710, // NEW SINCE 6.3.0

		VideoSource_ARCHIVE_Manufacturer = 2198, // NEW SINCE R15

		VideoSource_ARCHIVE = 219800, // NEW SINCE R15

		/// <summary>
		/// These generic CCTV source kinds use 2199 times 100 plus 0 to 2. 2199 is the last maker
		/// slot in the VideoSource family.
		/// </summary>
		VideoSource_OTHER = 2199, // NEW SINCE R12.2

		VideoSource_STANDARD_CCTV = 219900, // NEW SINCE R12.2

		VideoSource_PTZ_CCTV = 219901, // NEW SINCE R12.2

		VideoSource_OTHER_EXTERNAL_PTZ = 219902, // NEW SINCE R12.2

		/// <summary>
		/// From here to the end, each name is an alternative for a value declared above. The
		/// VideoServer_ACTI names alias the ACTi model codes from 201001 up, for example ACM_1100P
		/// has the same value as ACM_11xxP. Changing a value here changes that model's code as
		/// well.
		/// </summary>
		VideoServer_ACTI_ACM_1100P = 201001,

		VideoServer_ACTI_ACM_1100N = 201002,

		VideoServer_ACTI_ACM_1310P = 201003,

		VideoServer_ACTI_ACM_1310N = 201004,

		VideoServer_ACTI_CAM_5200P = 201005,

		VideoServer_ACTI_CAM_5200N = 201006,

		VideoServer_ACTI_CAM_5300P = 201007,

		VideoServer_ACTI_CAM_5300N = 201008,

		VideoServer_ACTI_CAM_6500P = 201010,

		VideoServer_ACTI_ACM_3100P = 201016,

		VideoServer_ACTI_ACM_3100N = 201017,

		VideoServer_ACTI_ACM_3211P = 201018,

		VideoServer_ACTI_ACM_3211N = 201019,

		VideoServer_ACTI_CAM_7200P = 201020,

		VideoServer_ACTI_CAM_7200N = 201021,

		VideoServer_ACTI_CAM_7300P = 201022,

		VideoServer_ACTI_CAM_7300N = 201023,

		VideoServer_ACTI_ACM_4100P = 201024,

		VideoServer_ACTI_ACM_4100N = 201025,

		VideoServer_ACTI_ACM_4200 = 201026,

		VideoServer_ACTI_CAM_6500N = 201027,

		VideoServer_ACTI_ACM_5600 = 201031,

		VideoServer_ACTI_ACM_5711P = 201032,

		VideoServer_ACTI_ACM_5711N = 201033,

		VideoServer_ACTI_ACM_1231_ACM_1232 = 201034,

		/// <summary>
		/// This is the same as the line above (201034). Both are aliases of
		/// VideoServer_ACTI_ACM_12xx_ACM_15xx.
		/// </summary>
		VideoServer_ACTI_ACM_1231_ACM_1232_ACM_1511 = 201034,

		VideoServer_ACTI_ACM_3401_3411 = 201037,

		VideoServer_ACTI_ACM_7411 = 201038,

		VideoServer_ACTI_ACM_3511 = 201039,

		/// <summary>
		/// IQEYE names alias the IQ_ names with the same number, for example IQEYE_510 and IQ_510
		/// are both 201300.
		/// </summary>
		VideoServer_IQINVISION_IQEYE_510 = 201300,

		VideoServer_IQINVISION_IQEYE_511 = 201301,

		VideoServer_IQINVISION_IQEYE_701 = 201302,

		VideoServer_IQINVISION_IQEYE_702 = 201303,

		VideoServer_IQINVISION_IQEYE_703 = 201304,

		VideoServer_IQINVISION_IQEYE_705 = 201305,

		VideoServer_IQINVISION_IQEYE_751 = 201306,

		VideoServer_IQINVISION_IQEYE_752 = 201307,

		VideoServer_IQINVISION_IQEYE_753 = 201308,

		VideoServer_IQINVISION_IQEYE_755 = 201309,

		VideoServer_IQINVISION_IQEYE_710DI = 201310,

		VideoServer_IQINVISION_IQEYE_711DI = 201311,

		VideoServer_IQINVISION_IQEYE_712DI = 201312,

		VideoServer_IQINVISION_IQEYE_40SI = 201313,

		VideoServer_IQINVISION_IQEYE_41SI = 201314,

		VideoServer_IQINVISION_IQEYE_42SI = 201315,

		/// <summary>
		/// Same value as VideoServer_CONVISION_CC_6331_6337_6400 (201109).
		/// </summary>
		VideoServer_CONVISION_CC6400 = 201109,

		/// <summary>
		/// The VideoSource_ACTI aliases mirror the server ones, moved into the 2111xx source range.
		/// For example ACM_1100P is 211101, the same as VideoSource_ACTI_ACM_11xxP.
		/// </summary>
		VideoSource_ACTI_ACM_1100P = 211101,

		VideoSource_ACTI_ACM_1100N = 211102,

		VideoSource_ACTI_ACM_1310P = 211103,

		VideoSource_ACTI_ACM_1310N = 211104,

		VideoSource_ACTI_CAM_5200P = 211105,

		VideoSource_ACTI_CAM_5200N = 211106,

		VideoSource_ACTI_CAM_5300P = 211107,

		VideoSource_ACTI_CAM_5300N = 211108,

		VideoSource_ACTI_CAM_6500P = 211110,

		VideoSource_ACTI_ACM_3100P = 211111,

		VideoSource_ACTI_ACM_3100N = 211112,

		VideoSource_ACTI_ACM_3211P = 211113,

		VideoSource_ACTI_ACM_3211N = 211114,

		VideoSource_ACTI_CAM_7200P = 211115,

		VideoSource_ACTI_CAM_7200N = 211116,

		VideoSource_ACTI_CAM_7300P = 211117,

		VideoSource_ACTI_CAM_7300N = 211118,

		VideoSource_ACTI_ACM_4100P = 211119,

		VideoSource_ACTI_ACM_4100N = 211120,

		VideoSource_ACTI_ACM_4200 = 211121,

		VideoSource_ACTI_CAM_6500N = 211122,

		VideoSource_ACTI_ACM_5600 = 211123,

		VideoSource_ACTI_ACM_5711P = 211124,

		VideoSource_ACTI_ACM_5711N = 211125,

		VideoSource_ACTI_ACM_1231_ACM_1232 = 211126,

		/// <summary>
		/// This shares 211126 with the line above and with VideoSource_ACTI_ACM_12xx_ACM15xx.
		/// </summary>
		VideoSource_ACTI_ACM_1231_ACM_1232_ACM1511 = 211126,

		VideoSource_ACTI_ACM_3401_3411 = 211127,

		VideoSource_ACTI_ACM_7411 = 211128,

		VideoSource_ACTI_ACM_3511 = 211129,

		/// <summary>
		/// The source IQEYE aliases map onto VideoSource_IQINVISION_IQ_ codes 211300 to 211315.
		/// </summary>
		VideoSource_IQINVISION_IQEYE_510 = 211300,

		VideoSource_IQINVISION_IQEYE_511 = 211301,

		VideoSource_IQINVISION_IQEYE_701 = 211302,

		VideoSource_IQINVISION_IQEYE_702 = 211303,

		VideoSource_IQINVISION_IQEYE_703 = 211304,

		VideoSource_IQINVISION_IQEYE_705 = 211305,

		VideoSource_IQINVISION_IQEYE_751 = 211306,

		VideoSource_IQINVISION_IQEYE_752 = 211307,

		VideoSource_IQINVISION_IQEYE_753 = 211308,

		VideoSource_IQINVISION_IQEYE_755 = 211309,

		VideoSource_IQINVISION_IQEYE_710DI = 211310,

		VideoSource_IQINVISION_IQEYE_711DI = 211311,

		VideoSource_IQINVISION_IQEYE_712DI = 211312,

		VideoSource_IQINVISION_IQEYE_40SI = 211313,

		VideoSource_IQINVISION_IQEYE_41SI = 211314,

		VideoSource_IQINVISION_IQEYE_42SI = 211315,

		/// <summary>
		/// Same value as VideoSource_CONVISION_CC_6331_6337_6400 (212700).
		/// </summary>
		VideoSource_CONVISION_CC6400 = 212700,

		/// <summary>
		/// Same value as VideoSource_HIKVISION_2DF1_570A_57A_573A (210402). This is the last
		/// member, so it has no trailing comma.
		/// </summary>
		VideoSource_HIKVISION_2DF1_57x = 210402

	}
}
