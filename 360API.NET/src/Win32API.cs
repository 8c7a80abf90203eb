using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace _360API.NET {
		/// <summary>
		/// These declarations load kernel32, so they only work on Windows. Sizes are int, which
		/// limits a single copy to int.MaxValue bytes.
		/// </summary>
		internal static class Win32API {
				/// <summary>
				/// Copies bytes from one memory position to another.
				/// </summary>
				/// <param name="dest">Pointer to the destination memory buffer.</param>
				/// <param name="source">Pointer to the source memory buffer.</param>
				/// <param name="size">Number of bytes to copy.</param>
				[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
				public static extern void CopyMemory(IntPtr dest, IntPtr source, int size);
		}
}
