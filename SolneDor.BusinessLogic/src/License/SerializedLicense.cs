using System.Collections;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.License
{
    [XmlRootAttribute("License")]
    public class SerializedLicense
    {
        public SerializedLicenseInfo LicenseInfo;
        public byte[] Signature;
    }

    [Serializable()]
    [XmlRootAttribute("Logos")]
    public class SerializedLicenseLogos
    {
        public void Add(byte[] b)
        {
            Logo.Add(b);
        }

        [XmlElement(typeof(byte[]))]
        public ArrayList Logo = new ArrayList();
    }

    [Serializable()]
    [XmlRootAttribute("Features")]
    public class SerializedLicenseFeatures
    {
        public bool AD { get; set; }
        public bool Map { get; set; }
        public bool RedundantRecording { get; set; }
        public bool MultilevelAdministration { get; set; }
        public bool ComplexAS { get; set; }
        public bool DisplayAgent { get; set; }
        public bool SDK { get; set; }
        public bool MotionScrambling { get; set; }
        public bool Click2Mask { get; set; }
        public bool MultiInstallationLogin { get; set; }
        public bool MultimediaApplicationGateway { get; set; }
        public bool VOIP { get; set; }
        public bool SequentialAlarms { get; set; }
        public bool MotionDetection { get; set; }
        [Obsolete]
        public bool VCA_API { get; set; }
        public bool IntrusionDetection { get; set; }
        public bool AccessControl { get; set; }
        public bool Intercom { get; set; }
        public bool ThirdPartyMonitorWall { get; set; }
        public bool RemoteClient { get; set; }
        public bool BusinessApplicationInterface { get; set; }
        public bool NotForResale { get; set; }
        public bool SiemensSistoreCX { get; set; }
        public bool OPC { get; set; }
        public bool StorageOnTheEdge { get; set; }
        public bool TamperingAndReferences {get;set;}
        public bool BVIInterfaceLocating { get; set; }
        public bool BVIInterfaceParcelTracking { get; set; }
        public bool BVIInterfaceDynamicNavigation { get; set; }
        public bool DataAging { get; set; }
        public bool Multicast { get; set; }
        public bool FFL { get; set; }
        public bool BandwidthOptimizedArchive { get; set; }
        public bool UmbrellaConnection { get; set; }
        public bool Click2Track { get; set; }
        public bool CameraSharing { get; set; }
        public bool OperatingDays { get; set; }
        [XmlElement("GDPRExport")]
        public bool GdprExport { get; set; }
        public bool AuthorizedWorkstation { get; set; }
        public bool LogicalGrouping { get; set; }
    }

    [Serializable()]
    [XmlRootAttribute("Modules")]
    public class SerializedLicenseModules
    {
        public int Cameras { get; set; }
        public int ConcurrentUsers { get; set; }
        public int Servers { get; set; }
        public int MirroredRecordingServers { get; set; }
        public int IODevices { get; set; }
        public int Lanes { get; set; }
        public int AnalyticsServer3D { get; set; }
        public int AnalyticsBasic { get; set; }
        public int AnalyticsPremium { get; set; }
        public int AnalyticsEnterprise { get; set; }
        public int CountingSuite { get; set; }
        public int VcaApiChannels { get; set; }
        public int LanesOverSAI { get; set; }
        public int EventInterface { get; set; }
        public int EventInterfaceAccessControl { get; set; }
        public int AdvancedMapItems { get; set; }
        public int VideoFileReaderChannels { get; set; }
        public int BodyWornChannels { get; set; }
        public int NorneLiaChannels { get; set; }
        public int BVIInterfaceScanner { get; set; }
        public int BVIInterfacePOS { get; set; }
        public int BVIInterfaceATM { get; set; }
        public int BVIInterfaceDatabase { get; set; }
        public int BVIInterfaceCardReader { get; set; }
        public int BVIInterfaceCIT { get; set; }
        public int BVIModuleVisualization { get; set; }
        public int BVIModuleDashboard { get; set; }
    }

    [Serializable()]
    [XmlRootAttribute("LicenseInfo")]
    public class SerializedLicenseInfo
    {
        public string Manufacturer { get; set; } = String.Empty;
        public string Version { get; set; } = String.Empty;

        public string INR { get; set; } = String.Empty;
        public string EndUserName { get; set; } = String.Empty;
        public string EndUserCountry { get; set; } = String.Empty;
        public string OEM { get; set; } = String.Empty;

        public string ProductPackage { get; set; } = String.Empty;
        public string OptionsPackage { get; set; } = String.Empty;

        public string BVIServer { get; set; } = String.Empty;

        public object GenerationDate { get; set; }
        public string ProductId { get; set; } = String.Empty;
        public object ExpirationDate { get; set; }
        public string SupportedVersion { get; set; } = String.Empty;
        public object ServiceContract { get; set; }

        public SerializedLicenseFeatures Features { get; set; }
        public SerializedLicenseModules Modules { get; set; }
    }
}
