/*
 * Declares Win32 and COM interop types: the MSG message record with its POINT, REGCLS flags for
 * registering class objects, and the IClassFactory COM interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[StructLayout( LayoutKind.Sequential)]
internal struct MSG
{
	public IntPtr hWnd;
	public UInt32 message;
	public IntPtr wParam;
	public IntPtr lParam;
	public UInt32 time;
	public POINT pt;
}
[Flags]
internal enum REGCLS : uint
{
	SINGLEUSE = 0,
	MULTIPLEUSE = 1,
	MULTI_SEPARATE = 2,
	SUSPENDED = 4,
	SURROGATE = 8
}
[ComVisible( false), ComImport, Guid( "00000001-0000-0000-C000-000000000046"), InterfaceType( ComInterfaceType.InterfaceIsIUnknown)]
internal interface IClassFactory
{
	/// <summary>
	/// PreserveSig makes the HRESULT come back as the Int32 result instead of the runtime throwing
	/// on failure codes.
	/// </summary>
	[PreserveSig]
	Int32 CreateInstance( IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);
	[PreserveSig]
	Int32 LockServer( Boolean fLock);
}
[StructLayout( LayoutKind.Sequential)]
internal struct POINT
{
	public int X;
	public int Y;
}
