/*
 * Values that select among search application kinds, stored as int.
 */
namespace SolneDor.Media
{
    public enum ISearchApplications : int
    {
        AnyMotion = 0,
        SingleEvent = 1,
        Meta = 2,
    }
}
