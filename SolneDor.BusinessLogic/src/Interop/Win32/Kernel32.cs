/*
 * Declares kernel32 CreateFile and CloseHandle, with the flag enums their arguments need, to open
 * an existing device path for reading or writing, optionally overlapped.
 */
using System;
using System.Runtime.InteropServices;

namespace SolneDor.BusinessLogic.Interop.Win32
{
    [Flags]
    public enum ACCESS_MASK : uint
    {
        /// <summary>
        /// Bit 30 is 0x40000000 and bit 31 is 0x80000000; OR them together to get both read and
        /// write access.
        /// </summary>
        GENERIC_WRITE = (uint) 1 << 0x1E,
        GENERIC_READ = (uint) 1 << 0x1F
    }

    [Flags]
    enum FILE_SHARE : uint
    {
        READ = 0x1,
        WRITE = 0x2
    }

    enum CREATION_DISPOSITION : uint
    {
        OPEN_EXISTING = 3
    }

    [Flags]
    enum FILE_ATTRIBUTE : uint
    {
        NORMAL = 0x80,

        /// <summary>
        /// Mirrors FILE_FLAG.OVERLAPPED, so the flag can pass through the FILE_ATTRIBUTE-typed
        /// argument of CreateFile.
        /// </summary>
        OVERLAPPED = FILE_FLAG.OVERLAPPED
    }

    [Flags]
    enum FILE_FLAG : uint
    {
        OVERLAPPED = (uint) 1 << 30
    }

    static class Kernel32
    {
        const string DLL_NAME = "kernel32.dll";

        [DllImport(DLL_NAME, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern unsafe IntPtr CreateFile(char* lpFileName, ACCESS_MASK dwDesiredAccess, FILE_SHARE dwShareMode, void* lpSecurityAttributes,
            CREATION_DISPOSITION dwCreationDisposition, FILE_ATTRIBUTE dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport(DLL_NAME, SetLastError = true)]
        public static extern int CloseHandle(IntPtr hObject);
    }
}
