/*
 * Carries a camera reference image with its timestamp and an error code and description,
 * serializable through both data contracts and XML. A new instance reports Error.Unknown until an
 * error is set.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    [DataContract, XmlRoot(ElementName = "referenceImageData")]
    public class ReferenceImageData
	{
        [DataMember, XmlElement(ElementName = "timestamp")] 
        public long Timestamp = 0;
		private int _error = (int)Error.Unknown.Code;
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode 
        {
            get { return _error; }
            // Assigning the code, for example during deserialization, also runs
            // ErrorUtils.SetError, which rewrites both _error and ErrorDescription from that code.
            set
            {
                _error = value;
                SetError((ErrorCode) value);
            }
        }
		
        [DataMember, XmlElement(ElementName = "image")] 
        public CameraReferenceImage Image;
        [DataMember, XmlElement(ElementName = "errorDescription")] 
        public string ErrorDescription = (Error.Unknown).ToString();

		public void SetTimestamp(long timeStamp)
		{
			this.Timestamp = timeStamp;
		}


        private void SetError(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }

		/// <summary>
		/// Encodes the image as JPEG into Image.JpegImage. Image is not created here and must
		/// already be assigned.
		/// </summary>
		public void ImageToByteArray(System.Drawing.Image image)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
				Image.JpegImage = stream.ToArray();
			}
		}
	}
}
