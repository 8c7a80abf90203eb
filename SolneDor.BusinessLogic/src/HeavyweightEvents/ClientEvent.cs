using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Workstation User Event
    /// Special kind of event, which is always created on a workstation (client) and
    /// has its source ID. Base class for all user client interaction events.
    /// Contains information about which user interacted with the SolneDor RIXClient.
    /// </summary>
    public abstract class ClientEvent : HeavyweightEvent
    {
        /// <summary>
        /// Protected, so only subclasses that pass their own event type can create a client event.
        /// </summary>
        protected ClientEvent(EventType eventType)
            : base(eventType)
        {
        }

        /// <summary>
        /// Passes all identification straight through to HeavyweightEvent without changing it.
        /// </summary>
        protected ClientEvent(long id, EventType type, long sourceID, long causeID, System.DateTime time)
            : base(id, type, sourceID, causeID, time)
        {
        }
        /// <summary>
        /// A concatenation of user domain and user name.<br/>
        /// E.g. DOMAIN\username.
        /// This is, because we only have mechanisms to confirm user domains if
        /// the user is currently logged in, and we never know if an event is fired, while the user
        /// is currently logged in.
        /// </summary>
        [XmlElement("AD")]
        public string ActiveDirectoryUser { get; set; }
    }
}
