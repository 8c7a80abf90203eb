/*
 * Serializable pair of ID and name that describes one LPR group in service replies.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class LPRGroupInfo
    {
        [DataMember]
        public Int64 ID;
        [DataMember]
        public string Name;
    }
}
