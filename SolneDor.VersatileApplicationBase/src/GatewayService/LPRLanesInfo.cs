/*
 * Serializable ID and name of one LPR lane, listed inside an LPRLanes reply.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class LPRLanesInfo
    {
        [DataMember]
        public Int64 ID;
        
        [DataMember]
        public string Name;
    }
}
