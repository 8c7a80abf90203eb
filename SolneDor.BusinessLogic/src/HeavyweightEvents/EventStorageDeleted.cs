/*
 * Represents a deleted event storage as a ClientEvent, which includes the ActiveDirectoryUser
 * element. Both constructors fix the type to EventStorageDeleted, and the class adds no fields.
 */
using System;
using SolneDor.Base;
using System.Xml.Serialization;





namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// An EventStorage has been deleted.
    /// </summary>
    public sealed class EventStorageDeleted : ClientEvent

    {
        #region Constructors

        public EventStorageDeleted()
            : base(EventType.EventStorageDeleted)
        {
        }

        public EventStorageDeleted(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.EventStorageDeleted, sourceID, causeID, time)
        {
        }
        #endregion

        
    }
}
