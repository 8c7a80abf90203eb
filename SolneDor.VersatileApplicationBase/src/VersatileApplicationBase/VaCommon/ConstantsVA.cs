/*
 * Holds the shared names and default values for module configuration: per-module limits,
 * per-module table names, the column names used in those tables, defaults, the config file names,
 * relative folder names and the executable name.
 */
namespace SolneDor.VersatileApplicationBase.VaCommon
{
    public class ConstantsVA
    {
        /// <summary>
        /// Each MAX_MODULE_ value pairs with the TABLENAME_ constant of the same suffix; only 1 and
        /// -1 occur here, and their meaning lies with the code that reads them.
        /// </summary>
        public const int MAX_MODULE_LPR = 1;
        public const int MAX_MODULE_DIGITAL_BARRIERS = -1;
        public const int MAX_MODULE_TRANSCODING = -1;
        public const int MAX_MODULE_SGS = 1;
        public const int MAX_MODULE_VCA_API = -1;
        public const int MAX_MODULE_AV_EXPORT = 1;
        public const int MAX_MODULE_ANALYTICS_PIPELINE = -1;
        public const int MAX_MODULE_GENERIC_ACCESS_CONTROL = -1;
        public const int MAX_MODULE_EVENT_INTERFACE = -1;
        public const int MAX_MODULE_AXIS_BODY_CAM = -1;

        /// <summary>
        /// Table names follow no single pattern from module to module, so they must be used exactly
        /// as written here and cannot be built from the module name.
        /// </summary>
        public const string TABLENAME_LPR = "SolneDorLPRConfig";
        public const string TABLENAME_DIGITAL_BARRIERS = "BrateRioAnalyticsServer";
        public const string TABLENAME_TRANSCODING = "SolneDorTransgateConfig";
        public const string TABLENAME_SGS = "SolneDorSGSConfig";
        public const string TABLENAME_VCA_API = "SolneDorVcaApi";
        public const string TABLENAME_AV_EXPORT = "SolneDorAVExport";
        public const string TABLENAME_ANALYTICS_PIPELINE = "SolneDorAnalyticsPipeline";
        public const string TABLENAME_GENERIC_ACCESS_CONTROL = "GenericAccessControlConfig";
        public const string TABLENAME_EVENT_INTERFACE = "EventInterface";
        public const string TABLENAME_AXIS_BODY_CAM = "AXIS_BWC_Connector";

        /// <summary>
        /// Several constant names differ from their text, such as COLUMN_NAME_FORCE32 for "x86" and
        /// COLUMN_NAME_RESTART_MODE for "PeriodicRestart". Changing the text changes which column
        /// is read, while renaming a constant does not.
        /// </summary>
        public const string COLUMN_NAME_NAME = "Name";
        public const string COLUMN_NAME_CONFIG_ID = "ConfigID";
        public const string COLUMN_NAME_FORCE32 = "x86";
        public const string COLUMN_NAME_MODUL_IP = "ModulIP";
        public const string COLUMN_NAME_MODUL_PORT = "ModulPort";
        public const string COLUMN_NAME_MASTER_IP = "MasterServerIP";
        public const string COLUMN_NAMEMASTER_PORT = "MasterServerPort";
        public const string COLUMN_NAME_SERVER_IP = "ServerIP";
        public const string COLUMN_NAME_SERVER_PORT = "ServerPort";
        public const string COLUMN_NAME_UDP_PORT = "Port";
        public const string COLUMN_NAME_SERVICE_ID = "ServiceID";
        public const string COLUMN_NAME_LAST_CHANGES = "LastChanges";
        public const string COLUMN_NAME_MAX_QUEUE_LOAD = "MaxQueueLoad";
        public const string COLUMN_NAME_SOAP_IP = "SoapIP";
        public const string COLUMN_NAME_SOAP_PORT = "SoapPort";
        public const string COLUMN_NAME_RTSP_PORT = "RtspPort";
        /// <summary>
        /// Only the column names for the certificate, its password and the FTP passwords are held
        /// here, not any values.
        /// </summary>
        public const string COLUMN_NAME_CERTIFICATE = "Certificate";
        public const string COLUMN_NAME_CERTIFICATE_PASSWORD = "CertificatePassword";
        public const string COLUMN_NAME_VCA_PLUGIN = "VcaPlugin";
        public const string COLUMN_NAME_VCA_PLUGIN_OT = "VcaPluginOT";
        public const string COLUMN_NAME_VCA_PLUGIN_LPR = "VcaPluginLPR";
        public const string COLUMN_NAME_SEI_PLUGIN = "SEIPlugin";
        public const string COLUMN_NAME_FTP_HOST = "FtpHost";
        public const string COLUMN_NAME_FTP_USER = "FtpUser";
        public const string COLUMN_NAME_FTP_PORT = "FtpPort";
        public const string COLUMN_NAME_FTP_PASS = "FtpPass";
        public const string COLUMN_NAME_FTP_OVER_SSL = "FtpOverSSL";
        /// <summary>
        /// The secondary FTP columns repeat the primary set one for one, with a Secondary prefix.
        /// </summary>
        public const string COLUMN_NAME_SECONDARY_FTP_HOST = "SecondaryFtpHost";
        public const string COLUMN_NAME_SECONDARY_FTP_USER = "SecondaryFtpUser";
        public const string COLUMN_NAME_SECONDARY_FTP_PORT = "SecondaryFtpPort";
        public const string COLUMN_NAME_SECONDARY_FTP_PASS = "SecondaryFtpPass";
        public const string COLUMN_NAME_SECONDARY_FTP_OVER_SSL = "SecondaryFtpOverSSL";
        public const string COLUMN_NAME_VIDEO_CODEC = "VideoCodec";
        public const string COLUMN_NAME_INCLUDE_TRACKING_DATA = "IncludeTrackingData";
        public const string COLUMN_NAME_SUPPRESS_PRIVACY_MASKS_IN_AVI_EXPORT_SERVICE = "SuppressPrivacyMasksInAviExportService";
        public const string COLUMN_NAME_INCLUDE_AUDIO = "IncludeAudio";
        public const string COLUMN_NAME_ACTIVE_FTP = "UseActiveFtp";
        public const string COLUMN_NAME_COM_PORT = "ComPort";
        public const string COLUMN_NAME_WORKSTATION_NUMBER = "WorkstationNumber";
        public const string COLUMN_NAME_RESTART_MODE = "PeriodicRestart";
        public const string COLUMN_NAME_NUMBER_OF_SIMULTAN_LICENSES = "NumberOfSimultanLicenses";

        /// <summary>
        /// All defaults are strings, including the port number, so a caller that needs a number
        /// must parse DEFAULT_CORE_PORT. DEFAULT_IP is the IPv4 loopback address.
        /// </summary>
        public const string DEFAULT_IP = "127.0.0.1";
        public const string DEFAULT_VCA_PLUGIN = "default";
        public const string DEFAULT_CORE_PORT = "60000";

        public const string DATA_SET_NAME = "BrateRioConfig";
        /// <summary>
        /// The backup file name is the initial file name with ".bk" appended.
        /// </summary>
        public const string INITIAL_FILE_NAME = "va.conf.xml";
        public const string BACKUP_FILE_NAME = "va.conf.xml.bk";

        /// <summary>
        /// These folder names hold no drive or separator, so they are relative and must be combined
        /// with a base path.
        /// </summary>
        public const string PATH_RELATIVE_VA = "VersatileApplications";
        public const string PATH_RELATIVE_VCA_PLUGIN = "VcaPlugin";
        public const string PATH_RELATIVE_SEI_PLUGIN = "EventPlugins";

        /// <summary>
        /// The friendly name is the executable name without its ".exe" extension.
        /// </summary>
        public const string VA_EXECUTABLE_NAME = "VMS_VA.exe";
        public const string VA_EXECUTABLE_FRIENDLY_NAME = "VMS_VA";


    }
}
