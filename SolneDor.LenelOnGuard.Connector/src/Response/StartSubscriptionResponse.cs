/*
 * Holds the subscription record returned when a subscription is started, including the message
 * broker host and port, exchange, binding key and filter. No DataMember Name is given, so the
 * snake_case property spellings are the JSON keys and must stay as they are.
 */
using System;
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.Response
{
    [DataContract]
    public class StartSubscriptionResponse
    {
        [DataMember] public string binding_key { get; set; }

        [DataMember] public DateTime created_date { get; set; }

        [DataMember] public string description { get; set; }

        [DataMember] public string exchange_name { get; set; }

        [DataMember] public string filter { get; set; }

        [DataMember] public int id { get; set; }

        [DataMember] public bool is_durable { get; set; }

        [DataMember] public DateTime last_updated_date { get; set; }

        [DataMember] public string message_broker_hostname { get; set; }

        [DataMember] public int message_broker_port { get; set; }

        [DataMember] public bool requires_secure_connection { get; set; }

        [DataMember] public string user_id { get; set; }

        [DataMember] public string version { get; set; }
    }
}
