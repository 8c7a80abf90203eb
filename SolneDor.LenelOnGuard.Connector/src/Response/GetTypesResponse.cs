/*
 * Maps a types list response: the types object becomes a string-to-string dictionary, read
 * alongside total_items and version.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.Response
{
    [DataContract]
    public class GetTypesResponse
    {
        [DataMember(Name = "types")]
        public Dictionary<string, string> Types;

        [DataMember(Name = "total_items")]
        public int TotalItems;

        [DataMember(Name = "version")]
        public string Version;
    }
}
