/*
 * Two table orientations, portrait or landscape, with fixed numeric values.
 */
namespace SolneDor.Controls
{
    public enum TableOrientation
    {
        Portrait = 0,
        Landscape = 1
    }
}
