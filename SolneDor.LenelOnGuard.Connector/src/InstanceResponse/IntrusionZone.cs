/*
 * Describes intrusion zone items: the wrapper reads property_value_map into
 * IntrusionZoneProperties, and the response lists the items under the Lnl_IntrusionZone name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;


namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class IntrusionZoneInstance
    {
        [DataMember(Name = "property_value_map")]
        public IntrusionZoneProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_IntrusionZone")]
    public class LnlIntrusionZoneInstancesResponse : BaseInstancesResponse<IntrusionZoneInstance>
    {
    }

    [DataContract]
    public class IntrusionZoneProperties : ItemProperties
    {
        /// <summary>
        /// These members bind to keys with the same spelling as the property, for example ID,
        /// PanelID and DeviceID.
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
