/*
 * Models panels returned by an instance query. LnlPanelInstancesResponse, named Lnl_Panel, builds
 * on BaseInstancesResponse over PanelInstance, whose property_value_map is read into
 * PanelProperties holding ID and Name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class PanelInstance
    {
        [DataMember(Name = "property_value_map")]
        public PanelProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_Panel")]
    public class LnlPanelInstancesResponse : BaseInstancesResponse<PanelInstance>
    {
    }

    [DataContract]
    public class PanelProperties : ItemProperties
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
