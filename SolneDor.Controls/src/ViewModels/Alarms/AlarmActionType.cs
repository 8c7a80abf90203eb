/*
 * Lists five alarm action kinds, from new through confirmed.
 */
namespace SolneDor.Controls.ViewModels.Alarms
{
    public enum AlarmActionType
    {
        NEW,
        ACTIVATED,
        DEFERRED,
        REJECTED,
        CONFIRMED,
    }
}
