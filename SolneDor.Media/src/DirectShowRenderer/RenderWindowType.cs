/*
 * Selects which kind of render window shows video: DirectShow or a 2D media element.
 */
namespace SolneDor.Media.DirectShowRenderer
{
    public enum RenderWindowType
    {
        Directshow, MediaElement2D
    }
}
