using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// A camera of a triggered alarm, with a thumbnail of its archive image at the alarm's time (Base64 JPEG).
    /// </summary>
    [DataContract]
    public class Camera
    {
        [DataMember]
        public long EntityID;

        [DataMember]
        public string Name;

        [DataMember]
        public string Thumbnail;
    }
}
