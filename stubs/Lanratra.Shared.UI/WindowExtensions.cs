// Stand-in for the window extensions of Lanratra's shared UI library: BringToFront, which 061 calls on the export
// manager window that is already open.
using System.Windows;

namespace Lanratra.Shared.UI.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Restores a minimised window and activates it, so it comes in front of the others.
        /// </summary>
        public static void BringToFront(this Window window)
        {
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
        }
    }
}
