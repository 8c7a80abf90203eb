using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// The error state that the gateway's operations return: the code and its description.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ErrorObject
    {
        private int _error = (int)Error.Unknown.Code;

        /// <summary>
        /// Value of the current error code; setting it also sets its description.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode
        {
            get { return _error; }
            set
            {
                _error = value;
                SetError((ErrorCode)value);
            }
        }

        /// <summary>
        /// Description of the current error code.
        /// </summary>
        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public string ErrorDescription = Error.Unknown.ToString();

        public ErrorObject()
        {
        }

        public ErrorObject(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            SetError(error, culture);
        }

        /// <summary>
        /// Changes the error code and sets its description in the culture's language (English when null).
        /// </summary>
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }
    }
}
