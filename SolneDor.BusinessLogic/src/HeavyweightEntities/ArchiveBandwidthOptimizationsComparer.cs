/*
 * Compares bandwidth optimization settings by name, frame rate, quality and resolution ID. The
 * name comparison is culture-aware and case-sensitive.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class ArchiveBandwidthOptimizationsComparer : IEqualityComparer<VideoClassificationBandwidthOptimization>
  {
    public bool Equals(VideoClassificationBandwidthOptimization x, VideoClassificationBandwidthOptimization y)
    {
      if (x == null && y == null)
      {
        return true;
      }

      if (x == null || y == null)
      {
        return false;
      }

      var result = string.Equals(x.Name, y.Name, StringComparison.CurrentCulture)
             && x.FrameRate == y.FrameRate
             && x.Quality == y.Quality
             && x.ResolutionID == y.ResolutionID;
      return result;
    }

    public int GetHashCode(VideoClassificationBandwidthOptimization obj)
    {
      // Leaving Name out of the hash stays consistent, because equal objects share the three
      // hashed values. Entries that differ only by name will collide.
      return obj.FrameRate.GetHashCode() ^ obj.Quality.GetHashCode() ^ obj.ResolutionID.GetHashCode();
    }
  }
}
