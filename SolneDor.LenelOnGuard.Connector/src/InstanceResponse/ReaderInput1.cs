/*
 * Describes first reader input items: the wrapper reads property_value_map into
 * ReaderInput1Properties, and the response lists the items under Lnl_ReaderInput1.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class ReaderInput1Instance
    {
        [DataMember(Name = "property_value_map")]
        public ReaderInput1Properties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_ReaderInput1")]
    public class LnlReaderInput1InstancesResponse : BaseInstancesResponse<ReaderInput1Instance>
    {
    }

    [DataContract]
    public class ReaderInput1Properties: ItemProperties
    {
        [DataMember]
        public int PanelID { get; set; }

        /// <summary>
        /// The ReaderID key fills DeviceID, and this class has no ID member.
        /// </summary>
        [DataMember(Name = "ReaderID")]
        public int DeviceID { get; set; }

        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
