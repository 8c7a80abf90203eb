/*
 * Declares the standard COM class-factory interface, so managed code can ask a native factory
 * object to create an instance by interface ID.
 */
using System;
using System.Runtime.InteropServices;

namespace SolneDor.Media.ComInterop
{
    [ComImport, Guid("00000001-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IClassFactory
    {
        void CreateInstance([MarshalAs(UnmanagedType.IUnknown)] object pUnkOuter, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObject);
        void LockServer(bool fLock);
    }
}
