using System;
using System.Runtime.InteropServices;

namespace SolneDor.Media
{
    /// <summary>The Win32 calls of the renderers.</summary>
    internal static class NativeMethods
    {
        /// <summary>Marks the window's client area (all of it for a null rectangle) for repainting.</summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, [MarshalAs(UnmanagedType.Bool)] bool bErase);
    }
}
