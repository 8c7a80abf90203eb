/*
 * Converts 16-bit PCM samples to 8-bit G.711 A-law bytes through a 65536-entry table that the
 * static constructor fills once by calling Encode for every signed 16-bit value. All the overloads
 * only look values up; the array overloads produce one output byte per sample.
 */
namespace SolneDor.BusinessLogic
{
    internal class G711aLawEncoder
    {
        private const int MAX = 32767; 

        private static readonly byte[] PcmToALawMap = new byte[65536]; 

        static G711aLawEncoder()
        {
            for (var i = -32768; i <= MAX; i++)
            {
                // Masking with 0xFFFF maps negative samples to the upper half of the table, e.g.
                // -1 to index 65535, the same index the lookups compute.
                PcmToALawMap[i & 0xFFFF] = Encode(i); 
            }
        }

        private static byte Encode(int pcm)
        {
            var sign   = (pcm & 0x8000) >> 8; 
            if (sign != 0)
                pcm = -pcm; 
            if (pcm > MAX)
                pcm = MAX; 

            var exponent = 7;
            // The exponent is found by scanning down from bit 14 for the highest set bit, and it
            // stays 0 below 256. Example: 1000 has bit 9 highest, giving exponent 2 and mantissa
            // (1000 >> 5) & 0x0f = 15, so the byte is 0x2F, and 0xFA after the XOR.
            for (var expMask = 0x4000; (pcm & expMask) == 0 && exponent>0; exponent--, expMask >>= 1) { }
            var mantissa = (pcm >> ((exponent == 0) ? 4 : (exponent + 3))) & 0x0f;
            var alaw = (byte)(sign | exponent << 4 | mantissa);
            return (byte) (alaw ^ 0xD5); 
        }
        
        internal static byte ALawEncode(int pcm)
        {
            // Only the low 16 bits of an int are used, so values outside the short range wrap,
            // e.g. 65537 reads index 1.
            return PcmToALawMap[pcm & 0xFFFF]; 
        }

        internal static byte ALawEncode(short pcm)
        {
            return PcmToALawMap[pcm & 0xFFFF];
        }

        internal static byte[] ALawEncode(int[] data)
        {
            var size = data.Length; 
            var encoded = new byte[size]; 
            for (var i = 0; i < size; i++)
            {
                encoded[i] = ALawEncode(data[i]); 
            }
            return encoded; 
        }

        internal static byte[] ALawEncode(short[] data)
        {
            var size = data.Length;
            var encoded = new byte[size];
            for (var i = 0; i < size; i++)
            {
                encoded[i] = ALawEncode(data[i]);
            }
            return encoded;
        }

        internal static byte[] ALawEncode(byte[] data)
        {
            // Bytes are read as little-endian pairs, and an odd trailing byte is ignored.
            var size = data.Length / 2;
            var encoded = new byte[size];
            for (var i = 0; i < size; i++)
            {
                encoded[i] =  ALawEncode(data[2 * i + 1] << 8 | data[2 * i]); 
            }
            return encoded;
        }
    }
}
