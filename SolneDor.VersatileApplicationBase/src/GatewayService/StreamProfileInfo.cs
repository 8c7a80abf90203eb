using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.GatewayService.Helper;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The video profiles of a camera that a client can ask a stream in.
    /// </summary>
    [DataContract]
    public class StreamProfileInfo : ErrorObject
    {
        [DataMember]
        public List<VideoProfileInfo> AvailableVideoProfiles;

        public StreamProfileInfo(ErrorCode error, CultureInfo culture) : base(error, culture)
        {
        }
    }
}
