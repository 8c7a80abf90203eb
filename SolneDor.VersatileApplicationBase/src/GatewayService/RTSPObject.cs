using System.Globalization;
using System.Runtime.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The RTSP URL of a video session that the gateway's RTSP proxy serves.
    /// </summary>
    [DataContract]
    public class RTSPObject : ErrorObject
    {
        [DataMember]
        public string RtspURL;

        [DataMember]
        public string VideoSessionID;

        public RTSPObject()
        {
        }

        public RTSPObject(ErrorCode error, CultureInfo culture) : base(error, culture)
        {
        }
    }
}
