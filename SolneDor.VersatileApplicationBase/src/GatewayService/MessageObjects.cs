using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Class to build the XML reference image jpg.
    /// </summary>
    [XmlRoot( ElementName = "cameraReferenceImage" )]
    [DataContract]
    public class CameraReferenceImage
    {
        [XmlElement( ElementName = "jpegImage" )]
        [DataMember]
        public byte[] JpegImage;
    }

    /// <summary>
    /// Single Object for Web API Information to fill WebAPI List
    /// </summary>
    [DataContract]
    public class WebApiInformation
    {
        [DataMember]
        public long WebApiId { get; set; }

        [DataMember]
        public string WebApiName { get; set; }

        [DataMember]
        public string ExternalAccessUrl { get; set; }
    }

    [DataContract]
    public class WebApiInformationList : ErrorObject
    {
        /// <summary>
        /// The list has no setter and always starts empty, so callers fill it with Add.
        /// </summary>
        [DataMember]
        [XmlElement( ElementName = "webApiInfomationList" )]
        public List<WebApiInformation> WebApiList { get; } = new List<WebApiInformation>();
    }
}
