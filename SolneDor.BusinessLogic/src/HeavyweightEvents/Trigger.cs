using SolneDor.Base;
using System;
using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Ist ein System-Event, welches von VideoAnalytics an den ServerHost gesendet wird, um
    /// Alarmprofile zu triggern.
    /// </summary>
    public class Trigger : HeavyweightEvent
    {
        /// <summary>
        /// The public constructors always produce the type Trigger; subclasses use the protected
        /// ones to set their own type.
        /// </summary>
        public Trigger()
            : base(EventType.Trigger)
        {
        }

        /// <summary>
        /// Builds an identified Trigger event with the type fixed to Trigger.
        /// </summary>
        public Trigger(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.Trigger, sourceID, causeID, time)
        {
        }

        /// <summary>
        /// Lets subclasses such as TriggerForClient and TriggerLpr keep their own event type.
        /// </summary>
        protected Trigger(EventType eventType)
            : base(eventType)
        {
        }

        /// <summary>
        /// The full-identity version of the protected constructor, for subclasses that supply their
        /// own type.
        /// </summary>
        protected Trigger(long eventID, EventType eventType, long sourceID, long causeID, DateTime time)
            : base(eventID, eventType, sourceID, causeID, time)
        {
        }

        #region Public Properties

        /// <summary>
        /// the nice trigger text that is commonly shown in the UI to describe the reason for the triggered alarm. 
        /// </summary>
        [XmlElement(ElementName = "AC")]
        public string TriggerText { get; set; }


        #endregion

        #region Public Methods

        /// <summary>
        /// A null or empty TriggerText is shown as "[Empty]", so the output never ends in a bare
        /// "=".
        /// </summary>
        protected override string GetAppendTextForToString()
        {
            return "TriggerText=" + (string.IsNullOrEmpty(TriggerText) ? "[Empty]" : TriggerText);
        }

        #endregion
    }
}
