namespace SolneDor.Base
{
	/// <summary>
	/// ID's für die Entries im Baum
	/// </summary>
	public enum EntityID : long
    {
        #region Ganz oben
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Logischer Root
        /// </summary>
        LogicalRoot = 0,

        /// <summary>
        /// Physischer Root
        /// </summary>
        PhysicalRoot = 1,
        #endregion

        #region Vorrübergehende Aliase. Sollen durch die Namen der Logischen und Physischen Roots ersetzt werden
        /// <summary>
        /// Obsolete: Use EntityID.LogicalRoot instead
        /// </summary>
        [System.Obsolete("Use EntityID.LogicalRoot instead")]
        RootUser = LogicalRoot,

        /// <summary>
        /// Obsolete: Use EntityID.PhysicalRoot instead
        /// </summary>
        [System.Obsolete("Use EntityID.PhysicalRoot instead")]
        RootAdmin = PhysicalRoot,
        #endregion

        #region Spezielle Manager. Verteilt auf die Roots
        /// <summary>
        /// Core Service
        /// </summary>
        CoreService = 2,

        /// <summary>
        /// Crypto Service
        /// </summary>
        CryptoService = CoreService,

        /// <summary>
        /// Object-Manager
        /// </summary>
        AuthorizationMgr = 3,

        /// <summary>
        /// Event-Manager
        /// </summary>
        EventMgr = 4,

        /// <summary>
        /// Alarm-Manager
        /// </summary>
        AlarmMgr = 5,

        /// <summary>
        /// Obsolete: Vertical solution cit (cash in transit) is not supported in Cayuga
        /// </summary>
        [System.Obsolete("Vertical solution cit (cash in transit) is not supported in Cayuga")]
        CITMgr = 7,

        /// <summary>
        /// Obsolete: Vertical solution pos (point of sale) is not supported in Cayuga
        /// </summary>
        [System.Obsolete("Vertical solution pos (point of sale) is not supported in Cayuga")]
        POSMgr = 8,

        /// <summary>
        /// Obsolete: Vertical solution atm (automatic telling machine) is not supported in Cayuga
        /// </summary>
        [System.Obsolete("Vertical solution atm (automatic telling machine) is not supported in Cayuga")]
        ATMMgr = 9,

        /// <summary>
        /// Obsolete: Use GlobalOcrSettings instead
        /// </summary>
        [System.Obsolete("Use EntityID.GlobalOcrSettings")]
        LprMgr = 10,

        /// <summary>
        /// Automatic number plate recognition
        /// </summary>
        GlobalOcrSettings = LprMgr,
        #endregion

        #region Verschiedenes unter Logical Root
        /// <summary>
        /// Nutzer
        /// </summary>
        Users = 30,

        /// <summary>
        /// Benutzergruppen
        /// </summary>
        Groups = 31,
        #endregion

        #region Unterhalb von Nutzer
        /// <summary>
        /// Administrator Profil
        /// </summary>
        AdministratorProfile = 1000,

        /// <summary>
        /// Der Administrator
        /// </summary>
        AdministratorUser = 1001,

        /// <summary>
        /// Dienst Benutzer
        /// </summary>
        ServiceUser = 1002,

        /// <summary>
        /// Active Directory Benutzer
        /// </summary>
        ActiveDirectoryUser = 1003,

        /// <summary>
        /// Unbekannter Nutzer
        /// </summary>
        UnknownUser = 1010,

        /// <summary>
        /// Administratoren Profil, welches von der Administratorengruppe verwendet wird.
        /// </summary>
        AdministratorsProfile = 1020,

        /// <summary>
        /// Administratoren Gruppe
        /// </summary>
        AdministratorsGroup = 1022,

        /// <summary>
        /// Third Party Library
        /// </summary>
        ThirdParty = 51,
        #endregion

        #region Unterhalb vom Physischen Root
        /// <summary>
        /// Darunter liegen alle Geräte im System.
        /// </summary>
        Computers = 100,
        #endregion

        #region Unterhalb von Computers
        /// <summary>
        /// Darunter liegen alle Geräte eines Computers (Cams, Relais,...)
        /// </summary>
        Devices = 101,

        /// <summary>
        /// Darunter liegen Zeiten. Für Zeitsteuerungen und damit ausgelöste Aktionen
        /// </summary>
        Times = 102,
        #endregion

        #region Unterhalb von Logischer Root
        /// <summary>
        /// Der Eintrag für alle Anzeigevarianten
        /// </summary>
        Profiles = 103,

        /// <summary>
        /// Darunter liegen die Ordner für Video Classifications 
        /// </summary>
        VideoClassifications = 112,
        #endregion

        #region Unterhalb von Profile

        /// <summary>
        /// Darunter liegen Sequences mit Layern.
        /// </summary>
        Sequences = 114,

        /// <summary>
        /// Darunter liegen alle Layer
        /// </summary>
        Layers = 104,

        /// <summary>
        /// Darunter liegen Werkzeugleisten und Buttons
        /// </summary>
        System = 105,

        /// <summary>
        /// Maps
        /// </summary>
        Maps = 106,

        /// <summary>
        /// Darunter liegen Buttons
        /// </summary>
        Buttons = 107,

        /// <summary>
        /// Darunter liegen die Remote-Stationen.
        /// </summary>
        REs = 108,

        /// <summary>
        /// Darunter liegen die Patrouillen.
        /// </summary>
        Patrols = 109,

        /// <summary>
        /// Darunter liegen Videowalls mit Layern.
        /// </summary>
        Videowalls = 115,

        /// <summary>
        /// Darunter liegen WebPages
        /// </summary>
        WebPages = 111,

        /// <summary>
        /// Darunter liegen License Plate Recognition Groups
        /// </summary>
        LicensePlateGroups = 113,
        #endregion

        #region Unterhalb von System

        /// <summary>
        /// Einstellungen für die Datensicherung
        /// </summary>
        Backup = 1050,

        /// <summary>
        /// Kalender im System
        /// </summary>
        Calendar = 1051,

        /// <summary>
        /// Server Einstellungen
        /// </summary>
        Server = 1052,

        /// <summary>
        /// Linkliste für E-Mails
        /// </summary>
        EMailList = 1053,

        /// <summary>
        /// SNMP Server Einstellungen
        /// </summary>
        SNMPServer = 1055,

        /// <summary>
        /// NAT Server Einstellungen
        /// </summary>
        NATList = 1056,

        /// <summary>
        /// ebues Server Einstellungen
        /// </summary>
        EbuesServer = 1057,

        /// <summary>
        /// Blob relation entities
        /// </summary>
        BlobEntityRelation = 1059,

        /// <summary>
        /// Stores mobile cam connect status. E.g. that a client is connected with a specific entity or lost connection.
        /// </summary>
        MobileCamStatus = 1060,

        /// <summary>
        /// NumberContainer Einstellungen (Prefix/ Quickdialer)
        /// </summary>
        EntityNumbers = 1061,

        /// <summary>
        /// Alarm WatchDog Server
        /// </summary>
        AlarmWatchDogServer = 1062,

        /// <summary>
        /// Darunter liegen alle Alarm Classifications
        /// </summary>
        AlarmClassifications = 116,

        /// <summary>
        /// (Obsolete: since R14): Enthält die Zuordnungen zwischen den Branch-Entities und den Customer-Group-Entities
        /// </summary>
        [System.Obsolete("Obsolete since R14")]
        BranchGroupRelation = 1065,

        /// <summary>
        /// Enthält die Templates für den Report Modus
        /// </summary>
        ReportModeTemplates = 1066,

        /// <summary>
        /// Benutzerdefinierte Medieninformationen
        /// </summary>
        CustomMediaInfo = 1067,

        /// <summary>
        /// Beinhaltet allgemeine Einstellungen zur Sicherheit
        /// </summary>
        SecuritySettings = 1068,

        /// <summary>
        /// List with advanced map items. Sperate entry to avoid object bloat within the map entity.
        /// </summary>
        AdvancedMapElementList = 1069,

        /// <summary>
        /// Containes all entity labels.
        /// </summary>
        EntityLabelList = 1072,
        #endregion
        // Names that callers use beside the ones above: another spelling points at that member (the entity name mapper's
        // paths at the entries they name, the ones that have no EntityName resource of their own), the others take values
        // that no member had.
        EID_PATH_ALARMS = AlarmMgr,
        EID_PATH_AUTH = AuthorizationMgr,
        EID_PATH_EBUES = EbuesServer,
        EID_PATH_EMAILS = EMailList,
        EID_PATH_ENTITYLABELLIST = EntityLabelList,
        EID_PATH_ENTITYNUMBER = EntityNumbers,
        EID_PATH_EVENTS = EventMgr,
        EID_PATH_LPR = GlobalOcrSettings,
        EID_PATH_USER = Users,
        EID_VERSION = 1082,
    }
}
