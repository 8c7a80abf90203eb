/*
 * Describes second reader input items: the wrapper reads property_value_map into
 * ReaderInput2Properties, and the response lists the items under Lnl_ReaderInput2.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class ReaderInput2Instance
    {
        [DataMember(Name = "property_value_map")]
        public ReaderInput2Properties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_ReaderInput2")]
    public class LnlReaderInput2InstancesResponse : BaseInstancesResponse<ReaderInput2Instance>
    {
    }

    [DataContract]
    public class ReaderInput2Properties: ItemProperties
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
