using SolneDor.Base;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Created when the client starts or stops alarm recordings.
    /// Updates the camera list at the server.
    /// </summary>
    public sealed class ClientAlarmRecording : ClientEvent
    {
        /// <summary>
        /// True if alarm recording started, False otherwise.
        /// </summary>

        [XmlElement ("S")]
        public bool StartedRecording { get; set; } = true;

        #region Constructors

        /// <summary>
        /// StartedRecording defaults to true, so a freshly created event means a start unless it is
        /// set to false.
        /// </summary>
        public ClientAlarmRecording()
            : base(EventType.ClientAlarmRecording)
        {
        }

        /// <summary>
        /// Builds an identified event; StartedRecording still starts as true until it is set.
        /// </summary>
        public ClientAlarmRecording(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientAlarmRecording, sourceID, causeID, time)
        {
        }


        #endregion

    }
}
