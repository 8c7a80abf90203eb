/*
 * COM callback interfaces, called through IUnknown, through which filter code hands raw image
 * buffers to managed code. OnNewSample passes a pointer with its size and dimensions, and
 * OnNewSample2 passes a frame pointer and size. PreserveSig makes each method return its HRESULT
 * as an int instead of throwing.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using DirectShowLib;

namespace SolneDor.Media.FilterImport
{
    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7ECE0-A73F-4BD6-AAE6-74B1EC91CABA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffEncoderSampleCallback
    {
        [PreserveSig]
        int OnNewSample(int mediaType,int width, int height, IntPtr pImage, int sizeInBytes);
    }

    [SuppressUnmanagedCodeSecurity]
    [Guid("5EE7ECE0-A73F-4BD6-AAE6-74B1EC91CAB9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IffDirectShowSampleCallback
    {
        [PreserveSig]
        int OnNewSample(int mediaType, int width, int height, IntPtr pImage, int sizeInBytes);

        [PreserveSig]
        int OnNewSample2(IntPtr videoFrame, int sizeInBytes);
    }
}
