/*
 * Represents one VMS entity and converts it to and from GObject. An entity has an ID, name, type,
 * media ID, enabled flag, status, configuration bytes and description, plus child entities and
 * physical and logical parent/index positions. FromGObject reads a layout that may nest children,
 * and it always resets the four tree fields to -1. FromGObjectWithExplicitTreeInformation reads
 * the tree fields from fixed slots and reports errors instead of throwing. ConvertToGObject writes
 * the tree-aware layout as a method call, and EqualsWithoutChildren compares everything except
 * Children.
 */
namespace SolneDor.DataAccess
{
    using SolneDor.Base;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class VMSEntity
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VMSEntity));
        public long ID;

		public string Name;

		public long Type;

		public long MediaID;

		public bool Enabled;

		public int Status;

		public string Description = string.Empty;
		
		public byte[] Configuration;

		/// <summary>
		/// Filled only by FromGObject from a nested sequence.
		/// FromGObjectWithExplicitTreeInformation and ConvertToGObject do not read or write it.
		/// </summary>
		public List<VMSEntity> Children = new List<VMSEntity>();

		public long PhysicalParent;

		public long PhysicalIndex;

		public long LogicalParent;

        public long LogicalIndex;

        /// <summary>
        /// Marks ID and all four tree fields as -1, meaning unset. ConvertToGObject sends a
        /// negative parent as null.
        /// </summary>
        public VMSEntity()
		{
		    ID = -1;
            PhysicalParent = -1;
            PhysicalIndex = -1;
            LogicalParent = -1;
            LogicalIndex = -1;
		}

		/// <summary>
		/// Leaves the four tree fields at 0, not -1, so ConvertToGObject sends them as real
		/// positions with parent 0. Configuration stays null and is sent as a null placeholder.
		/// </summary>
		public VMSEntity(long id, EntityType type)
		{
            ID = id;
			Type = (long)type;
		}

        /// <summary>
        /// Reads slots 0 to 5 by position. Slot 6 is optional configuration and becomes an empty
        /// array when it is missing or null. Slot 7 may hold either a sequence of children or a
        /// string description. Slot 8, when present and a sequence, adds more children. Each child
        /// is parsed by this same method, recursively.
        /// </summary>
        public static VMSEntity FromGObject(GObject gobject)
        {
            VMSEntity entity = new VMSEntity();

            entity.ID = gobject.GetChildAt(0).AsInt8;
            entity.Name = gobject.GetChildAt(1).AsString;
            entity.Type = gobject.GetChildAt(2).AsInt8;
            // A null media slot becomes -1 instead of being read as a number.
            entity.MediaID = gobject.GetChildAt(3).IsNull ? -1 : gobject.GetChildAt(3).AsInt8;
            entity.Enabled = gobject.GetChildAt(4).AsBoolean;
            entity.Status = gobject.GetChildAt(5).AsInt4;
            if (gobject.ChildCount > 6 && !gobject.GetChildAt(6).IsNull)
            {
                entity.Configuration = gobject.GetChildAt(6).AsByteArray;
            }
            else
            {
                entity.Configuration = new byte[0];
            }

            // Example: with 8 slots and a sequence at slot 7, children come from slot 7 and
            // Description stays empty. With 9 slots, a string at slot 7 and a sequence at slot 8,
            // both the description and the children are read.
            if (gobject.ChildCount > 7 && gobject.GetChildAt(7).Type == GObject.TYPE.SEQUENCE)
            {
                GetChildren(gobject, entity, 7);
            }
            else if (gobject.ChildCount > 7 && gobject.GetChildAt(7).Type == GObject.TYPE.STRING)
            {
                entity.Description = gobject.GetChildAt(7).AsString;
            }

            if (gobject.ChildCount > 8 && gobject.GetChildAt(8).Type == GObject.TYPE.SEQUENCE)
            {
                GetChildren(gobject, entity, 8);
            }

            // Always set these entities to -1, if they were set above by a GObject-Call from the Server
            // Their value is always ignored.
            entity.PhysicalParent = -1;
            entity.PhysicalIndex = -1;
            entity.LogicalParent = -1;
            entity.LogicalIndex = -1;

            return entity;
        }

        /// <summary>
        /// Appends one parsed entity for each element of the sequence at childIndex. Entries
        /// already in Children are kept.
        /// </summary>
        private static void GetChildren(GObject gobject, VMSEntity entity, int childIndex)
        {
            foreach (GObject gobject1 in gobject.GetChildAt(childIndex).GetChildren())
            {
                entity.Children.Add(VMSEntity.FromGObject(gobject1));
            }
        }

        /// <summary>
        /// Expects at least 11 slots. Slots 0 to 5 are read as in FromGObject, slot 6 is
        /// configuration, and slots 7 to 10 are physical parent, physical index, logical parent and
        /// logical index, each mapping null to -1. An optional description follows at slot 11.
        /// Children are not read. Any exception while reading the slots is logged and turned into
        /// Error.RETURN_VALUE_MISSING instead of reaching the caller.
        /// </summary>
        public static MethodResult<VMSEntity> FromGObjectWithExplicitTreeInformation(GObject gobject)
        {
            try
            {
                var entity = new VMSEntity();

                entity.ID = gobject.GetChildAt(0).AsInt8;
                entity.Name = gobject.GetChildAt(1).AsString;
                entity.Type = gobject.GetChildAt(2).AsInt8;
                entity.MediaID = gobject.GetChildAt(3).IsNull ? -1 : gobject.GetChildAt(3).AsInt8;
                entity.Enabled = gobject.GetChildAt(4).AsBoolean;
                entity.Status = gobject.GetChildAt(5).AsInt4;

                if (!gobject.GetChildAt(6).IsNull)
                {
                    entity.Configuration = gobject.GetChildAt(6).AsByteArray;
                }
                else
                {
                    entity.Configuration = new byte[0];
                }

                if (!gobject.GetChildAt(7).IsNull)
                {
                    entity.PhysicalParent = gobject.GetChildAt(7).AsInt8;
                }
                else
                {
                    entity.PhysicalParent = -1;
                }

                if (!gobject.GetChildAt(8).IsNull)
                {
                    entity.PhysicalIndex = gobject.GetChildAt(8).AsInt8;
                }
                else
                {
                    entity.PhysicalIndex = -1;
                }

                if (!gobject.GetChildAt(9).IsNull)
                {
                    entity.LogicalParent = gobject.GetChildAt(9).AsInt8;
                }
                else
                {
                    entity.LogicalParent = -1;
                }

                if (!gobject.GetChildAt(10).IsNull)
                {
                    entity.LogicalIndex = gobject.GetChildAt(10).AsInt8;
                }
                else
                {
                    entity.LogicalIndex = -1;
                }

                // Without slot 11, Description keeps its empty default. A null slot also gives an
                // empty string, so this path never leaves Description null.
                if (gobject.ChildCount > 11)
                {
                    entity.Description = gobject.GetChildAt(11).IsNull ? string.Empty : gobject.GetChildAt(11).AsString;
                }

                return new MethodResult<VMSEntity>(entity);
            }
            catch (Exception exception)
            {
                Log.Error("FromGObjectWithExplicitTreeInformation", exception.Message);
                return new MethodResult<VMSEntity>(Error.RETURN_VALUE_MISSING);
            }
        }

		public override string ToString()
		{
			return (base.GetType().Name) + ", " + string.Format("Type={0}, Name={1}, ID={2}", Type, Name, ID.FormatAsIDWithOriginalValue());
		}

		/// <summary>
		/// Compares attributes first, then tree positions, then configuration bytes, and returns
		/// false at the first difference. Children are ignored. Both entities' Configuration and
		/// this entity's Description must be non-null, because these comparisons dereference them.
		/// </summary>
		public bool EqualsWithoutChildren(VMSEntity otherVmsEntity)
        {
            if (!EntityAttributesAreEqual(otherVmsEntity))
            {
                return false;
            }

            if (!ParentsAndIndexAreEqual(otherVmsEntity))
            {
                return false;
            }

            return Configuration.SequenceEqual(otherVmsEntity.Configuration);
        }

	    private bool EntityAttributesAreEqual(VMSEntity otherVmsEntity)
	    {
	        if (this.ID != otherVmsEntity.ID)
	        {
	            return false;
	        }

	        if (this.Name != otherVmsEntity.Name)
	        {
	            return false;
	        }

	        if (this.Type != otherVmsEntity.Type)
	        {
	            return false;
	        }

	        if (this.MediaID != otherVmsEntity.MediaID)
	        {
	            return false;
	        }

	        if (this.Enabled != otherVmsEntity.Enabled)
	        {
	            return false;
	        }

	        if (this.Status != otherVmsEntity.Status)
	        {
	            return false;
	        }

	        if (!this.Description.Equals(otherVmsEntity.Description))
	        {
	            return false;
	        }
	        return true;
	    }

	    private bool ParentsAndIndexAreEqual(VMSEntity otherVmsEntity)
	    {
	        if (this.PhysicalParent != otherVmsEntity.PhysicalParent)
	        {
	            return false;
	        }

	        if (this.PhysicalIndex != otherVmsEntity.PhysicalIndex)
	        {
	            return false;
	        }

	        if (this.LogicalParent != otherVmsEntity.LogicalParent)
	        {
	            return false;
	        }

	        if (this.LogicalIndex != otherVmsEntity.LogicalIndex)
	        {
	            return false;
	        }
	        return true;
	    }

	    /// <summary>
	    /// Writes a method call with the caller's name. The children are, in order: ID, name, type,
	    /// media ID, enabled, status if requested, configuration, physical parent and index,
	    /// logical parent and index, and description. A null configuration or description becomes a
	    /// null placeholder.
	    /// </summary>
	    public GObject ConvertToGObject(string name, bool includeStatus = false)
        {
           GObject gObject = new GObject(GObject.TYPE.METHOD_CALL, name);
            gObject.AddChild(new GObject(ID));
            gObject.AddChild(new GObject(Name));
            gObject.AddChild(new GObject(Type));
            gObject.AddChild(new GObject(MediaID));
            gObject.AddChild(new GObject(Enabled));
            // Status is added only on request, and it shifts every later child by one. With
            // includeStatus true, the order matches the slots 0 to 11 read by
            // FromGObjectWithExplicitTreeInformation.
            if (includeStatus)
            {
                gObject.AddChild(new GObject(Status));
            }
            gObject.AddChild(Configuration == null ? new GObject(GObject.TYPE.BYTEARRAY, "cnf", true) : new GObject(Configuration));
            // A negative parent replaces both the parent and its index with null INT4
            // placeholders, whatever the index holds. For example, PhysicalParent -1 with
            // PhysicalIndex 3 sends two nulls, while PhysicalParent 5 with PhysicalIndex 2 sends 5
            // and 2.
            if (PhysicalParent < 0)
            {
                gObject.AddChild(new GObject(GObject.TYPE.INT4, "pp", true));
                gObject.AddChild(new GObject(GObject.TYPE.INT4, "pi", true));
            }
            else
            {
                gObject.AddChild(new GObject(PhysicalParent));
                gObject.AddChild(new GObject(PhysicalIndex));
            }

            if (LogicalParent < 0)
            {
                gObject.AddChild(new GObject(GObject.TYPE.INT4, "lp", true));
                gObject.AddChild(new GObject(GObject.TYPE.INT4, "li", true));
            }
            else
            {
                gObject.AddChild(new GObject(LogicalParent));
                gObject.AddChild(new GObject(LogicalIndex));
            }
            gObject.AddChild(Description == null ? new GObject(GObject.TYPE.STRING, "desc", true) : new GObject(Description));
            return gObject;
        }
	}
}
