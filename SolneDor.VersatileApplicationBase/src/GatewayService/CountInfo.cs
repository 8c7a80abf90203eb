/*
 * Data-contract result returning a single count with an error code and description that start as
 * Unknown; assigning ErrorCode goes through SetError, so the description is regenerated alongside
 * the code.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class CountInfo
    {
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode
        {
            get { return _error; }
            set { _error = value; SetError((ErrorCode)value); }
        }

        private int _error = (int)Error.Unknown.Code;

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        public long Count;


        // helper methods
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            // The null culture is handed on to ErrorUtils when the description text is produced.
            SetError(error, null);
        }
    }
}
