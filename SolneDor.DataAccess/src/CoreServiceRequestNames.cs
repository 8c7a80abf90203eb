/*
 * Internal string constants for the core service request names, grouped roughly by topic:
 * entities, subscription, service registration, tokens and passwords, blobs, events, LPR data,
 * sharing and restriction, personal layers and export preparations. The strings count, not the
 * constant names, and several strings differ from their names. Because they are const, each value
 * is inlined wherever it is used inside this assembly.
 */
namespace SolneDor.DataAccess
{
    internal static class CoreServiceRequestNames
    {
        internal const string GET_ENTITIES_AS_LIST = "GetEntitiesAsList";
        internal const string GET_ENTITIES_AS_TREE = "GetEntitiesAsTree";
        internal const string GET_INSTALLATION_INFO = "GetInstallationInfo";
        internal const string GET_ENTITY_BY_ID = "GetEntityByID";
        /// <summary>
        /// The value is Subscribe, without the ForEvents part of the constant name.
        /// </summary>
        internal const string SUBSCRIBE_FOR_EVENTS = "Subscribe";
        internal const string PING = "Ping";
        internal const string GET_TYPE_TREE = "GetTypeTree";
        internal const string ANNOUNCE = "Announce";
        internal const string NOTIFY = "Notify";
        /// <summary>
        /// GET_SERVER_VERSION holds the shorter string GetVersion.
        /// </summary>
        internal const string GET_SERVER_VERSION = "GetVersion";
        internal const string GET_ENTITIES_BY_IDS = "GetEntitiesByIDList";
        internal const string LOCATE_ENTITY = "LocateEntityByID";
        /// <summary>
        /// Same string as GET_ENTITIES_AS_LIST, so either constant yields the identical name
        /// GetEntitiesAsList.
        /// </summary>
        internal const string GET_ENTITIES_BY_TYPE = "GetEntitiesAsList";
        internal const string SET_ENTITY = "SetEntity";
        internal const string BULK_SET_ENTITY = "BulkSetEntity";
        internal const string REGISTER = "Register";
        internal const string DEREGISTER = "Deregister";
        internal const string SET_STATUS = "SetStatus";
        internal const string DELETE_ENTITY = "DeleteEntity";
        internal const string GET_TICKET = "GetTicket";
        internal const string GET_MACHINE_ID = "GetMachineID";
        internal const string SET_LICENSE = "SetLicense";
        internal const string GET_LICENSE = "GetLicense";
        internal const string GET_BLOBS_BY_TYPE = "GetBlobsByType";
        internal const string GET_BLOB = "GetBlobByID";
        internal const string GET_BLOBS_BY_IDS = "GetBlobsByIDList";
        internal const string SET_BLOB = "SetBlob";
        internal const string DELETE_BLOB = "DeleteBlob";
        internal const string GET_DB_ESTIMATION = "GetDBEstimation";
        internal const string START_BACKUP = "StartBackup";
        internal const string SEND_TEST_E_MAIL = "SendTestMail";
        /// <summary>
        /// The SNMP test constant holds SendTestTrap.
        /// </summary>
        internal const string SEND_TEST_SNMP = "SendTestTrap";
        internal const string REARRANGE_CHILDREN = "RearrangeChildren";
        internal const string GET_ID_OFFSET = "GetIDOffset";
        /// <summary>
        /// IsAuthorized, GetTokenForUser, RefreshToken and ValidateToken match methods of
        /// ICoreServiceProxy by name.
        /// </summary>
        internal const string IS_AUTHORIZED = "IsAuthorized";
        internal const string GET_TOKEN_FOR_USER = "GetTokenForUser";
        internal const string SET_PASSWORD = "SetPassword";
        internal const string REFRESH_TOKEN = "RefreshToken";
        internal const string VALIDATE_TOKEN = "ValidateToken";
        internal const string DELIVER_TRIGGERED_SCENARIO = "DeliverTriggeredScenario";
        internal const string TESTSCENARIO = "TestScenario";
        /// <summary>
        /// QUERY_EVENTS and QUERY_EVENT_SLICES hold GetEvents and GetEventSlices, the names of the
        /// two event query methods of ICoreServiceProxy.
        /// </summary>
        internal const string QUERY_EVENTS = "GetEvents";
        internal const string QUERY_EVENT_SLICES = "GetEventSlices";
        internal const string DELETE_EVENTS = "DeleteEvents";
        internal const string DELETE_SINGLE_EVENT = "DeleteSingleEvent";
        internal const string GET_SALT = "GetSalt";
        internal const string GET_ENCRYPTION_KEY = "GetEncryptionKey";
        internal const string IS_SINGLE_SIGN_ON_AUTHORIZED = "IsSingleSignOnAuthorized";
        internal const string BULK_SET_LPR_MASTER_DATA = "BulkSetLprMasterData";
        internal const string DELETE_LPR_MASTER_DATA = "DeleteLprMasterData";
        internal const string GET_LPR_MASTER_DATA = "GetLprMasterData";
        internal const string BULK_SET_LPR_EVENT_DATA = "BulkSetLprEventData";
        internal const string GET_LPR_EVENT_DATA = "GetLprEventData";
        internal const string GET_LPR_STATISTICS = "GetLprStatistics";
        internal const string LPR_EXECUTE_QUERY = "LPRExecuteQuery";
        internal const string LPR_EXECUTE_UPDATE = "LPRExecuteUpdate";
        /// <summary>
        /// GET_DEVICE_DEFINITIONS holds GetDefinitions, the name of the ICoreServiceProxy method
        /// that takes a fingerprint.
        /// </summary>
        internal const string GET_DEVICE_DEFINITIONS = "GetDefinitions";
        internal const string START_MANUAL_SUMMARY_LOG = "StartManualSummaryLog";
        /// <summary>
        /// These constants say SHARING while their strings say Shared. The restriction constants
        /// below use Restricted in both.
        /// </summary>
        internal const string CREATE_SHARING_ENTITIES = "CreateSharedEntities";
        internal const string EDIT_SHARING_ENTITY = "EditSharedEntity";
        internal const string GET_SHARING_ENTITIES = "GetSharedEntities";
        internal const string GET_SHARING_ENTITIES_BY = "GetSharedEntitiesBy";
        internal const string CREATE_RESTRICTED_ENTITIES = "CreateRestrictedEntities";
        internal const string EDIT_RESTRICTED_ENTITY = "EditRestrictedEntity";
        internal const string GET_RESTRICTED_ENTITIES = "GetRestrictedEntities";
        internal const string GET_RESTRICTED_ENTITIES_BY = "GetRestrictedEntitiesBy";
        internal const string GET_PERSONAL_LAYERS = "GetPersonalLayers";
        internal const string SET_PERSONAL_LAYER = "SetPersonalLayer";
        internal const string DELETE_PERSONAL_LAYER = "DeletePersonalLayer";
        internal const string GET_EXPORT_PREPARATIONS = "GetExportPreparations";
        internal const string SET_EXPORT_PREPARATION = "SetExportPreparation";
    }
}
