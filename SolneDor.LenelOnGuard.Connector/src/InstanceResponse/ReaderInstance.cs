/*
 * Models readers returned by an instance query: LnlReaderInstancesResponse is named Lnl_Reader and
 * holds ReaderInstance items read into ReaderProperties.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class ReaderInstance
    {
        [DataMember(Name = "property_value_map")]
        public ReaderProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_Reader")]
    public class LnlReaderInstancesResponse : BaseInstancesResponse<ReaderInstance>
    {
    }

    [DataContract]
    public class ReaderProperties : ItemProperties
    {
        /// <summary>
        /// The wire key ReaderID is read into ID.
        /// </summary>
        [DataMember(Name = "ReaderID")]
        public int ID { get; set; }

        [DataMember]
        public int PanelID { get; set; }

        /// <summary>
        /// A DataMember without a Name uses the member name as its key, so Hostname here differs in
        /// case from HostName in the alarm properties.
        /// </summary>
        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
