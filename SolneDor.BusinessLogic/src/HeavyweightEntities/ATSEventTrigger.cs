/*
 * Trigger entity for ATS events, with one flag per event kind and ZoneID and AreaID strings that
 * start empty.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class ATSEventTrigger : TriggerEntity
    {
        public bool EventsAlarm;
        public bool EventsTampered;
        public bool EventsArmed;
        public bool EventsDisarmed;
        public bool EventsMask;
        public bool EventsExcluded;
        public bool EventsArmForced;

        /// <summary>
        /// The parameterless constructor chains to the named one with ID -1 and a default name.
        /// </summary>
        public ATSEventTrigger()
            : this(-1, "ATS Event Trigger")
        {
        }

        public string ZoneID = string.Empty;

        public string AreaID = string.Empty;

        public ATSEventTrigger(long id, string name)
            : base(id, name, EntityType.ATSEventTrigger, 10049)
        {
        }
    }
}
