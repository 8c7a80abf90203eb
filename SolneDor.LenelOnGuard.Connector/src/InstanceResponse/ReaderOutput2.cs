/*
 * Describes second reader output items: the wrapper reads property_value_map into
 * ReaderOutput2Properties, and the response lists the items under Lnl_ReaderOutput2.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class ReaderOutput2Instance
    {
        [DataMember(Name = "property_value_map")]
        public ReaderOutput2Properties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_ReaderOutput2")]
    public class LnlReaderOutput2InstancesResponse : BaseInstancesResponse<ReaderOutput2Instance>
    {
    }

    [DataContract]
    public class ReaderOutput2Properties: ItemProperties
    {
        [DataMember]
        public int PanelID { get; set; }

        /// <summary>
        /// DeviceID is filled from the ReaderID key, and this class has no ID member.
        /// </summary>
        [DataMember(Name = "ReaderID")]
        public int DeviceID { get; set; }

        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
