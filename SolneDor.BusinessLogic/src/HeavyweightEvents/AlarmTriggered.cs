using System.Collections.Generic;
using SolneDor.Base;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The event is created by the RIXServer when an alarm profile triggers.
    /// </summary>
    public sealed class AlarmTriggered : HeavyweightEvent
    {
        /// <summary>
        /// Camera IDs, serialized as repeated "C" elements; read them through CameraIDs.
        /// </summary>
        [XmlElement(ElementName = "C")]
        public System.Collections.Generic.List<long> C { get; set; } = new List<long>();

        /// <summary>
        /// Profile IDs in the serialized form; ProfileIDs reads and writes this same list.
        /// </summary>
        [XmlElement(ElementName = "P")]
        public System.Collections.Generic.List<long> InvolvedProfiles { get; set; } = new List<long>();

        /// <summary>
        /// Starts at 1 for newly created events; the value is kept in the XML element "V".
        /// </summary>
        public int V { get; set; } = 1; //Version for downward compatibility

        /// <summary>
        /// The empty default keeps L non-null for a new instance.
        /// </summary>
        [XmlElement(ElementName = "L")] // Language of the alarm
        public string L { get; set; } = "";

        #region Constructors

        public AlarmTriggered()
            : base(EventType.AlarmTriggered)
        {

        }

        public AlarmTriggered(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.AlarmTriggered, sourceID, causeID, time)
        {
        }
        #endregion

        #region public methods

        #region Properties

        /// <summary>
        /// Each read copies C into a new read-only wrapper, so callers cannot change C through it,
        /// and later changes to C do not show in copies already returned.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.ICollection<long> CameraIDs
        {
            get
            {
                var pCameraIDs = new List<long>();
                foreach (var c in C)
                {
                    pCameraIDs.Add(c);
                }

                IList<long> pReadOnlyCameraIDs = new ReadOnlyCollection<long>(pCameraIDs);

                return pReadOnlyCameraIDs;
            }
        }

        /// <summary>
        /// Exposes the same list as InvolvedProfiles rather than a copy; setting it replaces the
        /// list that gets serialized.
        /// </summary>
        [XmlIgnore]
        public List<long> ProfileIDs
        {
            get => InvolvedProfiles;
            set => InvolvedProfiles = value;
        }

        /// <summary>
        /// An alias for V; it is ignored by the serializer so the version is written only once.
        /// </summary>
        [XmlIgnore]
        public int Version
        {
            get => V;
            set => V = value;
        }        

        /// <summary>
        /// the trigger belonging to this alarm instance if exists, otherwise null
        /// </summary>
        [XmlIgnore]
        public Trigger Trigger
        {
            get; set;
        }


        /// <summary>
        /// the nice trigger text that is commonly shown in the UI to describe the reason for the triggered alarm. 
        /// </summary>
        [XmlElement(ElementName = "AC")]
        public string AlarmTriggerText
        {
            get; set;
        }

        #endregion

        #endregion
    }

}
