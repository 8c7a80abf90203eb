/*
 * Represents a request to set an entity and records the entity kind. One long field backs the
 * serialized EntityTypeAsLong (entityType) and the enum view EntityType, which is skipped in XML.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;



namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class EntitySet : HeavyweightEvent
    {

        #region Constructors

        public EntitySet()
            : base(EventType.EntitySet)
        {
        }

        public EntitySet(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EntitySet, sourceID, causeID, time)
        {
        }
        #endregion

        /// <summary>
        /// Both properties share this field, so they always match. It defaults to 0.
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
            // The cast does no range check; undefined numbers pass through as raw enum values.
            get => (EntityType) _entityTypeProperty;
            set { _entityTypeProperty = (long) value; }
        }

        protected override string GetAppendTextForToString()
        {
            // For example, SourceID 7 gives "Entity to be set: 7:", ending in a colon.
            return "Entity to be set: " + SourceID + ":";
        }


    }
}
