using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.Helper
{
    [DataContract]
    public class TriggeredAlarmsWithState
    {
        /// <summary>
        /// Both the code and the description start as Unknown until an error is set.
        /// </summary>
        private int _error = (int) Base.Error.Unknown.Code;

        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode
        {
            get { return _error; }
            set
            {
                _error = value;
                // Setting the code also refreshes the description, so the two never drift apart
                // after assignment.
                SetError((ErrorCode) value);
            }
        }

        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public string ErrorDescription = Base.Error.Unknown.ToString();

        /// <summary>
        /// Sets the ErrorCode and -Description to the given error code and error description for given error code,
        /// if the culture is null the culture of the current thread is taken.
        /// </summary>
        /// <param name="error">Error code to set.</param>
        /// <param name="culture">Culture of error description.</param>
        public void SetError(ErrorCode error, System.Globalization.CultureInfo culture)
        {
            // The description is produced in the given culture, or the current thread's culture
            // when that is null.
            ErrorUtils.SetError(out _error, out ErrorDescription, error, culture);
        }

        /// <summary>
        /// Sets the ErrorCode and -Description to the given error code and error description for given error code,
        /// with the culture of the current thread.
        /// </summary>
        /// <param name="error">Error code to set.</param>
        public void SetError(ErrorCode error)
        {
            SetError(error, null);
        }

        [DataMember]
        [XmlElement(ElementName = "triggeredAlarmInfos")]
        public List<TriggeredAlarmInfoWithState> TriggeredAlarmInfos = new List<TriggeredAlarmInfoWithState>();
    }
}
