/*
 * Service reply that carries a list of LPR groups together with an error code and its description.
 * Both start at the unknown error until a SetError overload or the ErrorCode setter runs.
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
    public class LPRGroups
    {
        private int _error = (int)Error.Unknown.Code;
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode
        {
            get { return _error; }
            // Assigning the code, including during deserialization, also calls SetError, which
            // rewrites both _error and ErrorDescription through its out parameters.
            set
            {
                _error = value;
                SetError((ErrorCode)value);
            }
        }

        public void SetError(ErrorCode error, CultureInfo culture)
        {
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }

        [DataMember]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        public List<LPRGroupInfo> Groups = new List<LPRGroupInfo>();
    }
}
