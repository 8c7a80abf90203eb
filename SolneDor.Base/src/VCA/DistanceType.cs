/*
 * Enumerates four selectable distance metrics, numbered 0 to 3.
 */
namespace SolneDor.Base.VCA
{
    public enum DistanceType
    {
        EUCLIDEAN = 0,
        EUCLIDEAN_APPROX = 1,
        MANHATTAN = 2,
        OLDSCHOOL = 3
    }
}
