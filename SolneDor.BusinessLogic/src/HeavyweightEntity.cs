using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// An entity of an installation with its whole configuration, the counterpart of a VMSEntity. The identifying values
    /// travel in the VMSEntity's own fields; the configuration is the entity serialized as XML by its runtime type, which
    /// is also how exported sequences store their source and server entities.
    /// </summary>
    public class HeavyweightEntity
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(HeavyweightEntity));

        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        public HeavyweightEntity() : this(-1, "unnamed", EntityType.NoType, -1)
        {
        }

        public HeavyweightEntity(long id, string name, EntityType type, long mediaID)
        {
            ID = id;
            Name = name;
            Type = type;
            MediaID = mediaID;
            Enabled = true;
        }

        public long ID { get; set; }

        public virtual string Name { get; set; }

        public long MediaID { get; set; }

        public bool Enabled { get; set; }

        [XmlIgnore]
        public EntityType Type { get; set; }

        [XmlIgnore]
        public Guid InstallationID { get; set; }

        [XmlIgnore]
        public int Status { get; set; }

        [XmlIgnore]
        public virtual string Description { get; set; } = string.Empty;

        [XmlIgnore]
        public List<HeavyweightEntity> Children { get; set; } = new List<HeavyweightEntity>();

        /// <summary>
        /// The entity's parent in the physical tree (the device it belongs to), read from its installation.
        /// </summary>
        public MethodResult<T> GetHeavyweightParent<T>() where T : HeavyweightEntity
        {
            var agent = InstallationManager.GetInstance().GetInstallation(InstallationID)?.EntityAgent;
            var entity = agent?.GetLightweightEntity(ID);
            if (entity == null || entity.PhysicalParentID < 0)
            {
                return new MethodResult<T>(new Error(ErrorCode.ObjectNotFound));
            }
            return agent.GetHeavyweightEntityByID<T>(entity.PhysicalParentID);
        }

        public int ChildCount => Children.Count;

        public void AddChild(HeavyweightEntity child)
        {
            Children.Add(child);
        }

        public void AddChildAt(HeavyweightEntity child, int index)
        {
            Children.Insert(index, child);
        }

        /// <summary>
        /// Calls match on this entity and then on its children, depth first, until it returns true; whether it did.
        /// </summary>
        public bool SearchEntityAndChildren(Func<HeavyweightEntity, bool> match)
        {
            return match(this) || Children.Any(child => child.SearchEntityAndChildren(match));
        }

        /// <summary>
        /// Whether a change of the entity with the given ID concerns this entity; subclasses add the entities they refer to.
        /// </summary>
        public virtual bool IsAffectedBy(long entityID)
        {
            return entityID == ID;
        }

        protected virtual string GetName()
        {
            return GetType().Name + "<" + Name + "/" + ID + ">";
        }

        public override string ToString()
        {
            return GetName();
        }

        /// <summary>
        /// Called before the entity is serialized, so that subclasses can bring their values into the stored form.
        /// </summary>
        protected virtual void BeforeSerialize()
        {
        }

        /// <summary>
        /// A new entity of the runtime type holding this entity's configuration; subclasses that copy by hand return an
        /// empty instance here and fill it in DoCopy.
        /// </summary>
        protected virtual HeavyweightEntity CreateCopy()
        {
            var copy = Deserialize(GetType(), Serialize());
            if (copy != null)
            {
                DoCopy(ref copy);
            }
            return copy;
        }

        protected virtual void DoCopy(ref HeavyweightEntity copy)
        {
            copy.ID = ID;
            copy.Name = Name;
            copy.Type = Type;
            copy.MediaID = MediaID;
            copy.Enabled = Enabled;
            copy.Status = Status;
            copy.Description = Description;
            copy.InstallationID = InstallationID;
        }

        public VMSEntity ToVMSEntity()
        {
            var result = new VMSEntity(ID, Type)
            {
                Name = Name,
                MediaID = MediaID,
                Enabled = Enabled,
                Status = Status,
                Description = Description ?? string.Empty,
                Configuration = Serialize(),
            };
            foreach (var child in Children)
            {
                result.Children.Add(child.ToVMSEntity());
            }
            return result;
        }

        /// <summary>
        /// Builds the heavyweight entity of a VMSEntity and its children. A type without a class of its own takes the class
        /// of its nearest parent type; a configuration that can't be read gives an entity with its defaults.
        /// </summary>
        public static HeavyweightEntity FromVMSEntity(VMSEntity vmsEntity, Func<EntityType, EntityType> getParentEntityType)
        {
            var type = GetSystemType((EntityType)vmsEntity.Type, getParentEntityType);
            HeavyweightEntity result = null;
            if (vmsEntity.Configuration != null && vmsEntity.Configuration.Length > 0)
            {
                result = Deserialize(type, vmsEntity.Configuration);
            }
            if (result == null)
            {
                result = (HeavyweightEntity)Activator.CreateInstance(type);
            }

            result.ID = vmsEntity.ID;
            result.Name = vmsEntity.Name;
            result.Type = (EntityType)vmsEntity.Type;
            result.MediaID = vmsEntity.MediaID;
            result.Enabled = vmsEntity.Enabled;
            result.Status = vmsEntity.Status;
            result.Description = vmsEntity.Description ?? string.Empty;
            result.Children = new List<HeavyweightEntity>();
            foreach (var child in vmsEntity.Children)
            {
                result.Children.Add(FromVMSEntity(child, getParentEntityType));
            }
            return result;
        }

        private static Type GetSystemType(EntityType entityType, Func<EntityType, EntityType> getParentEntityType)
        {
            var visited = new HashSet<EntityType>();
            while (visited.Add(entityType))
            {
                if (HeavyweightEntityTypeMapping.TryGetType(entityType, out var systemType))
                {
                    return systemType;
                }
                if (getParentEntityType == null)
                {
                    break;
                }
                entityType = getParentEntityType(entityType);
            }
            return typeof(HeavyweightEntity);
        }

        private byte[] Serialize()
        {
            BeforeSerialize();
            using (var stream = new MemoryStream())
            {
                GetSerializer(GetType()).Serialize(stream, this);
                return stream.ToArray();
            }
        }

        private static HeavyweightEntity Deserialize(Type type, byte[] configuration)
        {
            try
            {
                using (var stream = new MemoryStream(configuration))
                {
                    return GetSerializer(type).Deserialize(stream) as HeavyweightEntity;
                }
            }
            catch (Exception e)
            {
                Log.Warn("Deserialize", "Cannot read the configuration of a " + type.Name + ": " + e.Message);
                return null;
            }
        }

        private static XmlSerializer GetSerializer(Type type)
        {
            return Serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }
    }
}
