namespace SolneDor.VersatileApplicationBase.VaCommon
{
    using System;
    using System.Runtime.InteropServices;
    /// <summary>
    /// A block of unmanaged memory together with its size and creator.
    /// </summary>
    public class MemoryObject
    {
        /// <summary>
        /// The size
        /// </summary>
        public long Size;
        /// <summary>
        /// The pointer
        /// </summary>
        public IntPtr Pointer = IntPtr.Zero;
        /// <summary>
        /// The creator unique identifier
        /// </summary>
        public long CreatorID = -1;
        /// <summary>
        /// The comment
        /// </summary>
        public string Comment = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryObject"/> class.
        /// </summary>
        /// <param name="ptr">The PTR.</param>
        /// <param name="size">The size.</param>
        /// <param name="Id">The identifier.</param>
        /// <param name="comment">The comment.</param>
        public MemoryObject(IntPtr ptr, long size, long Id, string comment)
        {
            this.Pointer    = ptr;
            this.Size       = size;
            this.CreatorID  = Id;
            this.Comment    = comment;
        }

        /// <summary>
        /// The Free method frees the Pointer.
        /// </summary>
        public void Free()
        {
            // Frees memory from the global heap; it must have come from AllocHGlobal. Pointer is
            // zeroed afterwards, and FreeHGlobal ignores a zero pointer, so a repeat call does
            // nothing.
            Marshal.FreeHGlobal(this.Pointer);
            this.Pointer = IntPtr.Zero;
        }
    }
}
