using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector
{
    /// <summary>
    /// An event subscription as the REST API returns it and the event bridge modifies it; it
    /// carries the fields of a started subscription (id, description, filter, is_durable ...).
    /// </summary>
    [DataContract]
    public class EventSubscription : StartSubscriptionResponse
    {
    }
}
