/*
 * Exposes to COM callers a yes-or-no camera connection status.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
    [ComVisible(true)]
    public interface IConnectionStatus
    {
        bool GetCameraConnectionStatus();
    }
}
