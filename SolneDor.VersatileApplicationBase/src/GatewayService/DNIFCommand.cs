using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Commands for day/night-iris and focus device
    /// </summary>
    [DataContract]
    public enum DNIFCommand
    {
        /// <summary>
        /// Command is plus
        /// </summary>
        [EnumMember]PLUS = 0,
        /// <summary>
        /// Command is minun
        /// </summary>
        [EnumMember]MINUS = 1,
        /// <summary>
        /// Command is auto
        /// </summary>
        [EnumMember]AUTO = 2
    }
}
