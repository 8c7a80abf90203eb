/*
 * Models alarm outputs returned by an instance query. LnlAlarmOutputInstancesResponse builds on
 * BaseInstancesResponse over AlarmOutputInstance and carries the class name Lnl_AlarmOutput
 * through LnlName, while each instance's property_value_map is read into AlarmOutputProperties.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class AlarmOutputInstance
    {
        [DataMember(Name = "property_value_map")]
        public AlarmOutputProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_AlarmOutput")]
    public class LnlAlarmOutputInstancesResponse : BaseInstancesResponse<AlarmOutputInstance>
    {
    }

    [DataContract]
    public class AlarmOutputProperties : ItemProperties
    {
        [DataMember]
        public int ID;

        [DataMember]
        public int PanelID;

        /// <summary>
        /// The wire key AlarmPanelID is read into DeviceID.
        /// </summary>
        [DataMember(Name = "AlarmPanelID")]
        public int DeviceID;

        [DataMember]
        public int Duration;

        [DataMember]
        public string HostName;

        /// <summary>
        /// OutputID on the wire is read into IoID, matching the member name in the alarm input
        /// properties.
        /// </summary>
        [DataMember(Name = "OutputID")]
        public int IoID { get; set; }

        [DataMember]
        public string Name;
    }
}
