/*
 * Holds the data-contract fields that describe one alarm input.
 */
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class AlarmInputProperties : ItemProperties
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
        public string HostName;

        /// <summary>
        /// InputID on the wire is read into IoID, the same member name the alarm output properties
        /// use.
        /// </summary>
        [DataMember(Name = "InputID")]
        public int IoID { get; set; }

        [DataMember]
        public string Name;
    }
}
