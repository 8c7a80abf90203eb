// Stand-in for RestSharp's XML SerializeAs attribute, which left the served RestSharp (107 and later) for the
// RestSharp.Serializers.Xml package, not served. 059's LPR classes name their XML elements with it; it keeps the name.
using System;

namespace RestSharp.Serializers
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public sealed class SerializeAsAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
