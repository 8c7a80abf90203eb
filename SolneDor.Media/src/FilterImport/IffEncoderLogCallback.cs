/*
 * COM callback through which encoder log lines reach managed code. The level and the text both
 * arrive as wide strings marshalled from LPWStr, and the int result goes back unchanged as an
 * HRESULT.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using DirectShowLib;
using SolneDor.Base;

namespace SolneDor.Media.FilterImport
{
    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7EC6f-D617-437A-9F6E-89671DDA387B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowEncoderLogCallback
    {
        [PreserveSig]
        int OnEncoderLog([In, MarshalAs(UnmanagedType.LPWStr)] string loglevel,[In, MarshalAs(UnmanagedType.LPWStr)] string logtext);
    }
}
