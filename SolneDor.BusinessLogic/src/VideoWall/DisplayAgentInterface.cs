using System;
using System.Collections;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;


namespace SolneDor.BusinessLogic.VideoWall
{
    /// <summary>
    /// DisplayAgentInterface internal events
    /// </summary>
    public class DisplayAgentInterface
    {
        #region MemberVariables
        /// <summary>
        /// Set once by GetInstance and replaced only when a server event carries a layer version
        /// this instance did not write; every other member reads it for the screen's ID,
        /// installation and connection data.
        /// </summary>
        private VideowallScreenModuleEntity _myVideowallScreenModule = null;
        /// <summary>
        /// Holds the last 100 layer versions this instance generated; once more than 100 sends have
        /// happened, the oldest versions are forgotten and their echoes would be treated as foreign
        /// changes.
        /// </summary>
        private readonly FirstInFirstOutCache<Guid> _guidCache = new FirstInFirstOutCache<Guid>(100);

        /// <summary>
        /// Represents an entity agent used to manage installation entities and communication with the SolneDor DisplayAgent system.
        /// </summary>
        /// <remarks>
        /// The entity agent retrieves the installation associated with the provided <c>InstallationID</c> 
        /// from the <c>InstallationManager</c>, enabling interactions with entities such as grid layers, action buttons,
        /// and archives. It is essential for managing and synchronizing data between the local system and remote servers.
        /// </remarks>
        /// <exception cref="NullReferenceException">
        /// Thrown if the installation corresponding to the <c>InstallationID</c> is not found in the <c>InstallationManager</c>.
        /// </exception>
        public IEntityAgent EntityAgent { get { return InstallationManager.GetInstance().GetInstallation(_myVideowallScreenModule.InstallationID).EntityAgent; } }

        /// <summary>
        /// Event to display changes in the displayed videowall screen.
        /// </summary>
        /// <value>Data of the new videowall screen.</value>
        public event Action<GridLayerEntity> OnVideowallScreenContentChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new DisplayAgentInterface Class
        /// </summary>
        private DisplayAgentInterface()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Cleans up received subscriptions
        /// </summary>
        public static void MyDispose()
        {
            // Detaches every cached instance from the shared installation event and drops its
            // subscribers, so no handler fires for a screen after cleanup.
            foreach (DisplayAgentInterface myDisplayAgentInterface in SolneDorDisplayAgentInterfaces.Values)
            {
                myDisplayAgentInterface.OnVideowallScreenContentChanged = null;
                InstallationManager.GetInstance().HeavyweightEventReceived -= myDisplayAgentInterface.OnHeavyweightEvent;
            }
            // After clearing, GetInstance builds a fresh instance and subscribes it again on the
            // next request for any screen.
            SolneDorDisplayAgentInterfaces.Clear();
        }
        #endregion

        /// <summary>
        /// Get the instance of DisplayAgentInterface for a SolneDor DisplayAgent.
        /// </summary>
        /// <param name="myVideowallScreenModule">Videowall screen to manage.</param>
        /// <returns>Reference of DisplayAgentInterface object. Null if unsuccessful.</returns>
        public static DisplayAgentInterface GetInstance(VideowallScreenModuleEntity myVideowallScreenModule)
        {
            DisplayAgentInterface myDisplayAgentInterface = null;

            if (myVideowallScreenModule != null)
            {
                try
                {
                    // Instances are keyed by screen module ID, so repeated calls for the same
                    // screen share one object and one event subscription.
                    if (SolneDorDisplayAgentInterfaces.ContainsKey(myVideowallScreenModule.ID))
                    {
                        myDisplayAgentInterface = SolneDorDisplayAgentInterfaces[myVideowallScreenModule.ID] as DisplayAgentInterface;
                    }
                    else
                    {
                        myDisplayAgentInterface = new DisplayAgentInterface();
                        myDisplayAgentInterface._myVideowallScreenModule = myVideowallScreenModule;

                        // Removing before adding keeps the handler from being attached twice; on a
                        // brand new instance the removal finds nothing to remove.
                        InstallationManager.GetInstance().HeavyweightEventReceived -= myDisplayAgentInterface.OnHeavyweightEvent;
                        InstallationManager.GetInstance().HeavyweightEventReceived += myDisplayAgentInterface.OnHeavyweightEvent;

                        // Only the insertion is locked; the ContainsKey check above runs outside
                        // the lock, so two threads creating the same screen at once can reach Add
                        // with the same key, which throws and ends in the null return below.
                        lock (HashTableLock)
                        {
                            SolneDorDisplayAgentInterfaces.Add(myVideowallScreenModule.ID, myDisplayAgentInterface);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(nameof(GetInstance), " Exception occured at connection to SolneDor DisplayAgent: " + ex.Message);
                    // Any failure, including a duplicate key from a concurrent creation, returns
                    // null rather than a partly registered instance.
                    return null;
                }
            }
            else
            {
                Log.Warn(nameof(GetInstance), " No VideowallScreenModuleEntity provided.");
            }

            return myDisplayAgentInterface;
        }

        /// <summary>
        /// Handles heavyweight events received from the server.
        /// </summary>
        /// <param name="evt">Event received from server</param>
        private void OnHeavyweightEvent(HeavyweightEvent evt)
        {
            // Events for other screens are ignored; every instance receives all heavyweight events
            // of the installation manager.
            if (evt.SourceID == _myVideowallScreenModule.ID)
            {
                VideowallScreenModuleEntity videowallScreenModuleEntity = null;

                var entityRes = EntityAgent.GetHeavyweightEntityByID<VideowallScreenModuleEntity>(_myVideowallScreenModule.ID);
                if (entityRes.Result == Error.OK)
                {
                    videowallScreenModuleEntity = entityRes.ReturnValue;
                    // A version found in the cache was written by this instance, so the local
                    // entity is kept; the subscribers below are still notified with the server
                    // copy.
                    if (_guidCache.Contains(entityRes.ReturnValue.GridLayerEntityVersion))
                    {
                        Log.Debug(nameof(OnHeavyweightEvent), $"Ignore {evt}, Guid {entityRes.ReturnValue.GridLayerEntityVersion} is already known");
                    }
                    else
                    {
                        _myVideowallScreenModule = videowallScreenModuleEntity;
                    }
                }

                // Subscribers are notified only when the server lookup succeeded, whether or not
                // the version was known.
                if (OnVideowallScreenContentChanged != null && videowallScreenModuleEntity != null)
                {
                    OnVideowallScreenContentChanged(videowallScreenModuleEntity.MyCurrentGridLayerEntity);
                }
            }
        }

        /// <summary>
        /// Sends the specified <see cref="GridLayerEntity"/> instance to the videowall module,
        /// updates the associated videowall screen module entity, and associates the alarm information.
        /// </summary>
        /// <param name="layerEntity">The grid layer entity to be sent to the videowall module.</param>
        /// <param name="alarmInstallationID">The installation ID of the alarm associated with the grid layer entity.</param>
        /// <param name="alarmID">The ID of the alarm associated with the grid layer entity.</param>
        /// <returns>
        /// An <see cref="ErrorCode"/> indicating the result of the operation. 
        /// Returns <see cref="ErrorCode"/> -1 if the operation fails.
        /// </returns>
        /// <exception cref="Exception">
        /// Catches and logs any exceptions that occur during the operation.
        /// </exception>
        /// <remarks>
        /// If <c>layerEntity</c> or <c>_myVideowallScreenModule</c> is null, the operation is aborted 
        /// and a warning is logged.
        /// </remarks>
        public ErrorCode SendLayerToVideowall(GridLayerEntity layerEntity, Guid alarmInstallationID, long alarmID)
        {
            // Stays -1 when the layer or the screen module is null, so that path returns -1 after
            // logging a warning.
            ErrorCode myErrorCode = ErrorCode.Unknown;
            if (layerEntity != null && _myVideowallScreenModule != null)
            {
                try
                {
                    _myVideowallScreenModule.ActiveAlarmInstallationID = alarmInstallationID;
                    _myVideowallScreenModule.ActiveAlarmID = alarmID;
                    _myVideowallScreenModule.MyCurrentGridLayerEntity = layerEntity;
                    // Each send gets a new version, so the resulting server event can be
                    // recognised as this instance's own change.
                    _myVideowallScreenModule.GridLayerEntityVersion = Guid.NewGuid();

                    // The version is cached before saving, because the server change event can
                    // arrive before SetEntity returns.
                    _guidCache.Add(_myVideowallScreenModule.GridLayerEntityVersion);

                    Error operationResult = EntityAgent.SetEntity(_myVideowallScreenModule);
                    myErrorCode = operationResult.Code;

                    // When saving on the server fails, the entity is sent straight to the display
                    // agent, and that call's result replaces the save error.
                    if (myErrorCode != ErrorCode.OK)
                    {
                        myErrorCode = SendEntityToDisplayAgent();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(nameof(SendLayerToVideowall), " Exception occured: " + ex.Message);
                    return ErrorCode.Unknown;
                }
            }
            else
            {
                Log.Warn(nameof(SendLayerToVideowall), " No GridLayerEntity or VideowallScreenModuleEntity provided.");
            }
            return myErrorCode;
        }

        /// <summary>
        /// Sends an entity to the DisplayAgent for processing.
        /// </summary>
        /// <returns>
        /// Returns an <see cref="ErrorCode"/> indicating the success or failure of the operation.
        /// </returns>
        /// <remarks>
        /// This method retrieves the parent ID of the current videowall screen module and establishes
        /// a communication protocol with the DisplayAgent. It converts the videowall screen module to a
        /// VMS (Video Management System) entity, sends it to the DisplayAgent, and waits for a response.
        /// The response error code is then returned.
        /// </remarks>
        private ErrorCode SendEntityToDisplayAgent()
        {
            // The physical parent ID is passed with host IP and port when the client communication
            // protocol is created.
            long physicalParentID = EntityAgent.GetLightweightEntity(_myVideowallScreenModule.ID).PhysicalParentID;
            IInstallationFacade myInstallation = InstallationManager.GetInstance().GetInstallationFacade(_myVideowallScreenModule.InstallationID);
            // Only ReturnValue of the protocol creation is used; a failed creation surfaces as an
            // exception caught in SendLayerToVideowall.
            ICommunicationProtocol myCommunicationProtocol = myInstallation.CommunicationProtocolFactory.CreateClientCommunicationProtocol(_myVideowallScreenModule.HostIP, _myVideowallScreenModule.Port, physicalParentID).ReturnValue;

            // The screen module is converted and sent as an "UpdateDisplayAgent" request; only the
            // result code of the reply is used.
            GObject myObj = _myVideowallScreenModule.ToVMSEntity().ConvertToGObject("UpdateDisplayAgent", true);
            MethodResult<GObject> requestResult = myCommunicationProtocol.SendREQ(myObj, false, false, null);
            ErrorCode res = requestResult.Result.Code;
            return res;
        }

        /// <summary>
        /// Gets the current displayed <see cref="SolneDor.BusinessLogic.HeavyweightEntities.GridLayerEntity"/>.
        /// </summary>
        /// <returns>The current displayed <see cref="SolneDor.BusinessLogic.HeavyweightEntities.GridLayerEntity"/>. Null if unsuccessful.</returns>
        public GridLayerEntity GetLayerFromVideowall()
        {
            // Throws if GetInstance never set the screen module; otherwise returns the current
            // layer, which may be null.
            GridLayerEntity layer = _myVideowallScreenModule.MyCurrentGridLayerEntity;
            if (layer == null)
            {
                return null;
            }

            return layer;
        }

        /// <summary>
        /// Update displayed <see cref="SolneDor.BusinessLogic.HeavyweightEntities.GridLayerEntity"/> without triggering a synchronization to SolneDor Display Agent.
        /// </summary>
        /// <param name="layerEntity"><see cref="SolneDor.BusinessLogic.HeavyweightEntities.GridLayerEntity"/> to display.</param>
        /// <returns>Returns true if panel was updated. False otherwise</returns>
        public bool ChangeDisplayedGridLayer(GridLayerEntity layerEntity)
        {
            bool success = false;
            if (layerEntity != null && _myVideowallScreenModule != null)
            {
                try
                {
                    // Unlike SendLayerToVideowall, this keeps the layer version and alarm fields,
                    // so the server event it causes is not matched in the version cache.
                    _myVideowallScreenModule.MyCurrentGridLayerEntity = layerEntity;
                    Error myReturn = EntityAgent.SetEntity(_myVideowallScreenModule);
                    // A failed save returns false but the new layer stays on the local entity.
                    if (myReturn != Error.OK)
                    {
                        Log.Error(nameof(ChangeDisplayedGridLayer), myReturn.ToString());
                        return false;
                    }
                    else
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(nameof(ChangeDisplayedGridLayer), " Exception occured: " + ex.Message);
                    return false;
                }
            }
            else
            {
                Log.Warn(nameof(ChangeDisplayedGridLayer), " No GridLayerEntity or VideowallScreenModuleEntity provided.");
            }

            return success;
        }

        /// <summary>
        /// A simple cache implementation that maintains a fixed-capacity collection of elements
        /// using a first-in-first-out (FIFO) eviction policy. Used to keep recent GUIDs where new
        /// grid layers have already been ignored. When a new change event arrives and the GUID is known,
        /// the incoming event gets ignored.
        /// </summary>
        /// <typeparam name="T">The type of elements stored in the cache.</typeparam>
        internal class FirstInFirstOutCache<T>
        {
            private readonly int _capacity;
            private readonly Queue<T> _cache;
            internal FirstInFirstOutCache(int capacity)
            {
                _capacity = capacity;
                _cache = new Queue<T>();
            }

            /// <summary>
            /// Adds a value to the cache. If the cache exceeds its maximum capacity,
            /// the least recently added value is removed.
            /// </summary>
            /// <param name="value">The value to add to the cache.</param>
            internal void Add(T value)
            {
                _cache.Enqueue(value);

                // The loop removes items until the count is within capacity; with this Add, at
                // most one item is ever removed per call.
                while (_cache.Count > _capacity)
                {
                    _cache.Dequeue();
                }
            }

            /// <summary>
            /// Determines whether the cache contains a specific value.
            /// </summary>
            /// <param name="value">The value to locate in the cache.</param>
            /// <returns>True if the cache contains the specified value; otherwise, false.</returns>
            internal bool Contains(T value)
            {
                // This is a linear search over at most the capacity, 100 items for the version
                // cache.
                return _cache.Contains(value);
            }
        }

        #region Members

        /// <summary>
        /// Logging of DisplayAgentInterface.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DisplayAgentInterface));

        /// <summary>
        /// Lock for sychronized access to SolneDorDisplayAgentInterfaces
        /// </summary>
        private static readonly object HashTableLock = new object();

        /// <summary>
        /// List of all DisplayAgentInterfaces.
        /// Entry format: (key=VideowallScreenModule ID, value=DisplayAgentInterface)
        /// </summary>
        private static readonly Hashtable SolneDorDisplayAgentInterfaces = new Hashtable();
        #endregion
    }
}
