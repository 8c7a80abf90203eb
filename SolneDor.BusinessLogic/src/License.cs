/*
 * Turns deserialized license data into a flat in-memory license model and renders it as text.
 * SerializedLicense and its nested info, features, modules and logos classes mirror the XML layout
 * that XmlSerializer reads and writes. License.Update takes one of these objects, or null,
 * together with a trial period and an emergency flag. It copies every value into License's public
 * fields, renaming many of them on the way; with null it instead sets every feature on and every
 * count to a large constant. The derived properties, ToString and ToStringLong only read those
 * fields, so they reflect license data only after Update has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using SolneDor.Base;


namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// License holds the license information of the SolneDor client
    /// 
    /// </summary>
    public class License
    {
        #region Variables

        /// <summary>
        /// Count assigned to every numeric limit when no license data exists, so that the limits
        /// act as effectively unbounded. Any count above zero also turns on the derived
        /// Enable...Mode properties.
        /// </summary>
        private const int UNLIMITED_DURING_TRIAL_PERIOD = 9999999;

        /// <summary>
        /// The name of the license issuer
        /// </summary>
        public string Manufacturer = string.Empty;
        /// <summary>
        /// The version of the SolneDor sytem
        /// </summary>
        public string Version = "";


        /// <summary>
        /// The installation number is always unique
        /// </summary>
        public string InstallationNumber = "";


        /// <summary>
        /// The user which licensed this software
        /// </summary>
        public string EndUserName = "";

        /// <summary>
        /// Copied from LicenseInfo.EndUserCountry and read by IsFrenchLicense; set to empty for a
        /// null license.
        /// </summary>
        public string EndUserCountry = "";
        /// <summary>
        /// These four strings and BVIServer are copied one to one from LicenseInfo and set to empty
        /// for a null license; nothing in this class interprets their content.
        /// </summary>
        public string OEM = "";
        public string ProductPackage = "";
        public string OptionsPackage = "";
        /// <summary>
        /// Copied as is from LicenseInfo.BVIServer; set to empty when no license data exists.
        /// </summary>
        public string BVIServer = "";

        /// <summary>
        /// The ticks the license was generated
        /// </summary>
        public long GenerationDate = -1;

        /// <summary>
        /// The product id
        /// </summary>
        public string ProductId = "";

        /// <summary>
        /// The ticks when the license will expire
        /// </summary>
        public long ExpirationDate = -1;

        /// <summary>
        /// Copied from LicenseInfo.SupportedVersion and set to empty for a null license; no method
        /// in this class reads it.
        /// </summary>
        public string SupportedVersion = string.Empty;

        /// <summary>
        /// The ticks when the license contract is finished
        /// </summary>
        public long ServiceContract = -1;

        /// <summary>
        /// Determines whether the emergency mode is active
        /// </summary>
        public bool IsEmergencyMode;

        /// <summary>
        /// Determines whether the trial period is enabled
        /// </summary>
        public bool IsTrialPeriodEnabled;

        /// <summary>
        /// When the current trial period ends...  
        /// </summary>
        public DateTime TrialPeriodEnd;

        /// <summary>
        /// Determines whether no license data was available
        /// </summary>
        public bool IsNullLicense;

        /// <summary>
        /// Feature switches filled by UpdateFromRealLicense from SerializedLicenseFeatures, often
        /// under different member names (AD, Map, ComplexAS, FFL and so on), and all set to true by
        /// UpdateFromNullLicense. EnableVcaApi is set by neither path, so it keeps whatever value
        /// it already had.
        /// </summary>
        public bool EnableActiveDirectoryLogin;
        public bool EnableMaps;
        public bool EnableComplexAlarmTriggers;
        public bool EnableRedundantRecording;
        public bool EnableMultilevelAdministration;
        public bool EnableDisplayAgents;
        public bool EnableSDK;
        public bool EnableMotionScrambling;
        public bool EnableMultiInstallationLogin;
        public bool EnableMultimediaApplicationGateway;
        public bool EnableVOIP;
        public bool EnableMotionDetection;
        public bool EnableTamperingAndReferences;
        [Obsolete]
        public bool EnableVcaApi;
        public bool EnableAccessControl;
        public bool EnableIntrusionDetectionSystems;
        public bool EnableIntercom;
        public bool EnableSiemensSistoreCX;
        public bool EnableThirdPartyMonitorWall;
        public bool EnableRemoteClient;
        public bool EnableBusinessApplicationInterface;
        public bool EnableOPC;
        public bool EnableEdgeStorage;
        public bool EnableSequentialAlarmWindow;
        public bool EnableFlatFileLogging;
        public bool EnableBandwithOptimizedPlayback;
        public bool EnableUmbrellaConnection;

        /// <summary>
        /// Counts come from SerializedLicenseModules and default to 0 when the XML omits them.
        /// UpdateFromNullLicense raises each one to UNLIMITED_DURING_TRIAL_PERIOD, and NotForResale
        /// to false.
        /// </summary>
        public bool NotForResale;
        public int NumberOfCameras;
        public int NumberOfConcurrentUsers;
        public int NumberOfServers;
        public int NumberOfMirroredRecordingServers;
        public int NumberOfIODevices;
        public int NumberOfLanes;
        public int NumberOfAnalyticsBasic;
        public int NumberOfAnalyticsPremium;
        public int NumberOfAnalyticsEnterprise;
        public int NumberOfAnalyticsServer3D;
        public int NumberOfCountingChannels;
        public int NumberOfVcaChannels;
        public int NumberOfBVIDashboards;
        public int NumberOfBVIVisualisations;
        public bool EnableBVIParcelTrackingNavigation;
        public bool EnableBVIDynamicNavigation;
        public bool EnableBVIInterfaceModule;
        /// <summary>
        /// Total of the six BVIInterface connector counts from Modules rather than a single value;
        /// see UpdateFromRealLicense.
        /// </summary>
        public int NumberOfBVIConnectors;
        public bool EnableDataAging;
        public bool EnableMulticast;

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether the license was issued for a french party
        /// </summary>
        public bool IsFrenchLicense
        {
            // Returns true only for a real license whose country matches "France" ignoring case:
            // "FRANCE" gives true, while "Frankreich", "" or any null license give false.
            get
            {
                // A null license has an empty country anyway; this check makes the result false
                // regardless of field contents.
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
        /// Auto-properties rather than fields, filled from Modules.LanesOverSAI, EventInterface and
        /// EventInterfaceAccessControl, or set to the unlimited constant for a null license.
        /// </summary>
        public int LprSaiLanesCount { get; set; }

        public int SeiItemCount { get; set; }

        public int SeiAccessControlCount { get; set; }

        /// <summary>
        /// Mode flags are not stored but recomputed from counts on every read. For example,
        /// NumberOfLanes 0 with LprSaiLanesCount 2 still gives EnableLPRMode true. After a
        /// null-license update all four are true, because every count is 9999999.
        /// </summary>
        public bool EnableLPRMode => NumberOfLanes > 0 || LprSaiLanesCount > 0;
        public bool EnableECSMode => NumberOfCountingChannels > 0;
        public bool EnableVcaChannels => NumberOfVcaChannels > 0;
        public bool EnableAnalyticsServer3DDevices => NumberOfAnalyticsServer3D > 0;

        #endregion

        #region Methods

        /// <summary>
        /// Update this License from license data
        /// </summary>
        /// <param name="trialPeriod">Number of milliseconds the trial period will last</param>
        /// <param name="isEmergencyMode">Emergency Mode flag</param>
        /// <param name="sl">Serialized license data</param>
        public void Update(long trialPeriod, bool isEmergencyMode, SerializedLicense sl)
        {
            // A null SerializedLicense means no license data, so the object switches to the
            // everything-enabled defaults instead of mapping fields.
            if (sl == null)
            {
                UpdateFromNullLicense();
            }
            else
            {
                UpdateFromRealLicense(sl);
            }
            // The emergency flag and the trial settings are applied after either branch, so they
            // never depend on whether license data was present.
            IsEmergencyMode = isEmergencyMode;
            // Any negative trialPeriod disables the trial and resets TrialPeriodEnd to
            // DateTime.MinValue. Zero counts as enabled and ends immediately. 3600000 ms ends one
            // hour after the local time of this call.
            if (trialPeriod < 0)
            {
                //no trial period
                IsTrialPeriodEnabled = false;
                TrialPeriodEnd = DateTime.MinValue;
            }
            else
            {
                IsTrialPeriodEnabled = true;
                // Uses local time, so TrialPeriodEnd is only comparable with other local DateTime
                // values.
                TrialPeriodEnd = DateTime.Now.AddMilliseconds(trialPeriod);
            }
        }

        /// <summary>
        /// Resets the object to the state used when no license data exists. Identity strings become
        /// empty and the tick fields -1, which ToString and ToStringLong treat as "never expires"
        /// and "No Service Contract". Every feature flag is switched on and every count is set to
        /// UNLIMITED_DURING_TRIAL_PERIOD, with NotForResale as the one flag turned off.
        /// </summary>
        private void UpdateFromNullLicense()
        {
            IsNullLicense = true;
            Manufacturer = string.Empty;
            Version = string.Empty;
            InstallationNumber = string.Empty;
            EndUserName = string.Empty;
            EndUserCountry = string.Empty;
            OEM = string.Empty;
            ProductPackage = string.Empty;
            OptionsPackage = string.Empty;
            BVIServer = string.Empty;
            GenerationDate = -1;
            ProductId = string.Empty;
            ExpirationDate = -1;
            SupportedVersion = string.Empty;
            ServiceContract = -1;
            NotForResale = false;
            // All feature flags are enabled here, so code checking a single flag cannot tell a
            // null license from a fully licensed one; IsNullLicense is the only distinguishing
            // field.
            EnableActiveDirectoryLogin = true;
            EnableMaps = true;
            EnableComplexAlarmTriggers = true;
            EnableRedundantRecording = true;
            EnableMultilevelAdministration = true;
            EnableDisplayAgents = true;
            EnableSDK = true;
            EnableMotionScrambling = true;
            EnableTamperingAndReferences = true;
            EnableMultiInstallationLogin = true;
            EnableMultimediaApplicationGateway = true;
            EnableVOIP = true;
            EnableMotionDetection = true;
            EnableIntrusionDetectionSystems = true;
            EnableAccessControl = true;
            EnableIntercom = true;
            EnableSiemensSistoreCX = true;
            EnableThirdPartyMonitorWall = true;
            EnableRemoteClient = true;
            EnableBusinessApplicationInterface = true;
            EnableOPC = true;
            EnableEdgeStorage = true;
            EnableSequentialAlarmWindow = true;
            EnableDataAging = true;
            EnableMulticast = true;
            EnableFlatFileLogging = true;
            EnableBandwithOptimizedPlayback = true;
            EnableUmbrellaConnection = true;
            NumberOfCameras = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfConcurrentUsers = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfServers = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfMirroredRecordingServers = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfIODevices = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfLanes = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfAnalyticsBasic = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfAnalyticsPremium = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfAnalyticsEnterprise = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfAnalyticsServer3D = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfCountingChannels = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfVcaChannels = UNLIMITED_DURING_TRIAL_PERIOD;
            // These three are properties, but they receive the same unlimited value as the count
            // fields.
            LprSaiLanesCount = UNLIMITED_DURING_TRIAL_PERIOD;
            SeiAccessControlCount = UNLIMITED_DURING_TRIAL_PERIOD;
            SeiItemCount = UNLIMITED_DURING_TRIAL_PERIOD;
            EnableBVIInterfaceModule = true;
            EnableBVIParcelTrackingNavigation = true;
            EnableBVIDynamicNavigation = true;
            // Covers the sum of all BVI connector types in one value, matching how
            // UpdateFromRealLicense aggregates them.
            NumberOfBVIConnectors = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfBVIDashboards = UNLIMITED_DURING_TRIAL_PERIOD;
            NumberOfBVIVisualisations = UNLIMITED_DURING_TRIAL_PERIOD;
        }

        /// <summary>
        /// Maps a deserialized license onto this object field by field. sl.LicenseInfo, its
        /// Features and its Modules are dereferenced without checks, so all three must be present.
        /// Date-like members arrive as untyped objects and go through
        /// ConvertSerializedObjectToLong, which yields ticks, -1 when absent or -2 when unreadable.
        /// </summary>
        private void UpdateFromRealLicense(SerializedLicense sl)
        {
            IsNullLicense = false;
            Manufacturer = sl.LicenseInfo.Manufacturer;
            Version = sl.LicenseInfo.Version;
            // The serialized member is named INR; it is stored here as InstallationNumber.
            InstallationNumber = sl.LicenseInfo.INR;
            EndUserName = sl.LicenseInfo.EndUserName;
            EndUserCountry = sl.LicenseInfo.EndUserCountry;
            OEM = sl.LicenseInfo.OEM;
            ProductPackage = sl.LicenseInfo.ProductPackage;
            OptionsPackage = sl.LicenseInfo.OptionsPackage;
            BVIServer = sl.LicenseInfo.BVIServer;
            // Each date goes through the same conversion. A missing element yields -1 and
            // unparsable or negative text yields -2; both are below zero and read as "never" by
            // the formatting methods.
            GenerationDate = ConvertSerializedObjectToLong(sl.LicenseInfo.GenerationDate);
            ProductId = sl.LicenseInfo.ProductId;
            ServiceContract = ConvertSerializedObjectToLong(sl.LicenseInfo.ServiceContract);
            ExpirationDate = ConvertSerializedObjectToLong(sl.LicenseInfo.ExpirationDate);
            SupportedVersion = sl.LicenseInfo.SupportedVersion;

            // From here on values are read from Features and Modules; XML element names differ
            // from the property names, for example StorageOnTheEdge feeds EnableEdgeStorage and
            // SequentialAlarms feeds EnableSequentialAlarmWindow.
            NotForResale = sl.LicenseInfo.Features.NotForResale;
            EnableActiveDirectoryLogin = sl.LicenseInfo.Features.AD;
            EnableMaps = sl.LicenseInfo.Features.Map;
            EnableComplexAlarmTriggers = sl.LicenseInfo.Features.ComplexAS;
            EnableRedundantRecording = sl.LicenseInfo.Features.RedundantRecording;
            EnableMultilevelAdministration = sl.LicenseInfo.Features.MultilevelAdministration;
            EnableDisplayAgents = sl.LicenseInfo.Features.DisplayAgent;
            EnableSDK = sl.LicenseInfo.Features.SDK;
            EnableMotionScrambling = sl.LicenseInfo.Features.MotionScrambling;
            EnableMultiInstallationLogin = sl.LicenseInfo.Features.MultiInstallationLogin;
            EnableMultimediaApplicationGateway = sl.LicenseInfo.Features.MultimediaApplicationGateway;
            EnableVOIP = sl.LicenseInfo.Features.VOIP;
            EnableMotionDetection = sl.LicenseInfo.Features.MotionDetection;
            EnableTamperingAndReferences = sl.LicenseInfo.Features.TamperingAndReferences;
            EnableIntrusionDetectionSystems = sl.LicenseInfo.Features.IntrusionDetection;
            EnableAccessControl = sl.LicenseInfo.Features.AccessControl;
            EnableSiemensSistoreCX = sl.LicenseInfo.Features.SiemensSistoreCX;
            EnableIntercom = sl.LicenseInfo.Features.Intercom;
            EnableThirdPartyMonitorWall = sl.LicenseInfo.Features.ThirdPartyMonitorWall;
            EnableRemoteClient = sl.LicenseInfo.Features.RemoteClient;
            EnableBusinessApplicationInterface = sl.LicenseInfo.Features.BusinessApplicationInterface;
            EnableOPC = sl.LicenseInfo.Features.OPC;
            EnableEdgeStorage = sl.LicenseInfo.Features.StorageOnTheEdge;
            EnableSequentialAlarmWindow = sl.LicenseInfo.Features.SequentialAlarms;
            EnableFlatFileLogging = sl.LicenseInfo.Features.FFL;
            EnableBandwithOptimizedPlayback = sl.LicenseInfo.Features.BandwidthOptimizedArchive;
            EnableUmbrellaConnection = sl.LicenseInfo.Features.UmbrellaConnection;

            NumberOfCameras = sl.LicenseInfo.Modules.Cameras;
            NumberOfConcurrentUsers = sl.LicenseInfo.Modules.ConcurrentUsers;
            NumberOfServers = sl.LicenseInfo.Modules.Servers;
            NumberOfMirroredRecordingServers = sl.LicenseInfo.Modules.MirroredRecordingServers;
            NumberOfIODevices = sl.LicenseInfo.Modules.IODevices;
            NumberOfLanes = sl.LicenseInfo.Modules.Lanes;
            NumberOfAnalyticsBasic = sl.LicenseInfo.Modules.AnalyticsBasic;
            NumberOfAnalyticsPremium = sl.LicenseInfo.Modules.AnalyticsPremium;
            NumberOfAnalyticsEnterprise = sl.LicenseInfo.Modules.AnalyticsEnterprise;
            NumberOfAnalyticsServer3D = sl.LicenseInfo.Modules.AnalyticsServer3D;
            // The module named CountingSuite feeds NumberOfCountingChannels, which in turn drives
            // EnableECSMode.
            NumberOfCountingChannels = sl.LicenseInfo.Modules.CountingSuite;
            NumberOfVcaChannels = sl.LicenseInfo.Modules.VcaApiChannels;
            LprSaiLanesCount = sl.LicenseInfo.Modules.LanesOverSAI;
            SeiItemCount = sl.LicenseInfo.Modules.EventInterface;
            SeiAccessControlCount = sl.LicenseInfo.Modules.EventInterfaceAccessControl;
            // BVIInterfaceLocating is stored as EnableBVIInterfaceModule.
            EnableBVIInterfaceModule = sl.LicenseInfo.Features.BVIInterfaceLocating;
            EnableBVIParcelTrackingNavigation = sl.LicenseInfo.Features.BVIInterfaceParcelTracking;
            EnableBVIDynamicNavigation = sl.LicenseInfo.Features.BVIInterfaceDynamicNavigation;
            // The six connector types are summed into one total. For example ATM 2, CardReader 1,
            // POS 3 and the rest 0 gives 6. Integer addition here is unchecked, so very large
            // counts would wrap around.
            NumberOfBVIConnectors = sl.LicenseInfo.Modules.BVIInterfaceATM +
                sl.LicenseInfo.Modules.BVIInterfaceCardReader +
                sl.LicenseInfo.Modules.BVIInterfaceCIT +
                sl.LicenseInfo.Modules.BVIInterfaceDatabase +
                sl.LicenseInfo.Modules.BVIInterfacePOS +
                sl.LicenseInfo.Modules.BVIInterfaceScanner;
            NumberOfBVIDashboards = sl.LicenseInfo.Modules.BVIModuleDashboard;
            NumberOfBVIVisualisations = sl.LicenseInfo.Modules.BVIModuleVisualization;
            EnableDataAging = sl.LicenseInfo.Features.DataAging;
            EnableMulticast = sl.LicenseInfo.Features.Multicast;
        }

        /// <summary>
        /// Parse text field from serialized license to a number
        /// </summary>
        /// <param name="o">Text</param>
        /// <returns>Number</returns>
        private long ConvertSerializedObjectToLong(object o)
        {
            // An element absent from the XML leaves the object field null, which becomes -1, the
            // same value UpdateFromNullLicense uses.
            if (o == null)
            {
                return -1;
            }

            // The XmlSerializer delivers untyped object fields as XmlNode[]
            if (o is XmlNode[])
            {
                // Only the first node's Value is parsed. Text such as "12345" returns 12345, while
                // "-5" or "abc" fail the check and fall through to the -2 result.
                XmlNode[] nodes = o as XmlNode[];
                long dtt = -1;

                if (long.TryParse(nodes[0].Value, out dtt) && dtt >= 0)
                {
                    return dtt;
                }
            }
            // Covers an object that already holds a boxed long, for example a
            // SerializedLicenseInfo filled in code rather than by XmlSerializer.
            if (o is long)
            {
                return (long)o;
            }

            // Marks a value that was present but not usable as a non-negative tick count, distinct
            // from -1 for absent.
            return -2;
        }

        /// <summary>
        /// Get a short description string of all the license restrictions
        /// </summary>
        /// <returns>Short description</returns>
        public override string ToString()
        {
            // Any negative ExpirationDate, whether -1 or -2, is shown as "never expires";
            // otherwise the ticks are rendered through TimeConversion.LongToDateTime.
            object[] args = new object[] {EndUserName,
                                          Manufacturer,
                                          ExpirationDate < 0 
                                            ? "never expires" 
                                            : "expires at " + TimeConversion.LongToDateTime(ExpirationDate)};
            return string.Format("License for {0} from {1}, {2}", args);
        }

        /// <summary>
        /// Get a detailed description string of all the license restrictions
        /// </summary>
        /// <returns>Detailed description</returns>
        public string ToStringLong()
        {
            // The result is built from separately assembled sections: a header with identity and
            // dates, then a list of feature flags, each written on its own line.
            string customer = "";
            string general = "";
            StringBuilder sb = new StringBuilder();
            // GenerationDate is converted unconditionally, even when it is -1 or -2.
            sb.AppendFormat("License Version {0} from {1} generated at {2}",
                            Version, Manufacturer, TimeConversion.LongToDateTime(GenerationDate));
            sb.Append(Environment.NewLine);
            // The same negative-means-none rule as ToString: a negative ExpirationDate prints
            // "Full Version", anything else prints "Demo Version" with the converted date.
            sb.Append(ExpirationDate < 0
                        ? "Full Version"
                        : "Demo Version [" + TimeConversion.LongToDateTime(ExpirationDate) + " ]");
            sb.Append(Environment.NewLine);
            sb.AppendFormat("EndUser: {0}", EndUserName);
            sb.Append(Environment.NewLine);
            sb.AppendFormat("Country: {0}", EndUserCountry);
            sb.Append(Environment.NewLine);
            // The NOT FOR RESALE marker follows the installation number on the same line;
            // otherwise the line ends with a trailing space.
            sb.AppendFormat("InstallationNumber: {0} {1}", InstallationNumber, NotForResale ? "NOT FOR RESALE" : "");
            sb.Append(Environment.NewLine);
            // Negative ServiceContract ticks mean no contract; otherwise the converted date is
            // shown.
            sb.Append(ServiceContract < 0
                        ? "No Service Contract"
                        : "Service Contract: " + TimeConversion.LongToDateTime(ServiceContract));
            sb.Append(Environment.NewLine);
            String head = sb.ToString();
            // A fresh builder starts the feature section with a blank line, separating it from the
            // header.
            sb = new StringBuilder();
            sb.Append(Environment.NewLine);
            // Each feature produces one "Name: True" or "Name: False" line via Append, in the
            // order listed here.
            Append(sb, "EnableActiveDirectoryLogin", EnableActiveDirectoryLogin);
            Append(sb, "EnableMaps", EnableMaps);
            Append(sb, "EnableComplexAlarmTriggers", EnableComplexAlarmTriggers);
            Append(sb, "EnableRedundantRecording", EnableRedundantRecording);
            Append(sb, "EnableMultilevelAdministration", EnableMultilevelAdministration);
            Append(sb, "EnableDisplayAgents", EnableDisplayAgents);
            Append(sb, "EnableSDK", EnableSDK);
            Append(sb, "EnableMotionScrambling", EnableMotionScrambling);
            Append(sb, "EnableMultiInstallationLogin", EnableMultiInstallationLogin);
            Append(sb, "EnableMultimediaApplicationGateway", EnableMultimediaApplicationGateway);
            Append(sb, "EnableVOIP", EnableVOIP);
            Append(sb, "EnableMotionDetection", EnableMotionDetection);
            Append(sb, "EnableTamperingAndReferences", EnableTamperingAndReferences);
            Append(sb, "EnableIntrusionDetectionSystems", EnableIntrusionDetectionSystems);
            Append(sb, "EnableAccessControl", EnableAccessControl);
            Append(sb, "EnableIntercom", EnableIntercom);
            Append(sb, "EnableSiemensSistoreCX", EnableSiemensSistoreCX);
            Append(sb, "EnableThirdPartyMonitorWall", EnableThirdPartyMonitorWall);
            Append(sb, "EnableRemoteClient", EnableRemoteClient);
            Append(sb, "EnableBusinessApplicationInterface", EnableBusinessApplicationInterface);
            Append(sb, "EnableOPC", EnableOPC);
            Append(sb, "EnableEdgeStorage", EnableEdgeStorage);
            Append(sb, "EnableSequentialAlarmWindow", EnableSequentialAlarmWindow);
            Append(sb, "EnableDataAging", EnableDataAging);
            Append(sb, "EnableMulticast", EnableMulticast);
            general = sb.ToString();
            sb = new StringBuilder();
            sb.Append(Environment.NewLine);
            Append(sb, "NumberOfCameras", NumberOfCameras);
            Append(sb, "NumberOfConcurrentUsers", NumberOfConcurrentUsers);
            Append(sb, "NumberOfServers", NumberOfServers);
            Append(sb, "NumberOfMirroredRecordingServers", NumberOfMirroredRecordingServers);
            Append(sb, "NumberOfIODevices", NumberOfIODevices);
            Append(sb, "NumberOfLanes", NumberOfLanes);
            Append(sb, "NumberOfAnalyticsBasic", NumberOfAnalyticsBasic);
            Append(sb, "NumberOfAnalyticsPremium", NumberOfAnalyticsPremium);
            Append(sb, "NumberOfAnalyticsEnterprise", NumberOfAnalyticsEnterprise);
            Append(sb, "NumberOfAnalyticsServer3D", NumberOfAnalyticsServer3D);
            Append(sb, "NumberOfCountingChannels", NumberOfCountingChannels);
            sb = new StringBuilder();
            sb = new StringBuilder();
            customer = sb.ToString();
            return head + customer + general;
        }

        /// <summary>
        /// Append format text to a string builder
        /// </summary>
        /// <param name="sb">string builder to append the text</param>
        /// <param name="text">Text</param>
        /// <param name="licenseFeature">Whether this feature is licensed</param>
        private void Append(StringBuilder sb, string text, object licenseFeature)
        {
            // The value is taken as object so booleans and integers share one helper; it is
            // formatted with its ToString, giving "True"/"False" for flags and digits for counts,
            // e.g. "EnableMaps: True".
            sb.AppendFormat("{0}: {1}", text, licenseFeature);
            sb.Append(Environment.NewLine);
        }

        #endregion
    }

    /// <summary>
    /// Define the license data
    /// </summary>
    [XmlRoot("License")]
    public class SerializedLicense
    {
        /// <summary>
        /// Root element "License" holds the license info and a raw signature byte array;
        /// License.Update reads only LicenseInfo.
        /// </summary>
        public SerializedLicenseInfo LicenseInfo;
        public byte[] Signature;
    }

    /// <summary>
    /// Define the logo section of the license file.
    /// </summary>
    [Serializable,
    XmlRoot("Logos")]
    public class SerializedLicenseLogos
    {
        /// <summary>
        /// XmlElement with typeof(byte[]) lets XmlSerializer write each ArrayList entry as a
        /// repeated Logo element holding base64 bytes, and read them back as byte[].
        /// </summary>
        [XmlElement(typeof(byte[]))] public ArrayList Logo = new ArrayList();

        /// <summary>
        /// Adds one logo's bytes to the end of the list.
        /// </summary>
        public void Add(byte[] b)
        {
            Logo.Add(b);
        }
    }

    /// <summary>
    /// Define the license features
    /// </summary>
    [Serializable(),
    XmlRoot("Features")]
    public class SerializedLicenseFeatures
    {
        /// <summary>
        /// Elements missing from the XML leave these flags false, except Multicast, which keeps its
        /// initializer value.
        /// </summary>
        public bool AD;
        public bool Map;
        public bool RedundantRecording;
        public bool MultilevelAdministration;
        public bool ComplexAS;
        public bool DisplayAgent;
        public bool SDK;
        public bool MotionScrambling;
        public bool MultiInstallationLogin;
        public bool MultimediaApplicationGateway;
        public bool VOIP;
        public bool SequentialAlarms;
        public bool MotionDetection;
        [Obsolete] public bool VCA_API;
        public bool IntrusionDetection;
        public bool AccessControl;
        public bool Intercom;
        public bool ThirdPartyMonitorWall;
        public bool RemoteClient;
        public bool BusinessApplicationInterface;
        public bool NotForResale;
        public bool SiemensSistoreCX;
        public bool OPC;
        /// <summary>
        /// Initialized to true, so license files without a Multicast element still enable multicast
        /// once mapped into License.EnableMulticast.
        /// </summary>
        public bool Multicast = true;
        public bool StorageOnTheEdge;
        public bool TamperingAndReferences;
        public bool BVIInterfaceLocating;
        public bool BVIInterfaceParcelTracking;
        public bool BVIInterfaceDynamicNavigation;
        public bool DataAging;
        public bool FFL;
        public bool BandwidthOptimizedArchive;
        public bool UmbrellaConnection;
    }
    /// <summary>
    /// Define the license modules
    /// </summary>
    [Serializable,
    XmlRoot("Modules")]
    public class SerializedLicenseModules
    {
        /// <summary>
        /// Elements missing from the XML leave these counts at 0, which the derived Enable...Mode
        /// properties in License read as disabled.
        /// </summary>
        public int Cameras;
        public int ConcurrentUsers;
        public int Servers;
        public int MirroredRecordingServers;
        public int IODevices;
        public int Lanes;
        public int AnalyticsBasic;
        public int AnalyticsPremium;
        public int AnalyticsEnterprise;
        public int AnalyticsServer3D;
        public int CountingSuite;
        public int VcaApiChannels;
        public int LanesOverSAI;
        public int EventInterface;
        public int EventInterfaceAccessControl;
        public int BVIInterfaceScanner;
        public int BVIInterfacePOS;
        public int BVIInterfaceATM;
        public int BVIInterfaceDatabase;
        public int BVIInterfaceCardReader;
        public int BVIInterfaceCIT;
        public int BVIModuleVisualization;
        public int BVIModuleDashboard;
    }


    /// <summary>
    /// Define the license information
    /// </summary>
    [Serializable,
    XmlRoot("LicenseInfo")]
    public class SerializedLicenseInfo
    {
        public string Manufacturer = "";
        public string Version = "";
        /// <summary>
        /// Mapped to License.InstallationNumber.
        /// </summary>
        public string INR = "";
        public string EndUserName = "";
        public string EndUserCountry = "";
        public string OEM = "";
        public string ProductPackage = "";
        public string OptionsPackage = "";
        public string BVIServer = "";
        /// <summary>
        /// Declared as object so XmlSerializer accepts arbitrary content; it then delivers
        /// XmlNode[] that ConvertSerializedObjectToLong parses as ticks.
        /// </summary>
        public object GenerationDate;
        public string ProductId = "";
        public object ServiceContract;
        public object ExpirationDate;
        public string SupportedVersion = string.Empty;
        /// <summary>
        /// Features and Modules have no initializer; a file lacking either section leaves it null.
        /// </summary>
        public SerializedLicenseFeatures Features;
        public SerializedLicenseModules Modules;
    }

    /// <summary>
    /// Holds a list of receiver strings.
    /// </summary>
    public class ReceiverList
    {
        /// <summary>
        /// Without a wrapper element, each string is serialized as its own R element directly
        /// inside the parent.
        /// </summary>
        [XmlElement("R")]
        public List<string> Receivers;
    }
}
