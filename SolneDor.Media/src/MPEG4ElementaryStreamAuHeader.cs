using System;

namespace SolneDor.Media
{
	/// <summary>
	/// Builds the 4-byte AU-headers section for a single AAC access unit.
	/// </summary>
	public static class MPEG4ElementaryStreamAuHeader
	{
		/// <summary>
		/// Create AU header part for AAC raw media data packetization packet
		/// </summary>
		/// <param name="lengthOfPayload">the length of the audio payload</param>
		public static byte[] CreateHeader(int lengthOfPayload)
		{
			// The value is shifted left by 3 because the 13-bit AU size sits above a 3-bit index
			// field of zero. Payloads of 8192 bytes or more lose their high bits.
			var lengthInBits = lengthOfPayload << 3; // ((b0 << 3) | (b1 >> 5))
			var lengthAsByteArray = BitConverter.GetBytes(lengthInBits);
			byte[] headerAsByteArray =
			[
				0x00, // |-- 1. byte
				0x10, // |-- 2. byte

				lengthAsByteArray[1], // <<<
				lengthAsByteArray[0] // <<< 3. and 4. byte
			];
			return headerAsByteArray;
		}
	}
}
