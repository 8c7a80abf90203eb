/*
 * Treats two grid layers as the same layout when they have equal element counts and each element
 * of the first has a match in the second under GridElementPositionInGridComparer.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
  internal class GridLayerEntityLayoutComparer : IEqualityComparer<GridLayerEntity>
  {
    public bool Equals(GridLayerEntity x, GridLayerEntity y)
    {
      if (x == null && y == null)
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      if (x.MultiMediaGridElements.Count != y.MultiMediaGridElements.Count)
      {
        return false;
      }

      return x.MultiMediaGridElements.All(e => y.MultiMediaGridElements.Contains(e, new GridElementPositionInGridComparer()));
    }

    /// <summary>
    /// Layouts that compare equal always have equal counts, so hashing by count keeps them in the
    /// same bucket.
    /// </summary>
    public int GetHashCode(GridLayerEntity obj)
    {
      return obj.MultiMediaGridElements.Count;
    }
  }
}
