namespace SolneDor.TextResources {
    public partial class Resource1 {

        public static string Error_33016 {
            get {
                return ResourceManager.GetString("Error_33016", resourceCulture);
            }
        }

        public static string Error_33019 {
            get {
                return ResourceManager.GetString("Error_33019", resourceCulture);
            }
        }

        public static string Error_33020 {
            get {
                return ResourceManager.GetString("Error_33020", resourceCulture);
            }
        }

        public static string Error_33021 {
            get {
                return ResourceManager.GetString("Error_33021", resourceCulture);
            }
        }

        public static string Error_33022 {
            get {
                return ResourceManager.GetString("Error_33022", resourceCulture);
            }
        }

        public static string Error_33023 {
            get {
                return ResourceManager.GetString("Error_33023", resourceCulture);
            }
        }

        public static string Error_33024 {
            get {
                return ResourceManager.GetString("Error_33024", resourceCulture);
            }
        }

        public static string Error_33026 {
            get {
                return ResourceManager.GetString("Error_33026", resourceCulture);
            }
        }

        public static string Error_33027 {
            get {
                return ResourceManager.GetString("Error_33027", resourceCulture);
            }
        }

        public static string Error_33030 {
            get {
                return ResourceManager.GetString("Error_33030", resourceCulture);
            }
        }

        public static string Error_33041 {
            get {
                return ResourceManager.GetString("Error_33041", resourceCulture);
            }
        }

        public static string Error_33042 {
            get {
                return ResourceManager.GetString("Error_33042", resourceCulture);
            }
        }

        public static string Error_33043 {
            get {
                return ResourceManager.GetString("Error_33043", resourceCulture);
            }
        }

        public static string Error_33044 {
            get {
                return ResourceManager.GetString("Error_33044", resourceCulture);
            }
        }

        public static string Error_33048 {
            get {
                return ResourceManager.GetString("Error_33048", resourceCulture);
            }
        }

        public static string Error_33049 {
            get {
                return ResourceManager.GetString("Error_33049", resourceCulture);
            }
        }

        public static string Error_33050 {
            get {
                return ResourceManager.GetString("Error_33050", resourceCulture);
            }
        }

        public static string Error_33100 {
            get {
                return ResourceManager.GetString("Error_33100", resourceCulture);
            }
        }

        public static string Error_33101 {
            get {
                return ResourceManager.GetString("Error_33101", resourceCulture);
            }
        }

        public static string Error_33102 {
            get {
                return ResourceManager.GetString("Error_33102", resourceCulture);
            }
        }

        public static string Error_33103 {
            get {
                return ResourceManager.GetString("Error_33103", resourceCulture);
            }
        }

        public static string Error_33104 {
            get {
                return ResourceManager.GetString("Error_33104", resourceCulture);
            }
        }

        public static string Error_33110 {
            get {
                return ResourceManager.GetString("Error_33110", resourceCulture);
            }
        }

        public static string Error_33111 {
            get {
                return ResourceManager.GetString("Error_33111", resourceCulture);
            }
        }

        public static string Error_33112 {
            get {
                return ResourceManager.GetString("Error_33112", resourceCulture);
            }
        }

        public static string Error_33113 {
            get {
                return ResourceManager.GetString("Error_33113", resourceCulture);
            }
        }

        public static string Error_33114 {
            get {
                return ResourceManager.GetString("Error_33114", resourceCulture);
            }
        }

        public static string Error_33150 {
            get {
                return ResourceManager.GetString("Error_33150", resourceCulture);
            }
        }

        public static string Error_33204 {
            get {
                return ResourceManager.GetString("Error_33204", resourceCulture);
            }
        }

        public static string Error_33330 {
            get {
                return ResourceManager.GetString("Error_33330", resourceCulture);
            }
        }

        public static string Error_33331 {
            get {
                return ResourceManager.GetString("Error_33331", resourceCulture);
            }
        }

        public static string Error_33332 {
            get {
                return ResourceManager.GetString("Error_33332", resourceCulture);
            }
        }

        public static string Error_33333 {
            get {
                return ResourceManager.GetString("Error_33333", resourceCulture);
            }
        }

        public static string Error_33334 {
            get {
                return ResourceManager.GetString("Error_33334", resourceCulture);
            }
        }

        public static string Error_33335 {
            get {
                return ResourceManager.GetString("Error_33335", resourceCulture);
            }
        }

        public static string Error_33501 {
            get {
                return ResourceManager.GetString("Error_33501", resourceCulture);
            }
        }

        public static string Error_33502 {
            get {
                return ResourceManager.GetString("Error_33502", resourceCulture);
            }
        }

        public static string Error_33503 {
            get {
                return ResourceManager.GetString("Error_33503", resourceCulture);
            }
        }

        public static string Error_33504 {
            get {
                return ResourceManager.GetString("Error_33504", resourceCulture);
            }
        }

        public static string Error_33505 {
            get {
                return ResourceManager.GetString("Error_33505", resourceCulture);
            }
        }

        public static string Error_33506 {
            get {
                return ResourceManager.GetString("Error_33506", resourceCulture);
            }
        }

        public static string Error_33507 {
            get {
                return ResourceManager.GetString("Error_33507", resourceCulture);
            }
        }

        public static string Error_33508 {
            get {
                return ResourceManager.GetString("Error_33508", resourceCulture);
            }
        }

        public static string Error_33511 {
            get {
                return ResourceManager.GetString("Error_33511", resourceCulture);
            }
        }

        public static string Error_33512 {
            get {
                return ResourceManager.GetString("Error_33512", resourceCulture);
            }
        }

        public static string Error_33514 {
            get {
                return ResourceManager.GetString("Error_33514", resourceCulture);
            }
        }

        public static string Error_33596 {
            get {
                return ResourceManager.GetString("Error_33596", resourceCulture);
            }
        }

        public static string Error_33598 {
            get {
                return ResourceManager.GetString("Error_33598", resourceCulture);
            }
        }

        public static string Error_33599 {
            get {
                return ResourceManager.GetString("Error_33599", resourceCulture);
            }
        }

        public static string Error_33600 {
            get {
                return ResourceManager.GetString("Error_33600", resourceCulture);
            }
        }

        public static string Error_33605 {
            get {
                return ResourceManager.GetString("Error_33605", resourceCulture);
            }
        }

        public static string Error_33701 {
            get {
                return ResourceManager.GetString("Error_33701", resourceCulture);
            }
        }

        public static string Error_33702 {
            get {
                return ResourceManager.GetString("Error_33702", resourceCulture);
            }
        }

        public static string Error_33703 {
            get {
                return ResourceManager.GetString("Error_33703", resourceCulture);
            }
        }

        public static string Error_33711 {
            get {
                return ResourceManager.GetString("Error_33711", resourceCulture);
            }
        }

        public static string Error_33712 {
            get {
                return ResourceManager.GetString("Error_33712", resourceCulture);
            }
        }

        public static string Error_33717 {
            get {
                return ResourceManager.GetString("Error_33717", resourceCulture);
            }
        }

        public static string Error_33721 {
            get {
                return ResourceManager.GetString("Error_33721", resourceCulture);
            }
        }

        public static string Error_33724 {
            get {
                return ResourceManager.GetString("Error_33724", resourceCulture);
            }
        }

        public static string Error_33734 {
            get {
                return ResourceManager.GetString("Error_33734", resourceCulture);
            }
        }

        public static string Error_33735 {
            get {
                return ResourceManager.GetString("Error_33735", resourceCulture);
            }
        }

        public static string Error_33739 {
            get {
                return ResourceManager.GetString("Error_33739", resourceCulture);
            }
        }

        public static string Error_33741 {
            get {
                return ResourceManager.GetString("Error_33741", resourceCulture);
            }
        }

        public static string Error_33744 {
            get {
                return ResourceManager.GetString("Error_33744", resourceCulture);
            }
        }

        public static string Error_33745 {
            get {
                return ResourceManager.GetString("Error_33745", resourceCulture);
            }
        }

        public static string Error_33750 {
            get {
                return ResourceManager.GetString("Error_33750", resourceCulture);
            }
        }

        public static string Error_33751 {
            get {
                return ResourceManager.GetString("Error_33751", resourceCulture);
            }
        }

        public static string Error_33752 {
            get {
                return ResourceManager.GetString("Error_33752", resourceCulture);
            }
        }

        public static string Error_33753 {
            get {
                return ResourceManager.GetString("Error_33753", resourceCulture);
            }
        }

        public static string Error_33754 {
            get {
                return ResourceManager.GetString("Error_33754", resourceCulture);
            }
        }

        public static string Error_33755 {
            get {
                return ResourceManager.GetString("Error_33755", resourceCulture);
            }
        }

        public static string Error_33756 {
            get {
                return ResourceManager.GetString("Error_33756", resourceCulture);
            }
        }

        public static string Error_33757 {
            get {
                return ResourceManager.GetString("Error_33757", resourceCulture);
            }
        }

        public static string Error_33758 {
            get {
                return ResourceManager.GetString("Error_33758", resourceCulture);
            }
        }

        public static string Error_33802 {
            get {
                return ResourceManager.GetString("Error_33802", resourceCulture);
            }
        }

        public static string Error_33804 {
            get {
                return ResourceManager.GetString("Error_33804", resourceCulture);
            }
        }

        public static string Error_33811 {
            get {
                return ResourceManager.GetString("Error_33811", resourceCulture);
            }
        }

        public static string Error_33851 {
            get {
                return ResourceManager.GetString("Error_33851", resourceCulture);
            }
        }

        public static string Error_33852 {
            get {
                return ResourceManager.GetString("Error_33852", resourceCulture);
            }
        }

        public static string Error_33853 {
            get {
                return ResourceManager.GetString("Error_33853", resourceCulture);
            }
        }

        public static string Error_33854 {
            get {
                return ResourceManager.GetString("Error_33854", resourceCulture);
            }
        }

        public static string Error_33855 {
            get {
                return ResourceManager.GetString("Error_33855", resourceCulture);
            }
        }

        public static string Error_33910 {
            get {
                return ResourceManager.GetString("Error_33910", resourceCulture);
            }
        }

        public static string Error_33911 {
            get {
                return ResourceManager.GetString("Error_33911", resourceCulture);
            }
        }

        public static string Error_33913 {
            get {
                return ResourceManager.GetString("Error_33913", resourceCulture);
            }
        }

        public static string Error_33930 {
            get {
                return ResourceManager.GetString("Error_33930", resourceCulture);
            }
        }

        public static string Error_33931 {
            get {
                return ResourceManager.GetString("Error_33931", resourceCulture);
            }
        }

        public static string Error_33933 {
            get {
                return ResourceManager.GetString("Error_33933", resourceCulture);
            }
        }

        public static string Error_33934 {
            get {
                return ResourceManager.GetString("Error_33934", resourceCulture);
            }
        }

        public static string Error_33935 {
            get {
                return ResourceManager.GetString("Error_33935", resourceCulture);
            }
        }

        public static string Error_33936 {
            get {
                return ResourceManager.GetString("Error_33936", resourceCulture);
            }
        }

        public static string Error_33937 {
            get {
                return ResourceManager.GetString("Error_33937", resourceCulture);
            }
        }

        public static string Error_33938 {
            get {
                return ResourceManager.GetString("Error_33938", resourceCulture);
            }
        }

        public static string Error_33940 {
            get {
                return ResourceManager.GetString("Error_33940", resourceCulture);
            }
        }

        public static string Error_33941 {
            get {
                return ResourceManager.GetString("Error_33941", resourceCulture);
            }
        }

        public static string Error_35201 {
            get {
                return ResourceManager.GetString("Error_35201", resourceCulture);
            }
        }

        public static string Error_39026 {
            get {
                return ResourceManager.GetString("Error_39026", resourceCulture);
            }
        }

        public static string Error_39027 {
            get {
                return ResourceManager.GetString("Error_39027", resourceCulture);
            }
        }

        public static string Error_39032 {
            get {
                return ResourceManager.GetString("Error_39032", resourceCulture);
            }
        }

        public static string Error_39052 {
            get {
                return ResourceManager.GetString("Error_39052", resourceCulture);
            }
        }

        public static string Error_39054 {
            get {
                return ResourceManager.GetString("Error_39054", resourceCulture);
            }
        }

        public static string Error_39101 {
            get {
                return ResourceManager.GetString("Error_39101", resourceCulture);
            }
        }

        public static string Error_39400 {
            get {
                return ResourceManager.GetString("Error_39400", resourceCulture);
            }
        }

        public static string Error_39402 {
            get {
                return ResourceManager.GetString("Error_39402", resourceCulture);
            }
        }

        public static string Error_39403 {
            get {
                return ResourceManager.GetString("Error_39403", resourceCulture);
            }
        }

        public static string Error_39501 {
            get {
                return ResourceManager.GetString("Error_39501", resourceCulture);
            }
        }

        public static string Error_39502 {
            get {
                return ResourceManager.GetString("Error_39502", resourceCulture);
            }
        }

        public static string Error_40001 {
            get {
                return ResourceManager.GetString("Error_40001", resourceCulture);
            }
        }

        public static string Error_40100 {
            get {
                return ResourceManager.GetString("Error_40100", resourceCulture);
            }
        }

        public static string Error_40101 {
            get {
                return ResourceManager.GetString("Error_40101", resourceCulture);
            }
        }

        public static string Error_40102 {
            get {
                return ResourceManager.GetString("Error_40102", resourceCulture);
            }
        }

        public static string Error_40103 {
            get {
                return ResourceManager.GetString("Error_40103", resourceCulture);
            }
        }

        public static string Error_40200 {
            get {
                return ResourceManager.GetString("Error_40200", resourceCulture);
            }
        }

        public static string Error_40201 {
            get {
                return ResourceManager.GetString("Error_40201", resourceCulture);
            }
        }

        public static string Error_40202 {
            get {
                return ResourceManager.GetString("Error_40202", resourceCulture);
            }
        }

        public static string Error_40203 {
            get {
                return ResourceManager.GetString("Error_40203", resourceCulture);
            }
        }

        public static string Error_40204 {
            get {
                return ResourceManager.GetString("Error_40204", resourceCulture);
            }
        }

        public static string Error_40205 {
            get {
                return ResourceManager.GetString("Error_40205", resourceCulture);
            }
        }

        public static string Error_40206 {
            get {
                return ResourceManager.GetString("Error_40206", resourceCulture);
            }
        }

        public static string Error_40301 {
            get {
                return ResourceManager.GetString("Error_40301", resourceCulture);
            }
        }

        public static string Error_40302 {
            get {
                return ResourceManager.GetString("Error_40302", resourceCulture);
            }
        }

        public static string Error_40303 {
            get {
                return ResourceManager.GetString("Error_40303", resourceCulture);
            }
        }

        public static string Error_40304 {
            get {
                return ResourceManager.GetString("Error_40304", resourceCulture);
            }
        }

        public static string Error_40401 {
            get {
                return ResourceManager.GetString("Error_40401", resourceCulture);
            }
        }

        public static string Error_40402 {
            get {
                return ResourceManager.GetString("Error_40402", resourceCulture);
            }
        }

        public static string Error_40403 {
            get {
                return ResourceManager.GetString("Error_40403", resourceCulture);
            }
        }

        public static string Error_40404 {
            get {
                return ResourceManager.GetString("Error_40404", resourceCulture);
            }
        }

        public static string Error_50000 {
            get {
                return ResourceManager.GetString("Error_50000", resourceCulture);
            }
        }

        public static string Error_50001 {
            get {
                return ResourceManager.GetString("Error_50001", resourceCulture);
            }
        }

        public static string Error_50050 {
            get {
                return ResourceManager.GetString("Error_50050", resourceCulture);
            }
        }

        public static string Error_50051 {
            get {
                return ResourceManager.GetString("Error_50051", resourceCulture);
            }
        }

        public static string Error_50054 {
            get {
                return ResourceManager.GetString("Error_50054", resourceCulture);
            }
        }

        public static string Error_50201 {
            get {
                return ResourceManager.GetString("Error_50201", resourceCulture);
            }
        }

        public static string Error_50202 {
            get {
                return ResourceManager.GetString("Error_50202", resourceCulture);
            }
        }

        public static string Error_50203 {
            get {
                return ResourceManager.GetString("Error_50203", resourceCulture);
            }
        }

        public static string Error_50204 {
            get {
                return ResourceManager.GetString("Error_50204", resourceCulture);
            }
        }

        public static string Error_50310 {
            get {
                return ResourceManager.GetString("Error_50310", resourceCulture);
            }
        }

        public static string Error_50311 {
            get {
                return ResourceManager.GetString("Error_50311", resourceCulture);
            }
        }

        public static string Error_50330 {
            get {
                return ResourceManager.GetString("Error_50330", resourceCulture);
            }
        }

        public static string Error_50332 {
            get {
                return ResourceManager.GetString("Error_50332", resourceCulture);
            }
        }

        public static string Error_50340 {
            get {
                return ResourceManager.GetString("Error_50340", resourceCulture);
            }
        }

        public static string Error_50341 {
            get {
                return ResourceManager.GetString("Error_50341", resourceCulture);
            }
        }

        public static string Error_50404 {
            get {
                return ResourceManager.GetString("Error_50404", resourceCulture);
            }
        }

        public static string Error_50405 {
            get {
                return ResourceManager.GetString("Error_50405", resourceCulture);
            }
        }

        public static string Error_50406 {
            get {
                return ResourceManager.GetString("Error_50406", resourceCulture);
            }
        }

        public static string Error_50412 {
            get {
                return ResourceManager.GetString("Error_50412", resourceCulture);
            }
        }

        public static string Error_50425 {
            get {
                return ResourceManager.GetString("Error_50425", resourceCulture);
            }
        }

        public static string Error_50431 {
            get {
                return ResourceManager.GetString("Error_50431", resourceCulture);
            }
        }

        public static string Error_Default {
            get {
                return ResourceManager.GetString("Error_Default", resourceCulture);
            }
        }

        public static string Error_EndTimeCanNotBeInThePast {
            get {
                return ResourceManager.GetString("Error_EndTimeCanNotBeInThePast", resourceCulture);
            }
        }

        public static string Error_NoUsersAvailable {
            get {
                return ResourceManager.GetString("Error_NoUsersAvailable", resourceCulture);
            }
        }

        public static string Error_StartTimeMustBeEarlierThanEndTime {
            get {
                return ResourceManager.GetString("Error_StartTimeMustBeEarlierThanEndTime", resourceCulture);
            }
        }

        public static string Error_StopTimeMustBeInFuture {
            get {
                return ResourceManager.GetString("Error_StopTimeMustBeInFuture", resourceCulture);
            }
        }

        public static string ErrorDialog_MultipleErrorsDuringSave_Title {
            get {
                return ResourceManager.GetString("ErrorDialog_MultipleErrorsDuringSave_Title", resourceCulture);
            }
        }

        public static string ErrorException {
            get {
                return ResourceManager.GetString("ErrorException", resourceCulture);
            }
        }

        public static string ErrorLoadLayerDescription {
            get {
                return ResourceManager.GetString("ErrorLoadLayerDescription", resourceCulture);
            }
        }

        public static string ErrorLoadLayerMessage {
            get {
                return ResourceManager.GetString("ErrorLoadLayerMessage", resourceCulture);
            }
        }

        public static string ErrorMessage_Default {
            get {
                return ResourceManager.GetString("ErrorMessage_Default", resourceCulture);
            }
        }

        public static string ErrorRange_AdministrationTool {
            get {
                return ResourceManager.GetString("ErrorRange_AdministrationTool", resourceCulture);
            }
        }

        public static string ErrorRange_Alarm {
            get {
                return ResourceManager.GetString("ErrorRange_Alarm", resourceCulture);
            }
        }

        public static string ErrorRange_Analytics {
            get {
                return ResourceManager.GetString("ErrorRange_Analytics", resourceCulture);
            }
        }

        public static string ErrorRange_Auth {
            get {
                return ResourceManager.GetString("ErrorRange_Auth", resourceCulture);
            }
        }

        public static string ErrorRange_Core {
            get {
                return ResourceManager.GetString("ErrorRange_Core", resourceCulture);
            }
        }

        public static string ErrorRange_CoreV5 {
            get {
                return ResourceManager.GetString("ErrorRange_CoreV5", resourceCulture);
            }
        }

        public static string ErrorRange_Default {
            get {
                return ResourceManager.GetString("ErrorRange_Default", resourceCulture);
            }
        }

        public static string ErrorRange_DeviceManagement_Core {
            get {
                return ResourceManager.GetString("ErrorRange_DeviceManagement_Core", resourceCulture);
            }
        }

        public static string ErrorRange_DeviceManagement_Device {
            get {
                return ResourceManager.GetString("ErrorRange_DeviceManagement_Device", resourceCulture);
            }
        }

        public static string ErrorRange_DeviceManagement_MDS {
            get {
                return ResourceManager.GetString("ErrorRange_DeviceManagement_MDS", resourceCulture);
            }
        }

        public static string ErrorRange_DeviceManager {
            get {
                return ResourceManager.GetString("ErrorRange_DeviceManager", resourceCulture);
            }
        }

        public static string ErrorRange_Ent {
            get {
                return ResourceManager.GetString("ErrorRange_Ent", resourceCulture);
            }
        }

        public static string ErrorRange_EntityManagerProxy {
            get {
                return ResourceManager.GetString("ErrorRange_EntityManagerProxy", resourceCulture);
            }
        }

        public static string ErrorRange_Event {
            get {
                return ResourceManager.GetString("ErrorRange_Event", resourceCulture);
            }
        }

        public static string ErrorRange_License {
            get {
                return ResourceManager.GetString("ErrorRange_License", resourceCulture);
            }
        }

        public static string ErrorRange_LicenseManager {
            get {
                return ResourceManager.GetString("ErrorRange_LicenseManager", resourceCulture);
            }
        }

        public static string ErrorRange_Logistic {
            get {
                return ResourceManager.GetString("ErrorRange_Logistic", resourceCulture);
            }
        }

        public static string ErrorRange_MediaDatabaseService {
            get {
                return ResourceManager.GetString("ErrorRange_MediaDatabaseService", resourceCulture);
            }
        }

        public static string ErrorRange_MediaDatabaseService_Core {
            get {
                return ResourceManager.GetString("ErrorRange_MediaDatabaseService_Core", resourceCulture);
            }
        }

        public static string ErrorRange_MediaDatabaseService_Database {
            get {
                return ResourceManager.GetString("ErrorRange_MediaDatabaseService_Database", resourceCulture);
            }
        }

        public static string ErrorRange_MediaDatabaseService_Network {
            get {
                return ResourceManager.GetString("ErrorRange_MediaDatabaseService_Network", resourceCulture);
            }
        }

        public static string ErrorRange_NativeClient {
            get {
                return ResourceManager.GetString("ErrorRange_NativeClient", resourceCulture);
            }
        }

        public static string ErrorRange_Proxy {
            get {
                return ResourceManager.GetString("ErrorRange_Proxy", resourceCulture);
            }
        }

        public static string ErrorRange_RuntimeEnvironment {
            get {
                return ResourceManager.GetString("ErrorRange_RuntimeEnvironment", resourceCulture);
            }
        }

        public static string ErrorRange_SAG {
            get {
                return ResourceManager.GetString("ErrorRange_SAG", resourceCulture);
            }
        }

        public static string ErrorRange_SDK {
            get {
                return ResourceManager.GetString("ErrorRange_SDK", resourceCulture);
            }
        }

        public static string ErrorRange_SharedLibrary {
            get {
                return ResourceManager.GetString("ErrorRange_SharedLibrary", resourceCulture);
            }
        }

        public static string ErrorRange_SharedLibrary_Config {
            get {
                return ResourceManager.GetString("ErrorRange_SharedLibrary_Config", resourceCulture);
            }
        }

        public static string ErrorRange_SharedLibrary_Email {
            get {
                return ResourceManager.GetString("ErrorRange_SharedLibrary_Email", resourceCulture);
            }
        }

        public static string ErrorRange_SharedLibrary_File {
            get {
                return ResourceManager.GetString("ErrorRange_SharedLibrary_File", resourceCulture);
            }
        }

        public static string ErrorRange_SRPC {
            get {
                return ResourceManager.GetString("ErrorRange_SRPC", resourceCulture);
            }
        }

        public static string ErrorRange_VA {
            get {
                return ResourceManager.GetString("ErrorRange_VA", resourceCulture);
            }
        }

        public static string ErrorRange_WebClient {
            get {
                return ResourceManager.GetString("ErrorRange_WebClient", resourceCulture);
            }
        }

        public static string ErrorUpdatingOnlineDefinitions {
            get {
                return ResourceManager.GetString("ErrorUpdatingOnlineDefinitions", resourceCulture);
            }
        }

        public static string Event {
            get {
                return ResourceManager.GetString("Event", resourceCulture);
            }
        }

        public static string EventAction {
            get {
                return ResourceManager.GetString("EventAction", resourceCulture);
            }
        }

        public static string EventArchive {
            get {
                return ResourceManager.GetString("EventArchive", resourceCulture);
            }
        }

        public static string EventChangeMode {
            get {
                return ResourceManager.GetString("EventChangeMode", resourceCulture);
            }
        }

        public static string EventConfig {
            get {
                return ResourceManager.GetString("EventConfig", resourceCulture);
            }
        }

        public static string EventExport {
            get {
                return ResourceManager.GetString("EventExport", resourceCulture);
            }
        }

        public static string EventFailedLogon {
            get {
                return ResourceManager.GetString("EventFailedLogon", resourceCulture);
            }
        }

        public static string EventInterface_ApplyIconTo {
            get {
                return ResourceManager.GetString("EventInterface_ApplyIconTo", resourceCulture);
            }
        }

        public static string EventInterface_ConfigPage_Module {
            get {
                return ResourceManager.GetString("EventInterface_ConfigPage_Module", resourceCulture);
            }
        }

        public static string EventInterface_Save_many_entities {
            get {
                return ResourceManager.GetString("EventInterface_Save_many_entities", resourceCulture);
            }
        }

        public static string EventInterfaceDeleteItems {
            get {
                return ResourceManager.GetString("EventInterfaceDeleteItems", resourceCulture);
            }
        }

        public static string EventInterfaceDeleteItemsDescription {
            get {
                return ResourceManager.GetString("EventInterfaceDeleteItemsDescription", resourceCulture);
            }
        }

        public static string EventInterfaceDeleteItemsError {
            get {
                return ResourceManager.GetString("EventInterfaceDeleteItemsError", resourceCulture);
            }
        }

        public static string EventInterfaceItemDisabledTooltip {
            get {
                return ResourceManager.GetString("EventInterfaceItemDisabledTooltip", resourceCulture);
            }
        }

        public static string EventInterfaceTriggerCommands_Title {
            get {
                return ResourceManager.GetString("EventInterfaceTriggerCommands_Title", resourceCulture);
            }
        }

        public static string EventInterfaceUnavailableItems {
            get {
                return ResourceManager.GetString("EventInterfaceUnavailableItems", resourceCulture);
            }
        }

        public static string EventLogoff {
            get {
                return ResourceManager.GetString("EventLogoff", resourceCulture);
            }
        }

        public static string EventLogon {
            get {
                return ResourceManager.GetString("EventLogon", resourceCulture);
            }
        }

        public static string EventNotification_CANNOT_CREATE_DEVICE {
            get {
                return ResourceManager.GetString("EventNotification_CANNOT_CREATE_DEVICE", resourceCulture);
            }
        }

        public static string EventPatrol {
            get {
                return ResourceManager.GetString("EventPatrol", resourceCulture);
            }
        }

        public static string EventRestriction {
            get {
                return ResourceManager.GetString("EventRestriction", resourceCulture);
            }
        }

        public static string EventSharing {
            get {
                return ResourceManager.GetString("EventSharing", resourceCulture);
            }
        }

        public static string ExistingADGroupsWarning {
            get {
                return ResourceManager.GetString("ExistingADGroupsWarning", resourceCulture);
            }
        }

        public static string ExistingUserWithSameNameWarning {
            get {
                return ResourceManager.GetString("ExistingUserWithSameNameWarning", resourceCulture);
            }
        }

        public static string ExistingUserWithSameSecureIdWarning {
            get {
                return ResourceManager.GetString("ExistingUserWithSameSecureIdWarning", resourceCulture);
            }
        }

        public static string Expand_Collapse_All {
            get {
                return ResourceManager.GetString("Expand_Collapse_All", resourceCulture);
            }
        }

        public static string Export_AviToClient {
            get {
                return ResourceManager.GetString("Export_AviToClient", resourceCulture);
            }
        }

        public static string Export_BandwidthLimit {
            get {
                return ResourceManager.GetString("Export_BandwidthLimit", resourceCulture);
            }
        }

        public static string Export_BandwidthLimitUnit {
            get {
                return ResourceManager.GetString("Export_BandwidthLimitUnit", resourceCulture);
            }
        }

        public static string Export_BlueRay {
            get {
                return ResourceManager.GetString("Export_BlueRay", resourceCulture);
            }
        }

        public static string Export_BlueRay_DL {
            get {
                return ResourceManager.GetString("Export_BlueRay_DL", resourceCulture);
            }
        }

        public static string Export_Cameras {
            get {
                return ResourceManager.GetString("Export_Cameras", resourceCulture);
            }
        }

        public static string Export_Cancel_Confirmation {
            get {
                return ResourceManager.GetString("Export_Cancel_Confirmation", resourceCulture);
            }
        }

        public static string Export_CD {
            get {
                return ResourceManager.GetString("Export_CD", resourceCulture);
            }
        }

        public static string Export_Column_Camera {
            get {
                return ResourceManager.GetString("Export_Column_Camera", resourceCulture);
            }
        }

        public static string Export_Column_DeviceManagement {
            get {
                return ResourceManager.GetString("Export_Column_DeviceManagement", resourceCulture);
            }
        }

        public static string Export_Column_Path {
            get {
                return ResourceManager.GetString("Export_Column_Path", resourceCulture);
            }
        }

        public static string Export_Column_Type {
            get {
                return ResourceManager.GetString("Export_Column_Type", resourceCulture);
            }
        }

        public static string Export_CreateSubDirectories {
            get {
                return ResourceManager.GetString("Export_CreateSubDirectories", resourceCulture);
            }
        }

        public static string Export_DVD {
            get {
                return ResourceManager.GetString("Export_DVD", resourceCulture);
            }
        }

        public static string Export_DVD_DL {
            get {
                return ResourceManager.GetString("Export_DVD_DL", resourceCulture);
            }
        }

        public static string Export_Error {
            get {
                return ResourceManager.GetString("Export_Error", resourceCulture);
            }
        }

        public static string Export_Error_Canceled {
            get {
                return ResourceManager.GetString("Export_Error_Canceled", resourceCulture);
            }
        }

        public static string Export_Error_OK {
            get {
                return ResourceManager.GetString("Export_Error_OK", resourceCulture);
            }
        }

        public static string Export_Error_OK_Sheduled {
            get {
                return ResourceManager.GetString("Export_Error_OK_Sheduled", resourceCulture);
            }
        }

        public static string Export_ExportClient {
            get {
                return ResourceManager.GetString("Export_ExportClient", resourceCulture);
            }
        }

        public static string Export_ExportPath {
            get {
                return ResourceManager.GetString("Export_ExportPath", resourceCulture);
            }
        }

        public static string Export_ExportServer {
            get {
                return ResourceManager.GetString("Export_ExportServer", resourceCulture);
            }
        }

        public static string Export_HumanReadableReportName {
            get {
                return ResourceManager.GetString("Export_HumanReadableReportName", resourceCulture);
            }
        }

        public static string Export_IncludePrivacyMask {
            get {
                return ResourceManager.GetString("Export_IncludePrivacyMask", resourceCulture);
            }
        }

        public static string Export_Info_Message {
            get {
                return ResourceManager.GetString("Export_Info_Message", resourceCulture);
            }
        }

        public static string Export_Info_NoVideoFramesSelected {
            get {
                return ResourceManager.GetString("Export_Info_NoVideoFramesSelected", resourceCulture);
            }
        }
    }
}
