using System;
using SolneDor.Base;

namespace SolneDor.Media
{
	/// <summary>
	/// Builds the RFC 2435 JPEG payload header: an 8-byte main header, followed by a quantization
	/// table header on the first fragment only.
	/// </summary>
	public class JpegRtpPacketizationHeader
	{
		/// <summary>
		/// The offset is written as its three low bytes in big-endian order, so it must fit in 24
		/// bits. Width and height are stored in 8-pixel units in one byte each, so 1920x1080
		/// becomes 240 and 135, and anything wider than 2040 pixels wraps.
		/// </summary>
		public byte[] CreateJpegRtpHeader(MediaFrame mediaFrame, int offset, int verticalSamplingFactorForJpeg)
		{
			// refer to RFC 2435
			// Section 3.1.3
			//      0                   1                   2                   3
			//       0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
			//      +---------------+---------------+---------------+---------------+
			//      |      Type-specific            |              Fragment Offset  |
			//      +---------------+---------------+---------------+---------------+
			byte[] jpegRtpHeader = new[]
												 {
														 (byte)0,
														 BitConverter.GetBytes(offset)[2],
														 BitConverter.GetBytes(offset)[1],
														 BitConverter.GetBytes(offset)[0],
														 //      0                   1                   2                   3
														 //       0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
														 //      +---------------+---------------+---------------+---------------+
														 //      |     Type      |       Q       |     Width     |     Height    |
														 //      +---------------+---------------+---------------+---------------+

														 BitConverter.GetBytes((verticalSamplingFactorForJpeg == 1) ? 0 : 1)[0],
														 BitConverter.GetBytes(255)[0],	// defined by RFC 2435 -- Indicated that quantization tables are sent with each frame
														 BitConverter.GetBytes(mediaFrame.Width / 8)[0],
														 BitConverter.GetBytes(mediaFrame.Height / 8)[0]
												 };
		// Section 3.1.8
		//         0                   1                   2                   3
		//       0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
		//      +---------------+---------------+---------------+---------------+
		//      |      MBZ      |   Precision   |             Length            |
		//      +---------------+---------------+---------------+---------------+
		//      |                    Quantization Table Data                    |
		//      |                              ...                              |
		//      +---------------+---------------+---------------+---------------+
			if (offset == 0)
			{
				// Only the fragment at offset 0 carries the tables, which matches Q = 255 in the
				// main header.
				CreateRtpJpegQuantizationTableHeader(mediaFrame.FrameData as byte[], ref jpegRtpHeader);
			}

			return jpegRtpHeader; // plus Q Tables
		}

		private void CreateRtpJpegQuantizationTableHeader(byte[] framedata, ref byte[] header)
		{
			int startOfQ1;
			int startOfQ2;
			// Both outputs stay 0 when no table marker is found, so a value of 0 means "none" for
			// both.
			FindQuantizationTables(framedata, out startOfQ1, out startOfQ2);
			// The value is the big-endian segment length, which counts its own two bytes plus one
			// precision/id byte, so subtracting 3 leaves the table body. For example, 0x00 0x43 =
			// 67 gives 64.
			int length1 = 256 * framedata[startOfQ1] + framedata[startOfQ1 + 1] - 3;
			int length2 = 0;

			// This only logs. The lengths and copies below still run from index 0 of the frame.
			if (startOfQ1 == 0)
			{
				Log.Error("CreateRtpJpegQuantizationTableHeader", "No Quantization Table Found in JPEG Image");
			}

			if (length1 != 64)
			{
				if (startOfQ2 == 0 && length1 == 129)
				{
					// Both tables share one segment: the second id byte follows the first 64 bytes.
					startOfQ2 = startOfQ1 + 65;
					length2 = 64;
				}
				Log.Debug("CreateRtpJpegQuantizationTableHeader", "Quantization Table Found in JPEG Image does not have expected length of 64 :" + length1);
				// The length is forced to 64 so the second table always lands at byte +64 after
				// the 4-byte header. A longer segment is therefore truncated.
				length1 = 64;
			}

			if (startOfQ2 != 0 && length2 == 0)
			{
				length2 = 256 * framedata[startOfQ2] + framedata[startOfQ2 + 1] - 3;
				if (length2 != 64)
				{
					Log.Debug("CreateRtpJpegQuantizationTableHeader", "Second Quantization Table Found in JPEG Image does not have expected length of 64 :" + length2);
					length2 = 64;
				}
			}

			int length = length1 + length2;
			int originalLength = header.Length;

			// Four bytes for the MBZ/Precision/Length header, followed by the table data.
			Array.Resize(ref header, header.Length + length + 4);

			Array.Copy(framedata, startOfQ1 + 3, header, originalLength + 4, length1);         // why are Q-Tables shifted by 3 bytes in framedata?
			if (length2 != 0)
			{
				// The destination is fixed at 64 bytes past the first table, which relies on the
				// earlier clamp of length1.
				Array.Copy(framedata, startOfQ2 + 3, header, originalLength + 4 + 64, length2); // why are Q-Tables shifted by 3 bytes in framedata?
			}
			header[originalLength] = 0;                         // MBZ      
			header[originalLength + 1] = BitConverter.GetBytes(0)[0];   // Precision (only allow 8 bit values)
			// The length is written big-endian. With two tables it is 128, giving bytes 0x00 0x80.
			header[originalLength + 2] = BitConverter.GetBytes(length)[1];
			header[originalLength + 3] = BitConverter.GetBytes(length)[0];
			//                    0                   1                   2                   3
			//       0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1 2 3 4 5 6 7 8 9 0 1
			//      +---------------+---------------+---------------+---------------+
			//      |                    Quantization Table Data                    |
			//      |                              ...                              |
			//      +---------------+---------------+---------------+---------------+
		}

		/// <summary>
		/// Takes JPEG framedata and searches for the quantization tables.
		/// </summary>
		/// <param name="framedata">JPEG framedata</param>
		/// <param name="startOfQ1">Start of the first quantization table</param>
		/// <param name="startOfQ2">Start of the second quantization table</param>
		private static void FindQuantizationTables(byte[] framedata, out int startOfQ1, out int startOfQ2)
		{
			startOfQ1 = 0;
			startOfQ2 = 0;

			// The loop stops two bytes early so that i + 1 and the length bytes read later stay in
			// range.
			for (int i = 0; i < framedata.Length - 2; i++)
			{
				if (framedata[i] == 255) // 0xFF
				{
					if (framedata[i + 1] == 219) // 0xDB (Define Quantization Table)
					{
						if (startOfQ1 == 0)
						{
							// The stored index points past the 0xFF 0xDB marker, at the segment's
							// length field.
							startOfQ1 = i + 2;
						}
						else
						{
							startOfQ2 = i + 2;
							// Only the first two table segments are used.
							break; // Found Second Q-Table. We are done here.
						}
					}
					// If a start of scan is reached before the end of the second quantization table is found something is wrong.
					else if (framedata[i + 1] == 218) // 0xDA (Start of scan)
					{
						break;
					}
				}
			}
		}

		private static readonly SolneDor.Base.ILogger Log = LoggerFactory.GetLogger(typeof(JpegRtpPacketizationHeader));
	}
}
