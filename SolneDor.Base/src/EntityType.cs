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
		/// Same value as VideoSource_HIKVISION_2DF1_570A_57A_573A (210402).
		/// </summary>
		VideoSource_HIKVISION_2DF1_57x = 210402,

        // Names that callers use beside the ones above: another spelling points at that member, the others take values that no member had.
        Access = 270901,
        ACCESS_CONTROL_ALLOW = 270902,
        ACCESS_CONTROL_COMMON = 270903,
        ACCESS_CONTROL_DEVICE = AccessControlDevice,
        ACCESS_CONTROL_LOCK = 270904,
        ACCESS_CONTROL_UNLOCK = 270905,
        ACCESS_CONTROLLED_DOOR = 270906,
        ACCESS_GROUP_USER = User,
        ACCESS_POINT_MODULE = 270908,
        AccessControl = 270909,
        AccessControl_Door = 270910,
        AccessControl_DoorLockDoorBlocked = 270911,
        AccessControl_DoorsDoorClosed = 270912,
        AccessControl_DoorsDoorOpened = 270913,
        AccessControl_DoorsLocked = 270914,
        AccessControl_DoorsUnlocked = 270915,
        AccessControl_DoorUnlockDoorBlocked = 270916,
        AccessControl_ExecuteRule = 270917,
        AccessControl_Reader = 270918,
        AccessControlAccessPoint = GenericAccessControlPoint,
        AccessControlDoor = AccessControl_Door,
        AccessControlDoorIn = 270920,
        AccessControlDoorOut = 270921,
        AccessControlGroup = 270922,
        AccessController = 270923,
        AccessControlService = RuntimeGenericAccessControl,
        AccessControlSystem = 270925,
        AccessPoint = 270926,
        AccessPointDevice = 270927,
        AccessPointDoor = 270928,
        AccessPointImpersonalDiscriminable = 270929,
        AccountingClient = 270930,
        AccountingSource = 270931,
        ACE_AV_EXPORT = 270932,
        ACE_DIRECTORY_MANAGER = 270933,
        ACE_FTP_PDF_EXPORT = 270934,
        ACSDoorAccessDeniedTrigger = 270935,
        ACSDoorAccessGrantedTrigger = 270936,
        ACSDoorClickTrigger = 270937,
        ACSDoorForcedTrigger = 270938,
        ACSDoorHeldTrigger = 270939,
        ACSDoorProppedTrigger = 270940,
        ACSZoneFailureTrigger = 270941,
        ACSZoneIsolatedTrigger = 270942,
        ACSZoneMaskedTrigger = 270943,
        ACSZoneNormalTrigger = 270944,
        ACSZoneTriggeredTrigger = 270945,
        ACTION = Action,
        ACTION_ALERT = 270946,
        ACTION_ALERT_OPERATOR = 270947,
        ACTION_APPTAB = 270948,
        ACTION_AUDIOMESSAGE = 270949,
        ACTION_AUDIOMESSAGE_OPERATOR = 270950,
        ACTION_CAMERA_SWITCH_OFF = 270951,
        ACTION_CAMERA_SWITCH_ON = 270952,
        ACTION_CONFIRMATION = 270953,
        ACTION_CONFIRMATION_OPERATOR = 270954,
        ACTION_DEVICE_SERVER_EDGESTORAGE_SYNC = 270955,
        ACTION_EVENT = 270956,
        ACTION_EVENT_OPERATOR = 270957,
        ACTION_EXECUTECOMMANDLINE = 270958,
        ACTION_EXECUTECOMMANDLINE_BRANCH = 270959,
        ACTION_EXECUTECOMMANDLINE_OPERATOR = 270960,
        Action_GlobalSoftwareTrigger = 270961,
        ACTION_MESSAGE = 270962,
        ACTION_MESSAGE_OPERATOR = 270963,
        ACTION_NOTIFY = 270964,
        ACTION_NOTIFY_OPERATOR = 270965,
        Action_OnMotion = 270966,
        Action_OnMotionEnd = 270967,
        Action_OnNoMotion = 270968,
        Action_OnTriggerExternalInternalDetection = 270969,
        Action_OnTriggerExternalInternalDetectionRaw = 270970,
        Action_OnVideoLoss = 270971,
        ACTION_POPUP = 270972,
        ACTION_POPUP_BRANCH = 270973,
        ACTION_POPUP_OPERATOR = 270974,
        ACTION_SENDMAIL = 270975,
        ACTION_SENDMAIL_BRANCH = 270976,
        ACTION_SENDMAIL_OPERATOR = 270977,
        ACTION_SHOW_LAST_IMAGE = 270978,
        ACTION_SHOW_LIVE_VIEW = 270979,
        ACTION_TEXTMESSAGE = 270980,
        ACTION_VIDEOSOURCESESSION_STARTRECORDING = 270981,
        Action_VideoStreamStart = 270982,
        Action_VideoStreamStop = 270983,
        ActionAlertRecordingStart = 270984,
        ActionAlertRecordingStop = 270985,
        ActionFtpExport = 270986,
        ActionPlan = 270987,
        ActionResetGuard = 270988,
        ActionResetSecurityLevel = 270989,
        ActionSetGuard = 270990,
        ActionSetSecurityLevel = 270991,
        ActionStartManualAlarmRecording = 270992,
        ActionStopManualAlarmRecording = 270993,
        ACTIVATE_PROFILE = 270994,
        ActiveDirectoryGroup = Group,
        AdasConfig = 270996,
        AddOutForm = 270997,
        AddressingDeviceIPAddress = 270998,
        AddressingVideoCameraIPAddress = 270999,
        ADMINISTRATORGROUP = 271000,
        ADMINRIGHT = 271001,
        AdminRightType = 271002,
        ADVANCED_MAP = AdvancedMap,
        AdvancedActionLogic = 271003,
        Agent = 271004,
        ALARM = Alarm,
        ALARM_ACTION = 271005,
        ALARM_END = 271006,
        ALARM_FOLDER = 271007,
        ALARM_LOOP = 271008,
        ALARM_START = 271009,
        ALARM_TRIGGER = 271010,
        ALARM_WATCHDOG_SERVER = AlarmWatchDogServer,
        AlarmConfiguration = 271011,
        AlarmContactInputUnit = 271012,
        AlarmFolder = ALARM_FOLDER,
        AlarmInput = 271013,
        AlarmKeys = 271014,
        AlarmLocked = 271015,
        alarmmanager = 271016,
        AlarmManagerExtension = 271017,
        AlarmScenario = 271018,
        Alarmscenario = AlarmScenario,
        AlarmServer = 271019,
        AlarmSourceConfigFolder = 271020,
        AlarmsPath = 271021,
        AlarmSynchronisation = 271022,
        AlarmTemplate = 271023,
        AlarmTrigger = ALARM_TRIGGER,
        AlarmUnlocked = 271024,
        AlarmWatchdogSettings = 271025,
        ALED_TCP_Input = 271026,
        AlertDisplayInstance = 271027,
        ALL = 271028,
        All = ALL,
        ALL_CAMERAS = 271029,
        AManagedConfigurationGroup = 271030,
        AMElements = 271031,
        ANALOG_CHANNEL = 271032,
        AnalogVideoDeviceInput = 271033,
        AnalogVideoDeviceOutput = 271034,
        AnalyticsAvailability = 271035,
        ANALYTICSCHANNEL = 271036,
        analyticsdevice = 271037,
        AnalyticsEngine = 271038,
        analyticsServer = 271039,
        AnalyticsServer3D = 271040,
        AnalyticsServer3DDevice = RuntimeAnalyticsServer3D,
        AnalyticsServerModule = RuntimeAnalyticsServer,
        APP_EXPORT = 271043,
        APP_GRAPHIC_WALL = 271044,
        APP_SEARCH = 271045,
        APP_VIDEO_WALL = 271046,
        Application = 271047,
        Archive = 271048,
        ARCHIVE_LAYER = ArchiveLayer,
        ArchiveBox = 271049,
        ArchiveCamera = 271050,
        ArchiveDevice = 271051,
        ArchivedMetadata = 271052,
        ArchiveEntity = 271053,
        ArchiveGroup = 271054,
        ARCHIVEVIDEOINPUT = 271055,
        ArchiveVideoSource = 271056,
        ARightGroup = 271057,
        AsynchronousIO = 271058,
        ATS = EventInterfaceAts,
        ATSEventTrigger = 271060,
        AtsEventTrigger = ATSEventTrigger,
        Audio = AudioSource,
        AUDIO_COMMAND_BUTTON = 271062,
        AUDIO_SERVER = AudioServer,
        AUDIO_SOURCE = AudioSource,
        AudioInput = 271063,
        AudioInputUnit = 271064,
        AudioOutput = 271065,
        AudioOutputOff = 271066,
        AudioService = 271067,
        AUser = 271068,
        AUserGroup = 271069,
        AUTHENTICATION_User = 271070,
        AuthorizationResult = 271071,
        AVEXPORTSERVICE = AVExportService,
        aVExportService = AVExportService,
        AXCLIENT = 271072,
        AXIS0_COMMON = 271073,
        AXIS_CAMERA = 271074,
        AXIS_VIDEOSERVER = 271075,
        AXIS_VIDEOSOURCE = 271076,
        AXISVIDEOSERVERCOMMON = 271077,
        AXLICENSEPLATES = 271078,
        AXSUBSYSTEM = 271079,
        AXWILLERHAUS = 271080,
        BackupRestore = Backup,
        BARCOSCREENSCRAPINGSOURCE = 271082,
        Base_Recorder = 271083,
        BaseActivityTrigger = 271084,
        BlindSpotWarningConfig = 271085,
        BLOBENTITYRELATION = BlobEntityRelation,
        Bookmark = 271086,
        BoschAlarmZoneTrigger = 271087,
        BoschVideoServer = 271088,
        BoundFolder = 271089,
        BRANCH = 271090,
        Branch = BRANCH,
        BRANCH_ARCHIVE = 271091,
        BRANCH_GROUP = 271092,
        BranchEntry = 271093,
        BranchGroup = BRANCH_GROUP,
        BranchRoot = 271094,
        BUILTIN_MX_PELCO_LIVE_SOURCE = 271095,
        BUTTON = Button,
        BUTTON_TRIGGER = 271096,
        ButtonAction = 271097,
        ButtonCall = 271098,
        ButtonConfigurationCategory = 271099,
        ButtonGeneral = 271100,
        ButtonPort = 271101,
        BviServerConfig = 271102,
        CALENDAR = Calendar,
        CalendarCompany = 271103,
        CalendarGroup = 271104,
        CalendarRangesPath = 271105,
        Cam = 271106,
        CAMERA = 271107,
        Camera = CAMERA,
        CAMERA_BRANCH = 271108,
        CAMERA_DIGITAL_PRESET = 271109,
        CAMERA_EXTERNAL_PTZ = 271110,
        CAMERA_GRANDEYE_720P = 271111,
        CAMERA_GRANDEYE_720P_WDR = 271112,
        CAMERA_GROUP = 271113,
        CAMERA_MANAGEMENT = 271114,
        CAMERA_MODULE = 271115,
        CAMERA_PRESET = 271116,
        CAMERA_VIVOTEK_FISHEYE = 271117,
        CameraCapability = 271118,
        CameraCluster = 271119,
        CameraEncoder = 271120,
        CameraEntity = 271121,
        CAMERAGROUP = CAMERA_GROUP,
        CameraGroup = CAMERA_GROUP,
        CameraIPSony110 = 271122,
        CameraManagement = CAMERA_MANAGEMENT,
        CameraPreset = CAMERA_PRESET,
        CameraPresetPosition = 271123,
        CameraPresetPositionGroup = 271124,
        CameraProfileConfiguration = 271125,
        CameraPtz = 271126,
        CameraPtzLocation = 271127,
        CameraRoot = 271128,
        CAMERASEQUENCE = 271129,
        CameraType = 271130,
        CameraViews = 271131,
        CASE = 271132,
        CASE_BranchGroup = 271133,
        CASE_Group = 271134,
        CASE_OR = 271135,
        CASEMULTIMEDIADATABASECONTAINER = 271136,
        CASEODBC = 271137,
        Catena = 271138,
        CbrVideoanalytics = 271139,
        CctvCommand = 271140,
        CHANNEL_GROUP = 271141,
        ChannelTranscodingGatewaySolneDor = 271142,
        Chat = 271143,
        CISDMAccessControl = 271144,
        CISDMAccessPointConfig = 271145,
        CISDMCardholderServiceConfig = 271146,
        CISDMLicensingConfig = 271147,
        CISDMSchedulerConfig = 271148,
        CISDMServerRuntimeFolder = 271149,
        ClassBookAccessPoint = 271150,
        ClassBookSaveObject = 271151,
        CLIENT = 271152,
        Client = CLIENT,
        CLIENT_LOGICAL = 271153,
        ClientCounting = 271154,
        CloudEvent = 271155,
        CMAN_SMTP_SERVER = 271156,
        CMS = 271157,
        CombinedMap = 271158,
        Command = 271159,
        CommandServerConnection = 271160,
        COMMON_Device = 271161,
        CompanyCalendar = 271162,
        ConfigLayer = 271163,
        CONFIGURATION_OF_DVR_SERVER = 271164,
        CONFIGURATIONCLIENT = 271165,
        ConfigurationGroup = 271166,
        ConfigurationProfile = 271167,
        ConfiguredShare = 271168,
        Const_Profile_GPI_Input = 271169,
        Const_Profile_GPI_Output = 271170,
        Const_Profile_I_O = 271171,
        Container = 271172,
        CONTROL_ACCESS_POINT = 271173,
        CONTROL_BLOCK_ACCESS_POINT = 271174,
        CONTROL_LOCK_ACCESS_POINT = 271175,
        CONTROL_LOCK_DOWN_ACCESS_POINT = 271176,
        CONTROL_LOCK_DOWN_RELEASE_ACCESS_POINT = 271177,
        CONTROL_LOCK_OPEN_ACCESS_POINT = 271178,
        CONTROL_LOCK_OPEN_RELEASE_ACCESS_POINT = 271179,
        CONTROL_RELEASE_ACCESS_POINT = 271180,
        CONTROL_UNLOCK_ACCESS_POINT = 271181,
        ControlAdministration = 271182,
        CONTROLCENTER = 271183,
        ControlPanel = 271184,
        ControlVideoWallButton = 271185,
        COOPERATIONSERVER = 271186,
        CORE_ENCODER_MONITOR = 271187,
        CoreLane = 271188,
        CoreLaneGroup = 271189,
        CoreProxyServer = 271190,
        CoreService = 271191,
        CoreSystemService = 271192,
        CounterFilterNode = 271193,
        COUPLET_GROUP = 271194,
        COUPLET_GROUP_DIGITAL_MATRIX = 271195,
        CrossSwitchOutput = 271196,
        CS_RUNTIME_LPR_REPLICATION_ENGINE = 271197,
        CS_RUNTIME_TRANSCONDING_GATEWAY_CHANNEL = 271198,
        CSE_RUNTIME_MASTER = 271199,
        CSE_RUNTIME_SLAVE = 271200,
        CSE_RUNTIME_SLAVE_NEWLY_ADDED = 271201,
        CT_RUNTIME_EVENT_VERSATILE = 271202,
        CT_RUNTIME_EVENT_VERSATILE_WEBBRIDGE = 271203,
        CUSTOMER_DEFINED_UNIT = 271204,
        Customizing = 271205,
        CustomMediaInfo = 271206,
        DALInputBinary = 271207,
        DALInputExtern = 271208,
        DALInputIntern = 271209,
        Database = 271210,
        DatabaseGroup = 271211,
        DataPool = 271212,
        DATEVOLUME = 271213,
        DayTimeRange = 271214,
        DEACTIVATE_PROFILE = 271215,
        DecoderLayoutDeviceSisotradecoderSD1Camera = 271216,
        default_org_DMDefaultOrgStructureConfig = 271217,
        DefHttpPost = 271218,
        DestinationBrowserProfileEntry = 271219,
        DetectionCarBack = 271220,
        DetectionCarFront = 271221,
        DEVELOPERGROUP = 271222,
        DEVICE = Device,
        DEVICE_CAMERA_GENERIC_EVENT_INPUT = 271223,
        DEVICE_CAMERA_HWMD_INPUT = 271224,
        Device_Discovery = 271225,
        Device_Integration = 271226,
        DEVICE_MANAGEMENT = 271227,
        Device_ManualConfigutation = 271228,
        Device_MI_Device = 271229,
        Device_Remote = 271230,
        DEVICE_VIDEOANALYSISMOTIONDETECTIONCHANNEL = 271231,
        Device_VMS = 271232,
        DeviceAccessControl = 271233,
        DeviceAccessControlTdsi = 271234,
        DeviceAudioCore2Audio = 271235,
        DeviceAudioSolution1Core2Audio = 271236,
        DeviceCategoryXXX = 271237,
        DeviceController = 271238,
        DeviceEntityATS = 271239,
        DeviceExternal = 271240,
        DeviceExternalIntegration = 271241,
        DeviceExternalMultiChannelDapApi = 271242,
        DeviceGenericDvrWebviewer = 271243,
        DeviceGenericNvrWebviewer = 271244,
        DeviceGenericWebcam = 271245,
        DeviceGenericWebviewer = 271246,
        DeviceGroup = 271247,
        DeviceInputState = 271248,
        DeviceIntercom = 271249,
        DeviceIODevice = 271250,
        DeviceManagement = DEVICE_MANAGEMENT,
        DeviceManager = 271251,
        DeviceManager_Proxy = 271252,
        DeviceMetadata = 271253,
        DeviceSmartvision = 271254,
        DeviceSmartvisionLite = 271255,
        DevicesPath = 271256,
        DeviceStorageDeviceSistoreCx = 271257,
        DeviceVideoCamera = 271258,
        DeviceVideoServer = 271259,
        DeviceVideoServerCore2Audio = 271260,
        DeviceVideoServerDualStream = 271261,
        DeviceVideoServerSolution1Core2Audio = 271262,
        DeviceVideoSmartView = 271263,
        DEVMG_RUNTIME = 271264,
        DEWARPING_CAMERA_GRANDEYE_ALL_VIEWS = 271265,
        DEWARPING_CAMERA_GRANDEYE_HELP = 271266,
        DIGITAL_INPUT_HIGH = DigitalInputHigh,
        DIGITAL_INPUT_LOW = DigitalInputLow,
        DIGITAL_OUTPUT_HIGH = DigitalOutputHigh,
        DIGITAL_OUTPUT_LOW = DigitalOutputLow,
        DigitalBorder = 271267,
        DigitalInput = 271268,
        DigitalInputTrigger = 271269,
        DigitalLinkGroup = 271270,
        DigitalOutputSequence = 271271,
        DIGITALPRESET = DigitalPreset,
        DIGITALPRESETPOSITION = 271272,
        DigitalVideoDeviceInput = 271273,
        DigitalVideoDeviceOutput = 271274,
        Directory = 271275,
        DISABLE_ALARM = 271276,
        DisableStreamAction = 271277,
        DiskFull = 271278,
        DiskVideoAccess = 271279,
        DisplayGroup = 271280,
        DMAlarmConfig = 271281,
        DMDatabaseConfig = 271282,
        DMDevice = 271283,
        DMDeviceConfig = 271284,
        DmDeviceType = 271285,
        DMEmailConfig = 271286,
        DMGeneralConfig = 271287,
        DMGlobalConfig = 271288,
        DMLogConfig = 271289,
        DMOptionConfig = 271290,
        DMOrgStructureConfig = 271291,
        DMReportConfig = 271292,
        DMSecurityConfig = 271293,
        DMSignalingConfig = 271294,
        DMSystemConfig = 271295,
        DMToolBarConfig = 271296,
        Domain = 271297,
        DomainMap = 271298,
        DomeTriggerPatternDetection = 271299,
        Door = 271300,
        DoubleSideLPRDriver = 271301,
        DT_EXTERNAL_PTZ_DEVICE = 271302,
        DT_IMAGEPROCESSOR_Samsung_Calibration = 271303,
        DT_UNKNOWN = 271304,
        DUMMY_VIDEO_SOURCE_ENTITY_TYPE = 271305,
        DVR_ID = 271306,
        DYNAMIC_GUARD_TOUR = 271307,
        EbuesServerSettings = 271308,
        EdgeStorageAction = ActionEdgeStorageImport,
        Elink = 271310,
        ElinkWall = 271311,
        EMAIL_CONFIGURATION = 271312,
        EmailAlarmAdvisor = 271313,
        EmailEvent = 271314,
        EmailEvent_DigitalEvent = 271315,
        EmailEvent_PinEvent = 271316,
        EmailImage = 271317,
        EMailList = EmailList,
        EMailServerSettings = 271318,
        EmailSimple = 271319,
        EMailSmtpServer = ServerInfo,
        EmptyContainer = 271321,
        EmptyPackage = 271322,
        ENABLE_ALARM = 271323,
        EnableStreamAction = 271324,
        ENT_BASE_DEVICE_RULE = 271325,
        ENT_CAM = 271326,
        ENT_OVCONFIG_ANALYZING = 271327,
        Entity_CMCore_ONVIF_Service = 271328,
        Entity_CMCore_ONVIF_Slave_NewlyAdded = 271329,
        Entity_CMCore_UPNP_Slave = 271330,
        Entity_CMDevices_SPS = 271331,
        ENTITY_TYPE_CONNECTIONPOINT_COM = 271332,
        ENTITY_TYPE_CONNECTIONPOINT_HOST = 271333,
        ENTITY_TYPE_CONNECTIONPOINT_IP = 271334,
        ENTITY_TYPE_CONNECTIONPOINT_LOCATION = 271335,
        ENTITY_TYPE_CONNECTIONPOINT_SERVER = 271336,
        ENTITY_TYPE_CONNECTIONPOINT_SERVERINSTALLATION = 271337,
        ENTITY_TYPE_CONNECTIONPOINT_SERVERSERVICE = 271338,
        ENTITY_TYPE_DIRECTORY = Directory,
        ENTITY_TYPE_SEQUENCE = 271339,
        ENTITY_TYPE_SEQUENCETOUR = 271340,
        ENTITY_TYPE_VIDEOSOURCEGROUP = 271341,
        ENTITY_VIDEOANALYSISIVO_HEATMAP_CHANNEL_SENSOR = 271342,
        ENTITY_VIDEOANALYSISIVO_INSIDE_CHANNEL_SENSOR = 271343,
        ENTITY_VIDEOANALYSISIVO_IOT_TWS_CHANNEL_SENSOR = 271344,
        ENTITY_VIDEOANALYSISIVO_VA_CHANNEL_SENSOR = 271345,
        ENTITY_VIDEOANALYSISIVO_VA_TWS_CHANNEL_SENSOR = 271346,
        EntityAnalyticsPipeline = 271347,
        EntityAudioStream = 271348,
        EntityCalender = 271349,
        // The digital output page counts a server's high and low outputs under these names.
        EntityEntityEntityHAS_DIGITAL_OUTPUTS = DigitalOutputHigh,
        EntityEntityEntityHAS_DIGITAL_OUTPUTS_ON_CHANNEL_LINE = DigitalOutputLow,
        EntityMediaServer = 271352,
        EntityRelations = Calendar,
        EntityType_CAMERA = CAMERA,
        EntityType_MULTIMEDIADATABASE = 271354,
        EntityType_VisualLayout = 271355,
        EntityTypeCMS = CMS,
        EntityTypeFlowCommand = 271356,
        EntityTypeScriptCommand = 271357,
        EntityTypeSendRecordingFromVideoInputCommand = 271358,
        EntityTypeStartPollCommand = 271359,
        EntityTypeStopPollCommand = 271360,
        EntityTypeStopRecordCommand = 271361,
        EntityTypeTranscondingGatewayTranscodingChannel = 271362,
        EntityTypeVideoOnDemandWebServer = 271363,
        EntityVideoStream = 271364,
        ET_ACTION = 271365,
        ET_BRANCH = 271366,
        ET_BRANCH_GROUP = 271367,
        ET_BUNDLE = 271368,
        ET_DEVGRP = 271369,
        ET_DEVICE_REST_APP = 271370,
        ET_DEVICE_VIDEO = 271371,
        ET_EI_CLIENT = 271372,
        ET_EI_SERVER = 271373,
        ET_GROUP = 271374,
        ET_IO_DEVICE = 271375,
        ET_LAYER = 271376,
        ET_LIBRARY_DOCUMENT = 271377,
        ET_LICENSE_PLATE_GROUP = 271378,
        ET_LPR_LANE = 271379,
        ET_LPR_VCA_LANE = 271380,
        ET_MOTION_DETECTION = 271381,
        ET_PTZ_COMPOSITE_PLAN = 271382,
        ET_RUNTIME_AVEXPORT = 271383,
        ET_TIMERANGE = 271384,
        ET_UNKNOWN = 271385,
        ET_USER = 271386,
        ET_USERGROUP = 271387,
        ET_VA_VIDEO_ANALYTICS_PIPELINE = 271388,
        ET_VERSATILE_APPLICATION_VIDEO_ANALYTICS_PIPELINE = 271389,
        ET_VIDEOWALL = 271390,
        ET_VSS_APP = 271391,
        ET_VSS_SERVER = 271392,
        ETDStrukturVideoAnalyse_OV1000Enterprise = 271393,
        ETDStrukturVideoAnalyse_OV200Basic = 271394,
        ETDStrukturVideoAnalyse_OV200Premium = 271395,
        ETDStrukturVideoAnalyse_OVCountingEnterprise = 271396,
        ETDStrukturVideoAnalyse_OVCountingPremium = 271397,
        EV_APPLICATION_GENERIC_EVENT = 271398,
        EVENT = 271399,
        EVENT_ACCESS_POINT_ACCESS_DENIED = 271400,
        EVENT_ACCESS_POINT_ACCESS_GRANTED = 271401,
        EVENT_ACCESS_POINT_ACCESS_NOT_TAKEN = 271402,
        EVENT_ACCESS_POINT_ACCESS_TAKEN = 271403,
        EVENT_ACCESS_POINT_SABOTAGED = 271404,
        EVENT_ACCESS_POINT_STATE_CHANGED = 271405,
        EventButton = 271406,
        EVENTINTERFACE = EventInterface,
        EventInterfaceAccessControlItem = 271407,
        EventInterfaceAction = 271408,
        EventInterfaceAts = ATSDevice,
        EventInterfaceDeviceDevice = 271410,
        EventInterfaceDevicePort = 271411,
        EventInterfaceEvent = 271412,
        EventInterfaceEventItem = 271413,
        EventInterfaceEventTrigger = 271414,
        EventInterfaceGroup = 271415,
        EventInterfaceItem = 271416,
        EventInterfaceRuleTrigger = 271417,
        EventInterfaceService = RuntimeEventInterface,
        EventInterfaceState = 271419,
        EventInterfaceStateItem = 271420,
        EventInterfaceStateTrigger = 271421,
        EventInTime = 271422,
        EventManager = 271423,
        EventManagerAffectedDMSServiceChanged = 271424,
        EventManagerAffectedServiceChanged = 271425,
        EventManagerService = EventManager,
        EventOnDevice = 271427,
        EVENTTRIGGER_HWMOTIONDETECTION = HWMotionDetectionInput,
        EVERYTHING = 271429,
        EVideoSource = 271430,
        ExceptionDetectionGroup = 271431,
        ExfoVideoSource = 271432,
        EXPERTUSERGROUP = 271433,
        Export = 271434,
        ExportRecorder = 271435,
        ExportTarget = 271436,
        EXTENDED_TOUR = 271437,
        ExtendedMappingAlarm = 271438,
        EXTENSION_DEVICE_VCAGENERIC = 271439,
        Extensions = 271440,
        EXTERNAL_APPLICATION = 271441,
        EXTERNAL_SOFTWARE_ID = 271442,
        ExternalInput = 271443,
        ExternalMobileController = 271444,
        ExternalSystem = 271445,
        ExtMessageEvent = 271446,
        FaceRecognitionEntity = 271447,
        FCS_BarrierBuzzer = 271448,
        FCS_OverheadDetector = 271449,
        FcsBarrierV2 = 271450,
        FcsLightBarrierTrigger = 271451,
        FileCameraTkpFileItem = 271452,
        FILTERMESSAGE_ALERT = 271453,
        FILTERMESSAGE_ALERT_OPERATOR = 271454,
        FILTERMESSAGE_ALERT_OWN = 271455,
        FILTERMESSAGE_NOTIFY = 271456,
        FILTERMESSAGE_NOTIFY_OPERATOR = 271457,
        FILTERMESSAGE_NOTIFY_OWN = 271458,
        FILTERTRIGGER_ALARM = 271459,
        FILTERTRIGGER_ALARM_LOCAL = 271460,
        FILTERTRIGGER_ALARM_OPERATOR = 271461,
        FILTERTRIGGER_ALARM_OWN = 271462,
        FireAlarmTrigger = 271463,
        FirstSiPassDoorAuthActivationInput = 271464,
        FirstSiPassInput = 271465,
        FirstSiPassOutput = 271466,
        Flow = 271467,
        FOLDER = 271468,
        Folder = FOLDER,
        FOLDER_VA_MOTIONDETECTION_CHANNEL = VideoAnalysisSMDChannel,
        FolderCameraGroup = 271470,
        FolderCompanyCalendar = 271471,
        FolderGroupGroups = 271472,
        FolderLicensePlateFolder = 271473,
        FolderMap = 271474,
        FolderOther = 271475,
        FolderProfiles = 271476,
        FolderSequences = 271477,
        FolderTimeRanges = 271478,
        FolderUsers = 271479,
        ForwardBasedOnAlarmSource_ConfigOne = 271480,
        ForwardBasedOnAlarmSource_NoActiveConfig = 271481,
        ForwardBasedOnLogicalTreeLocation_ConfigOne = 271482,
        ForwardBasedOnLogicalTreeLocation_NoActiveConfig = 271483,
        ForwardingGateway = 271484,
        FtpPublish = 271485,
        Gateway_KNX = 271486,
        Gateway_Matrix = 271487,
        GatewayService = RuntimeGatewayServer,
        gatewayService = GatewayService,
        GeneralNetworkDevice = 271489,
        GeneralOption = 271490,
        GeneralStreamProfile = 271491,
        Generic = 271492,
        GENERIC_ACCESS_CONTROL = 271493,
        GENERIC_ACCESS_CONTROL_AREA = 271494,
        GENERIC_ACCESS_CONTROL_ZONE = 271495,
        GENERIC_VIDEOSOURCE = 271496,
        GenericAccessAccess2 = 271497,
        GenericAccessAccess3 = 271498,
        GenericAccessAccessOpen = 271499,
        GenericAccessAlarmMask = 271500,
        GenericAccessArm = 271501,
        GenericAccessClick = 271502,
        GenericAccessControl = GENERIC_ACCESS_CONTROL,
        genericaccesscontrol = GENERIC_ACCESS_CONTROL,
        GenericAccessControlAccessDeniedTrigger = 271503,
        GenericAccessControlAccessDoorControl = 271504,
        GenericAccessControlAccessGrantedTrigger = 271505,
        GenericAccessControlAccessNotTakenTrigger = 271506,
        GenericAccessControlAccessTakenTrigger = 271507,
        GenericAccessControlBlockDoorControl = 271508,
        GenericAccessControlConfigChangedTrigger = 271509,
        GenericAccessControlDevice = 271510,
        GenericAccessControlLockDoorControl = 271511,
        GenericAccessControlLockDownDoorControl = 271512,
        GenericAccessControlLockDownReleaseDoorControl = 271513,
        GenericAccessControlLockOpenDoorControl = 271514,
        GenericAccessControlLockOpenReleaseDoorControl = 271515,
        GenericAccessControlPoint = 271516,
        GenericAccessControlReleaseDoorControl = 271517,
        GenericAccessControlRuntime = 271518,
        GenericAccessControlSabotagedTrigger = 271519,
        GenericAccessControlUnlockDoorControl = 271520,
        GenericAccessControlZone = GENERIC_ACCESS_CONTROL_ZONE,
        GenericAccessDisarm = 271521,
        GenericAccessLock = 271522,
        GenericAccessLockTemp = 271523,
        GenericAccessPoint = 271524,
        GenericEventTrigger = 271525,
        GenericEventTriggerInput = 271526,
        GENEVENT_INPUT = EV_APPLICATION_GENERIC_EVENT,
        GeoDigitalPreset = 271528,
        GeographicMap = 271529,
        GetSnapshot = 271530,
        Global = 271531,
        GLOBAL_ROOT_ID = 271532,
        GlobalSchedule = 271533,
        GPIO = 271534,
        GPS = 271535,
        GRAPHIC_WALL = 271536,
        GraphModuleServer = 271537,
        GRIDLAYER = GridLayer,
        GridLayerConfig = 271538,
        GROUP = Group,
        GROUP_OF_GROUPS = 271539,
        GroupFolder = 271540,
        GROUPMESSAGE = 271541,
        GROUPMESSAGE_BRANCH = 271542,
        GROUPMESSAGE_MAJOR_BRANCH = 271543,
        GROUPMESSAGE_SERVER = 271544,
        GroupRight = 271545,
        GroupRoot = 271546,
        Groups = Group,
        GroupsPath = 271547,
        GUARD_TOUR = 271548,
        GWALL_GRAPHIC = 271549,
        GWALL_SCREEN = 271550,
        GxpIpCam = 271551,
        H264EncoderStream = 271552,
        HARDWARE = 271553,
        HARDWARE_GROUP = 271554,
        HARDWARE_GROUP_CALC_UNIT = 271555,
        HARDWARE_UNIT = 271556,
        HardwareChannel = 271557,
        HardwareDevice = 271558,
        HardwareDriversHW500F = 271559,
        HardwareDriversVC203IP = 271560,
        HardwareInput = 271561,
        HardwareVideoServer = 271562,
        HelpPage = 271563,
        HintApp = 271564,
        HintMessages = 271565,
        History = 271566,
        Horn = 271567,
        HOTKEY = 271568,
        HTML = 271569,
        HttpDownloadService = 271570,
        HttpRequest = 271571,
        HualaisserCamera = 271572,
        HW_ACCESSCONTROL = 271573,
        HW_BUTTON = 271574,
        HW_BUTTONDEVICE = 271575,
        HW_CCRLANE = 271576,
        HW_DVR_ARCHIVE = 271577,
        HW_DVR_GENERIC = 271578,
        HW_LPRLANE = 271579,
        HW_VIDEOSERVER = 271580,
        HW_VIDEOSOURCE = 271581,
        HW_VIRTUALBUTTON = 271582,
        HW_VIRTUALBUTTONDEVICE = 271583,
        HWMotionDetection = HWMotionDetectionInput,
        ICAM360_to_Video = 271585,
        IEntity = 271586,
        IIO2EventInterfaceAction = 271587,
        IIO2EventInterfaceEventTrigger = 271588,
        IIO2EventInterfaceStateTrigger = 271589,
        ImportExportEndpoint = 271590,
        IndigoVideoServer = 271591,
        InfraredReceiver = 271592,
        InfraredSender = 271593,
        INPUT_OFF = 271594,
        INPUT_ON = 271595,
        InputBinaryExtern = 271596,
        InputCollection = 271597,
        InputMotionSolneDor = 271598,
        INSTALLATION = 271599,
        Installation = INSTALLATION,
        InstantReplayChannelService = 271600,
        INTEGRA_MONITORING_MC = 271601,
        IntegrationDevice = 271602,
        INTERACTIVE_APPLICATION = 271603,
        INTERACTIVE_COMMAND = 271604,
        INTERACTIVE_LOOP = 271605,
        INTERACTIVE_TOUCHSCREEN = 271606,
        INTERACTIVE_TOUCHSCREEN_PAGE = 271607,
        Intercom = 271608,
        INTERN_COPYGROUP = 271609,
        INTERN_PROJECTGROUP = 271610,
        Intrusion = 271611,
        IntrusionDetectionMechanism = 271612,
        InvalidEntityType = 271613,
        IO = 271614,
        IO_OBJECT = 271615,
        IOCamera = 271616,
        IOCONFIGURATION_INPUT = 271617,
        IOCONFIGURATION_OUTPUT = 271618,
        IODigitalInput = 271619,
        IODigitalOutput = 271620,
        IOInputGroup = 271621,
        IOInputPin = 271622,
        IOLogicPin = 271623,
        IOMicrophone = 271624,
        IOOutputGroup = 271625,
        IOOutputPin = 271626,
        IOSensor = 271627,
        IP_CHANNEL = 271628,
        IpCameraDevice = 271629,
        IPNinjaCameraEntity = 271630,
        IPSpeaker = 271631,
        IPVideoSource = 271632,
        IROCISSTORE = 271633,
        IRORECORDSTORE = 271634,
        ISDEREventInterface = 271635,
        ISDEREventInterface_Adress = 271636,
        ISDEREventInterface_Area = 271637,
        ISDEREventInterface_Detector = 271638,
        ITimeRange = 271639,
        ITVideoWallModule = 271640,
        IVM_DG_APPLICATION = 271641,
        IVM_IO_BLOCKS_APPLICATION = 271642,
        IVM_MK_APPLICATIONS = 271643,
        IVM_SG_APPLICATION = 271644,
        IvsServer = 271645,
        KeyboardDispatcherAccount = 271646,
        KeyboardGroupAccount = 271647,
        KeyboardMacroItem = 271648,
        KeyboardUserAccount = 271649,
        KEYSEQUENCE = 271650,
        Labels = 271651,
        Lane = 271652,
        LAYER = 271653,
        Layer = LAYER,
        Layer2 = 271654,
        LayerAssigned = 271655,
        LayerGroup = 271656,
        LAYOUT = Layout,
        LAYOUTFILE = 271657,
        LICENSEPLATE = 271658,
        LicensePlateCamera = 271659,
        LicensePlateListActionAdd = 271660,
        LicensePlateListActionRemove = 271661,
        LicensePlateListEntry = 271662,
        LicensePlateListTrigger = 271663,
        LicensePlateRecognitionLane = 271664,
        LicensingServer = 271665,
        Light = 271666,
        LIST_OF_SETS = 271667,
        ListRecipientGroupEmail = 271668,
        LiveAlarm = 271669,
        LiveChannelService = 271670,
        LocalSite = 271671,
        LocalSystemBranch = 271672,
        Logic_Exe = 271673,
        Logic_HTTP = 271674,
        Logic_SMS_SMTP = 271675,
        Logic_Speech = 271676,
        Logic_VSDK = 271677,
        logical_device = 271678,
        LOGICAL_ITEMLIST = 271679,
        LogicalFolder = 271680,
        LogicInputPin = 271681,
        LogicOutputPin = 271682,
        Loudspeaker = 271683,
        LPGroup = 271684,
        LPGroupFolder = 271685,
        lpr = 271686,
        LPR_Lane = 271687,
        LPRCamera = 271688,
        LPRCameraDoubleSideServer = 271689,
        LPRCameraSideServer = 271690,
        LPRGlobalSettings = GlobalOcrSettings,
        LPRGroup = LicensePlateGroup,
        LPRLane = LPR_Lane,
        LprLane = LPR_Lane,
        LPRLISTGROUP = 271693,
        LPRListGroupTrigger = 271694,
        LPRListGroupTriggerV2 = 271695,
        LPRModule = RuntimeLPR,
        LprUnit = 271697,
        LPRVcaChannel = RuntimeVcaPipelineLPR,
        Macro = 271699,
        MainCoreService = 271700,
        ManagerCalendar = 271701,
        ManagerEvent = 271702,
        ManagerSequence = 271703,
        ManagerSystem = 271704,
        ManagerTimeRange = 271705,
        MandatoryTags = 271706,
        ManualTrigger = 271707,
        MAP = 271708,
        Map = MAP,
        MapConfig = 271709,
        MapEntity = 271710,
        MapGroup = 271711,
        MapLayer = 271712,
        MappingAlarm = 271713,
        MappingListMobileCameras = 271714,
        MappingListOnScreenCameraContainers = 271715,
        MappingObject = 271716,
        MappingObjectGroup = 271717,
        MapPortal = 271718,
        MapPseudo = 271719,
        MasterDataService = 271720,
        MatrixSwitcher = 271721,
        MD_VERSIONPROFILE = 271722,
        MD_VERSIONPROFILE_DIGITAL_MATRIX = 271723,
        MDBMANAGEMENT = 271724,
        MDE = 271725,
        MeasurementPoint = 271726,
        Media = 271727,
        MediaChannel = 271728,
        MediaEndpoint = 271729,
        MediaServerIsNotRecording = 271730,
        MediaServerIsRecording = 271731,
        METADATA_RECEIVER = 271732,
        MetaDataConfiguration = 271733,
        MICROPHONE = 271734,
        Microphone = MICROPHONE,
        Microphone_BOSCH_P901 = 271735,
        MICROPHONE_GROUP = 271736,
        MobileCam = 271737,
        mobileServerDevice = 271738,
        Module = 271739,
        MONITOR = 271740,
        Monitor = MONITOR,
        MonitorGroup = 271741,
        MONITORING_GROUP = 271742,
        MotionAlarm = 271743,
        MotionAlarmCenter = 271744,
        MotionDetection = 271745,
        MotionDetection_Event = 271746,
        MotionDetection_Timeout = 271747,
        MotionDetectionGroup = 271748,
        MotionDetectionMechanism = 271749,
        MotionDetectionRegion = 271750,
        MotionDetectionServerSideTrigger = 271751,
        MultiDVR = 271752,
        MultiHeadClientCounting = 271753,
        MultiLayout = 271754,
        MULTIMEDIADB = MultimediaDatabase,
        MultimediaDatabase = 271755,
        MultiMediaDatabaseV2 = 271756,
        MVIServer = 271757,
        MxPEGEncoderStream = 271758,
        NAT = NatList,
        NATListen = NatList,
        NetworkIO = 271761,
        NewlyAddedCoreService = 271762,
        NORMALUSERGROUP = 271763,
        NoType = 271764,
        Object = 271765,
        ObservationOperator = 271766,
        ObservationOperatorIncident = 271767,
        ObservationOperatorStopper = 271768,
        ONVIFDevice = 271769,
        ONVIFProfileTDevice = 271770,
        OPCManagerService = 271771,
        OPCServer = 271772,
        OPCTestClient = 271773,
        OPCTestSource = 271774,
        OPERATING_LOCATION = 271775,
        Organization = 271776,
        OTHER_MATRIX = 271777,
        OtherHardwareRoot = 271778,
        OTSPartner = 271779,
        OUTPUT_OFF = 271780,
        OUTPUT_ON = 271781,
        OutputPin = 271782,
        OutputVideoWallModule = 271783,
        Page = 271784,
        PalmaBlink = 271785,
        PalmaCrowdCounting = 271786,
        PalmaGuardTourAlarm = 271787,
        PalmaMaskingSwitch = 271788,
        PalmaPage = 271789,
        PalmaPopup = 271790,
        PalmaStopLost = 271791,
        PalmaWrongWay = 271792,
        Pan = 271793,
        Pane = 271794,
        Panic = 271795,
        PanicClear = 271796,
        PanoramicCameras = 271797,
        Parallel = 271798,
        ParkingSpaceOccupiedTrigger = 271799,
        ParticipantAction = 271800,
        PATROL = Patrol,
        PatrolFolder = 271801,
        PatrolRoot = 271802,
        PatrolsPath = 271803,
        pController = 271804,
        PerdatoCounting = 271805,
        PERMISSION_GROUP = 271806,
        PERSONALFOLDER = 271807,
        PersonalLayer = 271808,
        PlmvLane = 271809,
        Plugin = 271810,
        POD_ROOT = 271811,
        Portal = 271812,
        PoSClient = 271813,
        PresetPosition = 271814,
        PRIMARYNODE = 271815,
        Printer = 271816,
        ProcessingClient = 271817,
        Profile = 271818,
        ProfileFolder = 271819,
        ProfileRoot = 271820,
        Profiles = Profile,
        ProfilesPath = 271821,
        ProfileStandard = 271822,
        ProfileSystem = 271823,
        PTZ_CAMERA = 271824,
        PTZ_CAMERA_GENERIC_PTZ_LENS = 271825,
        PTZ_NETWORK_CAMERA = 271826,
        PtzControlPoint = 271827,
        PtzControlPointGroup = 271828,
        PtzOperation = 271829,
        PtzPatrol = 271830,
        PtzPatrolControlPoint = 271831,
        PtzPatrolGroup = 271832,
        PublicAddressGroupAction = 271833,
        PublicAddressInput = 271834,
        Query = 271835,
        RawInputPin = 271836,
        RawInputPinGroup = 271837,
        RE_AUDIO_SOURCE = 271838,
        RealVideoSource = 271839,
        RECOGNITION_GROUP = 271840,
        RECOGNITION_LANE = 271841,
        RecognitionEntity = 271842,
        Recorder_VS_Mobotix = 271843,
        RECORDING_PROFILE = 271844,
        RecordingServer = 271845,
        RecordingSource = 271846,
        RECORDIROCOOPCONTACT = 271847,
        RECORDIROMODULE = 271848,
        RECORDIROSYSTEM = 271849,
        RelayButton = 271850,
        RelayIn = 271851,
        RelayOut = 271852,
        ReleaseUnknownEntity = 271853,
        ReliabilityEngine = 271854,
        REMOTECLIENT = 271855,
        ReportableNode = 271856,
        ReportDefinition = 271857,
        ReportModeTemplates = 271858,
        ReproductionClient = 271859,
        ReproductionProfile = 271860,
        RETYPE_VCA_API_CHANNEL = 271861,
        RETYPE_VCA_GENERIC = 271862,
        RETYPE_VCA_LPR_ACTION_TYPESTART = 271863,
        RETYPE_VCA_TRIGGER_GENERIC = 271864,
        RETYPE_VCALPR_VCACHANNEL = 271865,
        RETYPE_VCALPR_VCALANE = 271866,
        RETYPE_VIDEODEVICE = 271867,
        RETYPE_VIDEODEVICE_CATEGORY = 271868,
        RETYPE_VIDEOSERVER = VideoServer,
        REVIEW_RIGHT = 271869,
        RightEntity = 271870,
        Role = 271871,
        Room = 271872,
        RTSPSTREAM_DEFAULT = 271873,
        RULE = 271874,
        RuleTriggerCommandGroup = 271875,
        RunCommand = 271876,
        RUNTIME = Runtime,
        RUNTIME_ANALYTICS_SERVER_3D = 271877,
        RUNTIME_GENERIC_ACCESS_CONTROL = RuntimeGenericAccessControl,
        RUNTIME_GENERIC_ACCESS_CONTROL_MODULE = 271878,
        RuntimeAccessControlModule = 271879,
        RuntimeAnalyticsServer = 271880,
        RuntimeAnalyticsServer2D = 271881,
        RuntimeAnalyticsServer3D = RUNTIME_ANALYTICS_SERVER_3D,
        RuntimeAvExport = 271882,
        RuntimeAxisBodyCamConnector = 271883,
        RuntimeBviServer = 271884,
        RuntimeColourTracking = 271885,
        RuntimeCrossingDetection = 271886,
        RuntimeDataHandlerDataArchiver = 271887,
        RuntimeDataHandlerDataArchiverModule = 271888,
        RuntimeEnvironmentsPath = 271889,
        RuntimeGatewayServer = 271890,
        runtimegenericdvr = 271891,
        RuntimeIntrusion = 271892,
        RuntimeLoitering = 271893,
        RuntimeLpr = RuntimeLPR,
        RuntimeLprGeneric = 271894,
        RuntimeLprSai = 271895,
        RuntimeLprSaiDevice = 271896,
        RuntimeMetadataConnector = 271897,
        RuntimeMotionSensorChannel = 271898,
        RuntimeObjectCountingChannel = 271899,
        RuntimeOcclusionSensorChannel = 271900,
        RuntimeOVAnalysis = 271901,
        RuntimeProcessingUnit = 271902,
        RuntimeSceneChangeChannel = 271903,
        RuntimeSceneDelta = 271904,
        RuntimeStabilization = 271905,
        RuntimeStopDetection = 271906,
        RuntimeStopSensorChannel = 271907,
        RuntimeStreamer2 = 271908,
        RuntimeTamperDetection = 271909,
        RuntimeTamperingSensorChannel = 271910,
        RuntimeTelephonyService = 271911,
        RuntimeTranscodingGateway = 271912,
        RuntimeTranscondingGateway = 271913,
        RuntimeTranscondingGateway1 = 271914,
        RuntimeTranscondingGateway1Channel = 271915,
        RuntimeUnauthorizedAccessChannel = 271916,
        runtimevcaapi = RuntimeVcaApi,
        RuntimeVcaApi3D = 271917,
        RuntimeVcaApi3DServer = 271918,
        RuntimeVcaApiCamera = 271919,
        RuntimeVcaApiChannel = 271920,
        RuntimeVcaApiCloud = 271921,
        RuntimeVcaApiDevice = 271922,
        RuntimeVcaApiEdge = 271923,
        RuntimeVcaApiGeneric = 271924,
        RuntimeVcaApiServer = 271925,
        RuntimeVcaChannel = 271926,
        RuntimeVcaChannelGeneric = 271927,
        RuntimeVcaChannelModule = 271928,
        RuntimeVcaPipeline = 271929,
        runtimevcapipeline = RuntimeVcaPipeline,
        RuntimeVcaPipelineLPR = 271930,
        RuntimeVcaPipelineLPRLane = 271931,
        RuntimeVersatileApplication = 271932,
        RuntimeVideoAnalysis = 271933,
        runtimevideoanalysis = RuntimeVideoAnalysis,
        RuntimeVideoAnalyticsChannel = 271934,
        RuntimeVmd = 271935,
        RVA = 271936,
        Scene = 271937,
        Schedule = 271938,
        ScheduledExport = 271939,
        SchedulerTask = 271940,
        SchedulerTaskGroup = 271941,
        ScheduleSystem = 271942,
        Schneider_Intercom_ICX = SchneiderIntercom,
        SchneiderGND = GND,
        SchneiderIntercom = 271945,
        SchneiderIntercomTrigger = 271946,
        Screen = VideowallScreen,
        ScreenLayout = 271948,
        ScreenModule = 271949,
        Script = 271950,
        ScriptJob = 271951,
        SecuritySetting = SecuritySettings,
        SeiAccessControl = 271952,
        SeiDevice = 271953,
        SeiItem = 271954,
        SendViewerChatMessage = 271955,
        Sensor = 271956,
        SEQUENCE = 271957,
        Sequence = SEQUENCE,
        SequenceFolder = 271958,
        SequencesPath = 271959,
        SERIAL_INTERFACE = 271960,
        Server = 271961,
        ServerButton = 271962,
        ServerGroup = 271963,
        ServerInfo = 271964,
        ServerSet = 271965,
        ServiceDeviceManager = 271966,
        ServiceEntity = 271967,
        ServiceFailed = 271968,
        ServiceModuleDB = 271969,
        ServicePLCModule = 271970,
        ServiceVariable = 271971,
        SET = 271972,
        SetImageTaskManagementSystem = 271973,
        SevmsVirtualDeviceSolnedorONVIF = 271974,
        Share = 271975,
        SiemensSistoreCX = 271976,
        SignalButton = 271977,
        SimpleCamera = 271978,
        SingleSideLPRDriver = 271979,
        SiPassControl = SiPassDevice,
        SIPASSDEVICE = SiPassDevice,
        SiPassDoor = 271981,
        SiPassDoorLocked = 271982,
        SiPassDoorsetUsingDac2 = 271983,
        SiPassIntegration = 271984,
        SiPassObject = 271985,
        SiPassTimezone = 271986,
        SirenPin = 271987,
        SirenPinGroup = 271988,
        Site = 271989,
        SiteGroup = 271990,
        SMILE_Folder = 271991,
        SnapshotToS3 = 271992,
        SNMPServerSettings = SnmpServer,
        SNMPTrap = 271994,
        SNMPTrapDestination = SNMPServerSettings,
        SOLNEDOR_ANALYTICS_OV_DEVICE = 271996,
        SOLNEDOR_ANALYTICS_OV_PEDESTRIAN_TRACKER_INDOOR = 271997,
        SOLNEDOR_ANALYTICS_OV_PERSON_COUNTER = 271998,
        SOLNEDOR_ANALYTICS_OV_QUEUE_MANAGEMENT = 271999,
        SOLNEDOR_ANALYTICS_OV_VEHICLE = 272000,
        SOLNEDOR_ENTITY_BASIC = 272001,
        SOLNEDOR_ENTITY_CAMERASEQUENCE = 272002,
        SOLNEDOR_ENTITY_ROOT = 272003,
        SOLNEDOR_MEDIA_PULL_DEVICE_H264_BOSCH = 272004,
        SOLNEDOR_MEDIA_PULL_DEVICE_MPEG4_BOSCH = 272005,
        SolneDorViewConfig = 272006,
        SolneDorViewConfigFolder = 272007,
        SPC = 272008,
        SPC_AREA = 272009,
        SPC_DEVICE = SPCDevice,
        SPC_DIRECTIONAL_AREA = 272010,
        SPC_RULE = 272011,
        SPCAreaActive = 272012,
        SPCAreaEntity = 272013,
        SPCAreaInactive = 272014,
        SPCAREATRIGGER_CLEARED = 272015,
        SPCAREATRIGGER_SET = 272016,
        SpcEventTrigger = 272017,
        SPCZoneDeInhibit = 272018,
        SPCZoneDeIsolate = 272019,
        SPCZoneInhibit = 272020,
        SPCZoneIsolate = 272021,
        SpecialControlCommand = 272022,
        SPS_DEVICE = 272023,
        SRPCEndpoint = 272024,
        sssDrawing = 272025,
        sssEntityNumbersMaps = 272026,
        sssEntityNumbersWebpages = 272027,
        StandardRecordingComponent = 272028,
        START_RECORDING = 272029,
        StartAction = 272030,
        StateGroup = 272031,
        Station = 272032,
        Status = 272033,
        StatusTimer = 272034,
        STOP_RECORDING = 272035,
        StopAction = 272036,
        StorageDevice = 272037,
        StreamInformationRecorderMdbStatus = 272038,
        StreamingDevice = 272039,
        StructEntry = 272040,
        StructHomeTabRow = 272041,
        SubCoreService = 272042,
        SupervisionTrigger = 272043,
        SwitchPTZPreset = 272044,
        SwitchViewQuality = 272045,
        SyncOutputPin = 272046,
        SyntheticFolder = 272047,
        SystemConnectionMappingAlarm = 272048,
        SystemDMSRelayCommand = 272049,
        SystemExclusive = 272050,
        SystemGroup = 272051,
        SystemPath = 272052,
        SystemReconnectCommand = 272053,
        SystemSettings = 272054,
        SystemSettingsCameraManagement_OwnDVREntry = 272055,
        SystemStartDMSCommand = 272056,
        SystemState = 272057,
        SystemStateAlarm = 272058,
        T2GatewayVideoSource = 272059,
        Tab = 272060,
        Tag = 272061,
        TagCategory = 272062,
        Tampering = 272063,
        Task = Button,
        TcpEvent = 272065,
        TDSI = 272066,
        TdsiTrigger = 272067,
        TeleatIOBoard = 272068,
        TeleatIOBoard_InputPin = 272069,
        TeleatIOBoard_OutputPin = 272070,
        Template = 272071,
        TemplateGroup = 272072,
        tHWMotionDetectionInput = 272073,
        Tilt = 272074,
        TIME_RANGE = TimeRange,
        TimeClass = 272075,
        Timeline = 272076,
        TimePattern = 272077,
        TimeProfile = 272078,
        Timer = 272079,
        TIMERANGE = TimeRange,
        TimeRangesPath = 272080,
        TimeTable = 272081,
        TimeTemplate = 272082,
        TimeView = 272083,
        TimeViewGroup = 272084,
        TLS_CERTIFICATE = 272085,
        tMD_Channel = 272086,
        tOVA_DigitalInput = 272087,
        TRANS_CODING_GATEWAY_CHANNEL = 272088,
        TranscodingEngine = RuntimeTranscondingGateway,
        TranscodingGateway = 272090,
        TranscodingGatewayBvms = 272091,
        TransCodingGatewayChannel = TRANS_CODING_GATEWAY_CHANNEL,
        TranscodingGatewayChannelBvms = 272092,
        TranscodingGatewayChannelSolneDor = TransCodingGatewayChannelSolneDor,
        TranscodingGatewayNgp = 272093,
        transcondinggateway = 272094,
        TransferArchive = 272095,
        TransferServerService = 272096,
        TREE_CONFIGURATION_ACTIONS = 272097,
        TREE_CONFIGURATION_ALARMS = 272098,
        TREE_CONFIGURATION_GROUPS = 272099,
        TREE_CONFIGURATION_GROUPS_GROUP = 272100,
        TREE_CONFIGURATION_GROUPS_PROFILE = 272101,
        TREE_CONFIGURATION_HARWARE_OTHERDEVICES = 272102,
        TREE_CONFIGURATION_PATROLS = 272103,
        TREE_CONFIGURATION_PROFILES = 272104,
        TREE_CONFIGURATION_SERVERS = 272105,
        TREE_CONFIGURATION_SYSTEM = 272106,
        TREE_CONFIGURATION_SYSTEM_CAMERAS = 272107,
        TREE_CONFIGURATION_TIMERANGES = 272108,
        TREE_CONFIGURATION_USERS = 272109,
        TREE_CONFIGURATION_USERS_PROFILE = 272110,
        TREE_CONFIGURATION_USERS_USER = 272111,
        TreeBranch = 272112,
        TRIGGER = Trigger,
        TRIGGER_ALARM = 272113,
        TRIGGER_ALARM_CALLBUTTON = 272114,
        TRIGGER_ALARM_EVENT = 272115,
        TRIGGER_ALARM_MEDIA = 272116,
        TRIGGER_ALARM_MOTION = 272117,
        TRIGGER_ALARM_OFFLINE = 272118,
        TRIGGER_ALARM_ONLINE = 272119,
        TRIGGER_ALERT_ANALYTICS = 272120,
        TRIGGER_CALLERRGB = 272121,
        TRIGGER_CAMERA_EVENT = 272122,
        TRIGGER_EXTERNAL = 272123,
        TRIGGER_FIXED_BASICRESTRICTION = 272124,
        TRIGGER_FIXED_GD2SCHAN = 272125,
        TRIGGER_FIXED_GD2SIPADDRESS = 272126,
        TRIGGER_FIXED_GD2SMEDIA = 272127,
        TRIGGER_FIXED_GD2SPRIORITY = 272128,
        TRIGGER_FIXED_GD2SRESTRICTION = 272129,
        TRIGGER_FIXED_GD2SSOURCE = 272130,
        TRIGGER_FIXED_GD2SSPEED = 272131,
        TRIGGER_FIXED_GD2STIME = 272132,
        TRIGGER_FIXED_GD2STIMECODE = 272133,
        TRIGGER_FIXED_GD2SUSERNAMEPASSWORD = 272134,
        TRIGGER_FIXED_IPADDRESS = 272135,
        TRIGGER_FIXED_SIPCALLNUMBER = 272136,
        TRIGGER_FIXED_SIPIPADDRESS = 272137,
        TRIGGER_FIXED_SIPUSERNAMEPASSWORD = 272138,
        TRIGGER_FIXED_SOURCE = 272139,
        TRIGGER_FIXED_USERNAMEPASSWORD = 272140,
        TRIGGER_MEDIASOURCE = 272141,
        TRIGGER_MEDIASOURCE_SCHEDULE = 272142,
        TRIGGER_SYSTEM = 272143,
        TRIGGER_TIMER = 272144,
        TRIGGER_TIMER_DAY = 272145,
        TRIGGER_TIMER_MONTH = 272146,
        TRIGGER_TIMER_PERIODICAL = 272147,
        TRIGGER_TIMER_WEEK = 272148,
        TRIGGER_TIMER_YEAR = 272149,
        TriggerActionsAlarm = 272150,
        TriggerButton = 272151,
        TriggerCommand = 272152,
        TriggerCommandGroup = 272153,
        TriggerGenericEventTriggerTotal = 272154,
        TriggerTypeButton = Button,
        TriggerVa = TriggerVA,
        TwilioPhoneline = 272155,
        TwilioSmsMms = 272156,
        TwilioVoiceCall = 272157,
        TYPE_ENTITYTYPE = 272158,
        TYPE_ENTITYTYPE_FOLDER = 272159,
        TYPE_ENTITYTYPE_TIMERANGE = 272160,
        TYPE_IP_CAMERA_PROTOTYPE = 272161,
        TYPE_KBD_BUTTON = 272162,
        TYPE_LAYER = 272163,
        TYPE_LICENSEPLATEGROUP = 272164,
        TYPE_LPRVCAANALYTYSISMODULE = 272165,
        TYPE_QUADRANT_PROTOTYPE = 272166,
        TYPE_SGS = 272167,
        TypeVideoServerEntity = 272168,
        TypeVideosource_Inverspulse = 272169,
        TypeVideosource_OutputHigh = 272170,
        TypeVideosource_OutputHighPulse = 272171,
        TypeVideosource_OutputLow = 272172,
        TypeVideosource_OutputLowPulse = 272173,
        TypeVideosourceEntity = 272174,
        TypeVideowallScreenEntity = 272175,
        TypeVideowallScreenLayoutEntity = 272176,
        TypeVideowallScreenModuleEntity = 272177,
        TypeVS_DigitalInputHigh = 272178,
        TypeVS_DigitalInputLow = 272179,
        TypeVS_DigitalOutputHigh = 272180,
        TypeVS_DigitalOutputLow = 272181,
        Undefined = 272182,
        UNKNOWN = Unknown,
        UnusualBehaviourTrigger = 272183,
        Upert = 272184,
        USER = User,
        USER_DEFINED_DM = 272185,
        USER_DEFINED_VIDEOSOURCE = 272186,
        USER_EMAIL_LIST = UserEmailList,
        USER_ROOT = 272187,
        UserButton = 272188,
        UserConfig = 272189,
        UserEMailList = UserEmailList,
        UserFolder = 272190,
        UserGroup = 272191,
        UserGroupProfile = 272192,
        UserRight = 272193,
        UsersPath = 272194,
        V1_LAYER = 272195,
        VA_DEVICE_CONNECTION_COMMAND = 272196,
        VA_DEVICE_INFO = VaDeviceInfo,
        VASettings30 = 272197,
        VASettings31 = 272198,
        VCA_PLUGIN_CHANNEL_CONFIGURATION = 272199,
        VCAAPICHANNEL = 272200,
        VCAApiChannel = VCAAPICHANNEL,
        VcaApiChannel = VCAAPICHANNEL,
        VcaApiModule = RuntimeVcaApi,
        VcaApiPlugin = 272202,
        VCABadSignalTrigger = 272203,
        VCABreachedRuleTrigger = 272204,
        VCAChannel = 272205,
        VcaChannel = VCAChannel,
        VCALane = 272206,
        VcaLprChannel = 272207,
        VcaLprLane = 272208,
        VcaModule = 272209,
        VCAUnknownViewTrigger = 272210,
        VectorInput = 272211,
        VersatileRuntimeEntity_GenericDVR = 272212,
        VersatileRuntimeEntity_VideoServers = 272213,
        Video = VideoSource,
        VIDEO_ANALYTICS_TRIGGER = 272215,
        VIDEO_ARCHIVE = 272216,
        VIDEO_CAMERA = 272217,
        VIDEO_ECMOUTPUT_EX = 272218,
        VIDEO_SERVER = VideoServer,
        VIDEO_SOURCE = VideoSource,
        VIDEO_SOURCE_ALARM_REC_START = AlertRecordingStart,
        VIDEO_SOURCE_ALARM_REC_STOP = AlertRecordingStop,
        VIDEO_SOURCE_CAMERA = 272219,
        VIDEO_STREAM = 272220,
        VIDEO_VIDEOSERVER_INTERCAM = 272221,
        VIDEO_WALL = 272222,
        VIDEOANALYSIS = VideoAnalysis,
        VideoAnalysis_LocalAgent = 272223,
        VideoAnalysis_LocalAgentVirtual = 272224,
        VideoAnalysis_ReferenceImageAndTamperDetection = 272225,
        VideoAnalysis_ReferenceImageDeviationTrigger = 272226,
        VideoAnalysis_VideoLossTrigger = 272227,
        VideoAnalysisChannel = 272228,
        VideoAnalysisModule = 272229,
        VideoAnalysisMotionDetection = 272230,
        VideoAnalysisRule = 272231,
        VideoAnalysisTrigger = 272232,
        VideoAnalyticsLicensePlateRecognition = 272233,
        VideoAnalyticsMotiondetectionServerBased = 272234,
        VideoAnalyticsOutput = 272235,
        VideoAnalyticsServerSideTriggerCameraChecked = 272236,
        VideoAnalyticsServerSideTriggerCameraFail = 272237,
        VideoAnalyticsServerSideTriggerTampering = 272238,
        VideoCamera = VIDEO_CAMERA,
        VIDEOCHANNEL = 272239,
        VideoClient = 272240,
        VideoConfiguration = 272241,
        VideoDevice = 272242,
        VideoInput = 272243,
        VideoInputUnit = 272244,
        VideoLoss = 272245,
        VideoMotionTrigger = 272246,
        VideoPatrol = Patrol,
        VideoRAbsPlus = 272248,
        VIDEOSEQUENCE = Tour,
        VideoSequence = VIDEOSEQUENCE,
        VideoServer_GRANDEYE_HALOCAM = 272250,
        VideoServerRoot = 272251,
        VIDEOSOURCE = VideoSource,
        VideoSourceAxis = VideoSource_AXIS,
        VideoSourceAxisArgos400x400 = 272252,
        VideoSourceAxisFisheye = 272253,
        VideoSourceAxisFisheyePanorama = 272254,
        VideoSourceAxisQ360x = 272255,
        VideoSourceFake = 272256,
        VideoSourceSentry360_Ceiling360 = 272257,
        VideoTacticalMap = VideowallLayout,
        VideoWall = VIDEO_WALL,
        Videowall = VIDEO_WALL,
        VIDEOWALL_LAYOUT = VideowallLayout,
        VIDEOWALL_LAYOUTS = VideowallLayout,
        VideowallColumn = 272259,
        VideoWallLayout = VideowallLayout,
        VideowallLine = 272260,
        VIDEOWALLMAP = 272261,
        VideowallMap = VIDEOWALLMAP,
        VIDEOWALLMAP2 = 272262,
        VideowallMap_Wall = 272263,
        VideowallMirror = 272264,
        VideowallMirror_AutomaticConfiguration = 272265,
        VideowallModule = 272266,
        VIDEOWALLS = VIDEO_WALL,
        VideowallScreenLayout = 272267,
        View = 272268,
        VIEWINGCLIENT = 272269,
        VIRTUAL = 272270,
        Virtual = VIRTUAL,
        VirtualAnalogCamera = 272271,
        VirtualArchive = 272272,
        VirtualButton = 272273,
        VirtualCamera = 272274,
        VirtualTestCam = 272275,
        VirtualVideoSource = 272276,
        VISCUBE = 272277,
        VISCUBECLIENT = 272278,
        VISCUBESYSTEM = 272279,
        VisionLayerEntity = 272280,
        VisionLock = 272281,
        VlcTrigger = 272282,
        VolumeMeasurement = 272283,
        VS_AssignedCamera = 272284,
        VS_AssignedCameraLive = 272285,
        VS_DIGITALPRESETPOSITION = 272286,
        VS_MX_CAM = 272287,
        VS_PRESETPOSITION = 272288,
        VS_VA = 272289,
        VS_VA_CCR = 272290,
        VS_VOIP_CLIENT = 272291,
        VsDigitalPreset = 272292,
        VsPtzPreset = 272293,
        VT_ACTION_EBUESENDTCPMESSAGE_NAME = 272294,
        VT_ACTION_EMAILSENDTRIGGERED_NAME = 272295,
        VT_ACTION_EXPORTFTP_NAME = 272296,
        VT_ACTION_LPRSTART_NAME = 272297,
        VT_ACTION_SPC_AREA_FORCE_SET_NAME = 272298,
        VT_ACTION_SPC_AREA_RESET_ALL_ALARMS_NAME = 272299,
        VT_ACTION_SPC_AREA_SET_NAME = 272300,
        VT_ACTION_SPC_AREA_UNSET_NAME = 272301,
        VT_ACTION_SPC_RULE_DEINHIBIT_NAME = 272302,
        VT_ACTION_SPC_RULE_DEISOLATE_NAME = 272303,
        VT_ACTION_SPC_RULE_INHIBIT_NAME = 272304,
        VT_ACTION_SPC_RULE_ISOLATE_NAME = 272305,
        VT_ACTION_STARTALERTREC_NAME = 272306,
        VT_ACTION_STARTRECORDING_NAME = 272307,
        VT_ACTION_STOPALERTREC_NAME = 272308,
        VT_ACTION_STOPRECORDING_NAME = 272309,
        VT_ACTION_XYZE_TOUR_START_NAME = 272310,
        VT_ACTION_XYZE_TOUR_STOP_NAME = 272311,
        VT_ALARM_CALENDAR_NAME = 272312,
        VT_ENTITY_NUMBER = 272313,
        VT_ENTITY_OBJECT_NAME = 272314,
        VT_SYSTEM_NAME = 272315,
        VT_TRIGGER_LPR_BLACKLIST_NAME = 272316,
        VT_TRIGGER_LPR_UNKNOWN_NAME = 272317,
        VT_TRIGGER_LPR_WHITELIST_NAME = 272318,
        VT_TRIGGER_LPR_WRONGLANE_NAME = 272319,
        VT_TRIGGER_LPR_WRONGTIME_NAME = 272320,
        VT_TRIGGER_VA_BADSIGNAL_NAME = 272321,
        VT_TRIGGER_VA_UNKNOWNVIEW_NAME = 272322,
        VWALL_CAMERA = 272323,
        VWALL_SCREEN = 272324,
        Wall = 272325,
        WAM = 272326,
        Watchdog = 272327,
        WatchdogProfile = 272328,
        Web = 272329,
        Webcam = 272330,
        WebLink = 272331,
        WEBPAGE = WebPage,
        Webpage = WebPage,
        WebpageHistory = 272332,
        WebpageTvWall = 272333,
        WeeklyTimeRange = 272334,
        Workspace_ActiveWindow_Actions = 272335,
        Workspace_AllWindows_Actions = 272336,
        WorkstationClient = 272337,
        World = 272338,
        Zoom = 272339,
        SMARTLIC_VIDEOSERVER = VideoServer,
        SMARTLIC_VIDEOSOURCE = VideoSource,
        ARCHIVESERVER = VideoServer_ARCHIVE,
        ACCESS_UNIT_PERIPHERAL_DEVICE = 272340,
        // The analysis channel types the counting settings list rules of (as SolneDorEntityType.*): own values, as
        // no declared member stands for them.
        SolneDorVideoAnalysisChannelType = 272900,
        WSVideoAnalysisChannelType = 272901,
        // The configuration tree's names for an access-controlled door and for a keyboard, whose buttons are TYPE_KBD_BUTTON.
        TYPE_CAC_DOOR = ACCESS_CONTROLLED_DOOR,
        TYPE_KBD = 272902,
        // The rights tree's web client, whose rights the rights check limits: an own value, as no declared member stands for it.
        ClientWeb = 272903,
        // The analysis channels the add-rule dialog offers no scene change for: motion detection is the declared member,
        // content detection, which no declared member stands for, takes an own value.
        VIDEOANALYTICS_CHANNEL_MOTION_DETECTION = VideoAnalysisMotionDetection,
        VIDEOANALYTICS_CHANNEL_CONTENT_DETECTION = 272904,
	}
}
