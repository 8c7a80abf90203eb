/*
 * Names five alarm action kinds; New is the default value, zero.
 */
namespace SolneDor.Controls
{
    public enum AlarmActionType
    {
        New,
        Activated,
        Deferred,
        Rejected,
        Confirmed
    }
}
