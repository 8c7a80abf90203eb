/*
 * Models one alarm input item and the paged response that lists such items, tagged through LnlName
 * with the Lnl_AlarmInput type name.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.Response;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public class AlarmInputInstance
    {
        /// <summary>
        /// Filled from the item's property_value_map object.
        /// </summary>
        [DataMember(Name = "property_value_map")]
        public AlarmInputProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_AlarmInput")]
    public class LnlAlarmInputInstancesResponse : BaseInstancesResponse<AlarmInputInstance>
    {
    }
}
