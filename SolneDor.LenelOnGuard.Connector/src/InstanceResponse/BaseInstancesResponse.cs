/*
 * Generic base for paged list responses. It maps the count, paging, type name and version keys,
 * and deserializes item_list into a list of T, so each typed response only has to name its item
 * type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolneDor.LenelOnGuard.Connector.InstanceResponse
{
    [DataContract]
    public abstract class BaseInstancesResponse<T>
    {
        /// <summary>
        /// Each member binds to the snake_case key given in its Name, so renaming the C# property
        /// does not change which key is read.
        /// </summary>
        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "page_number")]
        public int PageNumber { get; set; }

        [DataMember(Name = "page_size")]
        public int PageSize { get; set; }

        [DataMember(Name = "total_items")]
        public int TotalItems { get; set; }

        [DataMember(Name = "total_pages")]
        public int TotalPages { get; set; }

        [DataMember(Name = "type_name")]
        public string TypeName { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        //
        // Summary:
        //     Instances collection
        [DataMember(Name = "item_list")]
        public List<T> Instances { get; set; }
    }
}
