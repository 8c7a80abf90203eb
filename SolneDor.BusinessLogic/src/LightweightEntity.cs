/*
 * Keeps one node of an entity tree in memory. Each entity sits in two hierarchies at once, a
 * logical one and a physical one, and each hierarchy is described by a parent ID, an index among
 * siblings and an observable list of child IDs. Setters compare against backing fields and raise
 * PropertyChanged only when the value really changes. Parent and child objects are resolved lazily
 * through the installation's entity agent and cached until the matching ID or child list changes.
 * A change to a child-ID list clears that cache and runs the tree change handler, which raises the
 * tree event and then does the same on the parent, so a change climbs toward the root. Inherited
 * enabled and status values are pushed down recursively, and a static extension class builds tree
 * searches, branch lookup, paths and sorting on the parent and child getters.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Represents lightweight entity fields and provides methods for manipulation.
    /// <remarks>Thread-Safety: Different entity instances can be read or written to simultaneously (per entity: since <c>LightweightEntities</c> represent branches, different branches can be written to simultaneously; per property: see PropertyChanged event docu). Concurrent reading is supported as well.</remarks>
    /// </summary>
    public class LightweightEntity : ILightweightEntity, INotifyPropertyChanged
    {
        /// <summary>
        /// Selects the installation whose entity agent resolves parent and child IDs. When no
        /// installation is found for it, those lookups yield null and IsCustomMediaIDValid accepts
        /// any media ID.
        /// </summary>
        public Guid InstallationID { get; set; } = Guid.Empty;

        /// <summary>
        /// For each field a backing field is needed to avoid propagation of change notification, when hold value is the same on assigning.
        /// </summary> 
        private long _logicalParentIDProperty = -1;

        /// <summary>
        /// -1 means no logical parent, and every lookup path treats a negative ID as "none". The
        /// setter drops the cached parent object so the next GetLogicalParent resolves the new ID.
        /// </summary>
        public long LogicalParentID
        {
            get { return _logicalParentIDProperty; }
            protected internal set 
            {
                if (_logicalParentIDProperty != value) 
                {
                    // GetLogicalParent returns the cache whenever it is non-null, so without
                    // clearing it here the old parent would keep being returned after the ID
                    // changes.
                    _logicalParentCache = null;
                    _logicalParentIDProperty = value;
                    RaisePropertyChanged(nameof(LogicalParentID));
                }
            }
        }

        private int _logicalIndexProperty = -1;

        /// <summary>
        /// Position among logical siblings; GetLogicalChildren orders its result ascending by this
        /// value through CompareLogicalIndex.
        /// </summary>
        public int LogicalIndex 
        { 
            get { return _logicalIndexProperty; }
            protected internal set
            {
                if (_logicalIndexProperty != value) 
                {
                    _logicalIndexProperty = value;
                    RaisePropertyChanged(nameof(LogicalIndex));
                }
            }
        }
        
        private long _physicalParentIDProperty = -1;

        /// <summary>
        /// -1 means no physical parent. Like LogicalParentID, a change clears the cached parent
        /// object before notifying.
        /// </summary>
        public long PhysicalParentID
        {
            get 
            { 
                return _physicalParentIDProperty; 
            }
            protected internal set 
            {
                if (_physicalParentIDProperty != value)
                {
                    _physicalParentCache = null;
                    _physicalParentIDProperty = value;

                    RaisePropertyChanged(nameof(PhysicalParentID));
                }
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            protected internal set
            {
                // string.Equals with Ordinal accepts nulls, so assigning null over null raises
                // nothing, while null over an empty string counts as a change and raises
                // PropertyChanged.
                if (!string.Equals(_description, value, StringComparison.Ordinal))
                {
                    _description = value;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        private int _physicalIndexProperty = -1;

        /// <summary>
        /// Position among physical siblings; GetPhysicalChildren sorts ascending by this value
        /// through ComparePhysicalIndex.
        /// </summary>
        public int PhysicalIndex 
        { 
            get 
            { 
                return _physicalIndexProperty; 
            }
            protected internal set
            {
                if (_physicalIndexProperty != value) 
                {
                    _physicalIndexProperty = value;
                    RaisePropertyChanged(nameof(PhysicalIndex));
                }
            }
        }

        private long _idProperty = -1;

        /// <summary>
        /// The setter is private, so the ID is fixed by the parameterized constructor.
        /// RightChanged, ToString and GetLocalizedName all report it, and IsRoot treats IDs 0 and 1
        /// as roots.
        /// </summary>
        public long ID 
        { 
            get 
            { 
                return _idProperty; 
            }

            private set
            {
                if (_idProperty != value)
                {
                    _idProperty = value;
                    RaisePropertyChanged(nameof(ID));
                }
            }
        }

        private string _nameProperty = string.Empty;

        public string Name
        {
            get { return _nameProperty; }
            protected internal set
            {
                if (!string.Equals(_nameProperty, value, StringComparison.Ordinal))
                {
                    _nameProperty = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Starts as the enum value cast from -1 until a constructor or ChangeType assigns a real
        /// type. GetDefaultMediaID reads it when a media ID is rejected.
        /// </summary>
        private EntityType _typeProperty = (EntityType)(-1L);

        public EntityType Type
        {
            get { return _typeProperty; }
            protected internal set
            {
                if (_typeProperty != value)
                {
                    _typeProperty = value;
                    RaisePropertyChanged(nameof(Type));
                }
            }

        }

        private long _mediaIDProperty = -1;

        public long MediaID
        {
            get
            {
                return _mediaIDProperty;
            }
            protected internal set
            {
                // The assigned value is validated before it is stored, so reading MediaID back can
                // return something else. For example, assigning 25000 when no custom image has
                // that BlobID stores GetDefaultMediaID(Type, 25000).
                UpdateMediaID(value, firePropertyChanged: true);
            }
        }

        private bool _enabledProperty = false;

        public bool Enabled
        {
            get
            {
                return _enabledProperty;
            }
            protected internal set
            {
                if (_enabledProperty != value)
                {
                    _enabledProperty = value;
                    RaisePropertyChanged(nameof(Enabled));
                }
            }
        }

        private bool _inheritedEnabledProperty = false;

        /// <summary>
        /// Effective enabled state after ancestors are taken into account. UpdateInheritedEnabled
        /// computes it; the constructor only seeds it with the entity's own Enabled.
        /// </summary>
        public bool InheritedEnabled
        {
            get
            {
                return _inheritedEnabledProperty;
            }
            protected internal set
            {
                if (_inheritedEnabledProperty != value)
                {
                    _inheritedEnabledProperty = value;
                    RaisePropertyChanged(nameof(InheritedEnabled));
                }
            }
        }

        private int _statusProperty = -1;

        public int Status
        {
            get
            {
                return _statusProperty;
            }
            protected internal set
            {
                if (_statusProperty != value)
                {
                    _statusProperty = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        private int _inheritedStatusProperty = -1;

        /// <summary>
        /// Effective status after ancestors are taken into account, as computed by
        /// UpdateInheritedStatus.
        /// </summary>
        public int InheritedStatus
        {
            get
            {
                return _inheritedStatusProperty;
            }
            protected internal set
            {
                int newStatus = value;
                // A negative own Status overrides whatever is assigned. For example, with Status
                // -1, assigning 3 stores -1; with Status 0, assigning 3 stores 3.
                if (Status < 0)
                {
                    newStatus = Status;
                }

                if (_inheritedStatusProperty != newStatus)
                {
                    _inheritedStatusProperty = newStatus;
                    RaisePropertyChanged(nameof(InheritedStatus));
                }
            }
        }

        public string LocalizedName
        {
            get
            {
                // Computed on every read by a new name mapper from Type, ID and Name; nothing is
                // cached.
                return GetLocalizedName(this);
            }
        }

        public event Action LogicalTreeChanged;

        /// <summary>
        /// This collection instance is created once in the constructor, and its CollectionChanged
        /// subscription is what invalidates the logical child cache and starts tree notification.
        /// </summary>
        public ObservableCollection<long> LogicalChildrenIDs { get; }

        /// <summary>
        /// Only the constructor assigns this property. The CollectionChanged subscription is
        /// attached to that instance, so a collection assigned later would not clear the physical
        /// child cache.
        /// </summary>
        public ObservableCollection<long> PhysicalChildrenIDs { get; private set; }

        public event Action PhysicalTreeChanged;

        /// <summary>
        /// If this is true then no tree events will be thrown (PhysicalTreeChanged and LogicalTreeChanged). Should normally only be true during prototyping!!
        /// </summary>
        public bool SuppressTreeChangedEvents { get; set; } = false;
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by RaiseLogicalChildOrderChanged unless SuppressLogicalChildOrderChanged is set.
        /// </summary>
        public event Action<LightweightEntity> LogicalChildOrderChanged;

        public event Action<LightweightEntity> PhysicalChildOrderChanged;

        /// <summary>
        /// Carries the installation ID and entity ID, so listeners can identify the entity without
        /// holding a reference to it.
        /// </summary>
        public event Action<Guid, long> RightChanged;

        private static ILogger Log = LoggerFactory.GetLogger(typeof(LightweightEntity));

        public LightweightEntity()
        {
            // The handlers are created before the collections are subscribed, because every
            // collection change calls OnChanged on them. The raise methods run only when a handler
            // invokes its delegate.
            LogicalTreeChangeNotificationHandler = new DelegateChangeNotificationHandler(RaiseLogicalTreeChanged);
            PhysicalTreeChangeNotificationHandler = new DelegateChangeNotificationHandler(RaisePhysicalTreeChanged);
            // Every entity starts with all rights prohibited; Grant and Prohibit change that
            // afterwards.
            RightsOfCurrentUser = RightHandlerFactory.CreateAllProhibited();
            LogicalChildrenIDs = new ObservableCollection<long>();
            PhysicalChildrenIDs = new ObservableCollection<long>();
            // The event arguments are ignored, so any kind of change (add, remove, move, replace
            // or reset) clears the whole cache.
            LogicalChildrenIDs.CollectionChanged += (o, args) => OnLogicalChildrenIDsOnCollectionChanged();
            PhysicalChildrenIDs.CollectionChanged += (o, args) => OnPhysicalChildrenIDsOnCollectionChanged();
        }

        public LightweightEntity(Guid installationID, long id, string name, EntityType type, long mediaID = -1, bool enabled = true, int status = 0, string description = "")
            : this()
        {
            InstallationID = installationID;
            ID = id;
            Name = name;
            // Type is assigned before MediaID because UpdateMediaID passes Type to
            // GetDefaultMediaID when it rejects the given media ID.
            Type = type;
            MediaID = mediaID;
            Enabled = enabled;
            Status = status;
            // Inherited values start equal to the entity's own values. UpdateInheritedEnabled and
            // UpdateInheritedStatus refine them later from the parents.
            InheritedEnabled = enabled;
            // Status is assigned first, so the InheritedStatus setter checks its negative-status
            // override against the real status and not against the initial -1.
            InheritedStatus = status;
            Description = description;
        }

        /// <summary>
        /// Virtual so that subclasses can override branch resolution. The base version walks
        /// logical parents until it finds an entity whose Type is exactly Branch.
        /// </summary>
        public virtual long GetBranchID()
        {
            return LightweightEntityExtensions.GetBranchID(this);
        }

        public bool IsEqualOrSubtypeOf(EntityType superType)
        {
            return LightweightEntityExtensions.IsEqualOrSubtypeOf(this, superType);
        }

        /// <summary>
        /// A non-zero own Status wins outright. A Status of 0 takes the physical parent's
        /// InheritedStatus, and if that is still 0, the logical parent's. For example, with Status
        /// 0, a physical parent at 0 and a logical parent at 2, the result is 2. The method then
        /// recurses into every resolvable physical and logical child. A child that appears in both
        /// lists is updated twice, which gives the same result.
        /// </summary>
        internal void UpdateInheritedStatus()
        {
            int inheritedStatus = Status;

            if (inheritedStatus == 0 && PhysicalParentID >= 0)
            {
                LightweightEntity physicalParent = GetLightweightEntity(PhysicalParentID);
                if (physicalParent != null)
                {
                    inheritedStatus = physicalParent.InheritedStatus;
                }
            }

            if (inheritedStatus == 0 && LogicalParentID >= 0)
            {
                var logicalParent = GetLightweightEntity(LogicalParentID);
                if (logicalParent != null)
                {
                    inheritedStatus = logicalParent.InheritedStatus;
                }
            }

            // Stored before the children are visited, because each child reads this entity's
            // InheritedStatus as its parent value.
            InheritedStatus = inheritedStatus;

            foreach (LightweightEntity child in GetPhysicalChildren().Where(child => child != null))
            {
                child.UpdateInheritedStatus();
            }

            foreach (LightweightEntity child in GetLogicalChildren().Where(child => child != null))
            {
                child.UpdateInheritedStatus();
            }
        }

        /// <summary>
        /// The entity is effectively enabled only if it is enabled itself and each parent that
        /// resolves is effectively enabled too. For example, if Enabled is true and the physical
        /// parent's InheritedEnabled is false, the result is false and the logical parent is never
        /// checked. An unresolvable parent is skipped rather than counted as disabled.
        /// </summary>
        internal void UpdateInheritedEnabled()
        {
            bool inheritedEnabled = Enabled;

            if (inheritedEnabled && PhysicalParentID >= 0)
            {
                LightweightEntity physicalParent = GetLightweightEntity(PhysicalParentID);
                if (physicalParent != null)
                {
                    inheritedEnabled = physicalParent.InheritedEnabled;
                }
            }

            if (inheritedEnabled && LogicalParentID >= 0)
            {
                var logicalParent = GetLightweightEntity(LogicalParentID);
                if (logicalParent != null)
                {
                    inheritedEnabled = logicalParent.InheritedEnabled;
                }
            }

            // Assigned before recursing so that children read the updated value of this entity.
            InheritedEnabled = inheritedEnabled;

            foreach (LightweightEntity child in GetPhysicalChildren().Where(child => child != null))
            {
                child.UpdateInheritedEnabled();
            }

            foreach (LightweightEntity child in GetLogicalChildren().Where(child => child != null))
            {
                child.UpdateInheritedEnabled();
            }
        }

        protected virtual LightweightEntity GetLightweightEntity(long id)
        {
            // A negative ID returns null without any lookup, and a missing installation or entity
            // agent also yields null. Virtual so that subclasses can resolve entities from another
            // source.
            return id >= 0 ? InstallationManager.GetInstance().GetInstallation(InstallationID)?.EntityAgent?.GetLightweightEntity(id) : null;
        }

        private LightweightEntity _logicalParentCache;
        /// <summary>
        /// Exposes to subclasses the same field that the LogicalParentID setter clears.
        /// </summary>
        protected LightweightEntity LogicalParentCache
        {
            get
            {
                return this._logicalParentCache;
            }
            set
            {
                this._logicalParentCache = value;
            }
        }

        public virtual LightweightEntity GetLogicalParent()
        {
            // The result is cached only when it is non-null. A parent that cannot be resolved is
            // looked up again on every call until it appears.
            return this.LogicalParentCache ?? (this.LogicalParentCache = this.GetLightweightEntity(this.LogicalParentID));
        }

        private LightweightEntity _physicalParentCache;
        public virtual LightweightEntity GetPhysicalParent()
        {
            // Same lazy resolution as GetLogicalParent; the PhysicalParentID setter clears this
            // cache.
            return this._physicalParentCache ?? (this._physicalParentCache = this.GetLightweightEntity(this.PhysicalParentID));
        }

        private readonly object _logicalChildrenLock = new object();
        private List<LightweightEntity> _logicalChildrenCache;
        protected List<LightweightEntity> LogicalChildrenCache
        {
            get
            {
                return this._logicalChildrenCache;
            }
            set
            {
                this._logicalChildrenCache = value;
            }
        }

        public virtual List<LightweightEntity> GetLogicalChildren()
        {
            lock (this._logicalChildrenLock)
            {
                // Rebuilds when there is no cache or when its count differs from the ID count. An
                // ID whose entity cannot be resolved keeps the counts unequal, so the list is
                // rebuilt on every call until that entity resolves.
                if (this._logicalChildrenCache == null || (this._logicalChildrenCache.Count != LogicalChildrenIDs.Count))
                {
                    this._logicalChildrenCache = new List<LightweightEntity>();

                    // Iterates over a snapshot of the IDs, because an ObservableCollection that
                    // changes during enumeration throws InvalidOperationException.
                    var children = new List<long>(this.LogicalChildrenIDs);

                    foreach (long entityID in children)
                    {
                        var entity = this.GetLightweightEntity(entityID);
                        if (entity != null)
                        {
                            this._logicalChildrenCache.Add(entity);
                        }
                    }

                    try
                    {
                        // List.Sort is not stable, so siblings with equal LogicalIndex can come
                        // back in any order. It wraps a throwing comparer in
                        // InvalidOperationException, which is why the inner exception is logged as
                        // well. After a failure the list keeps an unspecified order.
                        this._logicalChildrenCache.Sort(CompareLogicalIndex);
                    }
                    catch (Exception e)
                    {
                        Log.Info(nameof(GetLogicalChildren), e.GetType().Name + " occured while sorting: " + e.Message);
                        if (e.InnerException != null)
                        {
                            Log.Info(nameof(GetLogicalChildren), " Inner exception of type " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                        }
                    }
                }
            }

            // Returns the cached list instance itself, so a caller that modifies it also changes
            // what later calls return.
            return _logicalChildrenCache;
        }

        private readonly object _physicalChildrenCacheLock = new object();
        private List<LightweightEntity> _physicalChildrenCache;
        public virtual List<LightweightEntity> GetPhysicalChildren()
        {
            lock (this._physicalChildrenCacheLock)
            {
                // Unlike the logical version, this rebuilds only when the cache is null; the count
                // is not compared.
                if (this._physicalChildrenCache == null)
                {
                    this._physicalChildrenCache = new List<LightweightEntity>();

                    // Enumerates the live collection directly, without the snapshot the logical
                    // version takes.
                    foreach (long id in this.PhysicalChildrenIDs)
                    {
                        var entity = this.GetLightweightEntity(id);
                        if (entity != null)
                        {
                            this._physicalChildrenCache.Add(entity);
                        }
                    }

                    try
                    {
                        this._physicalChildrenCache.Sort(ComparePhysicalIndex);
                    }
                    catch (Exception e)
                    {
                        Log.Info(nameof(GetPhysicalChildren), e.GetType().Name + " occured while sorting: " + e.Message);
                        if (e.InnerException != null)
                        {
                            Log.Info(nameof(GetPhysicalChildren), " Inner exception of type " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                        }
                    }
                }
            }

            return _physicalChildrenCache;
        }

        /// <summary>
        /// These wrappers expose the typed getters through ILightweightEntity. GetFullPath and
        /// GetPathWithinBranch walk the tree through them.
        /// </summary>
        public ILightweightEntity GetLogicalParentInterface()
        {
            return this.GetLogicalParent();
        }

        public IEnumerable<ILightweightEntity> GetLogicalChildrenInterfaces()
        {
            return this.GetLogicalChildren();
        }

        public ILightweightEntity GetPhysicalParentInterface()
        {
            return this.GetPhysicalParent();
        }

        public IEnumerable<ILightweightEntity> GetPhysicalChildrenInterfaces()
        {
            return this.GetPhysicalChildren();
        }

        /// <summary>
        /// Compares the two provided <see cref="LightweightEntity"/>s basing on their <see cref="LightweightEntity.LogicalIndex"/>.
        /// </summary>
        /// <remarks>An empty <see cref="LightweightEntity"/> will be sorted to the front.</remarks>
        public static int CompareLogicalIndex(LightweightEntity entityA, LightweightEntity entityB)
        {
            // Null sorts before any entity. Otherwise the order is ascending by index; for
            // example, indices 2 and 5 give -1, and 5 and 2 give 1.
            if (entityA == null && entityB == null)
            {
                return 0;
            }
            else if (entityA == null)
            {
                return -1;
            }
            else if (entityB == null)
            {
                return 1;
            }
            else if (entityA.LogicalIndex > entityB.LogicalIndex)
            {
                return 1;
            }
            else if (entityA.LogicalIndex < entityB.LogicalIndex)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Compares the two provided <see cref="LightweightEntity"/>s basing on their <see cref="LightweightEntity.PhysicalIndex"/>.
        /// </summary>
        /// <remarks>An empty <see cref="LightweightEntity"/> will be sorted to the front.</remarks>
        public static int ComparePhysicalIndex(LightweightEntity entityA, LightweightEntity entityB)
        {
            // Same ordering rules as CompareLogicalIndex, applied to PhysicalIndex.
            if (entityA == null && entityB == null)
            {
                return 0;
            }
            else if (entityA == null)
            {
                return -1;
            }
            else if (entityB == null)
            {
                return 1;
            }
            else if (entityA.PhysicalIndex > entityB.PhysicalIndex)
            {
                return 1;
            }
            else if (entityA.PhysicalIndex < entityB.PhysicalIndex)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        internal void Grant(RightType type, out bool authorizationChanged)
        {
            // This overload always raises RightChanged when the right actually changes.
            Grant(type, true, out authorizationChanged);
        }

        internal void Grant(RightType type, bool raiseRightsChanged, out bool authorizationChanged)
        {
            // authorizationChanged becomes true only when a missing right is granted. Granting a
            // right the user already holds changes nothing and raises no event.
            authorizationChanged = false;
            bool hasRight = this.RightsOfCurrentUser.HasRight(type);
            if (!hasRight)
            {
                this.RightsOfCurrentUser.Grant(type);
                if (raiseRightsChanged)
                {
                    // With raiseRightsChanged false the right still changes silently, and
                    // listeners learn of it only if the caller later calls RaiseRightChanged.
                    RaiseRightChanged();
                }
                authorizationChanged = true;
            }
        }

        internal void Prohibit(RightType type, out bool authorizationChanged)
        {
            Prohibit(type, true, out authorizationChanged);
        }

        internal void Prohibit(RightType type, bool raiseRightsChanged, out bool authorizationChanged)
        {
            // Mirror of Grant: only a right the user currently holds is removed and reported as
            // changed.
            authorizationChanged = false;
            bool hasRight = this.RightsOfCurrentUser.HasRight(type);
            if (hasRight)
            {
                this.RightsOfCurrentUser.Prohibit(type);
                if (raiseRightsChanged)
                {
                    RaiseRightChanged();
                }
                authorizationChanged = true;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can decide rights differently; the base version only queries
        /// RightsOfCurrentUser.
        /// </summary>
        public virtual bool CurrentUserHasRight(RightType rightType)
        {
            return this.RightsOfCurrentUser.HasRight(rightType);
        }

        /// <summary>
        /// The constructor installs handlers that call the raise methods. A replacement handler
        /// receives every OnChanged call from the child-ID collections and from child entities that
        /// propagate upward.
        /// </summary>
        internal IChangeNotificationHandler LogicalTreeChangeNotificationHandler { get; set; }

        internal IChangeNotificationHandler PhysicalTreeChangeNotificationHandler { get; set; }

        internal IRightHandler RightsOfCurrentUser;

        /// <summary>
        /// Checked only by RaiseLogicalChildOrderChanged; physical order notifications have no
        /// equivalent flag.
        /// </summary>
        public bool SuppressLogicalChildOrderChanged;

        private void OnLogicalChildrenIDsOnCollectionChanged()
        {
            // Uses the same lock as GetLogicalChildren, so a rebuild in progress finishes before
            // the cache is dropped.
            lock (this._logicalChildrenLock)
            {
                this._logicalChildrenCache = null;
            }
            // Called after the lock is released, so listeners and the upward propagation run
            // without this entity's lock held.
            LogicalTreeChangeNotificationHandler.OnChanged();
        }

        private void OnPhysicalChildrenIDsOnCollectionChanged()
        {
            lock (this._physicalChildrenCacheLock)
            {
                this._physicalChildrenCache = null;
            }
            PhysicalTreeChangeNotificationHandler.OnChanged();
        }

        /// <summary>
        /// Raises LogicalTreeChanged and then calls the parent's collection-changed handler. That
        /// clears the parent's cache and runs the parent's handler, so for a change at depth three
        /// every ancestor raises its own event in turn.
        /// </summary>
        private void RaiseLogicalTreeChanged()
        {
            // Suppression stops both this event and the climb to the parent. This entity's own
            // cache was already cleared before this method ran.
            if (SuppressTreeChangedEvents)
            {
                return;
            }

            LogicalTreeChanged?.Invoke();

            //beware Shortcuts!
            LightweightEntity parent = GetLogicalParent();
            if (parent != null)
            {
                parent.OnLogicalChildrenIDsOnCollectionChanged();
            }
        }

        /// <summary>
        /// Physical counterpart of RaiseLogicalTreeChanged, climbing through GetPhysicalParent.
        /// </summary>
        private void RaisePhysicalTreeChanged()
        {
            if (SuppressTreeChangedEvents)
            {
                return;
            }

            PhysicalTreeChanged?.Invoke();

            //beware Shortcuts!
            LightweightEntity parent = GetPhysicalParent();
            if (parent != null)
            {
                parent.OnPhysicalChildrenIDsOnCollectionChanged();
            }
        }

        internal void RaiseLogicalChildOrderChanged()
        {
            if (!SuppressLogicalChildOrderChanged)
                LogicalChildOrderChanged?.Invoke(this);
        }

        internal void RaisePhysicalChildOrderChanged()
        {
            // Raised without any suppression check.
            PhysicalChildOrderChanged?.Invoke(this);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // Checks for subscribers first, so no event arguments are allocated when nobody
            // listens.
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }
        }

        protected internal void RaiseRightChanged()
        {
            RightChanged?.Invoke(InstallationID, ID);
        }

        public override string ToString()
        {
            // Each call resolves LocalizedName through a new name mapper.
            return string.Format("{0} ID={1}, Name={2} ({3}), Type={4}", GetType().Name, ID.FormatAsIDWithOriginalValue(), Name, LocalizedName, Type);
        }

        public static string GetLocalizedName(LightweightEntity entity)
        {
            // entity must not be null, because its members are read without a check.
            var nameMapper = new LightweightEntityNameMapper();
            return nameMapper.GetLocalizedName(entity.Type, entity.ID, entity.Name);
        }

        private void UpdateMediaID(long mediaID, bool firePropertyChanged)
        {
            long validatedMediaID = mediaID;

            // An ID below 20000 is accepted as is. An ID at or above 20000 is kept only if the
            // installation's custom media list contains it; otherwise the type default is used.
            // For example, 20500 that is not in the list, on a type with no device or camera
            // definition that matches Site first, becomes 28. A type that matches no rule keeps
            // 20500.
            if (!IsDefaultMediaID(validatedMediaID) && !IsCustomMediaIDValid(validatedMediaID))
            {
                validatedMediaID = GetDefaultMediaID(Type, validatedMediaID);
            }

            // Compares the validated value, so assigning an ID that maps to the current value
            // raises no PropertyChanged.
            if (validatedMediaID != _mediaIDProperty)
            {
                _mediaIDProperty = validatedMediaID;
                if (firePropertyChanged)
                {
                    RaisePropertyChanged(nameof(MediaID));
                }
            }
        }

        private bool IsDefaultMediaID(long mediaID)
        {
            //"instrinsic knowledge", just internal IDs (< 20'000), need to be ignored         
            return mediaID < 20000;
        }

        private bool IsCustomMediaIDValid(long mediaID)
        {
            InstallationFacade installationFacade = InstallationManager.GetInstance().GetInstallation(InstallationID);
            // Without an installation there is nothing to check against, so every custom ID is
            // accepted.
            if (installationFacade == null)
            {
                return true;
            }

            //Some older installations might not have this entity
            MethodResult<CustomMediaInfo> methodResult = installationFacade.EntityAgent.GetHeavyweightEntityByID<CustomMediaInfo>((long)EntityID.CustomMediaInfo);
            // If CustomMediaInfo cannot be read, the ID is rejected and UpdateMediaID falls back
            // to the type default.
            if (methodResult.Result != Error.OK)
            {
                return false;
            }

            if (methodResult.ReturnValue?.Images == null)
            {
                //It was not possible to read the entry before with code with the issue that it provided the accurate image resource dictionary (entries in check result).
                //However, there were sometimes different media ids for to the same icons which lead to "lost" icons. Identified by array panel button icon: E547A90E778247DE7D80F6E389B2F5EA.
                //Therefore the assembly was registered twice.
                //It is not really perfect as an incorrect image is provided in the incorrect place. But it seems better than lost icons after update.
                return false;
            }

            // Only presence is tested, so several images with the same BlobID make no difference.
            CustomMediaEntry entry = methodResult.ReturnValue.Images.Find(entry2 => entry2.BlobID == mediaID);
            return entry != null;

        }

        /// <summary>
        /// Returns a default (change warning when changing ConstantUiBlobIDs!) mediaID for coreEntityTypes and according to installed device/camera definitions, that default id ignore the provided mediaID and returns an intrinsically known value instead
        /// Otherwise the indicated mediaID is returned
        /// </summary>
        public static long GetDefaultMediaID(EntityType entityType, long mediaID)
        {
            // The first match wins: a device definition, then a camera definition, then the type
            // checks below in their written order. Because one type can be equal to or a subtype
            // of several listed types, the order of those checks decides the result. For example,
            // a type with no definitions whose first matching check is ServerButton returns a
            // mediaID that is in ButtonIDs unchanged, and 86 for any other.
            DeviceDefinition deviceDefinition = Definitions.GetDeviceDefinition(entityType, true);
            if (deviceDefinition != null)
            {
                return deviceDefinition.DefaultMediaID;
            }

            VideoCameraDefinition cameraDefinition = Definitions.GetVideoCameraDefinition(entityType, true);
            if (cameraDefinition != null)
            {
                return cameraDefinition.DefaultMediaID;
            }

            //Only handle types that we can not handle by definitions
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.Client, entityType))
            {
                return 85;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.Server, entityType))
            {
                return 86;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.MappingObject, entityType))
            {
                return 88;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.Database, entityType))
            {
                return 87;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.Button, entityType))
            {
                if (ConstantUiBlobIDs.ButtonIDs.Contains(mediaID))
                {
                    //Custom button media are retained even if the button's type has been changed
                    return mediaID;
                }
                return 85;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.ServerButton, entityType))
            {
                if (ConstantUiBlobIDs.ButtonIDs.Contains(mediaID))
                {
                    //Custom button media are retained even if the button's type has been changed
                    return mediaID;
                }
                return 86;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.MappingObjectGroup, entityType))
            {
                return 88;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.DatabaseGroup, entityType))
            {
                return 87;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.ServiceEntity, entityType))
            {
                if (ConstantUiBlobIDs.ButtonIDs.Contains(mediaID))
                {
                    //Custom button media are retained even if the button's type has been changed
                    return mediaID;
                }
                return 88;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.Plugin, entityType))
            {
                return 10044;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.Site, entityType))
            {
                return 28;
            }
            if (EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(EntityType.SiteGroup, entityType))
            {
                return 112;
            }

            // Types that match no rule keep the given media ID, even one that failed validation.
            return mediaID;
        }

        public void ChangeType(EntityType newType)
        {
            // Changing the type leaves MediaID as it is; the default media mapping runs only when
            // a media ID is assigned.
            this.Type = newType;
        }

        public void ChangeMediaID(long newMediaID)
        {
            // Goes through the MediaID setter, so the value is validated and may be replaced by
            // the type default.
            this.MediaID = newMediaID;
        }
    }
    /// <summary>
    /// These are implementations of the interface that are based on lightweight entities.
    /// </summary>
    public static class LightweightEntityExtensions
    {
        public static LightweightEntity FindEntityInLogicalTree(this LightweightEntity startEntity, Predicate<LightweightEntity> predicate, bool includeSubBranches)
        {
            // Searches depth first with an explicit stack. The start entity is tested first, even
            // when it is a branch, and the first match in pop order is returned, or null if there
            // is none. Children are pushed in ascending LogicalIndex, so the highest-index sibling
            // is examined first.
            var stack = new Stack<LightweightEntity>();
            stack.Push(startEntity);
            while (stack.Count > 0)
            {
                LightweightEntity entity = stack.Pop();

                if (predicate(entity))
                {
                    return entity;
                }

                foreach (LightweightEntity child in entity.GetLogicalChildren())
                {
                    // A child that is a Branch or a subtype of it is neither tested nor descended
                    // into unless includeSubBranches is set, so its whole subtree is skipped.
                    if (!child.IsEqualOrSubtypeOf(EntityType.Branch) || includeSubBranches)
                    {
                        stack.Push(child);
                    }
                }
            }

            return null;
        }

        public static List<LightweightEntity> FindAllEntitiesinLogicalTree(this LightweightEntity startEntity, Predicate<LightweightEntity> predicate, bool includeSubBranches)
        {
            // Same traversal as FindEntityInLogicalTree, but it collects every match. The result
            // list is in pop order, not in tree or index order.
            var allFoundEntities = new List<LightweightEntity>();
            var stack = new Stack<LightweightEntity>();
            stack.Push(startEntity);
            while (stack.Count > 0)
            {
                LightweightEntity entity = stack.Pop();

                if (predicate(entity))
                {
                    allFoundEntities.Add(entity);
                }

                foreach (LightweightEntity child in entity.GetLogicalChildren())
                {
                    if (!child.IsEqualOrSubtypeOf(EntityType.Branch) || includeSubBranches)
                    {
                        stack.Push(child);
                    }
                }
            }

            return allFoundEntities;
        }

        public static bool IsEqualOrSubtypeOf(this LightweightEntity entity, EntityType superType)
        {
            // A null entity counts as no type at all. Note the argument order: the supertype is
            // passed first to EntityTypeHierarchy.
            if (entity == null)
            {
                return false;
            }
            return EntityTypeHierarchy.Instance.IsEqualOrSubtypeOf(superType, entity.Type);
        }

        public static bool IsRoot(this ILightweightEntity entity)
        {
            if (entity == null)
            {
                return false;
            }

            // Only IDs 0 and 1 count as roots; this does not depend on whether a parent exists.
            return entity.ID == 0 || entity.ID == 1;
        }

        public static LightweightEntity GetBranch(this LightweightEntity entity)
        {
            if (entity == null)
            {
                return null;
            }

            // Check if current entity is a branch.
            if (entity.Type == EntityType.Branch)
            {
                return entity;
            }
            // If not check if the parent entity is a branch.
            else
            {
                entity = entity.GetLogicalParent();

                while (entity != null)
                {
                    if (entity.Type == EntityType.Branch)
                    {
                        return entity;
                    }
                    else
                    {
                        entity = entity.GetLogicalParent();
                    }
                }
            }

            // Reached when no entity in the logical parent chain is a Branch.
            return null;
        }

        public static long GetBranchID(this LightweightEntity entity)
        {
            if (entity == null)
            {
                // -1 is returned both for a null entity and for an entity without a branch
                // ancestor.
                return -1;
            }

            LightweightEntity branch = entity.GetBranch();
            if (branch == null)
            {
                return -1;
            }
            else
            {
                return branch.ID;
            }
        }

        /// <summary>
        /// Checks if the entity is a container type and contains no child elements.
        /// </summary>
        /// <returns>True if the entity is a container type and contains no child elements.</returns>
        public static bool IsEmpty(this LightweightEntity entity)
        {
            // Types derived from EmptyContainer are always empty, and non-containers are never
            // empty.
            if (entity.IsEqualOrSubtypeOf(EntityType.EmptyContainer))
            {
                return true;
            }

            if (!entity.IsEqualOrSubtypeOf(EntityType.Container))
            {
                return false;
            }
            else if (entity.IsEqualOrSubtypeOf(EntityType.Page))
            {
                // A page is empty when all of its logical children have exactly the EmptyPackage
                // type. A page without any children also counts as empty, because All on an empty
                // sequence is true.
                return entity.GetLogicalChildren().All(c => c.Type == EntityType.EmptyPackage);
            }
            else
            {
                // Any other container is empty only if every child is empty by these same rules.
                // For example, a folder holding one empty page and one non-container is not empty.
                foreach (LightweightEntity child in entity.GetLogicalChildren())
                {
                    if (!child.IsEmpty())
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <remarks>
        /// This could run into an endless loop if an endless loop already exists in the tree.
        /// So this function is just a little counter measure to recognize this condition.
        /// It is of cource not a complete solution, because it does not resolve the underlying issue
        /// in the database. A real fix involves a change in every location we rely on the consitency
        /// of our entity tree.
        ///
        /// Just to clarify: This is not a full fix, and currently does not fix anything it just avoids
        /// running into the endless loop and log it, respectively prevent it from running into an
        /// endless loop.
        /// </remarks>
        public static string GetFullPath(this ILightweightEntity entity)
        {
            var path = string.Empty;
            var handledEntities = new List<ILightweightEntity>();

            // A null entity yields an empty string. The entity's own name is never included: the
            // path lists ancestors from the topmost down, so a chain A above B gives "A", the
            // separator, then "B".
            ILightweightEntity parent = entity?.GetLogicalParentInterface();
            while (parent != null)
            {
                // Contains uses Equals, so by default a cycle is detected when the same object
                // instance comes round again. The repeated name is prepended once, and the marker
                // then stops the walk.
                if (handledEntities.Contains(parent))
                {
                    path = parent.LocalizedName + (!path.Equals(string.Empty) ? " " + Resource1.Entity_Path_Separator + " " : string.Empty) + path;
                    path = "[CIRCLE DETECTED] : " + path;
                    parent = null;  // Break the while loop!
                }
                else
                {
                    path = parent.LocalizedName + (!path.Equals(string.Empty) ? " " + Resource1.Entity_Path_Separator + " " : string.Empty) + path;
                    handledEntities.Add(parent);
                    parent = parent.GetLogicalParentInterface();
                }
            }

            return path;
        }

        public static string GetPathWithinBranch(this ILightweightEntity entity)
        {
            string path = string.Empty;

            // entity must not be null. The walk stops below the first ancestor whose Type is
            // exactly Branch, and that branch is left out of the path.
            ILightweightEntity parent = entity.GetLogicalParentInterface();
            while (parent != null && parent.Type != EntityType.Branch)
            {
                path = parent.LocalizedName + (!path.Equals(string.Empty) ? " " + Resource1.Entity_Path_Separator + " " : string.Empty) + path;
                parent = parent.GetLogicalParentInterface();
            }

            return path;
        }

        public static Error Sort(this LightweightEntity entity)
        {
            // Containers, including all Container subtypes such as pages, come first; other
            // non-container entities follow. Each group is ordered naturally by localized name.
            List<LightweightEntity> pagesToSort = entity.GetLogicalChildren().FindAll(e => e.IsEqualOrSubtypeOf(EntityType.Container));
            // GetLogicalChildren is called twice here; without a change in between, both calls
            // read the same cached list.
            List<LightweightEntity> othersToSort = entity.GetLogicalChildren().FindAll(e => !e.IsEqualOrSubtypeOf(EntityType.Container));
            pagesToSort.Sort((entity1, entity2) => NatCompare.Compare(entity1.LocalizedName, entity2.LocalizedName));
            othersToSort.Sort((entity1, entity2) => NatCompare.Compare(entity1.LocalizedName, entity2.LocalizedName));

            // The installation must be registered, since its result is dereferenced without a
            // check.
            var entityAgent = InstallationManager.GetInstance().GetInstallation(entity.InstallationID).EntityAgent;

            var sortedEntities = new List<LightweightEntity>();
            sortedEntities.AddRange(pagesToSort);
            sortedEntities.AddRange(othersToSort);
            // Nothing is reordered locally; the ordered IDs go to SetOrder and its Error is
            // returned to the caller.
            return (entityAgent.SetOrder(sortedEntities.ConvertAll(e => e.ID)));
        }

        public static int GetTreeSortIndex(this ILightweightEntity entity)
        {
            // Delegates to the shared EntityTreeSortIndex instance.
            return EntityTreeSortIndex.Instance.GetTreeSortIndex(entity);
        }
    }

    /// <summary>
    /// A plain value type holding six independent permission flags.
    /// </summary>
    public struct MediaAgentRights
    {
        /// <summary>
        /// ..., server can be queried regarding need for encryption.
        /// </summary>
        public bool Live;

        public bool Archive;

        /// <summary>
        /// ... rights of media agent with regard to PTZ.
        /// </summary>
        public bool PTZ;

        public bool Preset;

        /// <summary>
        /// Evaluated by MediaAgent.
        /// </summary>
        public bool PrivacyZones;

        /// <summary>
        /// Evaluated by MediaAgent.
        /// </summary>
        public bool Audio;

        /// <summary>
        /// The parameter order differs from the field order: audio comes before privacyZones. For
        /// example, new MediaAgentRights(true, false, false, false, true, false) sets Live and
        /// Audio.
        /// </summary>
        public MediaAgentRights(bool live, bool archive, bool ptz, bool preset, bool audio, bool privacyZones)
        {
            Live = live;
            Archive = archive;
            PTZ = ptz;
            Preset = preset;
            Audio = audio;
            PrivacyZones = privacyZones;
        }
    }

}
