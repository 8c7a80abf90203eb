/*
 * Static helpers for media streams: a check that the configured streaming port can be used, a test
 * for an MxPEG marker in a JPEG header, and assembly of 4 or 8 bytes into an integer with the
 * first byte most significant.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System;


namespace SolneDor.BusinessLogic.MediaStream {
    public class Utils
    {
        #region Methods

		/// <summary>
		/// check if the current port (configuration) is available
		/// </summary>
		/// <returns>ErrorCode</returns>
		public static Error CheckPort()
        {
			// TCP needs no check. For UDP, CheckUDPPort returns OK at once if the demuxer already
			// holds the port; otherwise it briefly binds the port and closes it.
			if (ConfigurationManager.Conf.StreamingProtocol == StreamingProtocolType.TCP)
			{
				// nothing to do
				return Error.OK;
			}
			else
			{
				// check the UDP port
				return UDPUnicastDemux.CheckUDPPort();
			}
        }

        /// <summary>
        /// Walks JPEG segments from offset. Each segment's 2-byte length includes its own length
        /// field, so adding it to that field's index lands on the next marker. A read past the end
        /// throws and is caught, giving false. Example: a length of 16 at offset+4 moves to
        /// offset+20, which must hold 0xFFFE; the MxPEG code is then read at offset+24, after that
        /// segment's length field.
        /// </summary>
        public static bool CheckForMxPEG(byte[] data, int offset)
        {
            bool result;
            try
            {
                int index = offset;
                uint startCode = (uint)ByteArraySerializer.ReadInt4(data, index);
                if (startCode != 0xFFD8FFE0) // startcode JPEG
                {
                    return false;
                }
                index += 4;

                ushort size = (ushort)ByteArraySerializer.ReadIntX(data, 2, index);
                index += size;

                while (true)
                {
                    ushort indicator = (ushort)ByteArraySerializer.ReadIntX(data, 2, index);
                    if (indicator != 0xfffe)
                    {
                        return false;
                    }
                    index += 2;

                    // Check for the MxPEG code
                    startCode = (uint)ByteArraySerializer.ReadInt4(data, index + 2);
                    if (startCode == 0x4D584D00)
                    {
                        return true;
                    }

                    size = (ushort)ByteArraySerializer.ReadIntX(data, 2, index);
                    index += size;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        #region Stream Buffer Methods

		public static uint ToUint(byte b1, byte b2, byte b3, byte b4)
		{
			// b1 ends up in the top byte: (0x12,0x34,0x56,0x78) gives 0x12345678.
			uint result = (uint)b1;
			result <<= 8;
			result += (uint)b2;
			result <<= 8;
			result += (uint)b3;
			result <<= 8;
			result += (uint)b4;
			return result;
		}

		public static ulong ToUlong(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7, byte b8)
		{
			// Same order as ToUint, over eight bytes.
			ulong result = (ulong)b1;
			result <<= 8;
			result += (ulong)b2;
			result <<= 8;
			result += (ulong)b3;
			result <<= 8;
			result += (ulong)b4;
			result <<= 8;
			result += (ulong)b5;
			result <<= 8;
			result += (ulong)b6;
			result <<= 8;
			result += (ulong)b7;
			result <<= 8;
			result += (ulong)b8;
			return result;
		}

		#endregion Stream Buffer Methods

		#endregion Methods
	}
}
