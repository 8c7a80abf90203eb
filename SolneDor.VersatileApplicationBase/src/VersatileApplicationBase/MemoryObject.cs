/*
 * Records an unmanaged memory block with its size, creator id and comment, and can release it.
 */
using System;
using System.Runtime.InteropServices;

namespace SolneDor.VersatileApplicationBase
{
    public class MemoryObject
    {
        public long Size = 0;
        public IntPtr Pointer = IntPtr.Zero;
        public long CreatorID = -1L;
        public string Comment = string.Empty;

        public MemoryObject(IntPtr ptr, long size, long Id, string comment)
        {
            this.Pointer = ptr;
            this.Size = size;
            this.CreatorID = Id;
            this.Comment = comment;
        }
        /// <summary>
        /// Pointer must come from Marshal.AllocHGlobal; it is zeroed after release, and FreeHGlobal
        /// ignores IntPtr.Zero, so a second call does nothing.
        /// </summary>
        public void Free()
        {
            Marshal.FreeHGlobal(Pointer);
            Pointer = IntPtr.Zero;
        }
    }
}
