/*
 * Clusters map objects with DBSCAN over their relative map points. Only visible objects take part.
 * Invisible ones are all marked noise without a cluster id and are appended before ClusterResult
 * groups everything. Every DbScanPoint starts with a null type, meaning unvisited. An unvisited
 * point with fewer than minimumPoints neighbours within maximumDistance becomes noise. Otherwise
 * it seeds a new cluster, and ExpandCluster grows that cluster through neighbouring core points.
 */
using System;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy
{
    public class DbScanClusterAlgorithm : IClusterAlgorithm
    {
        #region IClusterAlgorithm

        public ClusterResult ComputeClusters(IMapObjectViewModel[] mapObjectViewModels, double maximumDistance, int minimumPoints)
        {
            var clusterResultWithoutInvisibleObjects = ComputeClustersForVisibleObjects(mapObjectViewModels, maximumDistance, minimumPoints);
            var clusterResultOnlyWithInvisibleObjects = ComputeClustersForInvisibleObjects(mapObjectViewModels);

            return new ClusterResult(clusterResultWithoutInvisibleObjects.Concat(clusterResultOnlyWithInvisibleObjects).ToArray());
        }

        #endregion

        private DbScanPoint[] ComputeClustersForVisibleObjects(IMapObjectViewModel[] mapObjectViewModels, double maximumDistance, int minimumPoints)
        {
            var allPoints = mapObjectViewModels.Where(mapObjectViewModel => mapObjectViewModel.MapObject.Visibility).Select(x => new DbScanPoint(x)).ToArray();
            // Labels start at 1 after the first increment, which leaves 0 free for the noise
            // bucket in ClusterResult.
            var currentClusterLabel = 0;

            foreach (var point in allPoints)
            {
                if (point.PointType != null)
                {
                    continue;
                }

                // The neighbour set includes the point itself, since its distance is 0. For
                // example, with minimumPoints 3 and epsilon 1.5, A(0,0) next to B(1,0) has
                // neighbours {A,B}, and 2 < 3 makes A noise.
                var neighborPoints = RegionQuery(allPoints, point.Feature, maximumDistance);
                if (neighborPoints.Length < minimumPoints)
                {
                    // It's a noise-point
                    point.PointType = SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy.PointType.NOISE;
                    // Noise here is provisional: ExpandCluster may later relabel the point as a
                    // border member of a cluster.
                    continue;
                }

                // We have found a cluster core: expand cluster
                currentClusterLabel++;
                point.ClusterId = currentClusterLabel;
                point.PointType = SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy.PointType.CORE;
                ExpandCluster(allPoints, neighborPoints, currentClusterLabel, maximumDistance, minimumPoints);
            }

            return allPoints;
        }

        private DbScanPoint[] ComputeClustersForInvisibleObjects(IMapObjectViewModel[] mapObjectViewModels)
        {
            var allPoints = mapObjectViewModels.Where(mapObjectViewModel => !mapObjectViewModel.MapObject.Visibility).Select(x => new DbScanPoint(x)).ToArray();
            allPoints.ForEach(lookupPoint =>
            {
                lookupPoint.PointType = SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy.PointType.NOISE;
            });
            return allPoints;
        }

        private void ExpandCluster(DbScanPoint[] allPoints, DbScanPoint[] neighborPoints, int clusterId, double epsilon, int minimumPoints)
        {
            // The loop reads Length on every pass because neighborPoints is replaced as the
            // cluster grows. Appended points are therefore visited by this same loop.
            for (var lookupPointIterator = 0; lookupPointIterator < neighborPoints.Length; lookupPointIterator++)
            {
                var lookupPoint = neighborPoints[lookupPointIterator];

                // A former noise point that can be reached from a core becomes a border point. Its
                // type is now set, so the next check skips it.
                if (lookupPoint.PointType == SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy.PointType.NOISE)
                {
                    lookupPoint.ClusterId = clusterId;
                    lookupPoint.PointType = SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy.PointType.BORDER;
                }

                // Points that already have a type are skipped: the seed, cores, borders, and
                // members of earlier clusters. This ensures each point is expanded at most once.
                if (lookupPoint.PointType != null)
                {
                    continue;
                }

                lookupPoint.ClusterId = clusterId;

                var lookupPointNeighbourPoints = RegionQuery(allPoints, lookupPoint.Feature, epsilon);
                // A reachable point with too few neighbours joins the cluster but does not extend
                // it.
                if (lookupPointNeighbourPoints.Length < minimumPoints)
                {
                    // We have found a border point: It does not satisfy epsilon / minimumPoints constraint
                    lookupPoint.PointType = ViewModels.Map.Advanced.ClusterStrategy.PointType.BORDER;
                }
                else
                {
                    // Current point is also a dense cluster member
                    lookupPoint.PointType = ViewModels.Map.Advanced.ClusterStrategy.PointType.CORE;
                    // Union keeps the existing order and drops duplicates. Since DbScanPoint does
                    // not override Equals, duplicates are judged by reference. New points are
                    // appended at the end.
                    neighborPoints = neighborPoints.Union(lookupPointNeighbourPoints).ToArray();
                }
            }
        }

        private readonly Func<IMapObjectViewModel, double, Func<DbScanPoint, bool>> _regionQueryPredicate;

        public DbScanClusterAlgorithm()
        {
            // Builds a filter for a center feature and epsilon. A point matches when its distance
            // from the center is at most epsilon, inclusive.
            _regionQueryPredicate = (mainFeature, epsilon) => relatedPoint =>
            {
                // The value is the distance after the square root, so epsilon is in the same units
                // as the relative points.
                var squaredEuclidean = EuclideanDistance(mainFeature, relatedPoint.Feature);
                return squaredEuclidean <= epsilon;
            };
        }

        private DbScanPoint[] RegionQuery(SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy.DbScanPoint[] allPoints, IMapObjectViewModel mainFeature, double epsilon)
        {
            // Each query scans every point, so a full run compares all pairs, O(n²) distance
            // checks.
            return allPoints
                .Where(_regionQueryPredicate(mainFeature, epsilon))
                .ToArray();
        }

        internal static double EuclideanDistance(IMapObjectViewModel mapObjectViewModel, IMapObjectViewModel mapObjectViewModel2)
        {
            // Plain two-dimensional distance between the relative points. For example, (0,0) and
            // (3,4) give 5.
            return Math.Sqrt((mapObjectViewModel.RelativeMapObjectPoint.X - mapObjectViewModel2.RelativeMapObjectPoint.X) * (mapObjectViewModel.RelativeMapObjectPoint.X - mapObjectViewModel2.RelativeMapObjectPoint.X) + (mapObjectViewModel.RelativeMapObjectPoint.Y - mapObjectViewModel2.RelativeMapObjectPoint.Y) * (mapObjectViewModel.RelativeMapObjectPoint.Y - mapObjectViewModel2.RelativeMapObjectPoint.Y));
        }
    }

    /// <summary>
    /// Pairs a view model with mutable DBSCAN labels. A null PointType means the point has not been
    /// visited yet.
    /// </summary>
    public class DbScanPoint
    {
        public IMapObjectViewModel Feature { get; private set; }
        public int? ClusterId { get; internal set; }
        public PointType? PointType { get; internal set; }

        public DbScanPoint(IMapObjectViewModel feature)
        {
            Feature = feature;
            ClusterId = null;
            PointType = null;
        }
    }
}
