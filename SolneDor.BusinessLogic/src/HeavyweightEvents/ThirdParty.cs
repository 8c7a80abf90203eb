/*
 * Event of type ThirdParty that carries an alarm scenario ID next to the base fields.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    using SolneDor.Base;

    public sealed class ThirdParty : HeavyweightEvent
    {
        /// <summary>
        /// Holds -1 until a caller assigns a scenario ID.
        /// </summary>
        public long AlarmScenarioID { get; set; } = -1;
        public ThirdParty()
            : base(EventType.ThirdParty)
        {
        }

        public ThirdParty(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ThirdParty, sourceID, causeID, time)
        {
        }
    }
}
