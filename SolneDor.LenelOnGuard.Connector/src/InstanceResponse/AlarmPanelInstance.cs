/*
 * Models alarm panels returned by an instance query: LnlAlarmPanelInstancesResponse is named
 * Lnl_AlarmPanel and lists AlarmPanelInstance items whose property_value_map becomes
 * AlarmPanelProperties.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class AlarmPanelInstance
    {
        [DataMember(Name = "property_value_map")]
        public AlarmPanelProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_AlarmPanel")]
    public class LnlAlarmPanelInstancesResponse : BaseInstancesResponse<AlarmPanelInstance>
    {
    }

    /// <summary>
    /// Unlike the alarm input and output properties, this class does not derive from
    /// ItemProperties.
    /// </summary>
    [DataContract]
    public class AlarmPanelProperties
    {
        [DataMember]
        public int ID;

        [DataMember]
        public int PanelID;

        [DataMember]
        public int ControlType;

        [DataMember]
        public string Name;
    }
}
