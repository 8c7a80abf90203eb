/*
 * Describes on-board relay items, wrapping each property_value_map in OnBoardRelayProperties and
 * listing them in a paged response tagged Lnl_OnBoardRelay.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;


namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class OnBoardRelayInstance
    {
        [DataMember(Name = "property_value_map")]
        public OnBoardRelayProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_OnBoardRelay")]
    public class LnlOnBoardRelayInstancesResponse : BaseInstancesResponse<OnBoardRelayInstance>
    {
    }

    [DataContract]
    public class OnBoardRelayProperties : ItemProperties
    {
        /// <summary>
        /// Each key here is the property name itself, because no DataMember Name is given.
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
