/*
 * Models event subtype definitions as a paged Lnl_EventSubtypeDefinition response whose items each
 * wrap a property map of numeric ids, a category, a description and a SupportParameters value.
 */
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.InstanceResponse;

namespace SolneDor.LenelOnGuard.Connector.Response
{
    [DataContract]
    public class EventSubtypeDefinition
    {
        [DataMember(Name = "property_value_map")]
        public EventSubtypeDefinitionProperties Properties { get; set; }
    }

    [DataContract]
    [LnlName("Lnl_EventSubtypeDefinition")]
    public class LnlEventSubtypeDefinitionInstancesResponse : BaseInstancesResponse<EventSubtypeDefinition>
    {
    }

    [DataContract]
    public class EventSubtypeDefinitionProperties
    {
        /// <summary>
        /// No Name is given on these members, so each key must match the property name exactly, and
        /// renaming one changes which key is read.
        /// </summary>
        [DataMember]
        public int Category { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public int SubtypeID { get; set; }
        [DataMember]
        public int SupportParameters { get; set; }
        [DataMember]
        public int TypeID { get; set; }
    }
}
