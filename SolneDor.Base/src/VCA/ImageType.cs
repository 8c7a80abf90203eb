/*
 * Two image kinds, with RGB as 0 and GRAYSCALE as 1.
 */
namespace SolneDor.Base.VCA
{
    public enum ImageType
    {
        RGB = 0,
        GRAYSCALE = 1,
    }
}
