using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GarneRia;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    internal static class Callbacks
    {
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "vsprintf")]
        private static extern int Vsprintf(IntPtr buf, string format, IntPtr va_list);

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_vsnprintf")]
        private static extern int Vsnprintf(IntPtr buf, UIntPtr count, string format, IntPtr va_list);

        /// <summary>
        /// The single 1024-byte buffer is shared by every Log call and lives for the whole process.
        /// </summary>
        private static IntPtr logBuf = Marshal.AllocHGlobal(1024);

        /// <summary>
        /// Log callback for c library
        /// </summary>
        /// <param name="level">trace level</param>
        /// <param name="fmt">Format string in c format</param>
        /// <param name="args">Parameters of message</param>
        internal static void Log(int level, string fmt, IntPtr args)
        {
            // At most 1023 bytes are written, so longer messages are cut and the last byte
            // always stays a terminating zero.
            Vsnprintf(logBuf, (UIntPtr)1023, fmt, args);
            Marshal.WriteByte(logBuf, 1023, 0);

            // The buffer is read back as ANSI text up to the first zero byte.
            string msg = Marshal.PtrToStringAnsi(logBuf);

            Console.WriteLine(msg);

        }

        /// <summary>
        /// Creates a GUID and saves it into the byte array
        /// </summary>
        /// <param name="guid"></param>
        internal static void CreateGuid(Byte[] guid)
        {
            // Exactly 16 bytes are copied, so the passed array must hold at least 16 bytes.
            Array.Copy(Guid.NewGuid().ToByteArray(), guid, 16);
        }

        internal static OV_STATUS StorageWrite(IntPtr storageBase, uint storageOffset, IntPtr dataBuffer, uint dataSize)
        {
            // Writes are accepted and reported as successful without storing anything.
            return OV_STATUS.SUCCESS;
        }

        internal static OV_STATUS StorageRead(IntPtr storageBase, uint storageOffset, IntPtr dataBuffer, uint dataSize)
        {
            return OV_STATUS.SUCCESS;
        }



    }
}
