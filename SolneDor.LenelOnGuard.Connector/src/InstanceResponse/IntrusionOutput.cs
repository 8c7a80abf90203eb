/*
 * Describes intrusion output items, wrapping each property_value_map in IntrusionOutputProperties
 * and listing them in a paged response tagged Lnl_IntrusionOutput.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;


namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class IntrusionOutputInstance
    {
        [DataMember(Name = "property_value_map")]
        public IntrusionOutputProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_IntrusionOutput")]
    public class LnlIntrusionOutputInstancesResponse : BaseInstancesResponse<IntrusionOutputInstance>
    {
    }

    [DataContract]
    public class IntrusionOutputProperties : ItemProperties
    {
        /// <summary>
        /// The DeviceID key fills ID, and this class has no separate DeviceID property.
        /// </summary>
        [DataMember(Name = "DeviceID")]
        public int ID { get; set; }

        [DataMember]
        public int PanelID { get; set; }

        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
