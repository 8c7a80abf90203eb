/*
 * Builds a read-only, display-ready summary of one installation's current license for WPF binding.
 * The constructor looks up the installation by its Guid and, if both the installation and its
 * license agent exist, passes the current license to Update. Update turns each license field into
 * display text: counts become number strings, enable flags become the localized Yes or No, and
 * timestamps become long date strings or a localized fallback word. Every display value lives in a
 * string dependency property that defaults to String.Empty, so anything Update does not reach
 * stays empty. Three integer counts are kept as plain CLR properties instead.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.License;
using System.Windows;
using SolneDor.Base;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Derives from DependencyObject so bindings see changes through the dependency property
    /// system, without INotifyPropertyChanged. A DependencyObject belongs to the thread that
    /// created it, and SetValue checks that the caller is on that thread. The constructor already
    /// calls SetValue through Update, so instances must be created on the UI dispatcher thread.
    /// </summary>
    public class LicenseInformationViewmodel : DependencyObject
    {
        /// <summary>
        /// Every dependency property in this class follows the same pattern: a string type, this
        /// class as owner, and UIPropertyMetadata whose default is String.Empty. The CLR wrapper
        /// goes only through GetValue and SetValue. DependencyProperty.Register throws if the same
        /// name is registered twice for one owner type, so a new or renamed registration must use a
        /// name not already taken here. Otherwise the type initializer fails and the class cannot
        /// be used.
        /// </summary>
        public static readonly DependencyProperty InstallationNumberProperty = DependencyProperty.Register("InstallationNumber", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string InstallationNumber { get { return (string)GetValue(InstallationNumberProperty); } set { SetValue(InstallationNumberProperty, value); } }

        public static readonly DependencyProperty ManufacturerProperty = DependencyProperty.Register("Manufacturer", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Manufacturer { get { return (string)GetValue(ManufacturerProperty); } set { SetValue(ManufacturerProperty, value); } }

        /// <summary>
        /// EndUserName and EndUserCountry are registered without CLR wrappers in this class. Code
        /// that needs them must call GetValue or SetValue on these fields directly. Update reads
        /// license.EndUserName, but it writes that value to Licensee, not to this property.
        /// </summary>
        public static readonly DependencyProperty EndUserNameProperty = DependencyProperty.Register("EndUserName", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public static readonly DependencyProperty EndUserCountryProperty = DependencyProperty.Register("EndUserCountry", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));

        public static readonly DependencyProperty ProductPackageProperty = DependencyProperty.Register("ProductPackage", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string ProductPackage { get { return (string)GetValue(ProductPackageProperty); } set { SetValue(ProductPackageProperty, value); } }

        public static readonly DependencyProperty OptionsPackageProperty = DependencyProperty.Register("OptionsPackage", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string OptionsPackage { get { return (string)GetValue(OptionsPackageProperty); } set { SetValue(OptionsPackageProperty, value); } }

        /// <summary>
        /// Dates are kept as already formatted text, not DateTime values. The choice between a real
        /// date and a fallback word such as Unknown happens in Update, and the view shows the
        /// string as it is.
        /// </summary>
        public static readonly DependencyProperty GenerationDateProperty = DependencyProperty.Register("GenerationDate", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string GenerationDate { get { return (string)GetValue(GenerationDateProperty); } set { SetValue(GenerationDateProperty, value); } }

        /// <summary>
        /// Filled from license.EndUserName without string.Format. A null name from the license is
        /// therefore stored as null rather than replaced with an empty string.
        /// </summary>
        public static readonly DependencyProperty LicenseeProperty = DependencyProperty.Register("Licensee", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Licensee { get { return (string)GetValue(LicenseeProperty); } set { SetValue(LicenseeProperty, value); } }

        /// <summary>
        /// Holds either the service contract end as a long date string or the localized No when the
        /// license's ServiceContract value is not positive.
        /// </summary>
        public static readonly DependencyProperty SoftwareMaintenanceAgreementProperty = DependencyProperty.Register("SoftwareMaintenanceAgreement", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string SoftwareMaintenanceAgreement { get { return (string)GetValue(SoftwareMaintenanceAgreementProperty); } set { SetValue(SoftwareMaintenanceAgreementProperty, value); } }

        /// <summary>
        /// Update fills this in one of three ways. For a null license it shows the trial end or
        /// Unknown. For a positive ExpirationDate it shows that date. Otherwise it shows the
        /// localized Unlimited text.
        /// </summary>
        public static readonly DependencyProperty ExpirationDateProperty = DependencyProperty.Register("ExpirationDate", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string ExpirationDate { get { return (string)GetValue(ExpirationDateProperty); } set { SetValue(ExpirationDateProperty, value); } }

        /// <summary>
        /// Shows license.SupportedVersion. When that is null or empty, Update writes the localized
        /// Unlimited text instead of leaving the property blank.
        /// </summary>
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Version { get { return (string)GetValue(VersionProperty); } set { SetValue(VersionProperty, value); } }

        /// <summary>
        /// Distributions has no CLR wrapper, and Update does not assign it, so it keeps the
        /// String.Empty default unless someone calls SetValue on this field.
        /// </summary>
        public static readonly DependencyProperty DistributionsProperty = DependencyProperty.Register("Distributions", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        /// <summary>
        /// Despite the name, Update fills this from license.NumberOfCameras, as a count string.
        /// </summary>
        public static readonly DependencyProperty VideoSourcesProperty = DependencyProperty.Register("VideoSources", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string VideoSources { get { return (string)GetValue(VideoSourcesProperty); } set { SetValue(VideoSourcesProperty, value); } }

        public static readonly DependencyProperty ServersProperty = DependencyProperty.Register("Servers", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Servers { get { return (string)GetValue(ServersProperty); } set { SetValue(ServersProperty, value); } }

        public static readonly DependencyProperty MirroredRecordingServersProperty = DependencyProperty.Register("MirroredRecordingServers", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string MirroredRecordingServers { get { return (string)GetValue(MirroredRecordingServersProperty); } set { SetValue(MirroredRecordingServersProperty, value); } }

        /// <summary>
        /// IODevices receives the NumberOfIODevices count in Update. IOModules, registered just
        /// below VoipSources, is a separate property that Update does not write.
        /// </summary>
        public static readonly DependencyProperty IODevicesProperty = DependencyProperty.Register("IODevices", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string IODevices { get { return (string)GetValue(IODevicesProperty); } set { SetValue(IODevicesProperty, value); } }

        /// <summary>
        /// Although the name suggests a count, Update stores the localized Yes or No here, taken
        /// from license.EnableVOIP.
        /// </summary>
        public static readonly DependencyProperty VoipSourcesProperty = DependencyProperty.Register("VoipSources", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string VoipSources { get { return (string)GetValue(VoipSourcesProperty); } set { SetValue(VoipSourcesProperty, value); } }
        public static readonly DependencyProperty IOModulesProperty = DependencyProperty.Register("IOModules", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string IOModules { get { return (string)GetValue(IOModulesProperty); } set { SetValue(IOModulesProperty, value); } }

        /// <summary>
        /// The registered name is "MovingObjectsMode", while the CLR wrapper is called
        /// MotionScrambling. Both refer to this same field, so style setters or code that look up
        /// the property by its registered name must use "MovingObjectsMode". Update fills it with
        /// Yes or No from EnableMotionScrambling.
        /// </summary>
        public static readonly DependencyProperty MotionScramblingProperty = DependencyProperty.Register("MovingObjectsMode", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string MotionScrambling { get { return (string)GetValue(MotionScramblingProperty); } set { SetValue(MotionScramblingProperty, value); } }
        public static readonly DependencyProperty MapsProperty = DependencyProperty.Register("Maps", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Maps { get { return (string)GetValue(MapsProperty); } set { SetValue(MapsProperty, value); } }
        public static readonly DependencyProperty PatrolsProperty = DependencyProperty.Register("Patrols", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Patrols { get { return (string)GetValue(PatrolsProperty); } set { SetValue(PatrolsProperty, value); } }
        public static readonly DependencyProperty ComplexAlarmTriggersProperty = DependencyProperty.Register("ComplexAlarmTriggers", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string ComplexAlarmTriggers { get { return (string)GetValue(ComplexAlarmTriggersProperty); } set { SetValue(ComplexAlarmTriggersProperty, value); } }

        public static readonly DependencyProperty ActiveDirectoryProperty = DependencyProperty.Register("ActiveDirectory", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string ActiveDirectory { get { return (string)GetValue(ActiveDirectoryProperty); } set { SetValue(ActiveDirectoryProperty, value); } }
        public static readonly DependencyProperty MultiInstallationLoginProperty = DependencyProperty.Register("MultiInstallationLogin", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string MultiInstallationLogin { get { return (string)GetValue(MultiInstallationLoginProperty); } set { SetValue(MultiInstallationLoginProperty, value); } }

        /// <summary>
        /// The registered name is "EventInterface", while the wrapper is AccessControl. Lookups by
        /// registered name must use "EventInterface". Update fills it from
        /// license.EnableAccessControl.
        /// </summary>
        public static readonly DependencyProperty AccessControlProperty = DependencyProperty.Register("EventInterface", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string AccessControl { get { return (string)GetValue(AccessControlProperty); } set { SetValue(AccessControlProperty, value); } }
        public static readonly DependencyProperty IntercomProperty = DependencyProperty.Register("Intercom", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Intercom { get { return (string)GetValue(IntercomProperty); } set { SetValue(IntercomProperty, value); } }
        public static readonly DependencyProperty SiStoreCXProperty = DependencyProperty.Register("SiStoreCX", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string SiStoreCX { get { return (string)GetValue(SiStoreCXProperty); } set { SetValue(SiStoreCXProperty, value); } }
        public static readonly DependencyProperty AlarmCenterProperty = DependencyProperty.Register("AlarmCenter", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string AlarmCenter { get { return (string)GetValue(AlarmCenterProperty); } set { SetValue(AlarmCenterProperty, value); } }
        public static readonly DependencyProperty SDKProperty = DependencyProperty.Register("SDK", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string SDK { get { return (string)GetValue(SDKProperty); } set { SetValue(SDKProperty, value); } }
        public static readonly DependencyProperty EyevisProperty = DependencyProperty.Register("Eyevis", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Eyevis { get { return (string)GetValue(EyevisProperty); } set { SetValue(EyevisProperty, value); } }
        public static readonly DependencyProperty DisplayAgentProperty = DependencyProperty.Register("DisplayAgent", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string DisplayAgent { get { return (string)GetValue(DisplayAgentProperty); } set { SetValue(DisplayAgentProperty, value); } }
        public static readonly DependencyProperty BarcoProperty = DependencyProperty.Register("Barco", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string Barco { get { return (string)GetValue(BarcoProperty); } set { SetValue(BarcoProperty, value); } }
        public static readonly DependencyProperty AnalyticsBaseProperty = DependencyProperty.Register("AnalyticsBase", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string AnalyticsBase { get { return (string)GetValue(AnalyticsBaseProperty); } set { SetValue(AnalyticsBaseProperty, value); } }
        public static readonly DependencyProperty AnalyticsPremiumProperty = DependencyProperty.Register("AnalyticsPremium", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string AnalyticsPremium { get { return (string)GetValue(AnalyticsPremiumProperty); } set { SetValue(AnalyticsPremiumProperty, value); } }
        public static readonly DependencyProperty AnalyticsEnterpriseProperty = DependencyProperty.Register("AnalyticsEnterprise", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string AnalyticsEnterprise { get { return (string)GetValue(AnalyticsEnterpriseProperty); } set { SetValue(AnalyticsEnterpriseProperty, value); } }
        public static readonly DependencyProperty AnalyticsServer3DProperty = DependencyProperty.Register("AnalyticsServer3D", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string AnalyticsServer3D { get { return (string)GetValue(AnalyticsServer3DProperty); } set { SetValue(AnalyticsServer3DProperty, value); } }
        /// <summary>
        /// LPRLanes is display text built from license.NumberOfLanes. It is separate from the
        /// integer LprSaiLanesCount below, which comes from a different license field.
        /// </summary>
        public static readonly DependencyProperty LPRLanesProperty = DependencyProperty.Register("LPRLanes", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string LPRLanes { get { return (string)GetValue(LPRLanesProperty); } set { SetValue(LPRLanesProperty, value); } }
        public static readonly DependencyProperty CountingChannelsProperty = DependencyProperty.Register("CountingChannels", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string CountingChannels { get { return (string)GetValue(CountingChannelsProperty); } set { SetValue(CountingChannelsProperty, value); } }

        /// <summary>
        /// Filled in Update from license.NumberOfConcurrentUsers. For example, a value of 5 becomes
        /// "5".
        /// </summary>
        public static readonly DependencyProperty ConcurrentUsersProperty = DependencyProperty.Register("ConcurrentUsers", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string ConcurrentUsers { get { return (string)GetValue(ConcurrentUsersProperty); } set { SetValue(ConcurrentUsersProperty, value); } }

        public static readonly DependencyProperty ThirdPartyMonitorWallProperty = DependencyProperty.Register("ThirdPartyMonitorWall", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string ThirdPartyMonitorWall { get { return (string)GetValue(ThirdPartyMonitorWallProperty); } set { SetValue(ThirdPartyMonitorWallProperty, value); } }
        public static readonly DependencyProperty RemoteClientProperty = DependencyProperty.Register("RemoteClient", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string RemoteClient { get { return (string)GetValue(RemoteClientProperty); } set { SetValue(RemoteClientProperty, value); } }
        public static readonly DependencyProperty BusinessApplicationInterfaceProperty = DependencyProperty.Register("BusinessApplicationInterface", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string BusinessApplicationInterface { get { return (string)GetValue(BusinessApplicationInterfaceProperty); } set { SetValue(BusinessApplicationInterfaceProperty, value); } }


        public static readonly DependencyProperty RedundantRecordingProperty = DependencyProperty.Register("RedundantRecording", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string RedundantRecording { get { return (string)GetValue(RedundantRecordingProperty); } set { SetValue(RedundantRecordingProperty, value); } }
        public static readonly DependencyProperty MultilevelAdministrationProperty = DependencyProperty.Register("MultilevelAdministration", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string MultilevelAdministration { get { return (string)GetValue(MultilevelAdministrationProperty); } set { SetValue(MultilevelAdministrationProperty, value); } }
        public static readonly DependencyProperty MultimediaApplicationGatewayProperty = DependencyProperty.Register("MultimediaApplicationGateway", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string MultimediaApplicationGateway { get { return (string)GetValue(MultimediaApplicationGatewayProperty); } set { SetValue(MultimediaApplicationGatewayProperty, value); } }
        public static readonly DependencyProperty MotionDetectionProperty = DependencyProperty.Register("MotionDetection", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string MotionDetection { get { return (string)GetValue(MotionDetectionProperty); } set { SetValue(MotionDetectionProperty, value); } }
        /// <summary>
        /// Holds the NumberOfVcaChannels count as text, not a Yes/No flag. For example, 8 channels
        /// are shown as "8".
        /// </summary>
        public static readonly DependencyProperty VcaApiProperty = DependencyProperty.Register("VcaApi", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
        public string VcaApi { get { return (string)GetValue(VcaApiProperty); } set { SetValue(VcaApiProperty, value); } }
        public static readonly DependencyProperty IntrusionDetectionSystemsProperty = DependencyProperty.Register("IntrusionDetectionSystems", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
		public string IntrusionDetectionSystems { get { return (string)GetValue(IntrusionDetectionSystemsProperty); } set { SetValue(IntrusionDetectionSystemsProperty, value); } }
        public static readonly DependencyProperty OPCProperty = DependencyProperty.Register("OPC", typeof (string), typeof (LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
		public string OPC { get { return (string)GetValue(OPCProperty); } set { SetValue(OPCProperty, value); } }
        
        public static readonly DependencyProperty EdgeStorageProperty = DependencyProperty.Register("EdgeStorage", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
		public string EdgeStorage { get { return (string)GetValue(EdgeStorageProperty); } set { SetValue(EdgeStorageProperty, value); } }
        
        
        public static readonly DependencyProperty SequentialAlarmProperty = DependencyProperty.Register("SequentialAlarm", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
		public string SequentialAlarm { get { return (string)GetValue(SequentialAlarmProperty); } set { SetValue(SequentialAlarmProperty, value); } }
        /// <summary>
        /// Registered as "TampereringAutoRef", which differs from the wrapper name
        /// TamperingAutorefImageComp. Name-based lookups must use the registered spelling. Update
        /// fills it from EnableTamperingAndReferences.
        /// </summary>
        public static readonly DependencyProperty TamperingAutorefImageCompProperty = DependencyProperty.Register("TampereringAutoRef", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
		public string TamperingAutorefImageComp { get { return (string)GetValue(TamperingAutorefImageCompProperty); } set { SetValue(TamperingAutorefImageCompProperty, value); } }
        public static readonly DependencyProperty BandwithOptimizedPlaybackProperty = DependencyProperty.Register("BandwithOptimizedPlayback", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(String.Empty));
		public string BandwithOptimizedPlayback { get { return (string)GetValue(BandwithOptimizedPlaybackProperty); } set { SetValue(BandwithOptimizedPlaybackProperty, value); } }

        /// <summary>
        /// Update copies license.BVIServer directly, without string.Format, so whatever string the
        /// license carries, including null, ends up here unchanged.
        /// </summary>
        public static readonly DependencyProperty BVIServerProperty = DependencyProperty.Register("BVIServer", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIServer { get { return (string)GetValue(BVIServerProperty); } set { SetValue(BVIServerProperty, value); } }
        public static readonly DependencyProperty BVIInterfaceModuleProperty = DependencyProperty.Register("BVIInterfaceModule", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIInterfaceModule { get { return (string)GetValue(BVIInterfaceModuleProperty); } set { SetValue(BVIInterfaceModuleProperty, value); } }
        public static readonly DependencyProperty BVIParcelTrackingNavigationProperty = DependencyProperty.Register("BVIParcelTrackingNavigation", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIParcelTrackingNavigation { get { return (string)GetValue(BVIParcelTrackingNavigationProperty); } set { SetValue(BVIParcelTrackingNavigationProperty, value); } }
        public static readonly DependencyProperty BVIDynamicNavigationProperty = DependencyProperty.Register("BVIDynamicNavigation", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIDynamicNavigation { get { return (string)GetValue(BVIDynamicNavigationProperty); } set { SetValue(BVIDynamicNavigationProperty, value); } }
        /// <summary>
        /// The three BVI count properties receive NumberOfBVIConnectors, NumberOfBVIDashboards and
        /// NumberOfBVIVisualisations as decimal strings.
        /// </summary>
        public static readonly DependencyProperty BVIConnectorCountProperty = DependencyProperty.Register("BVIConnectorCount", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIConnectorCount { get { return (string)GetValue(BVIConnectorCountProperty); } set { SetValue(BVIConnectorCountProperty, value); } }
        public static readonly DependencyProperty BVIDashboardCountProperty = DependencyProperty.Register("BVIDashboardCount", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIDashboardCount { get { return (string)GetValue(BVIDashboardCountProperty); } set { SetValue(BVIDashboardCountProperty, value); } }
        public static readonly DependencyProperty BVIVisualizationCountProperty = DependencyProperty.Register("BVIVisualizationCount", typeof(string), typeof(LicenseInformationViewmodel), new UIPropertyMetadata(string.Empty));
        public string BVIVisualizationCount { get { return (string)GetValue(BVIVisualizationCountProperty); } set { SetValue(BVIVisualizationCountProperty, value); } }


        /// <summary>
        /// These three counts are plain auto-properties, not dependency properties. They raise no
        /// change notification, so a binding reads them once. Their private setters mean only
        /// Update inside this class assigns them, and they stay 0 if no license was loaded.
        /// </summary>
        public int LprSaiLanesCount { get; private set; }
        public int SeiItemCount { get; private set; }
        public int SeiAccessControlCount { get; private set; }

        /// <summary>
        /// Does nothing further when the installation or its license agent is missing. In that case
        /// every display property keeps String.Empty and the integer counts stay 0, which the view
        /// shows as blank fields.
        /// </summary>
        public LicenseInformationViewmodel(Guid installationID)
        {
            // Asks the singleton InstallationManager for the installation matching the Guid. A
            // null result is handled below rather than treated as an error.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation != null)
            {
                var licenseAgent = installation.LicenseAgent;
                if (licenseAgent != null)
                {
                    // Passes CurrentLicense straight to Update, which reads its members without a
                    // null check. The license agent must therefore provide a non-null license
                    // here.
                    this.Update(licenseAgent.CurrentLicense);
                }
            }
        }

        /// <summary>
        /// Copies one License into every property this class fills, mapping each kind of field to
        /// text in one fixed way. Counts use string.Format, enable flags become localized Yes or
        /// No, and long timestamps go through TimeConversion.LongToDateTime with a fallback word
        /// when the value is not positive. Nothing is cleared first, so properties this method does
        /// not assign keep their earlier values.
        /// </summary>
        private void  Update(License license)
        {
          
            // string.Format with "{0}" turns a null argument into an empty string and formats
            // numbers with the current culture. The same pattern is used for every count below.
            InstallationNumber = string.Format("{0}", license.InstallationNumber);
            Manufacturer = string.Format("{0}", license.Manufacturer);
            Licensee = license.EndUserName;
            ProductPackage = license.ProductPackage;
            OptionsPackage = license.OptionsPackage;
            BVIServer = license.BVIServer;
            // A positive GenerationDate is converted and shown as a long date in the current
            // culture. Zero or a negative value shows the localized Unknown text. For example, 0
            // gives Unknown, not a conversion of timestamp 0.
            GenerationDate = (license.GenerationDate > 0) ? TimeConversion.LongToDateTime(license.GenerationDate).ToLongDateString() : SolneDor.TextResources.Resource1.Unknown;
            // ServiceContract follows the same positive-means-date rule as GenerationDate. Its
            // fallback is the localized No, because a missing contract is shown as absent rather
            // than unknown.
            SoftwareMaintenanceAgreement = (license.ServiceContract > 0) ? TimeConversion.LongToDateTime(license.ServiceContract).ToLongDateString() : SolneDor.TextResources.Resource1.No;
            // The IsNullLicense branch comes first, so for a null license the ExpirationDate field
            // is never read. Only the trial settings decide what is shown.
            if (license.IsNullLicense)
            {
                // When a trial is enabled, TrialPeriodEnd is used directly as a date with
                // ToLongDateString and is not passed through TimeConversion. Without a trial, the
                // text is Unknown.
                ExpirationDate = (license.IsTrialPeriodEnabled) ? license.TrialPeriodEnd.ToLongDateString() : SolneDor.TextResources.Resource1.Unknown;
            }
            else if (license.ExpirationDate > 0)
            {
                // Only a real license with a positive ExpirationDate reaches this line. The long
                // value is converted the same way as GenerationDate.
                ExpirationDate = TimeConversion.LongToDateTime(license.ExpirationDate).ToLongDateString();
            }
            else
            {
                // A real license whose ExpirationDate is zero or negative is shown as Unlimited,
                // not Unknown. A non-positive expiry therefore means no end date here.
                ExpirationDate = SolneDor.TextResources.Resource1.Unlimited;
            }
            // Uses the localized Unlimited text when SupportedVersion is null or empty, so a
            // license without a version limit shows Unlimited rather than an empty field.
            Version = (!String.IsNullOrEmpty(license.SupportedVersion)) ? license.SupportedVersion : SolneDor.TextResources.Resource1.Unlimited;

            // Each license count becomes its decimal text. For example, NumberOfCameras = 16 gives
            // VideoSources = "16", and a count of 0 shows "0" rather than No.
            VideoSources = string.Format("{0}", license.NumberOfCameras);
            ConcurrentUsers = string.Format("{0}", license.NumberOfConcurrentUsers);
            Servers = string.Format("{0}", license.NumberOfServers);
            MirroredRecordingServers = string.Format("{0}", license.NumberOfMirroredRecordingServers);
            IODevices = string.Format("{0}", license.NumberOfIODevices);
            LPRLanes = string.Format("{0}", license.NumberOfLanes);
            AnalyticsBase = string.Format("{0}", license.NumberOfAnalyticsBasic);
            AnalyticsPremium = string.Format("{0}", license.NumberOfAnalyticsPremium);
            AnalyticsEnterprise = string.Format("{0}", license.NumberOfAnalyticsEnterprise);
            AnalyticsServer3D = string.Format("{0}", license.NumberOfAnalyticsServer3D);
            CountingChannels = string.Format("{0}", license.NumberOfCountingChannels);
            BVIConnectorCount = string.Format("{0}", license.NumberOfBVIConnectors);
            BVIDashboardCount = string.Format("{0}", license.NumberOfBVIDashboards);
            BVIVisualizationCount = string.Format("{0}", license.NumberOfBVIVisualisations);
            VcaApi = string.Format("{0}", license.NumberOfVcaChannels);
            // These three values are copied as raw integers into the CLR properties, without
            // formatting. Code that reads them gets numbers, not display text.
            LprSaiLanesCount = license.LprSaiLanesCount;
            SeiItemCount = license.SeiItemCount;
            SeiAccessControlCount = license.SeiAccessControlCount;

            // Each enable flag maps to the localized Yes when true and No when false. There is no
            // third state, so every property in this block always ends up with one of those two
            // resource strings.
            ActiveDirectory = (license.EnableActiveDirectoryLogin ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            Maps = (license.EnableMaps ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            ComplexAlarmTriggers = (license.EnableComplexAlarmTriggers ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            RedundantRecording = (license.EnableRedundantRecording ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            MultilevelAdministration = (license.EnableMultilevelAdministration ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            DisplayAgent = (license.EnableDisplayAgents ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            SDK = (license.EnableSDK ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            // Sets the MotionScrambling property, registered as "MovingObjectsMode", from the
            // license's EnableMotionScrambling flag.
            MotionScrambling = (license.EnableMotionScrambling ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            MultiInstallationLogin = (license.EnableMultiInstallationLogin ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            MultimediaApplicationGateway = (license.EnableMultimediaApplicationGateway ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            VoipSources = (license.EnableVOIP ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            MotionDetection = (license.EnableMotionDetection ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            // Fills the property registered as "TampereringAutoRef" from
            // EnableTamperingAndReferences.
            TamperingAutorefImageComp = (license.EnableTamperingAndReferences ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            IntrusionDetectionSystems = (license.EnableIntrusionDetectionSystems ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            // Fills the property registered as "EventInterface" from EnableAccessControl.
            AccessControl = (license.EnableAccessControl ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            Intercom = (license.EnableIntercom ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            // Writes the SiStoreCX property from the license flag EnableSiemensSistoreCX, whose
            // name differs from the property name.
            SiStoreCX = (license.EnableSiemensSistoreCX ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            ThirdPartyMonitorWall = (license.EnableThirdPartyMonitorWall ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            RemoteClient = (license.EnableRemoteClient ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            BusinessApplicationInterface = (license.EnableBusinessApplicationInterface ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            OPC = (license.EnableOPC ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            EdgeStorage = (license.EnableEdgeStorage ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            // SequentialAlarm is filled from EnableSequentialAlarmWindow, whose name differs from
            // the property name.
            SequentialAlarm = (license.EnableSequentialAlarmWindow ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            BandwithOptimizedPlayback = (license.EnableBandwithOptimizedPlayback ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            BVIInterfaceModule = (license.EnableBVIInterfaceModule ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            BVIParcelTrackingNavigation = (license.EnableBVIParcelTrackingNavigation ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
            // This is the last assignment. Any dependency property registered above that Update
            // does not assign keeps its String.Empty default, or whatever value it held before.
            BVIDynamicNavigation = (license.EnableBVIDynamicNavigation ? SolneDor.TextResources.Resource1.Yes : SolneDor.TextResources.Resource1.No);
        }
    }
}
