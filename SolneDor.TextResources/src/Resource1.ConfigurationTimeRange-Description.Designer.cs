namespace SolneDor.TextResources {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde automatisch von der StronglyTypedResourceBuilder-Klasse
    // über ein Tool wie ResGen oder Visual Studio generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // erneut aus, oder erstellen Sie Ihr VS-Projekt neu.
    public partial class Resource1 {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 13 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange13 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 14 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange14 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange14", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 15 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange15 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 16 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange16 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 17 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange17 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange17", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 18 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange18 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange18", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 19 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange19 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange19", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 2 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange2 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 20 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange20 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 21 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange21 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange21", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 22 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange22 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange22", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 23 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange23 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange23", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 3 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange3 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 4 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange4 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 5 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange5 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 6 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange6 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 7 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange7 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 8 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange8 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range 9 ähnelt..
        /// </summary>
        public static string ConfigurationTimeRange9 {
            get {
                return ResourceManager.GetString("ConfigurationTimeRange9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Retrieval of profile capabilities from the hardware failed..
        /// </summary>
        public static string ConfigurationVideoServer_CapabilitiesReadOut_InComplete_Description {
            get {
                return ResourceManager.GetString("ConfigurationVideoServer_CapabilitiesReadOut_InComplete_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Retrieval of profile capabilities from the hardware failed. You may not be able to control all profile capabilities..
        /// </summary>
        public static string ConfigurationVideoServer_CapabilitiesReadOut_InComplete_Message {
            get {
                return ResourceManager.GetString("ConfigurationVideoServer_CapabilitiesReadOut_InComplete_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Copy of {0} ähnelt..
        /// </summary>
        public static string ConfigurationWizardAlarmCopie {
            get {
                return ResourceManager.GetString("ConfigurationWizardAlarmCopie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Alert ähnelt..
        /// </summary>
        public static string ConfigurationWizardAlarmNew {
            get {
                return ResourceManager.GetString("ConfigurationWizardAlarmNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Copy of {0} ähnelt..
        /// </summary>
        public static string ConfigurationWizardCameraCopie {
            get {
                return ResourceManager.GetString("ConfigurationWizardCameraCopie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Camera ähnelt..
        /// </summary>
        public static string ConfigurationWizardCameraNew {
            get {
                return ResourceManager.GetString("ConfigurationWizardCameraNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Default ähnelt..
        /// </summary>
        public static string ConfigurationWizardDefaultText {
            get {
                return ResourceManager.GetString("ConfigurationWizardDefaultText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Run detection again ähnelt..
        /// </summary>
        public static string ConfigurationWizardFindDevices {
            get {
                return ResourceManager.GetString("ConfigurationWizardFindDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New User ähnelt..
        /// </summary>
        public static string ConfigurationWizardUserNew {
            get {
                return ResourceManager.GetString("ConfigurationWizardUserNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New access control ähnelt..
        /// </summary>
        public static string ConfigWindow_CreateNewAccessControl {
            get {
                return ResourceManager.GetString("ConfigWindow_CreateNewAccessControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New branch ähnelt..
        /// </summary>
        public static string ConfigWindow_CreateNewBranch {
            get {
                return ResourceManager.GetString("ConfigWindow_CreateNewBranch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New event interface ähnelt..
        /// </summary>
        public static string ConfigWindow_CreateNewEventInterface {
            get {
                return ResourceManager.GetString("ConfigWindow_CreateNewEventInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New hardware ähnelt..
        /// </summary>
        public static string ConfigWindow_CreateNewHardware {
            get {
                return ResourceManager.GetString("ConfigWindow_CreateNewHardware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SolneDor Configuration ähnelt..
        /// </summary>
        public static string ConfigWindow_Titel {
            get {
                return ResourceManager.GetString("ConfigWindow_Titel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Confirm Password ähnelt..
        /// </summary>
        public static string ConfirmPassword_Title {
            get {
                return ResourceManager.GetString("ConfirmPassword_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Confirm password: ähnelt..
        /// </summary>
        public static string ConfirmPassword_WithColon {
            get {
                return ResourceManager.GetString("ConfirmPassword_WithColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Contains the following types: ähnelt..
        /// </summary>
        public static string ContainsTypes {
            get {
                return ResourceManager.GetString("ContainsTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Continue with insecure connection ähnelt..
        /// </summary>
        public static string ContinueInsecureConnection {
            get {
                return ResourceManager.GetString("ContinueInsecureConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Continue? ähnelt..
        /// </summary>
        public static string ContinueQuestion {
            get {
                return ResourceManager.GetString("ContinueQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alerts ähnelt..
        /// </summary>
        public static string ControlAdministrationAlarms {
            get {
                return ResourceManager.GetString("ControlAdministrationAlarms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Branches ähnelt..
        /// </summary>
        public static string ControlAdministrationBranch {
            get {
                return ResourceManager.GetString("ControlAdministrationBranch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Branch Groups ähnelt..
        /// </summary>
        public static string ControlAdministrationBranchGroup {
            get {
                return ResourceManager.GetString("ControlAdministrationBranchGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Buttons ähnelt..
        /// </summary>
        public static string ControlAdministrationButtons {
            get {
                return ResourceManager.GetString("ControlAdministrationButtons", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cameras ähnelt..
        /// </summary>
        public static string ControlAdministrationCameras {
            get {
                return ResourceManager.GetString("ControlAdministrationCameras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Companycalendars ähnelt..
        /// </summary>
        public static string ControlAdministrationCompanyCalendars {
            get {
                return ResourceManager.GetString("ControlAdministrationCompanyCalendars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Event Interfaces ähnelt..
        /// </summary>
        public static string ControlAdministrationEventInterfaces {
            get {
                return ResourceManager.GetString("ControlAdministrationEventInterfaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Access Control ähnelt..
        /// </summary>
        public static string ControlAdministrationGroups {
            get {
                return ResourceManager.GetString("ControlAdministrationGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hardware ähnelt..
        /// </summary>
        public static string ControlAdministrationHardware {
            get {
                return ResourceManager.GetString("ControlAdministrationHardware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overlays ähnelt..
        /// </summary>
        public static string ControlAdministrationLayers {
            get {
                return ResourceManager.GetString("ControlAdministrationLayers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die License Plate Groups ähnelt..
        /// </summary>
        public static string ControlAdministrationLicensePlateGroups {
            get {
                return ResourceManager.GetString("ControlAdministrationLicensePlateGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maps ähnelt..
        /// </summary>
        public static string ControlAdministrationMaps {
            get {
                return ResourceManager.GetString("ControlAdministrationMaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Patrols ähnelt..
        /// </summary>
        public static string ControlAdministrationPatrols {
            get {
                return ResourceManager.GetString("ControlAdministrationPatrols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Camera Profiles ähnelt..
        /// </summary>
        public static string ControlAdministrationProfiles {
            get {
                return ResourceManager.GetString("ControlAdministrationProfiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sequences ähnelt..
        /// </summary>
        public static string ControlAdministrationSequences {
            get {
                return ResourceManager.GetString("ControlAdministrationSequences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Server Extensions ähnelt..
        /// </summary>
        public static string ControlAdministrationServerExtensions {
            get {
                return ResourceManager.GetString("ControlAdministrationServerExtensions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Servers ähnelt..
        /// </summary>
        public static string ControlAdministrationServers {
            get {
                return ResourceManager.GetString("ControlAdministrationServers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die System Options ähnelt..
        /// </summary>
        public static string ControlAdministrationSystem {
            get {
                return ResourceManager.GetString("ControlAdministrationSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Timeranges ähnelt..
        /// </summary>
        public static string ControlAdministrationTimeranges {
            get {
                return ResourceManager.GetString("ControlAdministrationTimeranges", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Triggers ähnelt..
        /// </summary>
        public static string ControlAdministrationTriggers {
            get {
                return ResourceManager.GetString("ControlAdministrationTriggers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Users ähnelt..
        /// </summary>
        public static string ControlAdministrationUsers {
            get {
                return ResourceManager.GetString("ControlAdministrationUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Video Walls ähnelt..
        /// </summary>
        public static string ControlAdministrationVideowalls {
            get {
                return ResourceManager.GetString("ControlAdministrationVideowalls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Websites ähnelt..
        /// </summary>
        public static string ControlAdministrationWebpages {
            get {
                return ResourceManager.GetString("ControlAdministrationWebpages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Control panel width ähnelt..
        /// </summary>
        public static string ControlPanelWidthTitle {
            get {
                return ResourceManager.GetString("ControlPanelWidthTitle", resourceCulture);
            }
        }
        
        public static string ControlPanelWidthTooltip {
            get {
                return ResourceManager.GetString("ControlPanelWidthTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;System&gt;\&lt;{0}&gt;\&lt;GroupId&gt;\&lt;{1}&gt; ähnelt..
        /// </summary>
        public static string ControlSearchDescription {
            get {
                return ResourceManager.GetString("ControlSearchDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Find References ähnelt..
        /// </summary>
        public static string ControlSearchFindReferences {
            get {
                return ResourceManager.GetString("ControlSearchFindReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hits: ähnelt..
        /// </summary>
        public static string ControlSearchHit {
            get {
                return ResourceManager.GetString("ControlSearchHit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Name ähnelt..
        /// </summary>
        public static string ControlSearchName {
            get {
                return ResourceManager.GetString("ControlSearchName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Property: ähnelt..
        /// </summary>
        public static string ControlSearchProperty {
            get {
                return ResourceManager.GetString("ControlSearchProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Property Type ähnelt..
        /// </summary>
        public static string ControlSearchPropertyType {
            get {
                return ResourceManager.GetString("ControlSearchPropertyType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die results in ähnelt..
        /// </summary>
        public static string ControlSearchResultin {
            get {
                return ResourceManager.GetString("ControlSearchResultin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status: ähnelt..
        /// </summary>
        public static string ControlSearchStatus {
            get {
                return ResourceManager.GetString("ControlSearchStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Status Type ähnelt..
        /// </summary>
        public static string ControlSearchStatusType {
            get {
                return ResourceManager.GetString("ControlSearchStatusType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Type: ähnelt..
        /// </summary>
        public static string ControlSearchType {
            get {
                return ResourceManager.GetString("ControlSearchType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Digital Input which is associated with one or more Buttons will be moved to a new device. Association between Digital Input and Buttons will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_DigitalIO_UsedWarning {
            get {
                return ResourceManager.GetString("Conversion_DigitalIO_UsedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Digital Input will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_DigitalIO_Warning {
            get {
                return ResourceManager.GetString("Conversion_DigitalIO_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Digital Output which is associated with one or more Buttons will be moved to a new device. Association between Digital Output and Buttons will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_DigitalO_UsedWarning {
            get {
                return ResourceManager.GetString("Conversion_DigitalO_UsedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Digital Output will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_DigitalO_Warning {
            get {
                return ResourceManager.GetString("Conversion_DigitalO_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Generic Event which is associated with one or more Buttons will be moved to a new device. Association between Generic Event and Buttons will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_GenericEvent_UsedWarning {
            get {
                return ResourceManager.GetString("Conversion_GenericEvent_UsedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Generic Event will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_GenericEvents_Warning {
            get {
                return ResourceManager.GetString("Conversion_GenericEvents_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Motion Detection which is associated with one or more Buttons will be moved to a new device. Association between Motion Detection and Buttons will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_MotionDetection_UsedWarning {
            get {
                return ResourceManager.GetString("Conversion_MotionDetection_UsedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Motion Detection will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_MotionDetectionIO_Warning {
            get {
                return ResourceManager.GetString("Conversion_MotionDetectionIO_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Privacy Mask will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Privacy_Warning {
            get {
                return ResourceManager.GetString("Conversion_Privacy_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Preset which will be moved to a new device and which is used in Alert, Button, Sequence or Patrol will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_PTZ_Preset_Warning {
            get {
                return ResourceManager.GetString("Conversion_PTZ_Preset_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The Reference Video will be moved to a new device and the Device association is deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Reference_Warning {
            get {
                return ResourceManager.GetString("Conversion_Reference_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Video Stream will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Streams_Warning {
            get {
                return ResourceManager.GetString("Conversion_Streams_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Tampering Detection which is associated with one or more Buttons will be moved to a new device. Association between Tampering Detection and Buttons will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Tampering_UsedWarning {
            get {
                return ResourceManager.GetString("Conversion_Tampering_UsedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Tampering Detection will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Tampering_Warning {
            get {
                return ResourceManager.GetString("Conversion_Tampering_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Videoloss Detection which is associated with one or more Buttons will be moved to a new device. Association between Videoloss Detection and Buttons will be deleted. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Videoloss_UsedWarning {
            get {
                return ResourceManager.GetString("Conversion_Videoloss_UsedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Videoloss Detection will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Videoloss_Warning {
            get {
                return ResourceManager.GetString("Conversion_Videoloss_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A Video Setting will be moved to a new device. Do you want to proceed? ähnelt..
        /// </summary>
        public static string Conversion_Videosettings_Warning {
            get {
                return ResourceManager.GetString("Conversion_Videosettings_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Description ähnelt..
        /// </summary>
        public static string ConversionDescription {
            get {
                return ResourceManager.GetString("ConversionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Copy &apos;{0}&apos; ähnelt..
        /// </summary>
        public static string CopyEntityError {
            get {
                return ResourceManager.GetString("CopyEntityError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Copy of ähnelt..
        /// </summary>
        public static string CopyEntityPrefix {
            get {
                return ResourceManager.GetString("CopyEntityPrefix", resourceCulture);
            }
        }
        
        public static string Copyright {
            get {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Search  ähnelt..
        /// </summary>
        public static string CopyTreeView_Search_Colon {
            get {
                return ResourceManager.GetString("CopyTreeView_Search_Colon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Core services ähnelt..
        /// </summary>
        public static string Core_Services {
            get {
                return ResourceManager.GetString("Core_Services", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Main ähnelt..
        /// </summary>
        public static string CoreServiceConfigurationRoleMain {
            get {
                return ResourceManager.GetString("CoreServiceConfigurationRoleMain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sub ähnelt..
        /// </summary>
        public static string CoreServiceConfigurationRoleSub {
            get {
                return ResourceManager.GetString("CoreServiceConfigurationRoleSub", resourceCulture);
            }
        }
        
        public static string CoreServiceConfigurationRoleSubCoreNewlyAdded {
            get {
                return ResourceManager.GetString("CoreServiceConfigurationRoleSubCoreNewlyAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Credentials required ähnelt..
        /// </summary>
        public static string CredentialsDialog_Title {
            get {
                return ResourceManager.GetString("CredentialsDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Default ähnelt..
        /// </summary>
        public static string Culture_Default {
            get {
                return ResourceManager.GetString("Culture_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not create directory: &apos;{0}&apos;. ähnelt..
        /// </summary>
        public static string CurrentImageExport_couldNotCreateDirectory {
            get {
                return ResourceManager.GetString("CurrentImageExport_couldNotCreateDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Export path is set to the default setting ähnelt..
        /// </summary>
        public static string CurrentImageExport_defaultPathActiveDescription {
            get {
                return ResourceManager.GetString("CurrentImageExport_defaultPathActiveDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SolneDor Client uses the default settings for the export path instead of the configured export path. ähnelt..
        /// </summary>
        public static string CurrentImageExport_defaultPathActiveMessage {
            get {
                return ResourceManager.GetString("CurrentImageExport_defaultPathActiveMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Custom Grid ähnelt..
        /// </summary>
        public static string CustomGrid {
            get {
                return ResourceManager.GetString("CustomGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Custom: ähnelt..
        /// </summary>
        public static string CustomIcons_Colon {
            get {
                return ResourceManager.GetString("CustomIcons_Colon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Add Icon ähnelt..
        /// </summary>
        public static string CustomMedia_AddNewImage {
            get {
                return ResourceManager.GetString("CustomMedia_AddNewImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Add Sound ähnelt..
        /// </summary>
        public static string CustomMedia_AddNewSound {
            get {
                return ResourceManager.GetString("CustomMedia_AddNewSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle Dateien (*.*)|*.* ähnelt..
        /// </summary>
        public static string CustomMedia_AllFiles {
            get {
                return ResourceManager.GetString("CustomMedia_AllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bild (*.jpg;*.gif;*.bmp;*.tif;*.png)|*.jpg;*.gif;*.bmp;*.tif;*.png ähnelt..
        /// </summary>
        public static string CustomMedia_AllImageFormats {
            get {
                return ResourceManager.GetString("CustomMedia_AllImageFormats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Customized icon ähnelt..
        /// </summary>
        public static string CustomMedia_CustomIcon {
            get {
                return ResourceManager.GetString("CustomMedia_CustomIcon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Customized sound ähnelt..
        /// </summary>
        public static string CustomMedia_CustomSound {
            get {
                return ResourceManager.GetString("CustomMedia_CustomSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Edit Icon ähnelt..
        /// </summary>
        public static string CustomMedia_EditImage {
            get {
                return ResourceManager.GetString("CustomMedia_EditImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Edit Sound ähnelt..
        /// </summary>
        public static string CustomMedia_EditSound {
            get {
                return ResourceManager.GetString("CustomMedia_EditSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Your customized icons will be lost afterwards. Continue? ähnelt..
        /// </summary>
        public static string CustomMedia_InfoSaveCaptionSound {
            get {
                return ResourceManager.GetString("CustomMedia_InfoSaveCaptionSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The image is no longer in the new format with transparency information. ähnelt..
        /// </summary>
        public static string CustomMedia_InfoSaveTextSound {
            get {
                return ResourceManager.GetString("CustomMedia_InfoSaveTextSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This dialog box allows you to replace the client icons (toolbar, buttons, menu items, ...) with your own if you like to personalize the software. Please note that image files which do not exist in the 4:3 ratio might get distorted when they are embedded into the software. ähnelt..
        /// </summary>
        public static string CustomMedia_NoteSounds {
            get {
                return ResourceManager.GetString("CustomMedia_NoteSounds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You can import images from the new icon format, but all transparency information will be lost.
        ///Continue with image? ähnelt..
        /// </summary>
        public static string CustomMedia_SolneDor5ImageImport_Text {
            get {
                return ResourceManager.GetString("CustomMedia_SolneDor5ImageImport_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warning: SolneDor 5 icons detected ähnelt..
        /// </summary>
        public static string CustomMedia_SolneDor5ImageImport_Title {
            get {
                return ResourceManager.GetString("CustomMedia_SolneDor5ImageImport_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This dialog box allows you to import icons, e.g. for buttons and overlays, from image files (e.g. PNG or JPG images).
        ///For the best image integration please select images with a 4:3 ratio. ähnelt..
        /// </summary>
        public static string CustomMedia_WarningImageCaption {
            get {
                return ResourceManager.GetString("CustomMedia_WarningImageCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This dialog box allows you to import images and animated icons from image files (e.g. PNG or JPG images). 
        ///Image integration will be limited if the image diameter (width or height) equals an odd number of pixels. 
        ///For the best image integration please select images with a 4:3 ratio and an even dimension (diameter). ähnelt..
        /// </summary>
        public static string CustomMedia_WarningImageText {
            get {
                return ResourceManager.GetString("CustomMedia_WarningImageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No such image format supported ähnelt..
        /// </summary>
        public static string CustomMedia_WarningNoImageFormatCaption {
            get {
                return ResourceManager.GetString("CustomMedia_WarningNoImageFormatCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The picture format is not valid. Please import another one. ähnelt..
        /// </summary>
        public static string CustomMedia_WarningNoImageFormatText {
            get {
                return ResourceManager.GetString("CustomMedia_WarningNoImageFormatText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sound files need to be in PCM wav format! The selected file does not seem to comply or seems to be defect. Please import another one! ähnelt..
        /// </summary>
        public static string CustomMedia_WarningSoundCaption {
            get {
                return ResourceManager.GetString("CustomMedia_WarningSoundCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sound files need to be in PCM wav format! 
        ///The selected sound file does not seem to comply or seems to be defect. 
        ///Please import another one! ähnelt..
        /// </summary>
        public static string CustomMedia_WarningSoundText {
            get {
                return ResourceManager.GetString("CustomMedia_WarningSoundText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Daily ähnelt..
        /// </summary>
        public static string Daily {
            get {
                return ResourceManager.GetString("Daily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There were errors retrieving the profile parameters of one or more devices. The access data has probably been changed. Do you want to manually select the correct profile for the defective devices? ähnelt..
        /// </summary>
        public static string DataValidCheckDeviceParamsErrorQuestion {
            get {
                return ResourceManager.GetString("DataValidCheckDeviceParamsErrorQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Days ähnelt..
        /// </summary>
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Adding drives... ähnelt..
        /// </summary>
        public static string DB_Performing_AddVolume {
            get {
                return ResourceManager.GetString("DB_Performing_AddVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Backup... ähnelt..
        /// </summary>
        public static string DB_Performing_Backup {
            get {
                return ResourceManager.GetString("DB_Performing_Backup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Restoring backup... ähnelt..
        /// </summary>
        public static string DB_Performing_Restore {
            get {
                return ResourceManager.GetString("DB_Performing_Restore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Setting cache limit... ähnelt..
        /// </summary>
        public static string DB_Performing_SetCache {
            get {
                return ResourceManager.GetString("DB_Performing_SetCache", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Debug ähnelt..
        /// </summary>
        public static string Debug {
            get {
                return ResourceManager.GetString("Debug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die °C ähnelt..
        /// </summary>
        public static string Degree_Symbol {
            get {
                return ResourceManager.GetString("Degree_Symbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete ähnelt..
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete ähnelt..
        /// </summary>
        public static string Delete_Zone {
            get {
                return ResourceManager.GetString("Delete_Zone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The branch group cannot be deleted, because one ore more other branch groups have a restricted access to this branch group. ähnelt..
        /// </summary>
        public static string DeleteBranchGroupNotEmptyDescription {
            get {
                return ResourceManager.GetString("DeleteBranchGroupNotEmptyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The branch group cannot be deleted because: ähnelt..
        /// </summary>
        public static string DeleteBranchGroupNotEmptyMessage {
            get {
                return ResourceManager.GetString("DeleteBranchGroupNotEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The branch cannot be deleted, because one ore more other branch groups have a restricted access to this branch. ähnelt..
        /// </summary>
        public static string DeleteBranchNotEmptyDescription {
            get {
                return ResourceManager.GetString("DeleteBranchNotEmptyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The branch group cannot be deleted because: ähnelt..
        /// </summary>
        public static string DeleteBranchNotEmptyMessage {
            get {
                return ResourceManager.GetString("DeleteBranchNotEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die -deleted- ähnelt..
        /// </summary>
        public static string DeletedInAngleBrackets {
            get {
                return ResourceManager.GetString("DeletedInAngleBrackets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A problem occurred during the deletion of &apos;{0}&apos;. ähnelt..
        /// </summary>
        public static string DeleteEntityError {
            get {
                return ResourceManager.GetString("DeleteEntityError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &apos;{0}&apos; has been deleted successfully. ähnelt..
        /// </summary>
        public static string DeleteEntitySuccess {
            get {
                return ResourceManager.GetString("DeleteEntitySuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleting export preparation failed. ähnelt..
        /// </summary>
        public static string DeleteExportPreparationSrpcError {
            get {
                return ResourceManager.GetString("DeleteExportPreparationSrpcError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you really want to delete &quot;{0}&quot;? ähnelt..
        /// </summary>
        public static string DeleteFile {
            get {
                return ResourceManager.GetString("DeleteFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The folder cannot be deleted, because one or more branches have a restricted access to this folder. ähnelt..
        /// </summary>
        public static string DeleteFolderNotEmptyDescription {
            get {
                return ResourceManager.GetString("DeleteFolderNotEmptyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The folder cannot be deleted, because: ähnelt..
        /// </summary>
        public static string DeleteFolderNotEmptyMessage {
            get {
                return ResourceManager.GetString("DeleteFolderNotEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Questioning Delete Personal Layers ähnelt..
        /// </summary>
        public static string DeletePersonalLayers {
            get {
                return ResourceManager.GetString("DeletePersonalLayers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete ähnelt..
        /// </summary>
        public static string DeletePersonalLayersButton {
            get {
                return ResourceManager.GetString("DeletePersonalLayersButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Should the personal layer settings of the selected video layer be deleted? ähnelt..
        /// </summary>
        public static string DeletePersonalLayersMessage {
            get {
                return ResourceManager.GetString("DeletePersonalLayersMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleting restriction failed. ähnelt..
        /// </summary>
        public static string DeleteRestrictionSrpcError {
            get {
                return ResourceManager.GetString("DeleteRestrictionSrpcError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &apos;{0}&apos; cannot be deleted. ähnelt..
        /// </summary>
        public static string DeleteRootMessage {
            get {
                return ResourceManager.GetString("DeleteRootMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you really want to delete the selected object? This action cannot be undone. ähnelt..
        /// </summary>
        public static string DeleteSelectedObjects {
            get {
                return ResourceManager.GetString("DeleteSelectedObjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleting sharing failed. ähnelt..
        /// </summary>
        public static string DeleteSharingSrpcError {
            get {
                return ResourceManager.GetString("DeleteSharingSrpcError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Do you really want to delete the time range &apos;{0}&apos;? ähnelt..
        /// </summary>
        public static string DeleteTimeRange_Message {
            get {
                return ResourceManager.GetString("DeleteTimeRange_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Time range &apos;{0}&apos; is currently used and cannot be deleted. ähnelt..
        /// </summary>
        public static string DeleteTimeRange_reference {
            get {
                return ResourceManager.GetString("DeleteTimeRange_reference", resourceCulture);
            }
        }
        
        public static string DES {
            get {
                return ResourceManager.GetString("DES", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alert recording: {0} ähnelt..
        /// </summary>
        public static string DescriptionAlarmRecordingMisc {
            get {
                return ResourceManager.GetString("DescriptionAlarmRecordingMisc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Started ähnelt..
        /// </summary>
        public static string DescriptionAlarmRecordingStart {
            get {
                return ResourceManager.GetString("DescriptionAlarmRecordingStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Terminated ähnelt..
        /// </summary>
        public static string DescriptionAlarmRecordingStop {
            get {
                return ResourceManager.GetString("DescriptionAlarmRecordingStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die accepted ähnelt..
        /// </summary>
        public static string DescriptionAlertAccepted {
            get {
                return ResourceManager.GetString("DescriptionAlertAccepted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die , Classification: ähnelt..
        /// </summary>
        public static string DescriptionAlertClassification {
            get {
                return ResourceManager.GetString("DescriptionAlertClassification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die classified ähnelt..
        /// </summary>
        public static string DescriptionAlertClassified {
            get {
                return ResourceManager.GetString("DescriptionAlertClassified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die classified with: &quot;{0}&quot; ähnelt..
        /// </summary>
        public static string DescriptionAlertComment {
            get {
                return ResourceManager.GetString("DescriptionAlertComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die deferred until: {0} ähnelt..
        /// </summary>
        public static string DescriptionAlertDeferred {
            get {
                return ResourceManager.GetString("DescriptionAlertDeferred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die classified without comment ähnelt..
        /// </summary>
        public static string DescriptionAlertNoComment {
            get {
                return ResourceManager.GetString("DescriptionAlertNoComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die occurred ähnelt..
        /// </summary>
        public static string DescriptionAlertOccured {
            get {
                return ResourceManager.GetString("DescriptionAlertOccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die occurred - with Information: &quot;{0}&quot; ähnelt..
        /// </summary>
        public static string DescriptionAlertOccuredWithAdditonalInfo {
            get {
                return ResourceManager.GetString("DescriptionAlertOccuredWithAdditonalInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die rejected ähnelt..
        /// </summary>
        public static string DescriptionAlertRejected {
            get {
                return ResourceManager.GetString("DescriptionAlertRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die , Classification: Unknown ähnelt..
        /// </summary>
        public static string DescriptionAlertUnknownClassification {
            get {
                return ResourceManager.GetString("DescriptionAlertUnknownClassification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Archive operation: {0} ähnelt..
        /// </summary>
        public static string DescriptionArchiveOperated {
            get {
                return ResourceManager.GetString("DescriptionArchiveOperated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Archive operation started ähnelt..
        /// </summary>
        public static string DescriptionArchiveStarted {
            get {
                return ResourceManager.GetString("DescriptionArchiveStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Archive operation stopped ähnelt..
        /// </summary>
        public static string DescriptionArchiveStopped {
            get {
                return ResourceManager.GetString("DescriptionArchiveStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Button ähnelt..
        /// </summary>
        public static string DescriptionButton {
            get {
                return ResourceManager.GetString("DescriptionButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die disabled ähnelt..
        /// </summary>
        public static string DescriptionCameraStreamDisabled {
            get {
                return ResourceManager.GetString("DescriptionCameraStreamDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die enabled ähnelt..
        /// </summary>
        public static string DescriptionCameraStreamEnabled {
            get {
                return ResourceManager.GetString("DescriptionCameraStreamEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Camera usage within SolneDor Client: {0} ähnelt..
        /// </summary>
        public static string DescriptionCameraUsageLive {
            get {
                return ResourceManager.GetString("DescriptionCameraUsageLive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mode change to {0} ähnelt..
        /// </summary>
        public static string DescriptionChangeMode {
            get {
                return ResourceManager.GetString("DescriptionChangeMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mode change to {0} - with Information: &quot;{1}&quot; ähnelt..
        /// </summary>
        public static string DescriptionChangeModeWithComment {
            get {
                return ResourceManager.GetString("DescriptionChangeModeWithComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die cannot be started due to error &quot;{0}&quot; ähnelt..
        /// </summary>
        public static string DescriptionCMCannotStart {
            get {
                return ResourceManager.GetString("DescriptionCMCannotStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die has connectivity problems; Error: &quot;{0}&quot;. ähnelt..
        /// </summary>
        public static string DescriptionCMDeviceConnectivityProblem {
            get {
                return ResourceManager.GetString("DescriptionCMDeviceConnectivityProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die video source is not available ähnelt..
        /// </summary>
        public static string DescriptionCMVideoSourceNotAvailable {
            get {
                return ResourceManager.GetString("DescriptionCMVideoSourceNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Backup could not be executed. ähnelt..
        /// </summary>
        public static string DescriptionDBCyclicBackupFailed {
            get {
                return ResourceManager.GetString("DescriptionDBCyclicBackupFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device Manager service will be shut down. ähnelt..
        /// </summary>
        public static string DescriptionDBLoadShutdown {
            get {
                return ResourceManager.GetString("DescriptionDBLoadShutdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die device load is too high. ähnelt..
        /// </summary>
        public static string DescriptionDBLoadWarning {
            get {
                return ResourceManager.GetString("DescriptionDBLoadWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device Manager changed to Failover-Mode. ähnelt..
        /// </summary>
        public static string DescriptionDeviceManagerInFailover {
            get {
                return ResourceManager.GetString("DescriptionDeviceManagerInFailover", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device Manager changed to Normal-Mode. ähnelt..
        /// </summary>
        public static string DescriptionDeviceManagerOutOfFailover {
            get {
                return ResourceManager.GetString("DescriptionDeviceManagerOutOfFailover", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die created ähnelt..
        /// </summary>
        public static string DescriptionEntityAdded {
            get {
                return ResourceManager.GetString("DescriptionEntityAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die configured ähnelt..
        /// </summary>
        public static string DescriptionEntityConfigured {
            get {
                return ResourceManager.GetString("DescriptionEntityConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die deleted ähnelt..
        /// </summary>
        public static string DescriptionEntityDeleted {
            get {
                return ResourceManager.GetString("DescriptionEntityDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die exchanged event storage. ähnelt..
        /// </summary>
        public static string DescriptionEventStorageChanged {
            get {
                return ResourceManager.GetString("DescriptionEventStorageChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die deleted event storage. ähnelt..
        /// </summary>
        public static string DescriptionEventStorageDeleted {
            get {
                return ResourceManager.GetString("DescriptionEventStorageDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die created automatically ähnelt..
        /// </summary>
        public static string DescriptionExportAuto {
            get {
                return ResourceManager.GetString("DescriptionExportAuto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die completed ähnelt..
        /// </summary>
        public static string DescriptionExportUserSequenceCompleted {
            get {
                return ResourceManager.GetString("DescriptionExportUserSequenceCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die failed - with Error: &quot;{0}&quot; ähnelt..
        /// </summary>
        public static string DescriptionExportUserSequenceFailed {
            get {
                return ResourceManager.GetString("DescriptionExportUserSequenceFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die started ähnelt..
        /// </summary>
        public static string DescriptionExportUserSequenceStarted {
            get {
                return ResourceManager.GetString("DescriptionExportUserSequenceStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Video due to Operator Request ähnelt..
        /// </summary>
        public static string DescriptionExportUserSingle {
            get {
                return ResourceManager.GetString("DescriptionExportUserSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Camera access created. ähnelt..
        /// </summary>
        public static string DescriptionGroupCameraAccessCreated {
            get {
                return ResourceManager.GetString("DescriptionGroupCameraAccessCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Camera access deleted. ähnelt..
        /// </summary>
        public static string DescriptionGroupCameraAccessDeleted {
            get {
                return ResourceManager.GetString("DescriptionGroupCameraAccessDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Camera access edited. ähnelt..
        /// </summary>
        public static string DescriptionGroupCameraAccessEdited {
            get {
                return ResourceManager.GetString("DescriptionGroupCameraAccessEdited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die added ähnelt..
        /// </summary>
        public static string DescriptionGroupConfiguredAdd {
            get {
                return ResourceManager.GetString("DescriptionGroupConfiguredAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die changed ähnelt..
        /// </summary>
        public static string DescriptionGroupConfiguredChange {
            get {
                return ResourceManager.GetString("DescriptionGroupConfiguredChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die removed ähnelt..
        /// </summary>
        public static string DescriptionGroupConfiguredDelete {
            get {
                return ResourceManager.GetString("DescriptionGroupConfiguredDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Storage for the selected images have been deleted. ähnelt..
        /// </summary>
        public static string DescriptionImagesDeleted {
            get {
                return ResourceManager.GetString("DescriptionImagesDeleted", resourceCulture);
            }
        }
    }
}
