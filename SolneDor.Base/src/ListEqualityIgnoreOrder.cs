/*
 * Compares two sequences as sets, so order and duplicates are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Base
{
  public class ListEqualityIgnoreOrder
  {
    public bool Equals<T>(IEnumerable<T> x, IEnumerable<T> y)
    {
      // This reference check comes first, so two nulls compare equal while one null against a
      // non-null is false.
      if (x == y)
        return true;

      if (x == null)
        return false;

      if (y == null)
        return false;

      var setX = x.ToHashSet();
      var setY = y.ToHashSet();

      // For [1,1,2] and [2,1], both sets are {1,2}: the counts match and every member is found, so
      // the result is true.
      return setX.Count == setY.Count && setX.All(setY.Contains);
    }
  }
}
