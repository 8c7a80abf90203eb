/*
 * Reads a hardware status reply, where the wire member out_parameter_value_map is filled into
 * Properties and its Status holds the integer status.
 */
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.Actions
{
    [DataContract]
    public class GenericGetHardwareStatusResponse
    {
        [DataMember(Name = "out_parameter_value_map")]
        public GenericGetHardwareStatusProperties Properties { get; set; }
    }

    public class GenericGetHardwareStatusProperties
    {
        public int Status { get; set; }
    }
}
