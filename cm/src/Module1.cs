/*
 * Declares the native entry points the wrapper classes call. Most are bound with
 * MethodImplOptions.Unmanaged, take a gxHANDLE and return an int status. Five C runtime functions
 * come from msvcrt.dll with the cdecl convention. Text passed as char pointers is null-terminated
 * UTF-16, and text passed as sbyte pointers is 8-bit. Results come back through pointer-to-pointer
 * arguments. Each buffer must be released by its matching routine: cmAnpr frees buffers returned
 * by the module with FreeNative and buffers from malloc with free.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal class Module1
{
	/// <summary>
	/// PreserveSig keeps the int return as a plain value, so failures raise no exception and
	/// callers must check it. The void** lets the callee write the new buffer's address into the
	/// caller's variable.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int AllocateNative(void** buffer, int size);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int FreeNative(void* buffer);

	/// <summary>
	/// The handle is passed by address so the callee can fill it in. The module and group names are
	/// null-terminated UTF-16 strings.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int OpenModule(gallera._gxHANDLE* handle, char* moduleName, char* groupName);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int GetErrorCode();

	/// <summary>
	/// The cmNP** receives the address of a result record. cmAnpr keeps this pointer and releases
	/// it with FreeNative, never free.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int FindFirst(gallera._gxHANDLE handle, gallera._gxIMAGE* image, cm.cmNP** result);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int FindNext(gallera._gxHANDLE handle, cm.cmNP** result);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int ReadResult(gallera._gxHANDLE handle, cm.cmNP** result);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetItems(gallera._gxHANDLE handle, a.r** items, int* count);

	/// <summary>
	/// The callee both reads and writes size through the int pointer, unlike SetString, which takes
	/// the size by value. U1 marshals the bool as one byte rather than a four-byte Win32 BOOL.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int QueryString(gallera._gxHANDLE handle, char* name, int* size, char* value, [MarshalAs(UnmanagedType.U1)] bool option);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SetString(gallera._gxHANDLE handle, char* name, int size, char* value);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int AnalyzeImage(gallera._gxHANDLE handle, gallera._gxIMAGE* image, gallera.GX_VARIANT** result);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int AnalyzeNext(gallera._gxHANDLE handle, gallera.GX_VARIANT** result);

	/// <summary>
	/// The char** receives an engine name buffer, which cmAnpr stores as postprocengine and frees
	/// with FreeNative.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int FindFirstWithEngine(gallera._gxHANDLE handle, gallera._gxIMAGE* image, cm.cmNP** result, char** engine, [MarshalAs(UnmanagedType.U1)] bool option);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int FindNextWithEngine(gallera._gxHANDLE handle, cm.cmNP** result, char** engine, [MarshalAs(UnmanagedType.U1)] bool option);

	/// <summary>
	/// Unlike the other text parameters, this buffer is sbyte, so it holds 8-bit characters.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetInfo(gallera._gxHANDLE handle, int item, int index, sbyte* buffer, int size);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetLicenses(gallera._gxHANDLE handle, char* filter, int maxCount, int* count, cm.LICENSEINFO* licenses, int* status);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetVersion(gallera._gxHANDLE handle, uint* major, uint* minor, uint* build);


	/// <summary>
	/// SetLastError saves the thread's last Win32 error after each call. destinationSize counts
	/// wide characters including the terminator, and converted receives the number written,
	/// terminator included.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "mbstowcs_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int mbstowcs_s(uint* converted, char* destination, uint destinationSize, sbyte* source, uint count);

	/// <summary>
	/// Returns a pointer into text at the first match, or null when the pattern does not occur.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "wcsstr", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* wcsstr(char* text, char* pattern);

	/// <summary>
	/// Memory from malloc must go back to free, not FreeNative, as cmAnpr does for patxt2wtxt.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* malloc(uint size);

	[DllImport("msvcrt.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void free(void* memory);

	/// <summary>
	/// Returns zero on success. destinationSize is in wide characters and must leave room for the
	/// terminator.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "wcsncpy_s", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int wcsncpy_s(char* destination, uint destinationSize, char* source, uint count);
}
