/*
 * Describes one video frame as a plain value: its frame and format kinds, its pixel size, and up
 * to four raw memory planes.
 */
namespace SolneDor.Media
{
using System;

	public struct VideoFame
	{
		public VideoFrameType FrameType;
		public VideoFormatType FormatType;

		public int Width;
		public int Height;



		/// <summary>
		/// Each plane is only an address with its byte length and row stride; nothing here
		/// allocates or frees that memory.
		/// </summary>
		public IntPtr Plane0;
		public int Plane0Lenght;
		public int Stride0;

		public IntPtr Plane1;
		public int Plane1Lenght;
		public int Stride1;

		public IntPtr Plane2;
		public int Plane2Lenght;
		public int Stride2;

		public IntPtr Plane3;
		public int Plane3Lenght;
		public int Stride3;
	}
}
