/*
 * Image filter contract: Init sets dimensions and channels, then Apply processes images.
 */
namespace SolneDor.Media
{
    public interface Filter
    {
        FilterImage Apply(FilterImage filterImage);
        void Apply(FilterImage source, FilterImage destination);
        void Init(int width, int height, int numberOfChannels);
    }
}
