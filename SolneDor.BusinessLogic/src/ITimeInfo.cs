using System;
namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Describes an item that carries a point in time.
    /// </summary>
    public interface ITimeInfo : IComparable<ITimeInfo>, IComparable
    {
        /// <summary>
        /// The same point in time as Time, given as a long. Comparisons through IComparable should
        /// agree with both forms.
        /// </summary>
        long TimeAsLong { get; }
        DateTime Time { get; }
    }
}
