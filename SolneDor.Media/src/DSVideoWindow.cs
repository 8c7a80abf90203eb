using System;

namespace SolneDor.Media
{
    /// <summary>
    /// The window that a windowless DirectShow renderer draws into, with its size as last reported.
    /// </summary>
    public interface DSVideoWindow
    {
        bool Create();

        void Destroy();

        IntPtr GetHandle();

        int GetWidth();

        int GetHeight();
    }
}
