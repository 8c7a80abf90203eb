using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Abstractions;
using System.Linq;
using CsvHelper;
using SolneDor.Base;
using SolneDor.DataAccess.Handlers;

namespace SolneDor.DataAccess.OfflineMode
{
    /// <summary>
    /// The core service of the offline viewer: entities live in a CSV file (VmsEntityMap) and
    /// events in memory. Calls that need the server answer NotSupportedInOfflineMode.
    /// </summary>
    public class OfflineCoreServiceProxy : ICoreServiceProxy
    {
        public static readonly Guid OfflineInstallationID = new Guid("0ff11e00-0000-4000-8000-000000000000");

        private readonly IFileSystem _fileSystem;
        private readonly string _entityFile;
        private readonly SynchronizedVmsEntityDictionary _entities = new SynchronizedVmsEntityDictionary();
        private readonly List<VMSEvent> _events = new List<VMSEvent>();

        public event Action<ConnectionState> ConnectionStateChanged;
        public event Action<VMSEvent> VmsEventReceived;

        /// <summary>
        /// Reads the entities of the file, if there is one.
        /// </summary>
        public OfflineCoreServiceProxy(IFileSystem fileSystem, string entityFile)
        {
            _fileSystem = fileSystem;
            _entityFile = entityFile;
            if (!_fileSystem.File.Exists(_entityFile))
            {
                return;
            }
            using (var reader = new CsvReader(_fileSystem.File.OpenText(_entityFile), CultureInfo.InvariantCulture))
            {
                reader.Context.RegisterClassMap<VmsEntityMap>();
                foreach (var entity in reader.GetRecords<VMSEntity>())
                {
                    _entities.Set(entity);
                }
            }
        }

        private void Save()
        {
            using (var writer = new CsvWriter(_fileSystem.File.CreateText(_entityFile), CultureInfo.InvariantCulture))
            {
                writer.Context.RegisterClassMap<VmsEntityMap>();
                writer.WriteRecords(_entities.FindValues(entity => true).OrderBy(entity => entity.ID));
            }
        }

        private static readonly Error NotSupported = new Error(ErrorCode.NotSupportedInOfflineMode);

        private static MethodResult<T> NotSupportedResult<T>() => new MethodResult<T>(NotSupported);

        #region Entities

        public MethodResult<List<VMSEntity>> GetEntitiesAsList(List<long> entityTypes, bool withConfiguration, VmsTimeout timeout)
        {
            return new MethodResult<List<VMSEntity>>(_entities.FindValues(entity => entityTypes.Count == 0 || entityTypes.Contains(entity.Type)));
        }

        /// <summary>
        /// The tree of the entity along the logical or physical parents (TreeType); children of
        /// other types are left out with their subtrees.
        /// </summary>
        public MethodResult<VMSEntity> GetEntitiesAsTree(long entityID, List<int> entityTypes, bool withConfiguration, int treeType, VmsTimeout timeout)
        {
            if (!_entities.TryGetValue(entityID, out var root))
            {
                return new MethodResult<VMSEntity>(new Error(ErrorCode.ObjectNotFound));
            }
            var logical = treeType == (int)TreeType.LOGICAL;
            Func<VMSEntity, long> parent = entity => logical ? entity.LogicalParent : entity.PhysicalParent;
            Func<VMSEntity, long> index = entity => logical ? entity.LogicalIndex : entity.PhysicalIndex;
            var all = _entities.FindValues(entity => true);
            Func<VMSEntity, VMSEntity> build = null;
            build = entity =>
            {
                var node = Copy(entity);
                node.Children = all.Where(child => parent(child) == entity.ID && child.ID != entity.ID
                                                   && (entityTypes.Count == 0 || entityTypes.Contains((int)child.Type)))
                                   .OrderBy(index).Select(build).ToList();
                return node;
            };
            return new MethodResult<VMSEntity>(build(root));
        }

        private static VMSEntity Copy(VMSEntity entity)
        {
            return new VMSEntity
            {
                ID = entity.ID, Name = entity.Name, Type = entity.Type, MediaID = entity.MediaID, Enabled = entity.Enabled,
                Status = entity.Status, Configuration = entity.Configuration ?? new byte[0], PhysicalParent = entity.PhysicalParent,
                PhysicalIndex = entity.PhysicalIndex, LogicalParent = entity.LogicalParent, LogicalIndex = entity.LogicalIndex
            };
        }

        public MethodResult<VMSEntity> GetEntityByID(long id, bool withConfiguration, VmsTimeout timeout)
        {
            return _entities.TryGetValue(id, out var entity)
                ? new MethodResult<VMSEntity>(Copy(entity))
                : new MethodResult<VMSEntity>(new Error(ErrorCode.ObjectNotFound));
        }

        public MethodResult<List<VMSEntity>> GetEntitiesByIDs(IEnumerable<long> entityIDs, bool withConfiguration, VmsTimeout timeout)
        {
            var ids = new HashSet<long>(entityIDs);
            return new MethodResult<List<VMSEntity>>(_entities.FindValues(entity => ids.Contains(entity.ID)));
        }

        public MethodResult<List<VMSEntity>> GetEntitiesByType(IEnumerable<EntityType> types, bool withConfiguration, VmsTimeout timeout)
        {
            return GetEntitiesAsList(types.Select(type => (long)type).ToList(), withConfiguration, timeout);
        }

        public Error SetEntity(VMSEntity vmsEntity, VmsTimeout timeout)
        {
            _entities.Set(Copy(vmsEntity));
            Save();
            return Error.OK;
        }

        public Error SetEntity(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout) => SetEntity(vmsEntity, timeout);

        public MethodResult<BulkSetEntityResult> BulkSetEntity(List<VMSEntity> vmsEntities, VmsTimeout timeout)
        {
            var result = new BulkSetEntityResult();
            foreach (var entity in vmsEntities)
            {
                _entities.Set(Copy(entity));
                result.AddResult(entity.ID, (int)ErrorCode.OK);
            }
            Save();
            return new MethodResult<BulkSetEntityResult>(result);
        }

        public Error SetStatus(long id, int status, VmsTimeout timeout)
        {
            if (!_entities.TryGetValue(id, out var entity))
            {
                return new Error(ErrorCode.ObjectNotFound);
            }
            entity.Status = status;
            Save();
            return Error.OK;
        }

        public Error DeleteEntity(long id, VmsTimeout timeout)
        {
            if (!_entities.Remove(id))
            {
                return new Error(ErrorCode.ObjectNotFound);
            }
            Save();
            return Error.OK;
        }

        #endregion

        #region Events

        /// <summary>
        /// Keeps the event and hands it to the subscribers of this proxy.
        /// </summary>
        public Error Announce(VMSEvent evt, VmsTimeout timeout)
        {
            lock (_events)
            {
                _events.Add(evt);
            }
            VmsEventReceived?.Invoke(evt);
            return Error.OK;
        }

        public MethodResult<List<VMSEvent>> GetEvents(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            var condition = new VmsEventQueryCondition
            {
                EventIds = eventIDs, EventTypes = eventTypes, EntityIds = entityIDs, CauseIds = causeIDs, SearchString = searchString, Start = start, Stop = stop
            };
            lock (_events)
            {
                var found = _events.Where(evt => Matches(condition, evt));
                return new MethodResult<List<VMSEvent>>((maxEventCount > 0 ? found.Take(maxEventCount) : found).ToList());
            }
        }

        /// <summary>
        /// Empty filters let every event through; a stop of 0 or less leaves the time range open.
        /// </summary>
        private static bool Matches(VmsEventQueryCondition condition, VMSEvent evt)
        {
            return (condition.EventIds == null || condition.EventIds.Length == 0 || condition.EventIds.Contains(evt.EventID))
                   && (condition.EventTypes == null || condition.EventTypes.Length == 0 || condition.EventTypes.Contains(evt.Type))
                   && (condition.EntityIds == null || condition.EntityIds.Length == 0 || condition.EntityIds.Contains(evt.SourceID))
                   && (condition.CauseIds == null || condition.CauseIds.Length == 0 || condition.CauseIds.Contains(evt.CauseID))
                   && evt.TimeAsLong >= condition.Start && (condition.Stop <= 0 || evt.TimeAsLong <= condition.Stop);
        }

        public MethodResult<List<VMSEvent>> GetEventSlices(long[] eventIDs, EventType[] eventTypes, long[] entityIDs, long[] causeIDs, long[] categoryIDs, string searchString, long start, long stop, int maxEventCount, VmsTimeout timeout)
        {
            return GetEvents(eventIDs, eventTypes, entityIDs, causeIDs, categoryIDs, searchString, start, stop, maxEventCount, timeout);
        }

        public Error Subscribe(long entityID, long profileID, int clientVariant, List<long> eventTypes, List<long> branchIds, string user, VmsTimeout timeout) => Error.OK;

        public Error SubscribeService(long serviceID, List<long> eventTypes, List<long> branchIds, VmsTimeout timeout) => Error.OK;

        #endregion

        #region Calls that need the server

        public MethodResult<string> GetInstallationInfo(bool isAdministrativeView, VmsTimeout timeout) => NotSupportedResult<string>();
        public MethodResult<PingResult> Ping(VmsTimeout timeout) => NotSupportedResult<PingResult>();
        public MethodResult<GenericTree<long>> GetTypeTree(VmsTimeout timeout) => NotSupportedResult<GenericTree<long>>();
        public MethodResult<InstallationInfo> GetServerVersion(VmsTimeout timeout) => NotSupportedResult<InstallationInfo>();
        public MethodResult<LocateServiceResult> LocateService(long serviceId, VmsTimeout timeout) => NotSupportedResult<LocateServiceResult>();
        public MethodResult<CreateCameraAccessEntitiesResult<SharingEntity>> CreateSharingEntities(IEnumerable<long> entitiesToShare, IEnumerable<long> receivers, long startSharingAt, long stopSharingAt, VmsTimeout timeout) => NotSupportedResult<CreateCameraAccessEntitiesResult<SharingEntity>>();
        public Error EditSharingEntity(long sharedFor, long sharingId, long startSharingAt, long stopSharingAt, VmsTimeout timeout) => NotSupported;
        public MethodResult<GetCameraAccessEntitiesResult<SharingEntity>> GetSharingEntities(byte[] token, VmsTimeout timeout) => NotSupportedResult<GetCameraAccessEntitiesResult<SharingEntity>>();
        public MethodResult<GetCameraAccessEntitiesByResult<SharingEntity>> GetSharingEntitiesBy(byte[] token, VmsTimeout timeout) => NotSupportedResult<GetCameraAccessEntitiesByResult<SharingEntity>>();
        public MethodResult<CreateCameraAccessEntitiesResult<RestrictedEntity>> CreateRestrictedEntities(IEnumerable<long> entitiesToRestrict, IEnumerable<long> receivers, long startRestrictionAt, long stopRestrictionAt, VmsTimeout timeout) => NotSupportedResult<CreateCameraAccessEntitiesResult<RestrictedEntity>>();
        public Error EditRestrictedEntity(long restrictedFor, long restrictionId, long startRestrictionAt, long stopRestrictionAt, VmsTimeout timeout) => NotSupported;
        public MethodResult<GetCameraAccessEntitiesResult<RestrictedEntity>> GetRestrictedEntities(byte[] token, VmsTimeout timeout) => NotSupportedResult<GetCameraAccessEntitiesResult<RestrictedEntity>>();
        public MethodResult<GetCameraAccessEntitiesByResult<RestrictedEntity>> GetRestrictedEntitiesBy(byte[] token, VmsTimeout timeout) => NotSupportedResult<GetCameraAccessEntitiesByResult<RestrictedEntity>>();
        public MethodResult<List<VMSEntity>> GetPersonalLayers(byte[] token, VmsTimeout timeout) => NotSupportedResult<List<VMSEntity>>();
        public MethodResult<List<VMSEntity>> GetExportPreparations(byte[] token, VmsTimeout timeout) => NotSupportedResult<List<VMSEntity>>();
        public Error SetPersonalLayer(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout) => NotSupported;
        public Error SetExportPreparation(byte[] token, VMSEntity vmsEntity, VmsTimeout timeout) => NotSupported;
        public Error DeletePersonalLayer(byte[] token, long id, VmsTimeout timeout) => NotSupported;
        public Error RearrangeChildren(IEnumerable<long> childIDs, int treeType, VmsTimeout timeout) => NotSupported;
        public MethodResult<List<VmsTriggeredAlarm>> DeliverTriggeredScenario(long profileID) => NotSupportedResult<List<VmsTriggeredAlarm>>();
        public MethodResult<List<VmsTriggeredAlarm>> DeliverTriggeredScenario(long profileID, VmsTimeout timeout) => NotSupportedResult<List<VmsTriggeredAlarm>>();
        public Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout) => NotSupported;
        public Error DeregisterService(long id, VmsTimeout timeout) => NotSupported;
        public MethodResult<VmsTicket> GetTicket(VmsTimeout timeout) => NotSupportedResult<VmsTicket>();
        public Error DeleteEvents(List<EventType> types, long delta, VmsTimeout timeout) => NotSupported;
        public Error DeleteSingleEvent(long eventID, VmsTimeout timeout) => NotSupported;
        public MethodResult<string> GetMachineID(VmsTimeout timeout) => NotSupportedResult<string>();
        public Error SetLicense(byte[] license, VmsTimeout timeout) => NotSupported;
        public MethodResult<GetLicenseResult> GetLicense(VmsTimeout timeout) => NotSupportedResult<GetLicenseResult>();
        public MethodResult<Tuple<long, byte[]>> IsAuthorized(string user, string hashedPass, string hashedPass2, VmsTimeout timeout) => NotSupportedResult<Tuple<long, byte[]>>();
        public MethodResult<byte[]> GetTokenForUser(long userId, VmsTimeout timeout) => NotSupportedResult<byte[]>();
        public MethodResult<byte[]> RefreshToken(byte[] token, VmsTimeout timeout) => NotSupportedResult<byte[]>();
        public Error ValidateToken(byte[] token, VmsTimeout timeout) => NotSupported;
        public Error SetPassword(long currentuserID, long userID, string hashedPass, string hashedPass2, byte[] token, VmsTimeout timeout) => NotSupported;
        public MethodResult<List<Blob>> GetBlobsByType(long blobType, VmsTimeout timeout) => NotSupportedResult<List<Blob>>();
        public MethodResult<Blob> GetBlob(long blobID, VmsTimeout timeout) => NotSupportedResult<Blob>();
        public MethodResult<List<Blob>> GetBlobsByIDs(IEnumerable<long> blobIDs, VmsTimeout timeout) => NotSupportedResult<List<Blob>>();
        public Error SetBlob(long id, long type, byte[][] data, VmsTimeout timeout) => NotSupported;
        public Error DeleteBlob(long id, VmsTimeout timeout) => NotSupported;
        public MethodResult<int> GetDatabaseEstimation(VmsTimeout timeout) => NotSupportedResult<int>();
        public MethodResult<byte[]> GetDefinitions(string fingerprint, VmsTimeout timeout) => NotSupportedResult<byte[]>();
        public MethodResult<List<ErrorCode>> BulkSetLprMasterData(byte[] token, LprMasterDataOperation mode, IEnumerable<LprMasterData> masterData, VmsTimeout timeout) => NotSupportedResult<List<ErrorCode>>();
        public Error DeleteLprMasterData(byte[] token, string licensePlate, int countryCode, VmsTimeout timeout) => NotSupported;
        public Error DeleteLprEventDataOnLane(byte[] token, long laneID, VmsTimeout timeout) => NotSupported;
        public MethodResult<List<LprMasterData>> GetLprMasterData(byte[] token, string licensePlate, int countryCode, bool useLicensePlateWithWildcard, int limitStartPoint, int limitNumberOfItems, VmsTimeout timeout) => NotSupportedResult<List<LprMasterData>>();
        public MethodResult<List<ErrorCode>> BulkSetLprEventData(byte[] token, IEnumerable<LprEventData> lprEventData, VmsTimeout timeout) => NotSupportedResult<List<ErrorCode>>();
        public MethodResult<List<LprEventData>> GetLprEventData(byte[] token, GetLprEventDataParameters parameters, VmsTimeout timeout) => NotSupportedResult<List<LprEventData>>();
        public MethodResult<List<KeyValuePair<string, int>>> GetLprStatistics(byte[] token, GetLprEventDataParameters parameters, LprFilterMode mode, VmsTimeout timeout) => NotSupportedResult<List<KeyValuePair<string, int>>>();
        public MethodResult<List<GObject>> LprExecuteQuery(byte[] token, string query, object[] parameters, VmsTimeout timeout) => NotSupportedResult<List<GObject>>();
        public Error LprExecuteUpdate(byte[] token, string statement, object[] parameters, VmsTimeout timeout) => NotSupported;
        public Error StartBackup(string path, string file, bool zip, VmsTimeout timeout) => NotSupported;
        public Error SendTestEMail(string server, int port, int encryption, string user, string pass, string sender, VmsTimeout timeout) => NotSupported;
        public Error SendTestSNMP(VmsTimeout timeout) => NotSupported;
        public Error TestAlarm(long alarmID, VmsTimeout timeout) => NotSupported;
        public Error StartManualSummaryLog(long startTimestamp, long endTimestamp, string filename, VmsTimeout timeout) => NotSupported;
        public MethodResult<int> GetIdOffset(VmsTimeout timeout) => NotSupportedResult<int>();

        #endregion

        public void Dispose()
        {
            _entities.Dispose();
        }
    }
}
