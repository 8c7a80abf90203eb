/*
 * Models areas returned by an instance query. LnlAreaInstancesResponse, named Lnl_Area, builds on
 * BaseInstancesResponse over AreaInstance, and each property_value_map is read into AreaProperties
 * with its ID, AreaType and Name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class AreaInstance
    {
        [DataMember(Name = "property_value_map")]
        public AreaProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_Area")]
    public class LnlAreaInstancesResponse : BaseInstancesResponse<AreaInstance>
    {
    }

    [DataContract]
    public class AreaProperties : ItemProperties
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int AreaType { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
