namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Encodes 16-bit little-endian PCM to G.711 mu-law (ITU-T G.711, bias 0x84, clip 32635),
    /// the companion of G711aLawEncoder for cameras that take mu-law talk-back audio.
    /// </summary>
    internal static class G711MuLawEncoder
    {
        private const int Bias = 0x84;
        private const int Clip = 32635;

        private static byte Encode(int pcm)
        {
            var sign = (pcm >> 8) & 0x80;
            if (sign != 0)
            {
                pcm = -pcm;
            }
            if (pcm > Clip)
            {
                pcm = Clip;
            }
            pcm += Bias;

            var exponent = 7;
            for (var expMask = 0x4000; (pcm & expMask) == 0 && exponent > 0; exponent--, expMask >>= 1) { }
            var mantissa = (pcm >> (exponent + 3)) & 0x0F;
            return (byte)~(sign | (exponent << 4) | mantissa);
        }

        internal static byte MuLawEncode(short pcm)
        {
            return Encode(pcm);
        }

        internal static byte[] MuLawEncode(byte[] data)
        {
            // Bytes are read as little-endian 16-bit samples; an odd trailing byte is ignored.
            var size = data.Length / 2;
            var encoded = new byte[size];
            for (var i = 0; i < size; i++)
            {
                encoded[i] = Encode((short)(data[2 * i + 1] << 8 | data[2 * i]));
            }
            return encoded;
        }
    }
}
