using System.Runtime.Serialization;
namespace SolneDor.GatewayService
{
    /// <summary>
    /// Descriptive Entitynumber.
    /// </summary>
    [DataContract]
    public enum EntityNumberType
    {
        /// <summary>
        /// Videosourcenumber.
        /// </summary>
        [EnumMember]VideoSourceNumber,

        /// <summary>
        /// Layernumber.
        /// </summary>
        [EnumMember]LayerNumber,

        /// <summary>
        /// Clientnumber.
        /// </summary>
        [EnumMember]ClientNumber,

        /// <summary>
        /// Tilenumber.
        /// </summary>
        [EnumMember]TileNumber,

        /// <summary>
        /// Mapnumber.
        /// </summary>
        [EnumMember]MapNumber,

        /// <summary>
        /// Webpagenumber.
        /// </summary>
        [EnumMember]WebpageNumber
    }
}
