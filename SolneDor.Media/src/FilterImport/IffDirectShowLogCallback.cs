using System.Runtime.InteropServices;
using System.Security;

namespace SolneDor.Media.FilterImport
{
    /// <summary>
    /// COM callback for the decoder's log lines (registered with IffDirectShowCodecInterface.RegisterLogHandler); both
    /// strings arrive as UTF-16, and the int result is the HRESULT.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowLogCallback
    {
        [PreserveSig]
        int OnFilterLog([In, MarshalAs(UnmanagedType.LPWStr)] string loglevel, [In, MarshalAs(UnmanagedType.LPWStr)] string logtext);
    }
}
