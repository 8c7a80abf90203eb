using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// The client's dialog windows whose size the user sets and the client keeps: resizable, with a grip.
    /// </summary>
    public class ResizableWindowBase : DefaultWindowBase
    {
        public ResizableWindowBase()
        {
            ResizeMode = ResizeMode.CanResizeWithGrip;
        }
    }
}
