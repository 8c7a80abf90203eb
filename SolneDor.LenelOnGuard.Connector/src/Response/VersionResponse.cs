/*
 * Maps a version response: product name, product version and version, each from its snake_case
 * key.
 */
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.Response
{
    [DataContract]
    public class VersionResponse
    {
        [DataMember(Name = "product_name")]
        public string ProductName { get; set; }

        [DataMember(Name = "product_version")]
        public string ProductVersion { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }
    }

}
