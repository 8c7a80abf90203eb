/*
 * Data-contract result carrying a list of alarm scenarios, each with an entity ID, a name and a
 * priority, next to an error code and description. The error starts as Unknown until a caller sets
 * it. Assigning ErrorCode goes through SetError, so ErrorUtils rewrites the code and the
 * description together.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SolneDor.Base;


namespace SolneDor.GatewayService
{
    [DataContract]
    public struct AlarmScenarioInfo
    {
        [DataMember]
        public long EntityID;

        [DataMember]
        public string EntityName;

        [DataMember]
        public int Priority;

        public AlarmScenarioInfo(string entityName, long entityID, int priority)
        {
            EntityID = entityID;
            EntityName = entityName;
            Priority = priority;
        }
    }

    [DataContract]
    public class AlarmScenarios
    {
        [DataMember]
        [XmlElement(ElementName = "errorCode")]
        public int ErrorCode { get { return _error; } set { _error = value; SetError((ErrorCode)value); } }

        private int _error = (int)Error.Unknown.Code;

        [DataMember]
        [XmlElement(ElementName = "errorDescription")]
        public string ErrorDescription = Error.Unknown.ToString();

        [DataMember]
        [XmlElement(ElementName = "alarmScenarioInfos")]
        public List<AlarmScenarioInfo> AlarmScenarioInfos = new List<AlarmScenarioInfo>();

        // helper methods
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
