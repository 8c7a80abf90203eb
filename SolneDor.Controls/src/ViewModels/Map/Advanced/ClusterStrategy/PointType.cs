/*
 * Classifies a clustered point as noise, core or border.
 */
namespace SolneDor.Controls.ViewModels.Map.Advanced.ClusterStrategy
{
    public enum PointType
    {
        NOISE,
        CORE,
        BORDER
    }
}
