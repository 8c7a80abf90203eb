/*
 * Holds the fields of the fixed RTP header and writes them as 12 big-endian bytes.
 */
using System;

namespace SolneDor.Media
{
	/// <summary>
	/// Detailed information about the RTP header can be found in RFC 1889.
	/// This class only implements a subset of the required functions.
	/// </summary>
	internal sealed class RtpHeader
	{
		private const int VERSION = 2;
		internal bool Marker;
		internal int PayloadType;
		internal short SequenceNumber;
		internal int Timestamp;
		internal uint SSRC;

		public override string ToString()
		{
			return string.Format("{0} {1}:{2}, {3}:{4}, {5}:{6}, {7}:{8}, {9}:{10}",
					"RtpHeader",
					"Marker", Marker,
					"PayloadType", PayloadType,
					"SequenceNumber", SequenceNumber,
					"Timestamp", Timestamp,
					"SSRC", SSRC);
		}

		public void ToByteArray(byte[] buffer, int offset)
		{
			// 0x80 sets version 2 with no padding, no extension and a CSRC count of zero.
			buffer[offset++] = 0x80;
			// The marker goes in the top bit and the payload type is masked to 7 bits; for
			// example, marker true with type 96 gives 0xE0.
			buffer[offset++] = (byte)((Convert.ToInt32(Marker) << 7) | (PayloadType & 0x7f));
			// The casts keep only the low 8 bits of each shift, so a SequenceNumber of -1 is
			// written as 0xFF 0xFF. The buffer needs at least offset + 12 bytes.
			buffer[offset++] = (byte)(SequenceNumber >> 8);
			buffer[offset++] = (byte)(SequenceNumber);
			buffer[offset++] = (byte)(Timestamp >> 24);
			buffer[offset++] = (byte)(Timestamp >> 16);
			buffer[offset++] = (byte)(Timestamp >> 8);
			buffer[offset++] = (byte)(Timestamp);
			buffer[offset++] = (byte)(SSRC >> 24);
			buffer[offset++] = (byte)(SSRC >> 16);
			buffer[offset++] = (byte)(SSRC >> 8);
			buffer[offset++] = (byte)(SSRC);
		}
	}
}
