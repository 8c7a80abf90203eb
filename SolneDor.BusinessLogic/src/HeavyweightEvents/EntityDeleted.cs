/*
 * Represents a deleted entity and records the kind of entity. The kind is held in one long field
 * with two views. EntityTypeAsLong is serialized as entityType. EntityType is the enum view of the
 * same value and is skipped in XML.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class EntityDeleted : HeavyweightEvent
    {

        #region Constructors

        public EntityDeleted()
            : base(EventType.EntityDeleted)
        {
        }

        public EntityDeleted(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EntityDeleted, sourceID, causeID, time)
        {
        }
        #endregion
    
        /// <summary>
        /// This is the only storage behind both properties and defaults to 0, so a new event
        /// reports the enum member with value 0.
        /// </summary>
        private long _entityTypeProperty = 0L;

        [XmlElement(ElementName="entityType")]
        public long EntityTypeAsLong 
        { 
            get => _entityTypeProperty;
            set => _entityTypeProperty = value;
        }

        [XmlIgnore]
        public EntityType EntityType
        {
            // The cast does not check the range. Unknown numbers come back as raw enum values
            // rather than failing.
            get => (EntityType) _entityTypeProperty;
            set { _entityTypeProperty = (long) value; }
        }

        protected override string GetAppendTextForToString()
        {
            // For example, SourceID 17 gives "Deleted entity = 17".
            return "Deleted entity = " + SourceID;
        }


    }
}
