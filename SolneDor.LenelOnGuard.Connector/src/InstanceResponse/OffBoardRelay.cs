/*
 * Describes off-board relay items: each wrapper reads property_value_map into
 * OffBoardRelayProperties, and the response lists them under the Lnl_OffBoardRelay name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;


namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class OffBoardRelayInstance
    {
        [DataMember(Name = "property_value_map")]
        public OffBoardRelayProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_OffBoardRelay")]
    public class LnlOffBoardRelayInstancesResponse : BaseInstancesResponse<OffBoardRelayInstance>
    {
    }

    [DataContract]
    public class OffBoardRelayProperties : ItemProperties
    {
        /// <summary>
        /// Keys must be spelled exactly like these property names, because no DataMember Name is
        /// given.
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
