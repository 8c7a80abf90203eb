using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.License
{
    /// <summary>
    /// This class represents a license for a SolneDor system.
    /// A license has two parts. One part is the information a license provides (company, valid until,
    /// license options and others).
    /// The other part is a digital signature, based on the information part.
    /// This signature does not contain any readable information, it is just
    /// to check if the license has not been tampered with. (This is especially important if you have a license
    /// with a limited time).
    /// </summary>
    public class License
    {
        public string Manufacturer = string.Empty;
        public string Version = "";

        public string InstallationNumber = "";
        public string EndUserName = "";
        public string EndUserCountry = "";
        public string OEM = "";

        public string ProductPackage = "";
        /// <summary>
        /// This is a semicolon-separated list of license options, like Map or AD
        /// </summary>
        public string OptionsPackage = "";

        public string BVIServer = "";

        public long GenerationDate = -1;
        public string ProductId = "";
        /// <summary>
        /// The expiration date of the license in milliseconds since Midnight January 1st, 1970GMT
        /// </summary>
        public long ExpirationDate = -1;
        /// <summary>
        /// The supported version of the license - might be different from the provided version and the current product version
        /// </summary>
        public string SupportedVersion = string.Empty;
        /// <summary>
        /// The service contract of the license in milliseconds since Midnight January 1st, 1970GMT
        /// </summary>
        public long ServiceContract = -1;

        public bool IsFrenchLicense
        {
            get
            {
                if (IsNullLicense)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(EndUserCountry))
                {
                    return false;
                }

                return string.Equals(EndUserCountry, "France", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// True if this installation may allow logins from AD users
        /// in addition to the solnedor internal user login
        /// </summary>
        public bool EnableActiveDirectoryLogin
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation can use maps
        /// </summary>
        public bool EnableMaps
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation can use complex alarms
        /// </summary>
        public bool EnableComplexAlarmTriggers
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation can use redundant recording
        /// </summary>
        public bool EnableRedundantRecording
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation can use multilevel administration
        /// </summary>
        public bool EnableMultilevelAdministration
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation can use display agents
        /// </summary>
        public bool EnableDisplayAgents
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation may use 3rd party systems on its devices
        /// (i.e. a driver that implements ThirdPartyFacadeSync or ThirdPartyFacadeAsync)
        /// </summary>
        public bool EnableSDK
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation can use motion scrambling
        /// </summary>
        public bool EnableMotionScrambling
        {
            get;
            set;
        }

        /// <summary>
        /// True if this installation may use the Click2Mask feature
        /// </summary>
        public bool EnableClick2Mask
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation may use multiple installations logins from a single logon manager
        /// </summary>
        public bool EnableMultiInstallationLogin
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation may use OpenGate
        /// </summary>
        public bool EnableMultimediaApplicationGateway
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation may use the Voice Over IP features
        /// </summary>
        public bool EnableVOIP
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use motion detection
        /// </summary>
        public bool EnableMotionDetection
        {
            get;
            set;
        }

        public bool EnableTamperingAndReferences
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use VCA. 
        /// </summary>
        [Obsolete]
        public bool EnableVcaApi
        {
            get;
            set;
        }


        /// <summary>
        /// True if the installation can use access control. 
        /// </summary>
        public bool EnableAccessControl
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use intrusion detection. 
        /// </summary>
        public bool EnableIntrusionDetectionSystems
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use intercom.
        /// </summary>
        public bool EnableIntercom
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use Siemens SiStore CX.
        /// </summary>
        public bool EnableSiemensSistoreCX
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use 3rd party monitor wall.
        /// </summary>
        public bool EnableThirdPartyMonitorWall
        {
            get;
            set;
        }

        /// <summary>
        /// True if the installation can use OPC server feature
        /// </summary>
        public bool EnableOPC
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use storage on edge devices (i.e. local storage on a site
        /// indepdent of central storage).
        /// </summary>
        public bool EnableEdgeStorage
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use the sequential alarm client window
        /// </summary>
        public bool EnableSequentialAlarmWindow
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use the Forensic File Loader
        /// </summary>
        public bool EnableFlatFileLogging
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use the Business Video Interface Locating
        /// </summary>
        public bool EnableBVIParcelTrackingNavigation
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use the Business Video Interface Dynamic Navigation
        /// </summary>
        public bool EnableBVIDynamicNavigation
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the instalation can export recordings
        /// </summary>
        public bool EnableBVIInterfaceModule
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use bandwith optimized playback
        /// </summary>
        public bool EnableBandwithOptimizedPlayback
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use umbrella connection
        /// </summary>
        public bool EnableUmbrellaConnection
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use GDPR export
        /// </summary>
        public bool EnableGdprExport
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use data aging
        /// </summary>
        public bool EnableDataAging
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can enable camera multicasting
        /// </summary>
        public bool EnableMulticast
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can restrict the workstations
        /// </summary>
        public bool EnableAuthorizedWorkstation
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use logical groups
        /// </summary>
        public bool EnableLogicalGrouping
        {
            get;
            set;
        }

        /// <summary>
        /// True, if this installation is not for resale.
        /// </summary>
        public bool NotForResale
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation has the click to track license otion enabled.
        /// </summary>
        public bool EnableClick2Track
        {
            get;
            set;
        }

        public bool EnableCameraSharing
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use operating days
        /// </summary>
        public bool EnableOperatingDays
        {
            get;
            set;
        }

        /// <summary>
        /// How many cameras are allowed for this installation
        /// </summary>
        public int NumberOfCameras
        {
            get;
            set;
        }

        /// <summary>
        /// How many concurrent users are allowed for this installation
        /// </summary>
        public int NumberOfConcurrentUsers
        {
            get;
            set;
        }

        /// <summary>
        /// How many servers (virtual instances of the core application) are allowed for the server machine
        /// </summary>
        public int NumberOfServers
        {
            get;
            set;
        }

        /// <summary>
        /// How many mirrored recording servers are allowed for the server machine
        /// </summary>
        public int NumberOfMirroredRecordingServers
        {
            get;
            set;
        }

        /// <summary>
        /// The number of 3rd party IO devices the client can connect to.
        /// </summary>
        public int NumberOfIODevices
        {
            get;
            set;
        }

        /// <summary>
        /// The number of 3rd party lanes the client can connect to.
        /// </summary>
        public int NumberOfLanes
        {
            get;
            set;
        }

        /// <summary>
        ///  The number of analytics server 3D devices the client can connect to.
        /// </summary>
        public int NumberOfAnalyticsServer3D
        {
            get;
            set;
        }

        public int NumberOfAnalyticsBasic { get; set; }
        public int NumberOfAnalyticsPremium { get; set; }
        public int NumberOfAnalyticsEnterprise { get; set; }
        public int NumberOfCountingChannels { get; set; }

        public int NumberOfVcaChannels
        {
            get;
            set;
        }

        /// <summary>
        /// The number of 3rd party lanes the client can connect to, controlled via SAI.
        /// </summary>
        public int LprSaiLanesCount
        {
            get;
            set;
        }

        /// <summary>
        /// The number of event interface items the client can connect to.
        /// </summary>
        public int SeiItemCount
        {
            get;
            set;
        }

        /// <summary>
        /// The number of access control event interface items the client can connect to.
        /// </summary>
        public int SeiAccessControlCount
        {
            get;
            set;
        }

        /// <summary>
        /// The number of advanced map items.
        /// </summary>
        public int AdvancedMapItemCount
        {
            get;
            set;
        }

        /// <summary>
        /// The number of video file reader channels.
        /// </summary>
        public int VideoFileReaderChannels
        {
            get;
            set;
        }

        /// <summary>
        /// The number of body worn channels
        /// </summary>
        public int BodyWornChannels
        {
            get;
            set;
        }

        /// <summary>
        /// The number of nornelia channels
        /// </summary>
        public int NorneLiaChannels
        {
            get;
            set;
        }

        /// <summary>
        /// True, if the installation can use advanced map.
        /// </summary>
        public bool EnableAdvancedMap
        {
            get
            {
                return AdvancedMapItemCount > 0;
            }
        }

        /// <summary>
        /// The number of BVI dashboards
        /// </summary>
        public int NumberOfBVIDashboards
        {
            get;
            set;
        }

        /// <summary>
        /// The number of BVI visualizations
        /// </summary>
        public int NumberOfBVIVisualisations
        {
            get;
            set;
        }

        /// <summary>
        /// The number of BVI database connectors
        /// </summary>
        public int NumberOfBVIConnectors
        {
            get;
            set;
        }

        public bool IsEmergencyMode;

        public bool IsTrialPeriodEnabled;
        public DateTime TrialPeriodEnd;

        public bool IsNullLicense;

        public bool EnableRemoteClient;
        public bool EnableBusinessApplicationInterface;

        /// <summary>
        /// Returns a human-readable string representation of a license
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            object[] arr ={ EndUserName,
                           Manufacturer,
                           ExpirationDate < 0?"never expires":"expires at " + TimeConversion.LongToDateTime(ExpirationDate).ToString(),
            };
            return string.Format("License for {0} from {1}, {2}", arr);
        }

        /// <summary>
        /// True if this installation license has lanes or SAI-controlled lanes enabled.
        /// </summary>
        public bool EnableLPRMode
        {
            get
            {
                return NumberOfLanes > 0 || LprSaiLanesCount > 0;
            }
        }

        /// <summary>
        /// True if this installation license has the video content analysis device option enabled.
        /// </summary>
        public bool EnableVcaChannels
        {
            get
            {
                return NumberOfVcaChannels > 0;
            }
        }

        /// <summary>
        /// True if this installation license has the Analytics Server 3D device option enabled.
        /// </summary>
        public bool EnableAnalyticsServer3DDevices
        {
            get
            {
                return NumberOfAnalyticsServer3D > 0;
            }
        }
    }
}
