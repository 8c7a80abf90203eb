/*
 * Carries one triggered alarm: its alarm scenario ID, event ID and time. FromGObject reads them
 * from the first three children, in that order, through AsInt8.
 */
namespace SolneDor.DataAccess
{
    using SolneDor.Base;

    public class VmsTriggeredAlarm
    {
        public long AlarmScenarioID;
        public long EventID;
        public long Time;

        public static VmsTriggeredAlarm FromGObject(GObject generalObject)
        {
            return new VmsTriggeredAlarm
            {
                AlarmScenarioID = generalObject.GetChildAt(0).AsInt8,
                EventID = generalObject.GetChildAt(1).AsInt8,
                Time = generalObject.GetChildAt(2).AsInt8
            };
        }
    }
}
