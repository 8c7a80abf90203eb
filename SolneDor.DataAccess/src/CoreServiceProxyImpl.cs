using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.DataAccess.Handlers;
using SolneDor.DataAccess.Srpc;
using static SolneDor.DataAccess.CoreServiceRequestNames;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Client proxy of the core service. A request is a GObject named by the request with its
    /// arguments as children in the order of the parameters (a single argument is the object
    /// itself); entities travel in the layout of VMSEntity and events in that of VMSEvent. Events
    /// that the service pushes with Notify after Subscribe raise VmsEventReceived.
    /// </summary>
    public class CoreServiceProxyImpl : Proxy, ICoreServiceProxy
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CoreServiceProxyImpl));

        public event Action<VMSEvent> VmsEventReceived;

        public CoreServiceProxyImpl(ICommunicationProtocol communicationProtocol, ISrpcRequestNameRepository requestNameRepository)
        {
            Init(communicationProtocol, requestNameRepository);
            requestNameRepository.AddRequestName(NOTIFY);
        }

        protected override MethodResult<GObject> HandleRequest(string requestName, GObject obj)
        {
            if (requestName != NOTIFY)
            {
                return base.HandleRequest(requestName, obj);
            }
            try
            {
                VmsEventReceived?.Invoke(VMSEvent.FromGObject(obj));
            }
            catch (Exception e)
            {
                Log.Warn(nameof(HandleRequest), "Cannot read the notified event: " + e.Message);
            }
            // Notifications are sent fire and forget, so they get no answer.
            return null;
        }

        #region Sending

        private static GObject Request(string name, params object[] param)
        {
            return GObject.Object2GObject(name, param);
        }

        private MethodResult<GObject> Send(GObject request, VmsTimeout timeout, bool sendToken = false)
        {
            return TrySend(request, false, timeout, sendToken);
        }

        private SendDelegate Sender => (request, fireAndForget, sendToken, timeout) => TrySend(request, fireAndForget, timeout, sendToken);

        private SendDelegateWithToken SenderWithToken => (request, fireAndForget, token, timeout) => TrySend(request, fireAndForget, timeout, token);

        /// <summary>
        /// The answer converted, or the error of the call; an answer of another shape gives
        /// ReceivedGObjectHasWrongFormat.
        /// </summary>
        private static MethodResult<T> Answer<T>(MethodResult<GObject> response, Func<GObject, T> convert)
        {
            if (response.Result != Error.OK)
            {
                return new MethodResult<T>(response.Result);
            }
            try
            {
                return new MethodResult<T>(convert(response.ReturnValue));
            }
            catch (Exception e)
            {
                Log.Info(nameof(Answer), "Unexpected answer: " + e.Message);
                return new MethodResult<T>(new Error(ErrorCode.ReceivedGObjectHasWrongFormat));
            }
        }

        /// <summary>
        /// A list of entities comes with each one's place in both trees.
        /// </summary>
        private static List<VMSEntity> Entities(GObject list)
        {
            return list.GetChildren().Select(VMSEntity.FromGObjectWithExplicitTreeInformation)
                       .Select(entity => entity.Result == Error.OK ? entity.ReturnValue : throw new FormatException(entity.Result.ToString())).ToList();
        }

        #endregion

        #region Entity Handling

        public MethodResult<List<VMSEntity>> GetEntitiesAsList(List<long> entityTypes, bool withConfiguration, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_ENTITIES_AS_LIST, entityTypes.ToArray(), withConfiguration), timeout), Entities);
        }

        public MethodResult<VMSEntity> GetEntitiesAsTree(long entityID, List<int> entityTypes, bool withConfiguration, int treeType, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_ENTITIES_AS_TREE, entityID, entityTypes.ToArray(), withConfiguration, treeType), timeout), VMSEntity.FromGObject);
        }

        public MethodResult<string> GetInstallationInfo(bool isAdministrativeView, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_INSTALLATION_INFO, isAdministrativeView), timeout), answer => answer.AsString);
        }

        public MethodResult<VMSEntity> GetEntityByID(long id, bool withConfiguration, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_ENTITY_BY_ID, id, withConfiguration), timeout), VMSEntity.FromGObject);
        }

        public Error Subscribe(long entityID, long profileID, int clientVariant, List<long> eventTypes, List<long> branchIds, string user, VmsTimeout timeout)
        {
            return Send(Request(SUBSCRIBE_FOR_EVENTS, entityID, profileID, clientVariant, eventTypes.ToArray(), branchIds.ToArray(), user ?? string.Empty), timeout).Result;
        }

        /// <summary>
        /// A service subscribes under the same request as a client, with no profile, variant or
        /// user.
        /// </summary>
        public Error SubscribeService(long serviceID, List<long> eventTypes, List<long> branchIds, VmsTimeout timeout)
        {
            return Subscribe(serviceID, -1, -1, eventTypes, branchIds, string.Empty, timeout);
        }

        public MethodResult<PingResult> Ping(VmsTimeout timeout)
        {
            return Answer(Send(Request(PING), timeout), answer => new PingResult
            {
                ID = answer.GetChildAt(0).AsInt8,
                Time = answer.GetChildAt(1).AsInt8,
                MainCoreServiceAvailable = answer.GetChildAt(2).AsBoolean
            });
        }

        /// <summary>
        /// The answer lists (type, parent type) pairs, the root first.
        /// </summary>
        public MethodResult<GenericTree<long>> GetTypeTree(VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_TYPE_TREE), timeout), answer =>
            {
                var tree = new GenericTree<long>();
                tree.SetRoot(answer.GetChildAt(0).GetChildAt(0).AsInt8);
                foreach (var node in answer.GetChildren().Skip(1))
                {
                    tree.AddValue(node.GetChildAt(0).AsInt8, node.GetChildAt(1).AsInt8);
                }
                return tree;
            });
        }

        public Error Announce(VMSEvent evt, VmsTimeout timeout)
        {
            return Send(VMSEvent.ToGObject(evt), timeout).Result;
        }

        public MethodResult<InstallationInfo> GetServerVersion(VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_SERVER_VERSION), timeout), answer =>
                new InstallationInfo(answer.GetChildAt(0).AsByteArray, answer.GetChildAt(1).AsString, new Guid(answer.GetChildAt(2).AsString)));
        }

        public MethodResult<List<VMSEntity>> GetEntitiesByIDs(IEnumerable<long> entityIDs, bool withConfiguration, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_ENTITIES_BY_IDS, entityIDs.ToArray(), withConfiguration), timeout), Entities);
        }

        public MethodResult<List<VMSEntity>> GetEntitiesByType(IEnumerable<EntityType> types, bool withConfiguration, VmsTimeout timeout)
        {
            return GetEntitiesAsList(types.Select(type => (long)type).ToList(), withConfiguration, timeout);
        }

        public MethodResult<LocateServiceResult> LocateService(long serviceId, VmsTimeout timeout)
        {
            return Answer(Send(Request(LOCATE_ENTITY, serviceId), timeout), answer =>
                new LocateServiceResult(answer.GetChildAt(0).AsInt8, answer.GetChildAt(1).AsString, answer.GetChildAt(2).AsInt4));
        }

        public Error SetEntity(VMSEntity vmsEntity, VmsTimeout timeout)
        {
            return Send(vmsEntity.ConvertToGObject(SET_ENTITY), timeout).Result;
        }

        public Error SetEntity(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout)
        {
            return TrySend(vmsEntity.ConvertToGObject(SET_ENTITY), false, timeout, token).Result;
        }

        /// <summary>
        /// The answer holds an (entity ID, result code) pair per entity.
        /// </summary>
        public MethodResult<BulkSetEntityResult> BulkSetEntity(List<VMSEntity> vmsEntities, VmsTimeout timeout)
        {
            var request = new GObject(GObject.TYPE.LIST, BULK_SET_ENTITY, false);
            foreach (var entity in vmsEntities)
            {
                request.AddChild(entity.ConvertToGObject(string.Empty));
            }
            return Answer(Send(request, timeout), answer =>
            {
                var result = new BulkSetEntityResult();
                foreach (var entry in answer.GetChildren())
                {
                    result.AddResult(entry.GetChildAt(0).AsInt8, entry.GetChildAt(1).AsInt4);
                }
                return result;
            });
        }

        public MethodResult<CreateCameraAccessEntitiesResult<SharingEntity>> CreateSharingEntities(IEnumerable<long> entitiesToShare, IEnumerable<long> receivers, long startSharingAt, long stopSharingAt, VmsTimeout timeout)
        {
            return new CreateCameraAccessEntities<SharingEntity>().Handle(Sender, entitiesToShare, receivers, startSharingAt, stopSharingAt, timeout);
        }

        public Error EditSharingEntity(long sharedFor, long sharingId, long startSharingAt, long stopSharingAt, VmsTimeout timeout)
        {
            return new EditCameraAccessEntity<SharingEntity>().Handle(Sender, sharedFor, sharingId, startSharingAt, stopSharingAt, timeout);
        }

        public MethodResult<GetCameraAccessEntitiesResult<SharingEntity>> GetSharingEntities(byte[] token, VmsTimeout timeout)
        {
            return new GetCameraAccessEntities<SharingEntity>().Handle(SenderWithToken, token, timeout);
        }

        public MethodResult<GetCameraAccessEntitiesByResult<SharingEntity>> GetSharingEntitiesBy(byte[] token, VmsTimeout timeout)
        {
            return new GetCameraAccessEntitiesBy<SharingEntity>().Handle(SenderWithToken, token, timeout);
        }

        public MethodResult<CreateCameraAccessEntitiesResult<RestrictedEntity>> CreateRestrictedEntities(IEnumerable<long> entitiesToRestrict, IEnumerable<long> receivers, long startRestrictionAt, long stopRestrictionAt, VmsTimeout timeout)
        {
            return new CreateCameraAccessEntities<RestrictedEntity>().Handle(Sender, entitiesToRestrict, receivers, startRestrictionAt, stopRestrictionAt, timeout);
        }

        public Error EditRestrictedEntity(long restrictedFor, long restrictionId, long startRestrictionAt, long stopRestrictionAt, VmsTimeout timeout)
        {
            return new EditCameraAccessEntity<RestrictedEntity>().Handle(Sender, restrictedFor, restrictionId, startRestrictionAt, stopRestrictionAt, timeout);
        }

        public MethodResult<GetCameraAccessEntitiesResult<RestrictedEntity>> GetRestrictedEntities(byte[] token, VmsTimeout timeout)
        {
            return new GetCameraAccessEntities<RestrictedEntity>().Handle(SenderWithToken, token, timeout);
        }

        public MethodResult<GetCameraAccessEntitiesByResult<RestrictedEntity>> GetRestrictedEntitiesBy(byte[] token, VmsTimeout timeout)
        {
            return new GetCameraAccessEntitiesBy<RestrictedEntity>().Handle(SenderWithToken, token, timeout);
        }

        public MethodResult<List<VMSEntity>> GetPersonalLayers(byte[] token, VmsTimeout timeout)
        {
            return new GetUserSpecificEntities().Handle(SenderWithToken, token, timeout, GET_PERSONAL_LAYERS);
        }

        public MethodResult<List<VMSEntity>> GetExportPreparations(byte[] token, VmsTimeout timeout)
        {
            return new GetUserSpecificEntities().Handle(SenderWithToken, token, timeout, GET_EXPORT_PREPARATIONS);
        }

        public Error SetPersonalLayer(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout)
        {
            return new SetUserSpecificEntity().Handle(SenderWithToken, token, vmsEntity, timeout, SET_PERSONAL_LAYER);
        }

        public Error SetExportPreparation(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout)
        {
            return new SetUserSpecificEntity().Handle(SenderWithToken, token, vmsEntity, timeout, SET_EXPORT_PREPARATION);
        }

        public Error DeletePersonalLayer(byte[] token, long id, VmsTimeout timeout)
        {
            return new DeletePersonalLayer().Handle(SenderWithToken, token, id, timeout);
        }

        public Error RearrangeChildren(IEnumerable<long> childIDs, int treeType, VmsTimeout timeout)
        {
            return Send(Request(REARRANGE_CHILDREN, childIDs.ToArray(), treeType), timeout).Result;
        }

        public MethodResult<List<VmsTriggeredAlarm>> DeliverTriggeredScenario(long profileID)
        {
            return DeliverTriggeredScenario(profileID, VmsTimeout.Default);
        }

        public MethodResult<List<VmsTriggeredAlarm>> DeliverTriggeredScenario(long profileID, VmsTimeout timeout)
        {
            return Answer(Send(Request(DELIVER_TRIGGERED_SCENARIO, profileID), timeout),
                answer => answer.GetChildren().Select(VmsTriggeredAlarm.FromGObject).ToList());
        }

        public Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout)
        {
            return Send(Request(REGISTER, id, (long)type, host, port), timeout).Result;
        }

        public Error DeregisterService(long id, VmsTimeout timeout)
        {
            return Send(Request(DEREGISTER, id), timeout).Result;
        }

        public Error SetStatus(long id, int status, VmsTimeout timeout)
        {
            return Send(Request(SET_STATUS, id, status), timeout).Result;
        }

        public Error DeleteEntity(long id, VmsTimeout timeout)
        {
            return Send(Request(DELETE_ENTITY, id), timeout).Result;
        }

        /// <summary>
        /// The answer is the first ID of the ticket and the size of its range.
        /// </summary>
        public MethodResult<VmsTicket> GetTicket(VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_TICKET), timeout), answer => new VmsTicket(answer.GetChildAt(0).AsInt8, answer.GetChildAt(1).AsInt8));
        }

        public MethodResult<List<VMSEvent>> GetEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            return QueryEvents(QUERY_EVENTS, eventIDs, eventTypes, entityIDs, causeIDs, categoryIDs, searchString, start, stop, maxEventCount, timeout);
        }

        public MethodResult<List<VMSEvent>> GetEventSlices(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            return QueryEvents(QUERY_EVENT_SLICES, eventIDs, eventTypes, entityIDs, causeIDs, categoryIDs, searchString, start, stop, maxEventCount, timeout);
        }

        /// <summary>
        /// A null filter array is sent empty, which filters nothing.
        /// </summary>
        private MethodResult<List<VMSEvent>> QueryEvents(string requestName, long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            var types = (eventTypes ?? new EventType[0]).Select(type => (long)type).ToArray();
            var request = Request(requestName, eventIDs ?? new long[0], types, entityIDs ?? new long[0], causeIDs ?? new long[0],
                categoryIDs ?? new long[0], searchString ?? string.Empty, start, stop, maxEventCount);
            return Answer(Send(request, timeout), answer => answer.GetChildren().Select(VMSEvent.FromGObject).ToList());
        }

        public Error DeleteEvents(List<EventType> types, long delta, VmsTimeout timeout)
        {
            return Send(Request(DELETE_EVENTS, types.Select(type => (long)type).ToArray(), delta), timeout).Result;
        }

        public Error DeleteSingleEvent(long eventID, VmsTimeout timeout)
        {
            return Send(Request(DELETE_SINGLE_EVENT, eventID), timeout).Result;
        }

        public MethodResult<string> GetMachineID(VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_MACHINE_ID), timeout), answer => answer.AsString);
        }

        public Error SetLicense(byte[] license, VmsTimeout timeout)
        {
            return Send(Request(SET_LICENSE, license), timeout).Result;
        }

        /// <summary>
        /// The answer is the licence data (null when there is none), the rest of the trial period
        /// and whether the licence survives a reboot.
        /// </summary>
        public MethodResult<GetLicenseResult> GetLicense(VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_LICENSE), timeout), answer => new GetLicenseResult
            {
                LicenseData = answer.GetChildAt(0).IsNull ? null : answer.GetChildAt(0).AsByteArray,
                TrialPeriodRest = answer.GetChildAt(1).AsInt8,
                IsRebootable = answer.GetChildAt(2).AsBoolean
            });
        }

        /// <summary>
        /// The answer is the user's ID and the token of the session.
        /// </summary>
        public MethodResult<Tuple<long, byte[]>> IsAuthorized(string user, string hashedPass, string hashedPass2, VmsTimeout timeout)
        {
            return Answer(Send(Request(IS_AUTHORIZED, user, hashedPass, hashedPass2 ?? string.Empty), timeout),
                answer => new Tuple<long, byte[]>(answer.GetChildAt(0).AsInt8, answer.GetChildAt(1).AsByteArray));
        }

        public MethodResult<byte[]> GetTokenForUser(long userId, VmsTimeout timeout)
        {
            return new GetTokenForUser().Handle(Sender, userId, timeout);
        }

        public MethodResult<byte[]> RefreshToken(byte[] token, VmsTimeout timeout)
        {
            return new RefreshToken().Handle(SenderWithToken, token, timeout);
        }

        /// <summary>
        /// The token to check is the argument.
        /// </summary>
        public Error ValidateToken(byte[] token, VmsTimeout timeout)
        {
            return Send(Request(VALIDATE_TOKEN, token), timeout).Result;
        }

        public Error SetPassword(long currentuserID, long userID, string hashedPass, string hashedPass2, byte[] token, VmsTimeout timeout)
        {
            return TrySend(Request(SET_PASSWORD, currentuserID, userID, hashedPass, hashedPass2 ?? string.Empty), false, timeout, token).Result;
        }

        public MethodResult<List<Blob>> GetBlobsByType(long blobType, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_BLOBS_BY_TYPE, blobType), timeout), Blobs);
        }

        public MethodResult<Blob> GetBlob(long blobID, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_BLOB, blobID), timeout), Blob.FromGObject);
        }

        public MethodResult<List<Blob>> GetBlobsByIDs(IEnumerable<long> blobIDs, VmsTimeout timeout)
        {
            return Answer(Send(Request(GET_BLOBS_BY_IDS, blobIDs.ToArray()), timeout), Blobs);
        }

        private static List<Blob> Blobs(GObject answer)
        {
            return answer.GetChildren().Select(Blob.FromGObject).Where(blob => blob != null).ToList();
        }

        public Error SetBlob(long id, long type, byte[][] data, VmsTimeout timeout)
        {
            return Send(Request(SET_BLOB, id, type, data), timeout).Result;
        }

        public Error DeleteBlob(long id, VmsTimeout timeout)
        {
            return Send(Request(DELETE_BLOB, id), timeout).Result;
        }

        public MethodResult<int> GetDatabaseEstimation(VmsTimeout timeout)
        {
            return new GetDatabaseEstimation().Handle(Sender, timeout);
        }

        public MethodResult<byte[]> GetDefinitions(string fingerprint, VmsTimeout timeout)
        {
            return new GetDefinitions().Handle(Sender, fingerprint, timeout);
        }

        public MethodResult<List<ErrorCode>> BulkSetLprMasterData(byte[] token, LprMasterDataOperation mode, IEnumerable<LprMasterData> masterData, VmsTimeout timeout)
        {
            return new BulkSetLprMasterData().Handle(SenderWithToken, token, mode, masterData, timeout);
        }

        public Error DeleteLprMasterData(byte[] token, string licensePlate, int countryCode, VmsTimeout timeout)
        {
            return new DeleteLprMasterData().Handle(SenderWithToken, token, licensePlate, countryCode, timeout).Result;
        }

        public Error DeleteLprEventDataOnLane(byte[] token, long laneID, VmsTimeout timeout)
        {
            return new DeleteLprEventDataOnLane().Handle(SenderWithToken, token, laneID, timeout).Result;
        }

        public MethodResult<List<LprMasterData>> GetLprMasterData(byte[] token, string licensePlate, int countryCode, bool useLicensePlateWithWildcard, int limitStartPoint, int limitNumberOfItems, VmsTimeout timeout)
        {
            var parameters = new GetLprMasterDataParameters(licensePlate, countryCode, useLicensePlateWithWildcard, limitStartPoint, limitNumberOfItems);
            return new GetLprMasterData().Handle(SenderWithToken, token, parameters, timeout);
        }

        public MethodResult<List<ErrorCode>> BulkSetLprEventData(byte[] token, IEnumerable<LprEventData> lprEventData, VmsTimeout timeout)
        {
            return new BulkSetLprEventData().Handle(SenderWithToken, token, lprEventData, timeout);
        }

        public MethodResult<List<LprEventData>> GetLprEventData(byte[] token, GetLprEventDataParameters parameters, VmsTimeout timeout)
        {
            return new GetLprEventData().Handle(SenderWithToken, token, parameters, timeout);
        }

        public MethodResult<List<KeyValuePair<string, int>>> GetLprStatistics(byte[] token, GetLprEventDataParameters parameters, LprFilterMode mode, VmsTimeout timeout)
        {
            return new GetLprStatistics().Handle(SenderWithToken, token, parameters, mode, timeout);
        }

        public MethodResult<List<GObject>> LprExecuteQuery(byte[] token, string query, object[] parameters, VmsTimeout timeout)
        {
            return new LprExecuteQuery().Handle(SenderWithToken, token, query, parameters, timeout);
        }

        public Error LprExecuteUpdate(byte[] token, string statement, object[] parameters, VmsTimeout timeout)
        {
            return new LprExecuteUpdate().Handle(SenderWithToken, token, statement, parameters, timeout).Result;
        }

        #endregion

        public Error StartBackup(string path, string file, bool zip, VmsTimeout timeout)
        {
            return new StartBackup().Handle(Sender, path, file, zip, timeout);
        }

        public Error SendTestEMail(string server, int port, int encryption, string user, string pass, string sender, VmsTimeout timeout)
        {
            return new SendTestEMail().Handle(Sender, new ServerAddress(server, port), encryption, user, pass, sender, timeout);
        }

        public Error SendTestSNMP(VmsTimeout timeout)
        {
            return new SendTestSNMP().Handle(Sender, timeout);
        }

        public Error TestAlarm(long alarmID, VmsTimeout timeout)
        {
            return new TestAlarm().Handle(Sender, alarmID, timeout);
        }

        public Error StartManualSummaryLog(long startTimestamp, long endTimestamp, string filename, VmsTimeout timeout)
        {
            return new StartManualSummaryLog().Handle(Sender, startTimestamp, endTimestamp, filename, timeout);
        }

        public MethodResult<int> GetIdOffset(VmsTimeout timeout)
        {
            return new GetIdOffset().Handle(Sender, timeout);
        }
    }
}
