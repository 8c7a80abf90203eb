/*
 * Error-carrying result pairing an identifier string with a JPEG image held as a string.
 */
using System.Runtime.Serialization;
using SolneDor.Base;
using SolneDor.DataAccess.Cameras;

namespace SolneDor.GatewayService
{   
    [DataContract]
    public class CameraJpegImage : ErrorObject
    {
        [DataMember]
        public string Id;

        [DataMember]
        public string JpegImage;

        public CameraJpegImage()
        {
        }
    }

    
}
