/*
 * Describes intrusion area items, wrapping each item's property_value_map in
 * IntrusionAreaProperties and listing the items in a paged response tagged Lnl_IntrusionArea.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;


namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class IntrusionAreaInstance
    {
        [DataMember(Name = "property_value_map")]
        public IntrusionAreaProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_IntrusionArea")]
    public class LnlIntrusionAreaInstancesResponse : BaseInstancesResponse<IntrusionAreaInstance>
    {
    }

    [DataContract]
    public class IntrusionAreaProperties : ItemProperties
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int PanelID { get; set; }

        /// <summary>
        /// The AreaNumber key fills DeviceID, so code reading DeviceID from an area gets its area
        /// number.
        /// </summary>
        [DataMember(Name = "AreaNumber")]
        public int DeviceID { get; set; }

        [DataMember]
        public int AreaType { get; set; }

        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
