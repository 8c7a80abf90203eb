/*
 * Service reply that carries a list of LPR lanes with an error code and description. Both default
 * to the unknown error until a SetError overload or the ErrorCode setter runs.
 */
using System.Globalization;
using System.Xml.Serialization;
using SolneDor.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class LPRLanes
    {
        private int _error = (int)Error.Unknown.Code;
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

        public void SetError(ErrorCode error, CultureInfo culture)
        {
            // The out parameters make this call overwrite the code and the description together,
            // so both reflect the same error afterwards.
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        public List<LPRLanesInfo> Lanes = new List<LPRLanesInfo>();
    }
}
