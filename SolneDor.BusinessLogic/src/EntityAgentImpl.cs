using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The entities of one installation as its core service holds them: the whole tree is kept as lightweight entities and
    /// updated from the entity events; heavyweight entities, with their configuration, are read and written on demand.
    /// </summary>
    public class EntityAgentImpl : IEntityAgent
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EntityAgentImpl));

        private readonly object _lock = new object();
        private readonly LightweightEntityFactory _factory = new LightweightEntityFactory();
        private Dictionary<long, LightweightEntity> _entities = new Dictionary<long, LightweightEntity>();
        private ICoreServiceProxy _proxy;
        private VmsTicket _ticket;
        private long _nextId = -1;

        public Guid InstallationID { get; private set; }

        public long CoreServiceID { get; private set; } = -1;

        public ServerAddress CoreServiceAddress { get; set; }

        public bool IsMainCoreServiceAvailable { get; private set; }

        public string ServerVersionAsString { get; private set; }

        public Version ServerVersion { get; private set; }

        public long ServerTimeDelta { get; private set; }

        public event Action<Guid, ConnectionState> ConnectionStateChanged;

        #region Init, Cleanup, Local IDs

        /// <summary>
        /// Reads the installation's identity and version, the entity type hierarchy, the core it is connected to and the
        /// whole entity tree.
        /// </summary>
        public Error Init(ICoreServiceProxy proxy)
        {
            SetProxy(proxy);

            var version = proxy.GetServerVersion(VmsTimeout.Default);
            if (version.Result != Error.OK)
            {
                Log.Info("Init", "GetServerVersion returned " + version.Result);
                return version.Result;
            }
            InstallationID = version.ReturnValue.Guid;
            ServerVersionAsString = version.ReturnValue.VersionAsString;
            ServerVersion = Version.TryParse(ServerVersionAsString, out var parsed) ? parsed : new Version(0, 0);

            var typeTree = proxy.GetTypeTree(VmsTimeout.Default);
            if (typeTree.Result != Error.OK)
            {
                Log.Info("Init", "GetTypeTree returned " + typeTree.Result);
                return typeTree.Result;
            }
            EntityTypeHierarchy.Instance.Init(ServerVersion, typeTree.ReturnValue);

            var ping = Ping();
            if (ping.Result != Error.OK)
            {
                return ping.Result;
            }

            return LoadEntities();
        }

        public Error SwitchToNewProxy(ICoreServiceProxy proxy)
        {
            SetProxy(proxy);
            var ping = Ping();
            return ping.Result == Error.OK ? LoadEntities() : ping.Result;
        }

        private void SetProxy(ICoreServiceProxy proxy)
        {
            if (_proxy != null)
            {
                _proxy.ConnectionStateChanged -= OnProxyConnectionStateChanged;
            }
            _proxy = proxy;
            _proxy.ConnectionStateChanged += OnProxyConnectionStateChanged;
        }

        private void OnProxyConnectionStateChanged(ConnectionState state)
        {
            ConnectionStateChanged?.Invoke(InstallationID, state);
        }

        public void ClearCoreServiceID()
        {
            CoreServiceID = -1;
        }

        public MethodResult<PingResult> Ping()
        {
            var ping = _proxy.Ping(VmsTimeout.Default);
            if (ping.Result == Error.OK)
            {
                CoreServiceID = ping.ReturnValue.ID;
                IsMainCoreServiceAvailable = ping.ReturnValue.MainCoreServiceAvailable;
                ServerTimeDelta = ping.ReturnValue.Time - TimeConversion.NowAsLong;
            }
            return ping;
        }

        /// <summary>
        /// The next free entity ID of the installation, from the ID range the core hands out; a new range is asked for
        /// when the current one is used up.
        /// </summary>
        public long NextId
        {
            get
            {
                lock (_lock)
                {
                    if (_ticket == null || _nextId < 0 || _nextId >= _ticket.StartId + _ticket.Range)
                    {
                        var ticket = _proxy.GetTicket(VmsTimeout.Default);
                        if (ticket.Result != Error.OK)
                        {
                            Log.Info("NextId", "GetTicket returned " + ticket.Result);
                            return -1;
                        }
                        _ticket = ticket.ReturnValue;
                        _nextId = _ticket.StartId;
                    }
                    return _nextId++;
                }
            }
        }

        /// <summary>
        /// The next ID of the current range, or -1 when it is used up; the core is not asked.
        /// </summary>
        public long NextIdNonBlocking
        {
            get
            {
                lock (_lock)
                {
                    return _ticket != null && _nextId >= 0 && _nextId < _ticket.StartId + _ticket.Range ? _nextId++ : -1;
                }
            }
        }

        public void SetReservedTickets(int ticketNumber)
        {
            lock (_lock)
            {
                if (_ticket == null)
                {
                    return;
                }
                // The reserved IDs at the start of the range are not handed out.
                _nextId = Math.Max(_nextId, _ticket.StartId + ticketNumber);
            }
        }

        public Error InitNatMapping(bool state)
        {
            if (!state)
            {
                NatMapping.Remove(InstallationID);
            }
            return Error.OK;
        }

        public void UpdateMediaIDs()
        {
            var entities = _proxy.GetEntitiesAsList(new List<long>(), false, VmsTimeout.Default);
            if (entities.Result != Error.OK)
            {
                return;
            }
            foreach (var vmsEntity in entities.ReturnValue)
            {
                GetLightweightEntity(vmsEntity.ID)?.ChangeMediaID(vmsEntity.MediaID);
            }
        }

        public void Dispose()
        {
            if (_proxy != null)
            {
                _proxy.ConnectionStateChanged -= OnProxyConnectionStateChanged;
            }
            lock (_lock)
            {
                _entities.Clear();
            }
        }

        #endregion

        #region Entity types

        public bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck)
        {
            return EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(superType, typeToCheck);
        }

        public EntityType GetParentEntityType(EntityType entityType)
        {
            return EntityTypeHierarchy.Instance.GetParentEntityType(entityType);
        }

        public EntityType GetType(long id)
        {
            var entity = GetLightweightEntity(id);
            return entity != null ? entity.Type : EntityType.Unknown;
        }

        public EntityType GetEntityTypeOfEventSource(long eventSourceID)
        {
            return GetType(eventSourceID);
        }

        #endregion

        #region Lightweight entities

        private Error LoadEntities()
        {
            var result = _proxy.GetEntitiesAsList(new List<long>(), false, VmsTimeout.Default);
            if (result.Result != Error.OK)
            {
                Log.Info("LoadEntities", "GetEntitiesAsList returned " + result.Result);
                return result.Result;
            }

            var entities = result.ReturnValue.Select(CreateLightweightEntity).ToDictionary(entity => entity.ID);
            lock (_lock)
            {
                _entities = entities;
            }
            foreach (var entity in entities.Values)
            {
                AddToParents(entity);
            }
            foreach (var root in entities.Values.Where(entity => entity.LogicalParentID < 0 && entity.PhysicalParentID < 0))
            {
                root.UpdateInheritedEnabled();
                root.UpdateInheritedStatus();
            }
            return Error.OK;
        }

        private LightweightEntity CreateLightweightEntity(VMSEntity vmsEntity)
        {
            var entity = _factory.Create(InstallationID, false, vmsEntity);
            entity.LogicalTreeChangeNotificationHandler = new NullChangeNotificationHandler();
            entity.PhysicalTreeChangeNotificationHandler = new NullChangeNotificationHandler();
            return entity;
        }

        private void AddToParents(LightweightEntity entity)
        {
            var logicalParent = GetLightweightEntity(entity.LogicalParentID);
            if (logicalParent != null && !logicalParent.LogicalChildrenIDs.Contains(entity.ID))
            {
                InsertByIndex(logicalParent.LogicalChildrenIDs, entity.ID, entity.LogicalIndex, child => GetLightweightEntity(child)?.LogicalIndex ?? int.MaxValue);
            }
            var physicalParent = GetLightweightEntity(entity.PhysicalParentID);
            if (physicalParent != null && !physicalParent.PhysicalChildrenIDs.Contains(entity.ID))
            {
                InsertByIndex(physicalParent.PhysicalChildrenIDs, entity.ID, entity.PhysicalIndex, child => GetLightweightEntity(child)?.PhysicalIndex ?? int.MaxValue);
            }
        }

        private static void InsertByIndex(IList<long> children, long id, int index, Func<long, int> indexOf)
        {
            int position = 0;
            while (position < children.Count && indexOf(children[position]) <= index)
            {
                position++;
            }
            children.Insert(position, id);
        }

        private void RemoveFromParents(LightweightEntity entity)
        {
            GetLightweightEntity(entity.LogicalParentID)?.LogicalChildrenIDs.Remove(entity.ID);
            GetLightweightEntity(entity.PhysicalParentID)?.PhysicalChildrenIDs.Remove(entity.ID);
        }

        /// <summary>
        /// Reads one entity again, with its place in both trees, and puts it in place of the one held.
        /// </summary>
        private void ReloadLightweightEntity(long id)
        {
            var result = _proxy.GetEntitiesByIDs(new[] { id }, false, VmsTimeout.Default);
            if (result.Result != Error.OK || result.ReturnValue.Count == 0)
            {
                Log.Info("ReloadLightweightEntity", "Cannot read entity " + id + ": " + result.Result);
                return;
            }
            var entity = CreateLightweightEntity(result.ReturnValue[0]);
            var old = GetLightweightEntity(id);
            if (old != null)
            {
                RemoveFromParents(old);
                foreach (var child in old.LogicalChildrenIDs)
                {
                    entity.LogicalChildrenIDs.Add(child);
                }
                foreach (var child in old.PhysicalChildrenIDs)
                {
                    entity.PhysicalChildrenIDs.Add(child);
                }
            }
            lock (_lock)
            {
                _entities[id] = entity;
            }
            AddToParents(entity);
            entity.UpdateInheritedEnabled();
            entity.UpdateInheritedStatus();
        }

        private void RemoveLightweightEntity(long id)
        {
            var entity = GetLightweightEntity(id);
            if (entity == null)
            {
                return;
            }
            RemoveFromParents(entity);
            lock (_lock)
            {
                _entities.Remove(id);
            }
        }

        public LightweightEntity GetRootEntity()
        {
            lock (_lock)
            {
                var roots = _entities.Values.Where(entity => entity.LogicalParentID < 0 && entity.PhysicalParentID < 0).ToList();
                return roots.FirstOrDefault(entity => IsEqualOrSubtypeOf(EntityType.Installation, entity.Type)) ?? roots.FirstOrDefault();
            }
        }

        public LightweightEntity GetLightweightEntity(long entityID)
        {
            if (entityID < 0)
            {
                return null;
            }
            lock (_lock)
            {
                return _entities.TryGetValue(entityID, out var entity) ? entity : null;
            }
        }

        public List<LightweightEntity> GetAllLightweightEntities()
        {
            lock (_lock)
            {
                return _entities.Values.ToList();
            }
        }

        /// <summary>
        /// True when the entity and each of its parents are enabled and none reports a fault status.
        /// </summary>
        public bool IsEntityAndAllParentsEnabledAndWithoutError(long entityID)
        {
            var entity = GetLightweightEntity(entityID);
            return entity != null && entity.InheritedEnabled && entity.InheritedStatus == 0;
        }

        /// <summary>
        /// True when the entity and each of its parents are enabled.
        /// </summary>
        public bool IsEntityAndAllParentsEnabled(long entityID)
        {
            var entity = GetLightweightEntity(entityID);
            return entity != null && entity.InheritedEnabled;
        }

        /// <summary>
        /// True when neither the entity nor any of its parents reports a fault status.
        /// </summary>
        public bool IsEntityAndAllParentsWithoutError(long entityID)
        {
            var entity = GetLightweightEntity(entityID);
            return entity != null && entity.InheritedStatus == 0;
        }

        public bool CheckNameIsUniqueForEntityType(string proposedNewName, EntityType type, long entId)
        {
            lock (_lock)
            {
                return !_entities.Values.Any(entity => entity.ID != entId && entity.Type == type && string.Equals(entity.Name, proposedNewName));
            }
        }

        public void OnHeavyweightEventReceived(HeavyweightEvent evt)
        {
            switch (evt)
            {
                case EntityDeleted deleted:
                    RemoveLightweightEntity(deleted.SourceID);
                    break;
                case EntityChanged _:
                case EntitySet _:
                case EntityStatusChanged _:
                    ReloadLightweightEntity(evt.SourceID);
                    break;
            }
        }

        #endregion

        #region Heavyweight entities

        private HeavyweightEntity ToHeavyweightEntity(VMSEntity vmsEntity)
        {
            var entity = HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);
            SetInstallationID(entity);
            return entity;
        }

        private void SetInstallationID(HeavyweightEntity entity)
        {
            entity.InstallationID = InstallationID;
            entity.Children.ForEach(SetInstallationID);
        }

        public MethodResult<HeavyweightEntity> GetHeavyweightEntitiesAsTree(long entityID, List<int> entityTypes, int treeType, VmsTimeout timeout)
        {
            var tree = GetVmsEntitiesAsTree(entityID, entityTypes, treeType, timeout);
            return tree.Result == Error.OK
                ? new MethodResult<HeavyweightEntity>(ToHeavyweightEntity(tree.ReturnValue))
                : new MethodResult<HeavyweightEntity>(tree.Result);
        }

        public MethodResult<VMSEntity> GetVmsEntitiesAsTree(long entityID, List<int> entityTypes, int treeType, VmsTimeout timeout)
        {
            return _proxy.GetEntitiesAsTree(entityID, entityTypes ?? new List<int>(), true, treeType, timeout ?? VmsTimeout.Default);
        }

        public MethodResult<List<T>> GetHeavyweightEntitiesByType<T>(EntityType type, VmsTimeout timeout) where T : HeavyweightEntity
        {
            var types = EntityTypeHierarchy.Instance.GetSubTree(type);
            var result = _proxy.GetEntitiesByType(types.Count > 0 ? types : new[] { type }, true, timeout ?? VmsTimeout.Default);
            return result.Result == Error.OK
                ? new MethodResult<List<T>>(result.ReturnValue.Select(ToHeavyweightEntity).OfType<T>().ToList())
                : new MethodResult<List<T>>(result.Result);
        }

        public MethodResult<List<HeavyweightEntity>> GetHeavyweightEntitiesByID(List<long> entityIDs, VmsTimeout timeout)
        {
            var result = _proxy.GetEntitiesByIDs(entityIDs, true, timeout ?? VmsTimeout.Default);
            return result.Result == Error.OK
                ? new MethodResult<List<HeavyweightEntity>>(result.ReturnValue.Select(ToHeavyweightEntity).ToList())
                : new MethodResult<List<HeavyweightEntity>>(result.Result);
        }

        public MethodResult<T> GetHeavyweightEntityByID<T>(long entityID, VmsTimeout timeout = null) where T : HeavyweightEntity
        {
            var result = _proxy.GetEntityByID(entityID, true, timeout ?? VmsTimeout.Default);
            if (result.Result != Error.OK)
            {
                return new MethodResult<T>(result.Result);
            }
            var entity = ToHeavyweightEntity(result.ReturnValue) as T;
            return entity != null ? new MethodResult<T>(entity) : new MethodResult<T>(new Error(ErrorCode.ObjectNotFound));
        }

        /// <summary>
        /// The entity as the core stores it: a new one gets an ID, a known one keeps its place in both trees.
        /// </summary>
        private VMSEntity ToVmsEntity(HeavyweightEntity entity)
        {
            if (entity.ID < 0)
            {
                entity.ID = NextId;
            }
            var vmsEntity = entity.ToVMSEntity();
            var known = GetLightweightEntity(entity.ID);
            if (known != null)
            {
                vmsEntity.PhysicalParent = known.PhysicalParentID;
                vmsEntity.PhysicalIndex = known.PhysicalIndex;
                vmsEntity.LogicalParent = known.LogicalParentID;
                vmsEntity.LogicalIndex = known.LogicalIndex;
            }
            return vmsEntity;
        }

        private static VMSEntity Place(VMSEntity vmsEntity, long physicalParentID, long physicalIndex, long logicalParentID, long logicalIndex)
        {
            vmsEntity.PhysicalParent = physicalParentID;
            vmsEntity.PhysicalIndex = physicalIndex;
            vmsEntity.LogicalParent = logicalParentID;
            vmsEntity.LogicalIndex = logicalIndex;
            return vmsEntity;
        }

        public MethodResult<BulkSetEntityResult> AddEntities(List<Tuple<HeavyweightEntity, long, long, long, long>> entityInfos, VmsTimeout timeout)
        {
            var vmsEntities = entityInfos.Select(info => Place(ToVmsEntity(info.Item1), info.Item2, info.Item3, info.Item4, info.Item5)).ToList();
            return _proxy.BulkSetEntity(vmsEntities, timeout ?? VmsTimeout.Default);
        }

        public Error AddEntity(HeavyweightEntity entity, long physicalParentID, long physicalIndex, long logicalParentID, long logicalIndex, VmsTimeout timeout)
        {
            return _proxy.SetEntity(Place(ToVmsEntity(entity), physicalParentID, physicalIndex, logicalParentID, logicalIndex), timeout ?? VmsTimeout.Default);
        }

        public Error DeleteEntity(long entityID, VmsTimeout timeout)
        {
            return _proxy.DeleteEntity(entityID, timeout ?? VmsTimeout.Default);
        }

        public Task<Error> DeleteEntityAsync(long id, VmsTimeout timeout)
        {
            return Task.Run(() => DeleteEntity(id, timeout));
        }

        /// <summary>
        /// An archived video source is taken from under its parent before it is deleted, so that the parent keeps the rest
        /// of its children.
        /// </summary>
        public Error DeleteVideoSourceEntityWithoutParent(long id, VmsTimeout timeout)
        {
            var error = SetTreeLocation(TreeType.PHYSICAL, id, -1, -1, timeout);
            return error == Error.OK ? DeleteEntity(id, timeout) : error;
        }

        public MethodResult<BulkSetEntityResult> SetNames(List<Tuple<long, string>> names, VmsTimeout timeout)
        {
            return ChangeEntities(names.Select(name => name.Item1), (vmsEntity, index) => vmsEntity.Name = names[index].Item2, timeout);
        }

        public Error SetName(long id, string name, VmsTimeout timeout)
        {
            return ChangeEntity(id, vmsEntity => vmsEntity.Name = name, timeout);
        }

        public MethodResult<BulkSetEntityResult> SetEntities<T>(List<T> entities, VmsTimeout timeout) where T : HeavyweightEntity
        {
            return _proxy.BulkSetEntity(entities.Select(entity => ToVmsEntity(entity)).ToList(), timeout ?? VmsTimeout.Default);
        }

        public Error SetEntity(HeavyweightEntity entity, VmsTimeout timeout)
        {
            return _proxy.SetEntity(ToVmsEntity(entity), timeout ?? VmsTimeout.Default);
        }

        public Error SetEntity(byte[] token, HeavyweightEntity vmsEntity, VmsTimeout timeout)
        {
            return _proxy.SetEntity(token, ToVmsEntity(vmsEntity), timeout ?? VmsTimeout.Default);
        }

        public Error SetOrder(List<long> entityIDs, VmsTimeout timeout)
        {
            return _proxy.RearrangeChildren(entityIDs, (int)TreeType.LOGICAL, timeout ?? VmsTimeout.Default);
        }

        public MethodResult<BulkSetEntityResult> SetTreeLocations(TreeType treeType, List<Tuple<long, long, int>> locations, VmsTimeout timeout)
        {
            return ChangeEntities(locations.Select(location => location.Item1),
                                  (vmsEntity, index) => MoveTo(vmsEntity, treeType, locations[index].Item2, locations[index].Item3), timeout);
        }

        public Error SetTreeLocation(TreeType treeType, long id, long newParentID, int newIndex, VmsTimeout timeout)
        {
            return ChangeEntity(id, vmsEntity => MoveTo(vmsEntity, treeType, newParentID, newIndex), timeout);
        }

        public Error SetTreeLocation(TreeType treeType, LightweightEntity lightweightEntity, long newParentID, int newIndex, VmsTimeout timeout)
        {
            return SetTreeLocation(treeType, lightweightEntity.ID, newParentID, newIndex, timeout);
        }

        private static void MoveTo(VMSEntity vmsEntity, TreeType treeType, long parentID, int index)
        {
            if (treeType == TreeType.PHYSICAL)
            {
                vmsEntity.PhysicalParent = parentID;
                vmsEntity.PhysicalIndex = index;
            }
            else
            {
                vmsEntity.LogicalParent = parentID;
                vmsEntity.LogicalIndex = index;
            }
        }

        public Error SetStatus(long id, int status, VmsTimeout timeout)
        {
            return _proxy.SetStatus(id, status, timeout ?? VmsTimeout.Default);
        }

        public Error SetEnabled(long id, bool enabled, VmsTimeout timeout)
        {
            return ChangeEntity(id, vmsEntity => vmsEntity.Enabled = enabled, timeout);
        }

        /// <summary>
        /// Reads an entity with its configuration and tree places, changes it and writes it back.
        /// </summary>
        private Error ChangeEntity(long id, Action<VMSEntity> change, VmsTimeout timeout)
        {
            var read = _proxy.GetEntitiesByIDs(new[] { id }, true, timeout ?? VmsTimeout.Default);
            if (read.Result != Error.OK)
            {
                return read.Result;
            }
            if (read.ReturnValue.Count == 0)
            {
                return new Error(ErrorCode.ObjectNotFound);
            }
            change(read.ReturnValue[0]);
            return _proxy.SetEntity(read.ReturnValue[0], timeout ?? VmsTimeout.Default);
        }

        private MethodResult<BulkSetEntityResult> ChangeEntities(IEnumerable<long> ids, Action<VMSEntity, int> change, VmsTimeout timeout)
        {
            var idList = ids.ToList();
            var read = _proxy.GetEntitiesByIDs(idList, true, timeout ?? VmsTimeout.Default);
            if (read.Result != Error.OK)
            {
                return new MethodResult<BulkSetEntityResult>(read.Result);
            }
            var vmsEntities = new List<VMSEntity>();
            for (int index = 0; index < idList.Count; index++)
            {
                var vmsEntity = read.ReturnValue.FirstOrDefault(entity => entity.ID == idList[index]);
                if (vmsEntity == null)
                {
                    return new MethodResult<BulkSetEntityResult>(new Error(ErrorCode.ObjectNotFound));
                }
                change(vmsEntity, index);
                vmsEntities.Add(vmsEntity);
            }
            return _proxy.BulkSetEntity(vmsEntities, timeout ?? VmsTimeout.Default);
        }

        #endregion

        #region Services, blobs and server calls

        public Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout)
        {
            return _proxy.RegisterService(id, type, host, port, timeout ?? VmsTimeout.Default);
        }

        public Error DeregisterService(long id, VmsTimeout timeout)
        {
            return _proxy.DeregisterService(id, timeout ?? VmsTimeout.Default);
        }

        public MethodResult<LocateServiceResult> LocateService(long id, VmsTimeout timeout = null)
        {
            return _proxy.LocateService(id, timeout ?? VmsTimeout.Default);
        }

        /// <summary>
        /// An action runs on the service that holds it: the service is located and asked to trigger the action for the
        /// token's user.
        /// </summary>
        public Error TriggerAction(long actionID, IToken token, VmsTimeout timeout = null)
        {
            var installation = InstallationManager.GetInstance().GetInstallationFacade(InstallationID);
            if (installation == null)
            {
                return new Error(ErrorCode.InstallationNotInitialized);
            }
            var location = LocateService(actionID, timeout);
            if (location.Result != Error.OK)
            {
                return location.Result;
            }
            var protocol = installation.CommunicationProtocolFactory.CreateClientCommunicationProtocol(location.ReturnValue.ServiceHost, location.ReturnValue.ServicePort, location.ReturnValue.ServiceId);
            if (protocol.Result != Error.OK)
            {
                return protocol.Result;
            }
            using (var proxy = new TriggerActionProxy())
            {
                var error = proxy.Init(protocol.ReturnValue, installation.SrpcRequestNameRepository);
                if (error != Error.OK)
                {
                    return error;
                }
                return proxy.TriggerAction(installation.ClientId, 0, actionID, -1, -1, 0, token?.SerializedToken ?? new byte[0], timeout ?? VmsTimeout.Default);
            }
        }

        public MethodResult<string> GetMachineID()
        {
            return _proxy.GetMachineID(VmsTimeout.Default);
        }

        public MethodResult<int> GetDatabaseEstimation(VmsTimeout timeout)
        {
            return _proxy.GetDatabaseEstimation(timeout ?? VmsTimeout.Default);
        }

        public Error SetLicense(byte[] license)
        {
            return _proxy.SetLicense(license, VmsTimeout.Default);
        }

        public MethodResult<List<Blob>> GetUserGeneratedBlobs(VmsTimeout timeout)
        {
            return _proxy.GetBlobsByType((long)BlobType.ImageUserGenerated, timeout ?? VmsTimeout.Default);
        }

        public Error SetBlob(Blob blob, VmsTimeout timeout = null)
        {
            return _proxy.SetBlob(blob.ID, blob.Type, blob.Data.ToArray(), timeout ?? VmsTimeout.Default);
        }

        public MethodResult<Blob> GetBlob(long id, VmsTimeout timeout = null)
        {
            return _proxy.GetBlob(id, timeout ?? VmsTimeout.Default);
        }

        public MethodResult<List<Blob>> GetBlobs(List<long> ids, VmsTimeout timeout = null)
        {
            return _proxy.GetBlobsByIDs(ids, timeout ?? VmsTimeout.Default);
        }

        public Error DeleteBlob(long id, VmsTimeout timeout = null)
        {
            return _proxy.DeleteBlob(id, timeout ?? VmsTimeout.Default);
        }

        public MethodResult<byte[]> GetDefinitions(string fingerprint, VmsTimeout timeout)
        {
            return _proxy.GetDefinitions(fingerprint, timeout ?? VmsTimeout.Default);
        }

        public Error StartBackup(string path, string file, bool zip, VmsTimeout timeout)
        {
            return _proxy.StartBackup(path, file, zip, timeout ?? VmsTimeout.Default);
        }

        public Error SendTestEMail(string server, int port, int encryption, string user, string pass, string sender, VmsTimeout timeout)
        {
            return _proxy.SendTestEMail(server, port, encryption, user, pass, sender, timeout ?? VmsTimeout.Default);
        }

        public Error SendTestSNMP(VmsTimeout timeout)
        {
            return _proxy.SendTestSNMP(timeout ?? VmsTimeout.Default);
        }

        public MethodResult<string> GetInstallationInfo(bool isAdministrativeView, VmsTimeout timeout)
        {
            return _proxy.GetInstallationInfo(isAdministrativeView, timeout ?? VmsTimeout.Default);
        }

        #endregion
    }
}
