/*
 * Copies a license's contents onto an existing License object. With no serialized license, every
 * feature flag is switched on, every count is set to UNLIMITED_DURING_TRIAL_PERIOD and the
 * descriptive fields are blanked. Otherwise each field is taken from the SerializedLicense's
 * LicenseInfo, Features and Modules. Update is the public entry point: it picks one of the two
 * paths, whose helpers each fill one group of properties (general information, bool features, int
 * modules, BVI), and then sets emergency mode and trial period from its other arguments. Both
 * paths write the same set of properties, so none of them keeps a value from an earlier call on
 * the same object.
 */
using System;
using System.Xml;

namespace SolneDor.BusinessLogic.License
{
    public class LicenseUpdater
    {
        /// <summary>
        /// The count written for every numeric module, the three BVI counts included, when no
        /// serialized license is given. It is a plain int constant, so code reading a count sees it
        /// as that many units.
        /// </summary>
        private const int UNLIMITED_DURING_TRIAL_PERIOD = 9999999;
        /// <summary>
        /// sl decides which path fills the license, and null selects the permissive defaults.
        /// trialPeriod is in milliseconds: a negative value disables the trial, while zero or more
        /// enables it, ending that long after the current local time.
        /// </summary>
        public void Update(License license, long trialPeriod, bool isEmergencyMode, SerializedLicense sl)
        {
            if (sl == null)
            {
                UpdateFromNullLicense(license);
            }
            else
            {
                UpdateFromRealLicense(license, sl);
            }


            // Set after either path, so emergency mode and trial state do not depend on whether a
            // serialized license exists.
            license.IsEmergencyMode = isEmergencyMode;

			// Example: -1 gives IsTrialPeriodEnabled false and TrialPeriodEnd DateTime.MinValue. 0
			// enables the trial with an end of now, so it is already over. 86400000 ends it 24
			// hours from now.
			if (trialPeriod < 0)
			{
				license.IsTrialPeriodEnabled = false;
				license.TrialPeriodEnd = DateTime.MinValue;
			}
			else
			{
				license.IsTrialPeriodEnabled = true;
				// DateTime.Now is local time. A trialPeriod so large that the result passes
				// DateTime.MaxValue makes AddMilliseconds throw ArgumentOutOfRangeException.
				license.TrialPeriodEnd = DateTime.Now.AddMilliseconds(trialPeriod);
			}
        }

        private void UpdateFromNullLicense(License license)
        {
            // IsNullLicense true marks every value set below as a default rather than one read
            // from a license.
            license.IsNullLicense = true;

            // The four helpers write separate groups of properties, so their order has no effect
            // on the result.
            UpdateFromNullLicenseGeneralInformation(license);
            UpdateFromNullLicenseBoolFeatures(license);
            UpdateFromNullLicenseIntModules(license);
            UpdateFromNullLicenseBvi(license);
        }

        /// <summary>
        /// BVI is opened like the other features: all three flags are true, and the connector,
        /// dashboard and visualisation counts get the unlimited constant.
        /// </summary>
        private void UpdateFromNullLicenseBvi(License license)
        {
            license.EnableBVIInterfaceModule = true;
            license.EnableBVIParcelTrackingNavigation = true;
            license.EnableBVIDynamicNavigation = true;

            license.NumberOfBVIConnectors = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfBVIDashboards = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfBVIVisualisations = UNLIMITED_DURING_TRIAL_PERIOD;
        }

        /// <summary>
        /// Every count the real path reads from Modules is set here to the same constant, so a new
        /// module count has to be added to both methods to keep the two paths writing the same
        /// properties.
        /// </summary>
        private void UpdateFromNullLicenseIntModules(License license)
        {
            license.NumberOfCameras = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfConcurrentUsers = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfServers = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfMirroredRecordingServers = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfIODevices = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfLanes = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfAnalyticsServer3D = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfAnalyticsBasic = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfAnalyticsPremium = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfAnalyticsEnterprise = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfCountingChannels = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NumberOfVcaChannels = UNLIMITED_DURING_TRIAL_PERIOD;
            license.LprSaiLanesCount = UNLIMITED_DURING_TRIAL_PERIOD;
            license.SeiAccessControlCount = UNLIMITED_DURING_TRIAL_PERIOD;
            license.SeiItemCount = UNLIMITED_DURING_TRIAL_PERIOD;
            license.AdvancedMapItemCount = UNLIMITED_DURING_TRIAL_PERIOD;
            license.VideoFileReaderChannels = UNLIMITED_DURING_TRIAL_PERIOD;
            license.BodyWornChannels = UNLIMITED_DURING_TRIAL_PERIOD;
            license.NorneLiaChannels = UNLIMITED_DURING_TRIAL_PERIOD;
        }

        /// <summary>
        /// Every flag the real path copies from Features is switched on here.
        /// </summary>
        private void UpdateFromNullLicenseBoolFeatures(License license)
        {
            license.EnableActiveDirectoryLogin = true;
            license.EnableMaps = true;
            license.EnableComplexAlarmTriggers = true;
            license.EnableRedundantRecording = true;
            license.EnableMultilevelAdministration = true;
            license.EnableDisplayAgents = true;
            license.EnableSDK = true;
            license.EnableMotionScrambling = true;
            license.EnableTamperingAndReferences = true;
            license.EnableMultiInstallationLogin = true;
            license.EnableMultimediaApplicationGateway = true;
            license.EnableVOIP = true;
            license.EnableMotionDetection = true;
            license.EnableIntrusionDetectionSystems = true;
            license.EnableAccessControl = true;
            license.EnableIntercom = true;
            license.EnableSiemensSistoreCX = true;
            license.EnableThirdPartyMonitorWall = true;
            license.EnableRemoteClient = true;
            license.EnableBusinessApplicationInterface = true;
            license.EnableOPC = true;
            license.EnableEdgeStorage = true;
            license.EnableSequentialAlarmWindow = true;
            license.EnableDataAging = true;
            license.EnableMulticast = true;
            license.EnableFlatFileLogging = true;
            license.EnableBandwithOptimizedPlayback = true;
            license.EnableUmbrellaConnection = true;
            license.EnableGdprExport = true;
            license.EnableClick2Track = true;
            license.EnableCameraSharing = true;
            license.EnableOperatingDays = true;
            license.EnableClick2Mask = true;
            license.EnableAuthorizedWorkstation = true;
            license.EnableLogicalGrouping = true;
        }

        /// <summary>
        /// Text fields become empty strings, and the two dates and the service contract become -1,
        /// the same value ConvertSerializedObjectToLong returns for a missing value.
        /// </summary>
        private void UpdateFromNullLicenseGeneralInformation(License license)
        {
            license.Manufacturer = string.Empty;
            license.Version = string.Empty;
            license.InstallationNumber = string.Empty;
            license.EndUserName = string.Empty;
            license.EndUserCountry = string.Empty;
            license.OEM = string.Empty;
            license.ProductPackage = string.Empty;
            license.OptionsPackage = string.Empty;
            license.BVIServer = string.Empty;

            license.GenerationDate = -1;
            license.ProductId = string.Empty;
            license.ExpirationDate = -1;
            license.SupportedVersion = string.Empty;
            license.ServiceContract = -1;
            // NotForResale stays false even though all features are enabled.
            license.NotForResale = false;
        }

        private void UpdateFromRealLicense(License license, SerializedLicense sl)
        {
            // Cleared so that a License that earlier held the null defaults is now marked as real.
            license.IsNullLicense = false;

            // Each helper dereferences sl.LicenseInfo and its Features or Modules. If one of these
            // is null, the access throws before Update reaches the emergency and trial settings.
            UpdateFromRealLicenseGeneralInformation(license, sl);
            UpdateFromRealLicenseBoolFeatures(license, sl);
            UpdateFromRealLicenseIntModules(license, sl);
            UpdateFromRealLicenseBvi(license, sl);
        }

        private void UpdateFromRealLicenseBvi(License license, SerializedLicense sl)
        {
            // Serialized names differ from the License names, e.g. BVIInterfaceLocating feeds
            // EnableBVIInterfaceModule; this pairing is the only link between them.
            license.EnableBVIInterfaceModule = sl.LicenseInfo.Features.BVIInterfaceLocating;
            license.EnableBVIParcelTrackingNavigation = sl.LicenseInfo.Features.BVIInterfaceParcelTracking;
            license.EnableBVIDynamicNavigation = sl.LicenseInfo.Features.BVIInterfaceDynamicNavigation;

            // The license has no single connector count, so the six interface module counts are
            // added. Example: ATM 2, CardReader 1, POS 3 and the rest 0 give 6 connectors.
            license.NumberOfBVIConnectors = sl.LicenseInfo.Modules.BVIInterfaceATM + sl.LicenseInfo.Modules.BVIInterfaceCardReader +
                                         sl.LicenseInfo.Modules.BVIInterfaceCIT + sl.LicenseInfo.Modules.BVIInterfaceDatabase +
                                         sl.LicenseInfo.Modules.BVIInterfacePOS + sl.LicenseInfo.Modules.BVIInterfaceScanner;
            license.NumberOfBVIDashboards = sl.LicenseInfo.Modules.BVIModuleDashboard;
            license.NumberOfBVIVisualisations = sl.LicenseInfo.Modules.BVIModuleVisualization;
        }

        private void UpdateFromRealLicenseIntModules(License license, SerializedLicense sl)
        {
            license.NumberOfCameras = sl.LicenseInfo.Modules.Cameras;
            license.NumberOfConcurrentUsers = sl.LicenseInfo.Modules.ConcurrentUsers;
            license.NumberOfServers = sl.LicenseInfo.Modules.Servers;
            license.NumberOfMirroredRecordingServers= sl.LicenseInfo.Modules.MirroredRecordingServers;
            license.NumberOfIODevices = sl.LicenseInfo.Modules.IODevices;
            license.NumberOfLanes = sl.LicenseInfo.Modules.Lanes;
            license.NumberOfAnalyticsServer3D = sl.LicenseInfo.Modules.AnalyticsServer3D;
            license.NumberOfAnalyticsBasic = sl.LicenseInfo.Modules.AnalyticsBasic;
            license.NumberOfAnalyticsPremium = sl.LicenseInfo.Modules.AnalyticsPremium;
            license.NumberOfAnalyticsEnterprise = sl.LicenseInfo.Modules.AnalyticsEnterprise;
            // Some counts come from differently named modules: CountingSuite fills
            // NumberOfCountingChannels and VcaApiChannels fills NumberOfVcaChannels.
            license.NumberOfCountingChannels = sl.LicenseInfo.Modules.CountingSuite;
            license.NumberOfVcaChannels = sl.LicenseInfo.Modules.VcaApiChannels;

            license.LprSaiLanesCount = sl.LicenseInfo.Modules.LanesOverSAI;
            // SeiItemCount comes from EventInterface, and SeiAccessControlCount from
            // EventInterfaceAccessControl.
            license.SeiItemCount = sl.LicenseInfo.Modules.EventInterface;
            license.SeiAccessControlCount = sl.LicenseInfo.Modules.EventInterfaceAccessControl;
            license.AdvancedMapItemCount = sl.LicenseInfo.Modules.AdvancedMapItems;
            license.VideoFileReaderChannels= sl.LicenseInfo.Modules.VideoFileReaderChannels;
            license.BodyWornChannels = sl.LicenseInfo.Modules.BodyWornChannels;
            license.NorneLiaChannels = sl.LicenseInfo.Modules.NorneLiaChannels;
        }

        private void UpdateFromRealLicenseBoolFeatures(License license, SerializedLicense sl)
        {
            // Each flag is copied directly. Several short serialized names map to longer ones,
            // e.g. AD, ComplexAS, FFL and StorageOnTheEdge.
            license.EnableActiveDirectoryLogin = sl.LicenseInfo.Features.AD;
            license.EnableMaps = sl.LicenseInfo.Features.Map;
            license.EnableComplexAlarmTriggers = sl.LicenseInfo.Features.ComplexAS;
            license.EnableRedundantRecording = sl.LicenseInfo.Features.RedundantRecording;
            license.EnableMultilevelAdministration = sl.LicenseInfo.Features.MultilevelAdministration;
            license.EnableDisplayAgents = sl.LicenseInfo.Features.DisplayAgent;
            license.EnableSDK = sl.LicenseInfo.Features.SDK;
            license.EnableMotionScrambling = sl.LicenseInfo.Features.MotionScrambling;
            license.EnableMultiInstallationLogin = sl.LicenseInfo.Features.MultiInstallationLogin;
            license.EnableMultimediaApplicationGateway = sl.LicenseInfo.Features.MultimediaApplicationGateway;
            license.EnableVOIP = sl.LicenseInfo.Features.VOIP;
            license.EnableMotionDetection = sl.LicenseInfo.Features.MotionDetection;
            license.EnableTamperingAndReferences = sl.LicenseInfo.Features.TamperingAndReferences;
            license.EnableIntrusionDetectionSystems = sl.LicenseInfo.Features.IntrusionDetection;
            license.EnableAccessControl = sl.LicenseInfo.Features.AccessControl;
            license.EnableSiemensSistoreCX = sl.LicenseInfo.Features.SiemensSistoreCX;
            license.EnableIntercom = sl.LicenseInfo.Features.Intercom;
            license.EnableThirdPartyMonitorWall = sl.LicenseInfo.Features.ThirdPartyMonitorWall;
            license.EnableRemoteClient = sl.LicenseInfo.Features.RemoteClient;
            license.EnableBusinessApplicationInterface = sl.LicenseInfo.Features.BusinessApplicationInterface;
            license.EnableOPC = sl.LicenseInfo.Features.OPC;
            license.EnableEdgeStorage = sl.LicenseInfo.Features.StorageOnTheEdge;
            license.EnableSequentialAlarmWindow = sl.LicenseInfo.Features.SequentialAlarms;
            license.EnableFlatFileLogging = sl.LicenseInfo.Features.FFL;
            license.EnableBandwithOptimizedPlayback = sl.LicenseInfo.Features.BandwidthOptimizedArchive;
            license.EnableUmbrellaConnection = sl.LicenseInfo.Features.UmbrellaConnection;
            license.EnableGdprExport = sl.LicenseInfo.Features.GdprExport;
            license.EnableDataAging = sl.LicenseInfo.Features.DataAging;
            license.EnableMulticast = sl.LicenseInfo.Features.Multicast;
            license.EnableClick2Track = sl.LicenseInfo.Features.Click2Track;
            license.EnableCameraSharing = sl.LicenseInfo.Features.CameraSharing;
            license.EnableOperatingDays = sl.LicenseInfo.Features.OperatingDays;
            license.EnableClick2Mask = sl.LicenseInfo.Features.Click2Mask;
            license.EnableAuthorizedWorkstation = sl.LicenseInfo.Features.AuthorizedWorkstation;
            license.EnableLogicalGrouping = sl.LicenseInfo.Features.LogicalGrouping;
        }

        private void UpdateFromRealLicenseGeneralInformation(License license, SerializedLicense sl)
        {
            license.Manufacturer = sl.LicenseInfo.Manufacturer;
            license.Version = sl.LicenseInfo.Version;
            // INR is the serialized field that fills InstallationNumber.
            license.InstallationNumber = sl.LicenseInfo.INR;
            license.EndUserName = sl.LicenseInfo.EndUserName;
            license.EndUserCountry = sl.LicenseInfo.EndUserCountry;
            license.OEM = sl.LicenseInfo.OEM;
            license.ProductPackage = sl.LicenseInfo.ProductPackage;
            license.OptionsPackage = sl.LicenseInfo.OptionsPackage;
            license.BVIServer = sl.LicenseInfo.BVIServer;

            // The dates and the service contract arrive as objects and are reduced to longs: -1
            // means absent and -2 means unreadable.
            license.GenerationDate = ConvertSerializedObjectToLong(sl.LicenseInfo.GenerationDate);
            license.ProductId = sl.LicenseInfo.ProductId;
            license.ServiceContract = ConvertSerializedObjectToLong(sl.LicenseInfo.ServiceContract);
            license.ExpirationDate = ConvertSerializedObjectToLong(sl.LicenseInfo.ExpirationDate);
            license.SupportedVersion = sl.LicenseInfo.SupportedVersion;
            // NotForResale is read from Features but set together with the general information.
            license.NotForResale = sl.LicenseInfo.Features.NotForResale;
        }
                
        /// <summary>
        /// Turns a deserialized value into a long. Null gives -1. An XmlNode array whose first
        /// node's Value parses as a non-negative long gives that number. A boxed long is returned
        /// as it is, negatives included. Anything else gives -2.
        /// </summary>
        private long ConvertSerializedObjectToLong(object o)
        {
            if (o == null)
            {
                return -1;
            }

            // Example: a first node with Value "1700" returns 1700. Value "-5" or "abc" fails the
            // parse-and-sign test, is not a long, and so ends at -2.
            XmlNode[] nodes = o as XmlNode[];
            long number;
            if (nodes != null && long.TryParse(nodes[0].Value, out number) && number >= 0)
            {
                return number;
            }

            // Only a boxed long matches here; a boxed int or a string falls through to -2.
            if (o is long)
            {
                long l = (long) o;
                return l;
            }

            return -2;
        }
    }
}
