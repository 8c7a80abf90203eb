using SolneDor.Base;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// A camera of the user (one of Request_Detailed_Camera_List, or the answer of Request_Camera_Info): its entity ID
    /// and name, and what the gateway can do with it.
    /// </summary>
    [DataContract]
    public class CameraEntityInfo : ErrorObject
    {
        [DataMember]
        public long EntityID;

        [DataMember]
        public string EntityName;

        [DataMember]
        [XmlElement(ElementName = "canPTZ")]
        public bool CanPTZ;
    }
}
