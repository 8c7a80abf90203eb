/*
 * Contract for the calls to the core service: entities and their trees, event subscription and
 * queries, service registration, tokens and passwords, blobs, licences, LPR data, backups and
 * tests. Calls that only succeed or fail return an Error, and calls that produce data return a
 * MethodResult of that data type. Every call takes a VmsTimeout except one
 * DeliverTriggeredScenario overload. The proxy raises ConnectionStateChanged and VmsEventReceived
 * and is disposable.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.DataAccess
{
    public interface ICoreServiceProxy : IDisposable
    {
        #region Events

        event Action<ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// VmsEventReceived delivers single VMSEvent objects. Subscribe and SubscribeService take
        /// lists of event types and branch IDs.
        /// </summary>
        event Action<VMSEvent> VmsEventReceived;

        #endregion

        #region Entity Handling

        /// <summary>
        /// Entity types are longs here but ints in GetEntitiesAsTree. withConfiguration is passed
        /// on each entity read.
        /// </summary>
        MethodResult<List<VMSEntity>> GetEntitiesAsList(List<long> entityTypes, bool withConfiguration, VmsTimeout timeout);

        /// <summary>
        /// Returns one VMSEntity for entityID rather than a list. treeType is the same kind of int
        /// that RearrangeChildren takes.
        /// </summary>
        MethodResult<VMSEntity> GetEntitiesAsTree(long entityID, List<int> entityTypes, bool withConfiguration, int treeType, VmsTimeout timeout);

        MethodResult<string> GetInstallationInfo(bool isAdministrativeView, VmsTimeout timeout);

        MethodResult<VMSEntity> GetEntityByID(long id, bool withConfiguration, VmsTimeout timeout);

        /// <summary>
        /// Subscribe identifies a client by entity, profile, client variant and user, while
        /// SubscribeService needs only a service ID.
        /// </summary>
        Error Subscribe(long entityID, long profileID, int clientVariant, List<long> eventTypes, List<long> branchIds, string user, VmsTimeout timeout);

        Error SubscribeService(long serviceID, List<long> eventTypes, List<long> branchIds, VmsTimeout timeout);

        MethodResult<PingResult> Ping(VmsTimeout timeout);

        MethodResult<GenericTree<long>> GetTypeTree(VmsTimeout timeout);

        Error Announce(VMSEvent evt, VmsTimeout timeout);

        MethodResult<InstallationInfo> GetServerVersion(VmsTimeout timeout);

        /// <summary>
        /// GetEntitiesByIDs and GetEntitiesByType accept any IEnumerable, unlike the List parameter
        /// of GetEntitiesAsList.
        /// </summary>
        MethodResult<List<VMSEntity>> GetEntitiesByIDs(IEnumerable<long> entityIDs, bool withConfiguration, VmsTimeout timeout);

        MethodResult<List<VMSEntity>> GetEntitiesByType(IEnumerable<EntityType> types, bool withConfiguration, VmsTimeout timeout);

        MethodResult<LocateServiceResult> LocateService(long serviceId, VmsTimeout timeout);

        /// <summary>
        /// There are two SetEntity forms: one with explicit token bytes and one without a token
        /// parameter.
        /// </summary>
        Error SetEntity(VMSEntity vmsEntity, VmsTimeout timeout);

        Error SetEntity(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout);

        /// <summary>
        /// BulkSetEntity returns a BulkSetEntityResult for the whole batch instead of a single
        /// Error.
        /// </summary>
        MethodResult<BulkSetEntityResult> BulkSetEntity(List<VMSEntity> vmsEntities, VmsTimeout timeout);

        /// <summary>
        /// The sharing and restriction calls mirror each other. Create takes entity IDs, receiver
        /// IDs and a start and stop time. Edit changes the start and stop of one entry given by its
        /// IDs. Both Get forms take only a token.
        /// </summary>
        MethodResult<CreateCameraAccessEntitiesResult<SharingEntity>> CreateSharingEntities(IEnumerable<long> entitiesToShare, IEnumerable<long> receivers, long startSharingAt, long stopSharingAt, VmsTimeout timeout);

        Error EditSharingEntity(long sharedFor, long sharingId, long startSharingAt, long stopSharingAt, VmsTimeout timeout);

        MethodResult<GetCameraAccessEntitiesResult<SharingEntity>> GetSharingEntities(byte[] token, VmsTimeout timeout);

        MethodResult<GetCameraAccessEntitiesByResult<SharingEntity>> GetSharingEntitiesBy(byte[] token, VmsTimeout timeout);

        MethodResult<CreateCameraAccessEntitiesResult<RestrictedEntity>> CreateRestrictedEntities(IEnumerable<long> entitiesToRestrict, IEnumerable<long> receivers, long startRestrictionAt, long stopRestrictionAt, VmsTimeout timeout);

        Error EditRestrictedEntity(long restrictedFor, long restrictionId, long startRestrictionAt, long stopRestrictionAt, VmsTimeout timeout);

        MethodResult<GetCameraAccessEntitiesResult<RestrictedEntity>> GetRestrictedEntities(byte[] token, VmsTimeout timeout);

        MethodResult<GetCameraAccessEntitiesByResult<RestrictedEntity>> GetRestrictedEntitiesBy(byte[] token, VmsTimeout timeout);

        /// <summary>
        /// Personal layers and export preparations are read as VMSEntity lists with a token. Only
        /// personal layers have a delete call.
        /// </summary>
        MethodResult<List<VMSEntity>> GetPersonalLayers(byte[] token, VmsTimeout timeout);

        MethodResult<List<VMSEntity>> GetExportPreparations(byte[] token, VmsTimeout timeout);

        Error SetPersonalLayer(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout);

        Error SetExportPreparation(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout);

        Error DeletePersonalLayer(byte[] token, long id, VmsTimeout timeout);

        Error RearrangeChildren(IEnumerable<long> childIDs, int treeType, VmsTimeout timeout);

        MethodResult<List<VmsTriggeredAlarm>> DeliverTriggeredScenario(long profileID);

        MethodResult<List<VmsTriggeredAlarm>> DeliverTriggeredScenario(long profileID, VmsTimeout timeout);

        /// <summary>
        /// RegisterService gives an ID, an entity type, a host and a port. DeregisterService and
        /// SetStatus refer to it by ID only.
        /// </summary>
        Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout);

        Error DeregisterService(long id, VmsTimeout timeout);

        Error SetStatus(long id, int status, VmsTimeout timeout);

        Error DeleteEntity(long id, VmsTimeout timeout);

        MethodResult<VmsTicket> GetTicket(VmsTimeout timeout);

        /// <summary>
        /// GetEvents and GetEventSlices take identical filters: ID arrays, event types, a search
        /// string, a start and stop time and a maximum event count.
        /// </summary>
        MethodResult<List<VMSEvent>> GetEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout);

        MethodResult<List<VMSEvent>> GetEventSlices(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout);

        /// <summary>
        /// DeleteEvents works from a type list and a long delta, and DeleteSingleEvent from one
        /// event ID.
        /// </summary>
        Error DeleteEvents(List<EventType> types, long delta, VmsTimeout timeout);

        Error DeleteSingleEvent(long eventID, VmsTimeout timeout);

        MethodResult<string> GetMachineID(VmsTimeout timeout);

        Error SetLicense(byte[] license, VmsTimeout timeout);

        MethodResult<GetLicenseResult> GetLicense(VmsTimeout timeout);

        /// <summary>
        /// IsAuthorized returns a long paired with a byte array. Tokens elsewhere in this interface
        /// are also byte arrays, such as the values GetTokenForUser and RefreshToken return.
        /// </summary>
        MethodResult<Tuple<long, byte[]>> IsAuthorized(string user, string hashedPass, string hashedPass2, VmsTimeout timeout);

        MethodResult<byte[]> GetTokenForUser(long userId, VmsTimeout timeout);

        MethodResult<byte[]> RefreshToken(byte[] token, VmsTimeout timeout);

        Error ValidateToken(byte[] token, VmsTimeout timeout);

        /// <summary>
        /// SetPassword names both the acting user and the target user, along with two hashed
        /// passwords and a token.
        /// </summary>
        Error SetPassword(long currentuserID, long userID, string hashedPass, string hashedPass2, byte[] token, VmsTimeout timeout);

        MethodResult<List<Blob>> GetBlobsByType(long blobType, VmsTimeout timeout);

        MethodResult<Blob> GetBlob(long blobID, VmsTimeout timeout);

        MethodResult<List<Blob>> GetBlobsByIDs(IEnumerable<long> blobIDs, VmsTimeout timeout);

        /// <summary>
        /// SetBlob takes the content as an array of byte arrays under an ID and a type. Reads go by
        /// type, by ID or by ID list.
        /// </summary>
        Error SetBlob(long id, long type, byte[][] data, VmsTimeout timeout);

        Error DeleteBlob(long id, VmsTimeout timeout);

        MethodResult<int> GetDatabaseEstimation(VmsTimeout timeout);

        #region Device Definition

        /// <summary>
        /// GetDefinitions returns raw bytes for a fingerprint string.
        /// </summary>
        MethodResult<byte[]> GetDefinitions(string fingerprint, VmsTimeout timeout);

        #endregion

        #region LPR

        /// <summary>
        /// Returns a list of ErrorCode values instead of one Error, as BulkSetLprEventData does.
        /// </summary>
        MethodResult<List<ErrorCode>> BulkSetLprMasterData(byte[] token, LprMasterDataOperation mode, IEnumerable<LprMasterData> masterData, VmsTimeout timeout);

        Error DeleteLprMasterData(byte[] token, string licensePlate, int countryCode, VmsTimeout timeout);
        Error DeleteLprEventDataOnLane(byte[] token, long laneID, VmsTimeout timeout);

        /// <summary>
        /// Takes a start point and an item count that limit the result. useLicensePlateWithWildcard
        /// changes how licensePlate is used.
        /// </summary>
        MethodResult<List<LprMasterData>> GetLprMasterData(byte[] token, string licensePlate, int countryCode, bool useLicensePlateWithWildcard, int limitStartPoint, int limitNumberOfItems, VmsTimeout timeout);

        MethodResult<List<ErrorCode>> BulkSetLprEventData(byte[] token, IEnumerable<LprEventData> lprEventData, VmsTimeout timeout);

        MethodResult<List<LprEventData>> GetLprEventData(byte[] token, Handlers.GetLprEventDataParameters parameters, VmsTimeout timeout);

        /// <summary>
        /// Takes the same parameters object as GetLprEventData plus an LprFilterMode, and returns
        /// string and int pairs.
        /// </summary>
        MethodResult<List<KeyValuePair<string, int>>> GetLprStatistics(byte[] token, Handlers.GetLprEventDataParameters parameters, LprFilterMode mode, VmsTimeout timeout);

        /// <summary>
        /// SQL on the recognition database (the counting templates and data), with the values of its ? placeholders
        /// in order: a query answers its rows, each a list of its column values.
        /// </summary>
        MethodResult<List<GObject>> LprExecuteQuery(byte[] token, string query, object[] parameters, VmsTimeout timeout);

        /// <summary>
        /// Takes the same SQL and ordered ? values as LprExecuteQuery, but returns only an Error
        /// and no rows.
        /// </summary>
        Error LprExecuteUpdate(byte[] token, string statement, object[] parameters, VmsTimeout timeout);

        #endregion

        #endregion

        #region Backup Handling

        /// <summary>
        /// StartBackup takes a target path, a file name and a zip flag.
        /// </summary>
        Error StartBackup(string path, string file, bool zip, VmsTimeout timeout);

        #endregion

        #region Tests

        /// <summary>
        /// SendTestEMail carries all the mail settings in the call, with encryption given as an
        /// int.
        /// </summary>
        Error SendTestEMail(string server, int port, int encryption, string user, string pass, string sender, VmsTimeout timeout);

        Error SendTestSNMP(VmsTimeout timeout);

        Error TestAlarm(long alarmID, VmsTimeout timeout);

        #endregion

        #region Summary Log Handling

        /// <summary>
        /// The summary log range is given as two long timestamps plus a file name.
        /// </summary>
        Error StartManualSummaryLog(long startTimestamp, long endTimestamp, string filename, VmsTimeout timeout);

        #endregion

        #region ID Offset

        MethodResult<int> GetIdOffset(VmsTimeout timeout);

        #endregion
    }
}
