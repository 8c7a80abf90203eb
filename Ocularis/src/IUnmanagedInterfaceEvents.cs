/*
 * Callback surface for device status changes and for received events.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUnmanagedInterfaceEvents
    {
        void OnDeviceStatusChanged(string sDeviceID, int iNewState, int iType, ulong lTime);
        
        void OnEventReceived(string sCameraId, string sDescription, string sEventCode, string sServerID, ulong lTime);
        
    }
}
