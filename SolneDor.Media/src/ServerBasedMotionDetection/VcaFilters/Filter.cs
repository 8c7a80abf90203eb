/*
 * Image filter set up by size and channels, then applied to returned or given images.
 */
namespace SolneDor.Media.ServerBasedMotionDetection.VcaFilters
{
    public interface Filter
    {
        FilterImage Apply(FilterImage filterImage);
        void Apply(FilterImage source, FilterImage destination);
        void Init(int width, int height, int numberOfChannels);
    }
}
