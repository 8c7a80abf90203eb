/*
 * Overrides SolneDorSetBackBuffer so that each call passes the resource type and pointer on to the
 * base SetBackBuffer, with true as a fixed third argument.
 */
using System;

using SolneDor.D3DImageExtension;

namespace SolneDor.D3DImageExtension
{
    public class D3DImageWrapper45 : D3DImageWrapper
    {
        public D3DImageWrapper45()
            : base()
        {
        }

        public override void SolneDorSetBackBuffer(System.Windows.Interop.D3DResourceType backBufferType, IntPtr backBuffer)
        {
            // Callers cannot change the third argument here, because this override always passes
            // true.
            base.SetBackBuffer(backBufferType, backBuffer, true);
        }
    }
}
