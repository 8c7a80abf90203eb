/*
 * Selects the renderer: a DirectShow window or the WPF MediaElement2D.
 */
namespace SolneDor.Media
{

    public enum RenderWindowType
    {
        Directshow = 0,
        MediaElement2D = 1
    }
}
