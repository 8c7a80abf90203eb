/*
 * Declares a time value that can be compared and sorted, exposed both as a long and as a DateTime.
 */
namespace SolneDor.BusinessLogic.LPR
{
  using System;

  public interface ITimeInfo : IComparable<ITimeInfo>, IComparable
  {
    long TimeAsLong { get; }

    DateTime Time {get;}
  }
}
