/*
 * Represents a retriggered alarm and carries the IDs of the alarm profiles involved. Both
 * constructors fix the type to AlarmRetriggered.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public sealed class AlarmRetriggered : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// The parameterless constructor lets XmlSerializer build the object before it fills in the
        /// properties.
        /// </summary>
        public AlarmRetriggered()
            : base(SolneDor.Base.EventType.AlarmRetriggered)
        {

        }

        /// <summary>
        /// This constructor sets the type to AlarmRetriggered.
        /// </summary>
        public AlarmRetriggered(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, SolneDor.Base.EventType.AlarmRetriggered, sourceID, causeID, time)
        {
        }

        #endregion

        /// <summary>
        /// XmlElement on a list writes each ID as its own P element with no wrapper. Starting with
        /// an empty list lets code add IDs without a null check.
        /// </summary>
        [XmlElement(ElementName = "P")]
        public System.Collections.Generic.List<long> InvolvedProfiles { get; set; }= new System.Collections.Generic.List<long> ();



    }
}
