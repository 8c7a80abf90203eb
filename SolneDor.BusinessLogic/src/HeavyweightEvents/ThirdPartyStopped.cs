/*
 * Event of type ThirdPartyStopped that carries an alarm scenario ID next to the base fields.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    using SolneDor.Base;

    public sealed class ThirdPartyStopped : HeavyweightEvent
    {
        /// <summary>
        /// Holds -1 until a caller assigns a scenario ID.
        /// </summary>
        public long AlarmScenarioID { get; set; } = -1;

        public ThirdPartyStopped()
            : base(EventType.ThirdPartyStopped)
        {
        }

        public ThirdPartyStopped(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ThirdPartyStopped, sourceID, causeID, time)
        {
        }
    }
}
