using System;
using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// A JPEG image of a camera (live or archive): the camera with the image as its Base64 thumbnail, and the image's
    /// time stamp.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CameraImage : ErrorObject
    {
        [DataMember]
        public Camera Camera;

        [DataMember]
        public long Timestamp;
    }
}
