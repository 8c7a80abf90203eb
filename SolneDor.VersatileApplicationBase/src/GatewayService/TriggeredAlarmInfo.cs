/*
 * Describes triggered alarms for service replies. Each entry holds one alarm's scenario name,
 * description, priority, time, alarm and event IDs and the cameras involved. A reply wrapper holds
 * a list of these entries plus an error code and description, and its XmlElement names apply when
 * it is XML-serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using SolneDor.Base;
using System.Globalization;
using System.Xml.Serialization;
using SolneDor.Media;

namespace SolneDor.GatewayService
{
    [DataContract]
    public class TriggeredAlarmInfo
    {
        [DataMember]
        public string AlarmScenarioName { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public Int64 Time { get; set; }
        /// <summary>
        /// Starts as an empty list, but the full constructor replaces it with whatever list is
        /// passed.
        /// </summary>
        [DataMember]
        public List<InvolvedCameraInfo> InvolvedCameras { get; set; } = new List<InvolvedCameraInfo>();
        [DataMember]
        public Int64 AlarmID { get; set; }
        [DataMember]
        public Int64 EventID { get; set; }

        public TriggeredAlarmInfo()
        {

        }

        public TriggeredAlarmInfo(string name, string description, int priority, Int64 time,
            List<InvolvedCameraInfo> cameras, Int64 alarmID, Int64 eventID)
        {
            // Null, empty or whitespace-only descriptions become string.Empty, so Description is
            // not null after this constructor; the name gets no such treatment.
            if (string.IsNullOrWhiteSpace(description))
            {
                Description = string.Empty;
            }
            else
            {
                Description = description;
            }
            
            AlarmScenarioName = name;
            Priority = priority;
            Time = time;
            // The caller's list is stored by reference, not copied, so later changes to it show up
            // here.
            InvolvedCameras = cameras;
            AlarmID = alarmID;
            EventID = eventID;
        }
    }
    
    [DataContract]
    public class TriggeredAlarms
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
                // Setting the code runs SetError, which rewrites the code and ErrorDescription
                // together through out parameters.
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
        [XmlElement(ElementName = "errorDescription")]
        public string ErrorDescription = Error.Unknown.ToString();
        [DataMember]
        [XmlElement(ElementName = "triggeredAlarmInfos")]
        public List<TriggeredAlarmInfo> TriggeredAlarmInfos = new List<TriggeredAlarmInfo>();
    }
}
