/*
 * Models event types returned by an instance query: LnlEventTypeInstancesResponse is named
 * Lnl_EventType and holds EventType items.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class EventType
    {
        [DataMember(Name = "property_value_map")]
        public EventTypeProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_EventType")]
    public class LnlEventTypeInstancesResponse : BaseInstancesResponse<EventType>
    {
    }

    /// <summary>
    /// Only ID and Description are read, and unlike most property classes here, this one does not
    /// derive from ItemProperties.
    /// </summary>
    [DataContract]
    public class EventTypeProperties
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
