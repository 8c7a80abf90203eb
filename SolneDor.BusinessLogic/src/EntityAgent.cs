using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.TextResources;

namespace SolneDor.BusinessLogic
{
    //This interface provides the controller the needed functions so that he is able to communicate with the CoreService

    //Has references to ...
    //HeavyweightEntity,Proxy,Error

    public interface EntityAgent : IDisposable
    {
        /// <summary>
        /// Identifies the installation this agent serves; ConnectionStateChanged reports state
        /// changes keyed by a Guid.
        /// </summary>
        Guid InstallationID { get; }

        /// <summary>
        /// Can be reset through ClearCoreServiceID, so callers should read it again rather than
        /// keep a copy.
        /// </summary>
        long CoreServiceID { get; }

        /// <summary>
        /// Settable, so the address may change while the agent is alive; a proxy is bound through
        /// Init or SwitchToNewProxy.
        /// </summary>
        ServerAddress CoreServiceAddress { get; set; }

        /// <summary>
        /// Tells whether the master CoreService can be reached right now.
        /// </summary>
        bool IsCoreServiceMasterAvailable { get; }

        /// <summary>
        /// A property, unlike GetImageVersion, which returns a MethodResult and can report failure.
        /// </summary>
        string ServerVersion { get; }

        /// <summary>
        /// This function is called by the controller to forward a CoreService connection to all other servers on a PC
        /// </summary>
        SolneDor.Base.Error Init(CoreServiceProxy proxy);

        /// <summary>
        /// Clears the stored CoreService identity, for example before switching to another service.
        /// </summary>
        void ClearCoreServiceID();

        /// <summary>
        /// Replaces the current proxy; failure comes back as an Error rather than an exception.
        /// </summary>
        SolneDor.Base.Error SwitchToNewProxy(CoreServiceProxy proxy);

        /// <summary>
        /// Also true when both types are equal, so pass the broader type first.
        /// </summary>
        bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck);

        /// <summary>
        /// Walks one step up the entity type hierarchy.
        /// </summary>
        EntityType GetParentEntityType(EntityType entityType);

        /// <summary>
        /// The root of the entity tree, as a lightweight entity.
        /// </summary>
        LightweightEntity GetRootEntity();

        /// <summary>
        /// Unlike NextIdNonBlocking, this getter may wait for the server before returning.
        /// </summary>
        long NextId { get; }

        /// <summary>
        /// Returns a new Id, does not wait for server response. If used Ids are highly redundant, causing rollover at some point.
        /// </summary>
        long NextIdNonBlocking { get; }       

        /// <summary>
        /// Offset between server and local time, kept as a long; keep the sign consistent when
        /// turning local times into server times.
        /// </summary>
        long ServerTimeDelta { get; }

        event Action<Guid, ConnectionState> ConnectionStateChanged;

        /// <summary>
        /// Returns the correspondending lightweight entity
        /// </summary>
        LightweightEntity GetLightweightEntity(long entityID);

        /// <summary>
        /// This function initializes if network address translation is enabled
        /// </summary>
        SolneDor.Base.Error InitNatMapping(bool state);

        /// <summary>
        /// Gets the EntityType of an virtual entity that is directly attached to a source.
        /// </summary>
        EntityType GetEntityTypeOfEventSource(long eventSourceID);

        /// <summary>
        /// Looks up the entity type for an ID; the name hides object.GetType only by overload,
        /// since this one takes a long.
        /// </summary>
        EntityType GetType(long id);

        /// <summary>
        /// Reads the heavyweight entity from the given entity_id.
        /// </summary>
        MethodResult<List<HeavyweightEntity>> GetHeavyweightEntitiesByID(List<long> entityIDs, VmsTimeout timeout = null);

        /// <summary>
        /// This function reads a heavyweight entity from the CoreService
        /// </summary>
        MethodResult<T> GetHeavyweightEntityByID<T>(long id, VmsTimeout timeout = null) where T : HeavyweightEntity;

        /// <summary>
        /// Sets how many tickets are held in reserve; the count is taken as given.
        /// </summary>
        void SetReservedTickets(int ticketNumber);

        /// <summary>
        /// This function reads all heavyweight entities of a given type from the CoreService
        /// </summary>
        MethodResult<List<T>> GetHeavyweightEntitiesByType<T>(EntityType type, VmsTimeout timeout = null) where T : HeavyweightEntity;

        /// <summary>
        /// This function has to be called to inform the agent that a new heavyweight event has been received
        /// </summary>
        void OnHeavyweightEventReceived(HeavyweightEvent heavyEvent);

        /// <summary>
        /// This function sets more than one entity name at once, so the most UI can be fast updated after a save.
        /// </summary>
        MethodResult<BulkSetEntityResult> SetNames(List<Tuple<long, string>> names, VmsTimeout timeout = null);

        /// <summary>
        /// This function sets the name of an entity
        /// </summary>
        Base.Error SetName(long id, string name, VmsTimeout timeout = null);
        /// <summary>
        /// This function saves more than one entity at once
        /// </summary>
        MethodResult<BulkSetEntityResult> SetEntities(List<HeavyweightEntity> entites, VmsTimeout timeout = null);

        /// <summary>
        /// This function saves a entity
        /// </summary>
        SolneDor.Base.Error SetEntity(HeavyweightEntity entity, VmsTimeout timeout = null);

        /// <summary>
        /// Each tuple lists the entity, then physical parent ID, physical index, logical parent ID
        /// and logical index, in the same order as the AddEntity parameters.
        /// </summary>
        MethodResult<BulkSetEntityResult> AddEntities(List<Tuple<HeavyweightEntity, long, long, long, long>> entityInfos, VmsTimeout timeout = null);

        /// <summary>
        /// This function create a new entity
        /// </summary>
        Base.Error AddEntity(HeavyweightEntity entity, long physicalParentID, long physicalIndex, long logicalParentID, long logicalIndex, VmsTimeout timeout = null);

        /// <summary>
        /// Sets the order of the entities to the list order.
        /// </summary>
        Base.Error SetOrder(List<long> entityIDs, VmsTimeout timeout = null);

        /// <summary>
        /// Each tuple holds entity ID, new parent ID and new index, in the order of the
        /// SetTreeLocation parameters.
        /// </summary>
        MethodResult<BulkSetEntityResult> SetTreeLocations(TreeType treeType, List<Tuple<long, long, int>> locations, VmsTimeout timeout = null);

        /// <summary>
        /// This function saves changes in the physical tree (parent/index of a server) the controller can setup a diffrent order by manipulating the index relative to the other sub servers
        /// </summary>
        SolneDor.Base.Error SetTreeLocation(TreeType treeType, long id, long newParentID, int newIndex, VmsTimeout timeout = null);
        /// <summary>
        /// Overload that takes the entity object instead of its ID.
        /// </summary>
        SolneDor.Base.Error SetTreeLocation(TreeType treeType, LightweightEntity lightweightEntity, long newParentID, int newIndex, VmsTimeout timeout = null);
        
        /// <summary>
        /// This function reports that a service has been started to the CoreService, so that the other instances are able to find it
        /// </summary>
        Base.Error RegisterService(long id, EntityType type, string host, int port, VmsTimeout timeout = null); 
        
        /// <summary>
        /// This functions reports that a service has been stoped, so other instances of this service are not able to connect to the service 
        /// </summary>
        Base.Error DeregisterService(long id, VmsTimeout timeout = null);
        
        /// <summary>
        /// Returns the address last registered for service for the specified entity.
        /// If the service is not registered the enity is checked if it is a virtual entity.
        /// If it is a virtual entity it is determined if the correponding service is registered.
        /// </summary>
        MethodResult<SolneDor.DataAccess.LocateServiceResult> LocateService(long id, VmsTimeout timeout = null);

        /// <summary>
        /// This function sets the status of a service
        /// </summary>
        SolneDor.Base.Error SetStatus(long id, int status, VmsTimeout timeout = null);

        /// <summary>
        /// Sets the enabled-field for the entity
        /// </summary>
        SolneDor.Base.Error SetEnabled(long id, bool enabled, VmsTimeout timeout = null);

        /// <summary>
        /// This function deletes a entity (video source,Folder,Image Layer...) from the DB
        /// </summary>
        Base.Error DeleteEntity(long id, VmsTimeout timeout = null);
        /// <summary>
        /// This function deletes a entity (video source) without a parent from the DB
        /// </summary>
        Base.Error DeleteVideoSourceEntityWithoutParent(long id, VmsTimeout timeout = null);

        /// <summary>
        /// This function triggers a action manualy
        /// </summary>
        Base.Error TriggerAction(long actionID, VmsTimeout timeout = null);
        /// <summary>
        /// This function triggers a action with a specified user ID.
        /// </summary>
        Base.Error TriggerAction(long actionID, long userID, VmsTimeout timeout = null);

        /// <summary>
        /// Get the server version
        /// </summary>
        MethodResult<string> GetImageVersion();

        /// <summary>
        /// Get the machine ID which is an internal ID giving a hint to the used hardware version
        /// </summary>
        MethodResult<string> GetMachineID();

        /// <summary>
        /// Get an estimation of the current database size.
        /// </summary>
        MethodResult<Int32> GetDBEstimation(VmsTimeout timeout = null);

        /// <summary>
        /// Sets the license at the server
        /// </summary>
        Base.Error SetLicense(byte[] license);

        /// <summary>
        /// This function gets a entity with the children Lists filled
        /// </summary>
        MethodResult<HeavyweightEntity> GetHeavyweightEntitiesAsTree(long entityID, List<int> entityTypes, int treeType, VmsTimeout timeout = null);

        /// <summary>
        /// This function returns a tree containing the given entity (entityID), which itself does have children lists containing all children. NOTE: For users and groups which describe the rights not the children go into Rights (also minicams, documentsandevents and layers as minicams are exported with serializemini=true)
        /// </summary>
        MethodResult<VMSEntity> GetVMSEntitiesAsTree(long entityID, List<int> entityTypes, int treeType, VmsTimeout timeout = null);
        /// <summary>
        /// Only blobs created by users; fetch others by ID with GetBlob or GetBlobs.
        /// </summary>
        MethodResult<List<Blob>> GetUserGeneratedBlobs(VmsTimeout timeout = null);
        /// <summary>
        /// Writes a blob; failure is returned as an Error, not thrown.
        /// </summary>
        Error SetBlob(Blob blob, VmsTimeout timeout = null);
        MethodResult<Blob> GetBlob(long id, VmsTimeout timeout = null);
        /// <summary>
        /// Bulk form of GetBlob that fetches many IDs in one request.
        /// </summary>
        MethodResult<List<Blob>> GetBlobs(List<long> ids, VmsTimeout timeout = null);
        /// <summary>
        /// Removes a blob by its ID.
        /// </summary>
        Error DeleteBlob(long id, VmsTimeout timeout = null);

        /// <summary>
        /// Checks if another entity of the given type has the same name.
        /// </summary>
        bool CheckNameIsUniqueForEntityType(string proposedNewName, EntityType type, long entId);

        /// <summary>
        /// The fingerprint is sent along with the request for definitions, which come back as raw
        /// bytes.
        /// </summary>
        MethodResult<byte[]> GetDefinitions(string fingerprint, VmsTimeout timeout = null);

        /// <summary>
        /// Starts a backup to the given path and file name; zip selects compressed output.
        /// </summary>
        Error StartBackup(string path, string file, bool zip, VmsTimeout timeout = null);

        /// <summary>
        /// Sends a test mail using settings passed in directly, so they can be tried before they
        /// are saved.
        /// </summary>
        Error SendTestEMail(string server, int port, int encryption, string user, string pass, string sender, VmsTimeout timeout = null);
        /// <summary>
        /// Sends a test SNMP message.
        /// </summary>
        Error SendTestSNMP(VmsTimeout timeout = null);
        /// <summary>
        /// isAdministrativeView selects which view of the installation info is returned.
        /// </summary>
        MethodResult<string> GetInstallationInfo(bool isAdministrativeView, VmsTimeout timeout = null);

        /// <summary>
        /// Checks the connection without a timeout parameter.
        /// </summary>
        MethodResult<PingResult> Ping();


        /// <summary>
        /// Updates the media IDs.
        /// </summary>
        void UpdateMediaIDs();
    }
}
