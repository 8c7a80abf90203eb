using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Mode for day/night-iris und focus device
    /// </summary>
    [DataContract]
    public enum DNIFMode
    {
        /// <summary>
        /// Change day night
        /// </summary>
        [EnumMember]DAYNIGHT = 0,
        /// <summary>
        /// Change iris
        /// </summary>
        [EnumMember]IRIS = 1,
        /// <summary>
        /// Change focus
        /// </summary>
        [EnumMember]FOCUS = 2
    }
}
