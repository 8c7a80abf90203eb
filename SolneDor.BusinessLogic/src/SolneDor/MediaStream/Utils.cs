/*
 * Stream helpers: a port check that applies only to UDP, a scan through header segments for a
 * marker, and big-endian byte packing.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.MediaStream
{
   public class Utils
    {
        /// <summary>
        /// Return OK if Port is ok, may be asyncronous
        /// </summary>
        public static Error CheckPort()
        {
            if (ConfigurationManager.Conf.StreamingProtocol == StreamingProtocolType.Tcp)
                return Error.OK;
            return UdpUnicastDemux.CheckUdpPort();
        }

        /// <summary>
        /// Function to check whether a Header with the specified content exists
        /// </summary>
        public static bool CheckForMxPEG(byte[] data, int offset)
        {
            try
            {
                int index = offset;
                // The first four bytes must be 0xFFD8FFE0; the two bytes after them give that
                // segment's length, counted from the length field, so e.g. offset 0 and length 16
                // move index to 20.
                if (ByteArraySerializer.ReadInt4(data, index) != unchecked((int)0xFFD8FFE0)) 
                    return false;
                index += 4;
                ushort headerSize = (ushort)ByteArraySerializer.ReadIntX(data, 2, index);
                index += headerSize;
                while (true)
                {
                    // Each later segment must start with 0xFFFE; the four bytes after its two-byte
                    // length are compared to the marker, else its length skips it.
                    if ((ushort)ByteArraySerializer.ReadIntX(data, 2, index) != 0xFFFE) 
                        return false;
                    index += 2;
                    if (ByteArraySerializer.ReadInt4(data, index + 2) == 0x4D584D00) 
                        return true;
                    headerSize = (ushort)ByteArraySerializer.ReadIntX(data, 2, index);
                    index += headerSize;
                }
            }
            catch
            {
                return false; // index out of range
            }
        }

        public static uint ToUint(byte b1, byte b2, byte b3, byte b4)
        {
            // b1 is most significant, e.g. 0x12,0x34,0x56,0x78 gives 0x12345678; + binds tighter
            // than <<, so each step shifts the sum left.
            return (((uint)b1 << 8) + b2 << 8) + b3 << 8 | b4;
        }

        public static ulong ToUlong(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7, byte b8)
        {
            return (((((((ulong)b1 << 8) + b2 << 8) + b3 << 8) + b4 << 8) + b5 << 8) + b6 << 8) + b7 << 8 | b8;
        }
    }
}
