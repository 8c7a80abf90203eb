/*
 * Represents a registered entity with its ID, kind, host and port, all as plain serializable
 * properties, next to the fixed type EntityRegistered.
 */
using SolneDor.Base;
using System;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class EntityRegistered : HeavyweightEvent
    {
        #region Constructors

        public EntityRegistered()
            : base(EventType.EntityRegistered)
        {
        }

        public EntityRegistered(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EntityRegistered, sourceID, causeID, time)
        {
        }
        #endregion
        [XmlElement("ID")]
        public long EntityId { get; set; }

        /// <summary>
        /// This is a plain int written under the element name EventType. It is not the EntityType
        /// enum used by EntityChanged.
        /// </summary>
        [System.Xml.Serialization.XmlElement("EventType")]
        public int EntityType { get; set; }

        /// <summary>
        /// Host and Port are written under their own property names.
        /// </summary>
        public string Host { get; set; }

        public int Port { get; set; }
    }
}
