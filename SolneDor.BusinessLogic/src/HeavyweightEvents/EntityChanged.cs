/*
 * Represents a changed entity and records the kind of entity. The kind is held in one long field
 * that is shown two ways. EntityTypeAsLong is written to XML as the element entityType. EntityType
 * is the enum view of the same value and is skipped in XML.
 */
using System;
using SolneDor.Base;
using System.Xml.Serialization;
using System.Xml;



namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class EntityChanged : HeavyweightEvent
    {
        #region Constructors

        public EntityChanged()
            : base(EventType.EntityChanged)
        {
        }

        public EntityChanged(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EntityChanged, sourceID, causeID, time)
        {
        }
        #endregion

        /// <summary>
        /// Both properties share this field, so setting one changes the other. It defaults to 0.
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
            // The enum cast does no range check. A stored number with no matching member comes
            // back as that bare number.
            get => (EntityType) _entityTypeProperty;
            set { _entityTypeProperty = (long) value; }
        }

        protected override string GetAppendTextForToString()
        {
            // Shows SourceID as the changed entity; for example, SourceID 42 gives "Entity changed
            // = 42".
            return "Entity changed = " + SourceID;
        }


    }
}
