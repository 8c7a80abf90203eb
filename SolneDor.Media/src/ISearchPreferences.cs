/*
 * Holds image search settings with defaults; ObjectSize is fixed at 50, while the other settings
 * can be set.
 */
namespace SolneDor.Media
{
    public class ISearchPreferences
    {
        public ISearchMethod Method = ISearchMethod.PARTIAL_FRAME;

        public int ObjectSize => 50;

        public int DeadTime { get; set; } = 1;

        public int PixelThreshold { get; set; } = 50;

        public double SearchFPS { get; set; } = 1.0;

        public long MaxJumpValue { get; set; } = 5000000;
    }
}
