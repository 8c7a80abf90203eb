/*
 * Groups map object view models into clusters from a maximum distance and minimum point count.
 */
namespace SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy
{
    public interface IClusterAlgorithm
    {
        ClusterResult ComputeClusters(IMapObjectViewModel[] mapObjectViewModels, double maximumDistance, int minimumPoints);
    }
}
