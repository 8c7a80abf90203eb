/*
 * Three execution modes, numbered 0 to 2 in declaration order.
 */
namespace SolneDor.Base.VCA
{
    public enum ExecuteModeEnum
    {
        MODE_ALL_MINUTE = 0,
        MODE_ON_TIME_DAY = 1,
        MODE_DAYS_PER_WEEK = 2,
    }
}
