/*
 * Wraps a MessageTypes.Event for COM clients. OcularisEvent<T> copies rule, sensor, description,
 * handled state, time and id from a source event and adds four service fields. OcEvt holds one
 * such event after Load and exposes it through read-only properties. Those properties turn the
 * bool flag into 0 or 1 and read type and device values from the matched rule and the sensor.
 */
using System;
using System.Runtime.InteropServices;

namespace OcularisEventServer
{
    public class OcularisEvent<T>: MessageTypes.Event where T : global::MessageTypes.Event
    {
        public bool IsServiceEvent;
        public string ServiceHost;
        public string ServiceName;
        public string ServiceStatus;

        /// <summary>
        /// MatchedRule and FromSensor are left untouched when the source holds null. The four
        /// service fields are not set here and keep their defaults (false and null) until a caller
        /// assigns them.
        /// </summary>
        public OcularisEvent(MessageTypes.Event ocEvent)
        {
            if (ocEvent.MatchedRule != null)
            {
                MatchedRule = ocEvent.MatchedRule;
            }

            if (ocEvent.FromSensor != null)
            {
                FromSensor = ocEvent.FromSensor;
            }

            Description = ocEvent.Description;
            HandledState = ocEvent.HandledState;
            Occurred = ocEvent.Occurred;
            Id = ocEvent.Id;
        }
    }

    [ComVisible(true)]
    [ProgId("OcularisEventServer.OcEvt")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B51660F3-A6A8-454C-B0BB-9716EE95EC45")]
    public class OcEvt : ocul2sym.IOcEvt 
    {
        OcularisEvent<MessageTypes.Event> mEvt;

        public OcEvt()
        {
        }

        /// <summary>
        /// Returns false for null. Every property below reads through mEvt, so Load must succeed
        /// before any of them is used.
        /// </summary>
        public bool Load(OcularisEvent<MessageTypes.Event> evt)
        {
            mEvt = evt;
            return (mEvt != null);
        }

        #region extended properties
        /// <summary>
        /// Exposed to COM as an int: 1 when the flag is set, 0 otherwise.
        /// </summary>
        public int IsServiceEvent
        {
            get 
            {
                if(mEvt.IsServiceEvent == false )
                    return 0;
                return 1;
            }
        }

        public string ServiceHost  
        {
            get 
            {
                return mEvt.ServiceHost;
            }
        }

        public string ServiceName
        { 
            get
            {
                return mEvt.ServiceName;
            }
        }
        
        public string ServiceStatus
        { 
            get
            {
                return mEvt.ServiceStatus;
            }
        }
        #endregion 

        /// <summary>
        /// EventType and DeviceId both come from the matched rule, not from the sensor; only
        /// DeviceName reads the sensor.
        /// </summary>
        public string EventType
        {
            get { return mEvt.MatchedRule.Name; }
        }

        public string DeviceId
        {
            get { return mEvt.MatchedRule.GuidText ; }
        }

        public string DeviceName
        {
            get { return mEvt.FromSensor.Name; }
        }

        public DateTime EvtTime
        {
            get { return mEvt.Occurred; }
        }

        /// <summary>
        /// Unwraps the nullable Id into a plain int for COM.
        /// </summary>
        public int EvtId
        {
            get { return mEvt.Id.Value; }
        }
    }
}
