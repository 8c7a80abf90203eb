/*
 * Groups DBSCAN-labelled points by cluster id. Positive ids become clusters, and points with id 0
 * or no id form the noise array.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy
{
    public class ClusterResult
    {
        private const int NOISE_KEY = 0;

        public ClusterResult(DbScanPoint[] allPoints)
        {
            // GetValueOrDefault maps a null ClusterId to 0, so unassigned points fall into noise.
            // Negative ids end up in neither property.
            var points = allPoints.GroupBy(x => x.ClusterId).ToDictionary(x => x.Key.GetValueOrDefault(), x => x.ToArray());
            Clusters = new Dictionary<int, DbScanPoint[]>(points.Where(x => x.Key > 0).ToDictionary(x => x.Key, x => x.Value));
            Noise = points.ContainsKey(NOISE_KEY) ? points[NOISE_KEY] : new DbScanPoint[0];
        }

        public Dictionary<int, DbScanPoint[]> Clusters { get; }
        public DbScanPoint[] Noise { get; }
    }
}
