using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace _360API.NET {
		/// <summary>
		/// Contains information about a processed image frame passed to a callback method or event handler.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size=24)]
		public struct ImageDataBase {
				/// <summary>
				/// Width in pixels.
				/// </summary>
				[FieldOffset(0)]
				public int Width;
				
				/// <summary>
				/// Height in pixels.
				/// </summary>
				[FieldOffset(4)]
				public int Height;
				
				/// <summary>
				/// Stride of image data buffer in bytes.
				/// </summary>
				[FieldOffset(8)]
				public int Stride;
				
				/// <summary>
				/// Number of bits per pixel of image data. Bytes per pixel equals BitsPerPixel / 8.
				/// </summary>
				[FieldOffset(12)]
				public int BitsPerPixel;

				/// <summary>
				/// Pointer to image data buffer. Internal use only.
				/// </summary>
				[FieldOffset(16)]
				public IntPtr Data;

				/// <summary>
				/// Indicates whether the <see cref="Data"/> buffer is dynamically allocated and owned by this structure instance. Internal use only.
				/// </summary>
				[FieldOffset(20)]
				public bool OwnsData;
				
				/// <summary>
				/// Copies image data from the specified bitmap data object to the local buffer.
				/// Image properties of this image data structure and the specified bitmap data object must match.
				/// </summary>
				/// <param name="bmData">Bitmap data object to copy from.</param>
				public void CopyFromBitmap(BitmapData bmData) {
						// The byte count comes from the bitmap, not from this structure, so the
						// Data buffer must hold at least bmData.Stride * bmData.Height bytes. For
						// example, a 640x480 image at 24 bits per pixel has a stride of 1920, so
						// 921600 bytes are copied. Nothing checks the sizes before copying.
						Win32API.CopyMemory(this.Data, bmData.Scan0, bmData.Stride * bmData.Height);
				}

				/// <summary>
				/// Copies image data to the specified bitmap data object.
				/// Image properties of this image data structure and the specified bitmap data object must match.
				/// </summary>
				/// <param name="bmData">Bitmap data object to copy to.</param>
				public void CopyToBitmap(BitmapData bmData) {
						// Here the byte count comes from this structure's Stride and Height, so
						// the bitmap's locked buffer must be at least that large. The copy runs
						// without any size check.
						Win32API.CopyMemory(bmData.Scan0, this.Data, this.Stride * this.Height);
				}
		}
}
