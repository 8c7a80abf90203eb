using System;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Shared settings for the add-on modules. These are const values, so callers compile them in;
    /// after changing one, rebuild every assembly that uses it.
    /// </summary>
    public class ConstantsVA
    {
        /// <summary>
        /// Maximum of LPR configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleLPR = 1;

        /// <summary>
        /// Maximum of Onboard configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleOV = -1;

        /// <summary>
        /// Maximum of DigitalBarriers configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleDigitalBarriers = -1;

        /// <summary>
        /// Maximum of SolneDorAlarmManagerExtension configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleAlarmExtension = -1;

        /// <summary>
        /// Maximum of CCR configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleCCR = 1;

        /// <summary>
        /// Maximum of Transgate configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleTranscoding = -1;

        /// <summary>
        /// Maximum of SGS configs (can also be -1 to indicate unlimited)
        /// </summary>
        public const int MaxModuleSGS = 1;
        /// <summary>
        /// The same rule as the limits above applies here: -1 means no limit, and any other value
        /// is the most configurations allowed for that module type.
        /// </summary>
        public const int MaxModuleVcaApi = -1;
        public const int MaxModuleAvExport = 1;
        public const int MaxModuleAnalyticsPipeline = -1;
        public const int MaxModuleGenericDVR = -1;
        public const int MaxModuleGenericAccessControl = -1;

        /// <summary>
        /// Name of LPR table
        /// </summary>
        public const string TablenameLPR = "SolneDorLPRConfig";

        /// <summary>
        /// Name of Onboard table
        /// </summary>
        public const string TablenameOV = "BrateRioObjectVideo";

        /// <summary>
        /// Name of DigitalBarriers table
        /// </summary>
        public const string TablenameDigitalBarriers = "BrateRioAnalyticsServer";

        /// <summary>
        /// Name of CCR table
        /// </summary>
        public const string TablenameCCR = "SolneDorCCRConfig";

        /// <summary>
        /// Name of TransgateConfig table
        /// </summary>
        public const string TablenameTranscoding = "SolneDorTransgateConfig";
        /// <summary>
        /// Each string must match its database table name exactly. Unlike the others, the two
        /// Generic names have no SolneDor prefix.
        /// </summary>
        public const string TablenameSGS = "SolneDorSGSConfig";
        public const string TablenameVcaApi = "SolneDorVcaApi";
        public const string TablenameAVExport = "SolneDorAVExport";
        public const string TablenameAnalyticsPipeline = "SolneDorAnalyticsPipeline";
        public const string TablenameGenericDVR = "GenericDVRConfig";
        public const string TablenameAlarmManagerExtension = "SolneDorAlarmManagerExtension";
        public const string TablenameGenericAccessControl = "GenericAccessControlConfig";

        // names of columns
        public const String ColumnNameName = "Name";

        /// <summary>
        /// Every GetAll override lists this column first, paired with the ConfigID field.
        /// </summary>
        public const String ColumnNameConfigID = "ConfigID";

        /// <summary>
        /// Name of 32Bit column
        /// </summary>
        public const string ColumnNameForce32 = "x86";

        /// <summary>
        /// Name of Module IP column
        /// </summary>
        public const String ColumnNameModulIP = "ModulIP";

        /// <summary>
        /// Name of Module port column
        /// </summary>
        public const String ColumnNameModulPort = "ModulPort";

        /// <summary>
        /// Name of Master IP column
        /// </summary>
        public const String ColumnNameMasterIP = "MasterServerIP";

        /// <summary>
        /// Name of Master post column
        /// </summary>
        public const String ColumnNamemasterPort = "MasterServerPort";

        /// <summary>
        /// Name of Server IP column
        /// </summary>
        public const String ColumnNameServerIP = "ServerIP";

        /// <summary>
        /// Name of Server port column
        /// </summary>
        public const String ColumnNameServerPort = "ServerPort";

        /// <summary>
        /// Name of UDP Port column
        /// </summary>
        public const String ColumnNameUDPPort = "Port";

        /// <summary>
        /// Name of Service ID column
        /// </summary>
        public const String ColumnNameServiceID = "ServiceID";

        /// <summary>
        /// Name of Time- & Datecolumn
        /// </summary>
        public const String ColumnNameLastChanges = "LastChanges";

        /// <summary>
        /// Columns only some module types use. VaConfigVcaGeneric reads VcaPlugin into PluginPath.
        /// </summary>
        public const string ColumnNameMaxQueueLoad = "MaxQueueLoad";
        public const string ColumnNameSoapIp = "SoapIP";
        public const string ColumnNameSoapPort = "SoapPort";
        public const string ColumnNameRtspPort = "RtspPort";
        public const string ColumnNameCertificate = "Certificate";
        public const string ColumnNameCertificatePassword = "CertificatePassword";
        public const string ColumnNameVcaPlugin = "VcaPlugin";

        /// <summary>
        /// Name of FTP host column
        /// </summary>
        public const String ColumnNameFtpHost = "FtpHost";

        /// <summary>
        /// Name of FTP user column
        /// </summary>
        public const String ColumnNameFtpUser = "FtpUser";

        /// <summary>
        /// Name of FTP Port column
        /// </summary>
        public const String ColumnNameFtpPort = "FtpPort";

        /// <summary>
        /// Name of FTP Password column
        /// </summary>
        public const string ColumnNameFtpPass = "FtpPass";
        /// <summary>
        /// Goes with the primary FTP host, user, port and password columns above.
        /// </summary>
        public const string ColumnNameFtpOverSSL = "FtpOverSSL";

        /// <summary>
        /// Name of secondary FTP host column
        /// </summary>
        public const String ColumnNameSecondaryFtpHost = "SecondaryFtpHost";

        /// <summary>
        /// Name of secondary FTP user column
        /// </summary>
        public const String ColumnNameSecondaryFtpUser = "SecondaryFtpUser";

        /// <summary>
        /// Name of secondary FTP Port column
        /// </summary>
        public const String ColumnNameSecondaryFtpPort = "SecondaryFtpPort";

        /// <summary>
        /// Name of secondary FTP Password column
        /// </summary>
        public const string ColumnNameSecondaryFtpPass = "SecondaryFtpPass";
        /// <summary>
        /// Mirrors FtpOverSSL for the secondary FTP server.
        /// </summary>
        public const string ColumnNameSecondaryFtpOverSSL = "SecondaryFtpOverSSL";
        public const string ColumnNameVideoCodec = "VideoCodec";
        public const string ColumnNameIncludeTrackingData = "IncludeTrackingData";
        public const string ColumnNameSuppressPrivacyMasksInAviExportService = "SuppressPrivacyMasksInAviExportService";
        public const string ColumnNameIncludeAudio = "IncludeAudio";

        /// <summary>
        /// Here the constant names and the column strings differ: ActiveFtp is "UseActiveFtp" and
        /// RestartMode is "PeriodicRestart". Search by the string value when tracing a database
        /// column.
        /// </summary>
        public const string ColumnNameActiveFtp = "UseActiveFtp";
        public const string ColumnNameComPort = "ComPort";
        public const string ColumnNameWorkstationNumber = "WorkstationNumber";
        public const string ColumnNameRestartMode = "PeriodicRestart";
        public const string ColumnNameNumberOfSimultanLicenses = "NumberOfSimultanLicenses";

        /// <summary>
        /// Value used as default address in all VA handling IP-Addresses
        /// </summary>
        public const String DefaultIP = "127.0.0.1";
        /// <summary>
        /// DefaultCorePort is a string, not an int, so parse it before any numeric use.
        /// </summary>
        public const string DefaultVcaPlugin = "default";
        public const string DefaultCorePort = "60000";


        /// <summary>
        /// The backup file name is the initial file name plus ".bk". Keep the two in step if either
        /// is renamed.
        /// </summary>
        public const string DataSetName = "BrateRioConfig";
        public const string InitialFileName = "va.conf.xml";
        public const string BackupFileName = "va.conf.xml.bk";
        /// <summary>
        /// These are bare folder names with no root, so callers must combine them with a base
        /// directory.
        /// </summary>
        public const string PathRelativeVA = "VersatileApplications";
        public const string PathRelativeVcaPlugin = "VcaPlugin";
        /// <summary>
        /// The friendly name is the executable name without ".exe", which is the form
        /// Process.ProcessName reports. Keep the two names in step.
        /// </summary>
        public const string VaExecutableName = "VMS_VA.exe";
        public const string VaExecutableFriendlyName = "VMS_VA";
    }
}
