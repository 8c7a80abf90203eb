/*
 * Holds an on/off switch and a size ratio, which starts at 2.
 */
namespace SolneDor.Base
{
    /// <summary>Defines VcaMaximumSizeChangeFilter.</summary>
    public class VcaMaximumSizeChangeFilter
    {
        public bool UseFilter;

        public float MaxSizeRatio = 2;
    }
}
