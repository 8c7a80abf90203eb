using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Coordinatesystemtype
    /// </summary>
    [DataContract]
    public enum CoordinateSystemType
    {
        /// <summary>
        /// UniversalTransverseMercator, opensource, crossplattform for drawing
        /// </summary>
        [EnumMember]UNIVERSAL_TRANSVERSE_MERCATOR = 1,
        /// <summary>
        /// WebMercator EPSG3857, used for Webmaps (Google, Mapbox, ...) EPSG 3857
        /// </summary>
        [EnumMember]WEB_MERCATOR_EPSG_3857 = 2 //https://github.com/Esri/projection-engine-db-doc/blob/master/csv/esri_pe_string.csv
    }
}
