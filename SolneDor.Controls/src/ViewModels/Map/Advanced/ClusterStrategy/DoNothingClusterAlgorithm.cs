/*
 * A cluster algorithm that ignores the distance and minimum count and marks every object as noise
 * without a cluster id. ClusterResult therefore returns no clusters and all objects, visible or
 * not, as noise.
 */
using System.Linq;

namespace SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy
{
    public class DoNothingClusterAlgorithm : IClusterAlgorithm
    {
        public ClusterResult ComputeClusters(IMapObjectViewModel[] mapObjectViewModels, double maximumDistance, int minimumPoints)
        {
            var res = mapObjectViewModels.Select(x => new DbScanPoint(x)).ToArray();
            foreach (var dbScanPoint in res)
            {
                dbScanPoint.PointType = ViewModels.Map.Advanced.ClusterStrategy.PointType.NOISE;
            }
            
            return new ClusterResult(res);
        }
    }
}
