/*
 * Describes intrusion door items: the wrapper reads property_value_map into
 * IntrusionDoorProperties, and the response lists the items under the Lnl_IntrusionDoor name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;


namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class IntrusionDoorInstance
    {
        [DataMember(Name = "property_value_map")]
        public IntrusionDoorProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_IntrusionDoor")]
    public class LnlIntrusionDoorInstancesResponse : BaseInstancesResponse<IntrusionDoorInstance>
    {
    }

    [DataContract]
    public class IntrusionDoorProperties : ItemProperties
    {
        /// <summary>
        /// No Name is given on these members, so each key must match the property name exactly, for
        /// example DeviceID.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int PanelID { get; set; }

        [DataMember]
        public int DeviceID { get; set; }

        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
