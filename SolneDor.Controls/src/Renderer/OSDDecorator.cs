using System;
using System.Windows.Controls;

namespace SolneDor.Controls.Renderer
{
    /// <summary>
    /// The on-screen display layer of a render view: the controls drawn over the camera picture
    /// (drawing overlays, search regions) are its child.
    /// </summary>
    public class OSDDecorator : Decorator, IDisposable
    {
        public void Dispose()
        {
            Child = null;
        }
    }
}
