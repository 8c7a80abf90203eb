using System;
using SolneDor.Base;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Event with detailed info about user's comment on video footage.
    /// </summary>
    public sealed class UserComment : ClientEvent
    {
        /// <summary>
        /// The numeric values are what gets persisted through ActionTypeAsInt, so existing members
        /// must keep their numbers.
        /// </summary>
        public enum ActionTypeEnum
        {
            /// <summary>
            /// Unknown
            /// </summary>
            UNKNOWN = 0,

            /// <summary>
            /// Manual recording start 
            /// </summary>
            MANUAL_RECORDING_START = 1,

            /// <summary>
            /// Manual recording stop
            /// </summary>
            MANUAL_RECORDING_STOP = 2,

            /// <summary>
            /// File Reader trigger time
            /// </summary>
            FILE_READER_TRIGGER_TIME = 3,

            // Names that callers use beside the ones above: the comment that a camera tile sends after it starts or
            // stops a manual alarm recording is the manual recording start or stop that ManualAlarmRecording reads.
            AlarmRecordingStarted = MANUAL_RECORDING_START,
            AlarmRecordingStopped = MANUAL_RECORDING_STOP,
        }

        /// <summary>
        /// Single backing store shared by ActionTypeAsInt and ActionType; an integer with no enum
        /// member still round-trips unchanged.
        /// </summary>
        private int _actionTypeProperty;
        public UserComment()
            : base(EventType.VideoSourceUserComment)
        {
        }


        public UserComment(long eventID, long sourceID, long causeID, DateTime time)
            : base(eventID, EventType.VideoSourceUserComment, sourceID, causeID, time)
        {
        }

        protected override string GetAppendTextForToString()
        {
            return "Comment = " + Comment;
        }

        /// <summary>
        /// Only this integer form is written to XML, under the element name "ActionAsInt"; renaming
        /// the element breaks reading stored events.
        /// </summary>
        [XmlElement("ActionAsInt")]
        public int ActionTypeAsInt
        {
            get => _actionTypeProperty;
            set => _actionTypeProperty = value;
        }

        /// <summary>
        /// Excluded from XML so the action is not serialized twice; the cast does not check that
        /// the value is a defined member.
        /// </summary>
        [XmlIgnore]
        public ActionTypeEnum ActionType
        {
            get => (ActionTypeEnum)_actionTypeProperty;
            set => _actionTypeProperty = (int)value;
        }

        [XmlElement("ReadOnly")]
        public bool IsReadOnly { get; set; }

        public string Name { get; set; }
        public string Comment { get; set; }
    }
}
