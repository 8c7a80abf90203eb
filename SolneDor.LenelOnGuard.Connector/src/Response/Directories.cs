/*
 * Models a paged directory list in which each Directory wraps its property_value_map, and the Id,
 * Name and directory_type keys fill DirectoryProperties.
 */
using System;
using System.Runtime.Serialization;
using SolneDor.LenelOnGuard.Connector.InstanceResponse;
using SolneDor.LenelOnGuard.Connector;

namespace SolneDor.LenelOnGuard.Connector.Response
{
 [DataContract]
    public class Directory
    {
        [DataMember(Name = "property_value_map")]
        public DirectoryProperties Properties { get; set; }
    }

    /// <summary>
    /// Unlike the instance responses, this class carries no LnlName, and DirectoryProperties does
    /// not derive from ItemProperties.
    /// </summary>
    [DataContract]
    public  class GetDirectoriesResponse : BaseInstancesResponse<Directory>
    {

    }

    [DataContract]
    public class DirectoryProperties
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember(Name = "directory_type")]
        public int Type { get; set; }
    }

}
