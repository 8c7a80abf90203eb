/*
 * Describes elevator terminal items: each instance wrapper reads property_value_map into
 * ElevatorTerminalProperties, and the response class lists those wrappers under the
 * Lnl_ElevatorTerminal name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class ElevatorTerminalInstance
    {
        [DataMember(Name = "property_value_map")]
        public ElevatorTerminalProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_ElevatorTerminal")]
    public class LnlElevatorTerminalInstancesResponse : BaseInstancesResponse<ElevatorTerminalInstance>
    {
    }

    [DataContract]
    public class ElevatorTerminalProperties: ItemProperties
    {
        /// <summary>
        /// Members without a Name bind to keys spelled exactly like the property, for example
        /// PanelID or Hostname.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int PanelID { get; set; }

        [DataMember]
        public int IPAddress { get; set; }

        [DataMember]
        public string Hostname { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
