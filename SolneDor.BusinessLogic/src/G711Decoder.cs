/*
 * Decodes G.711 A-law and μ-law audio bytes into 16-bit PCM. A static constructor computes both
 * 256-entry expansion tables once. Each decode method maps every input byte from the offset onward
 * to its table value and writes each sample as two bytes, low byte first.
 */
namespace SolneDor.BusinessLogic
{
  public class G711Decoder
  {
    private static readonly short[] ALawToPcmMap;
    private static readonly short[] MuLawToPcmMap;

    static G711Decoder()
    {
      ALawToPcmMap = new short[256];
      MuLawToPcmMap = new short[256];

      for (var i = 0; i < 256; i++)
      {
        ALawToPcmMap[i] = alaw_expand((byte)i);
        MuLawToPcmMap[i] = ulaw_expand((byte)i);
      }
    }

    /// <summary>
    /// The output is twice as long as the input after the offset: 10 bytes with offset 2 give 8
    /// samples in 16 bytes. The offset must not exceed data.Length.
    /// </summary>
    public void ΜuLawDecode(byte[] data, int offset, out byte[] decoded)
    {
      var length = data.Length - offset;
      decoded = new byte[length * 2];

      for (var i = 0; i < length; i++)
      {
        decoded[2 * i] = (byte)(MuLawToPcmMap[data[i + offset]] & 0xFF);
        decoded[2 * i + 1] = (byte)(MuLawToPcmMap[data[i + offset]] >> 8);
      }
    }

    public void ALawDecode(byte[] data, int offset, out byte[] decoded)
    {
      var length = data.Length - offset;
      decoded = new byte[length * 2];

      for (var i = 0; i < length; i++)
      {
        decoded[2 * i] = (byte)(ALawToPcmMap[data[i + offset]] & 0xFF);
        decoded[2 * i + 1] = (byte)(ALawToPcmMap[data[i + offset]] >> 8);
      }
    }

    /// <summary>
    /// Example: 0xD5 XOR 0x55 is 0x80, so segment and mantissa are 0. The mantissa then becomes 8,
    /// and the set top bit makes the result +8.
    /// </summary>
    private static short alaw_expand(byte logbuf)
    {
      logbuf ^= 0x55;

      short t = logbuf;
      t &= 127;

      var seg = (short)(t >> 4);
      var mantissa = (short)(t & 15);

      if (seg > 0)
      { 
        mantissa += 16;
      }

      mantissa = (short)((mantissa << 4) + 8);
      
      if (seg > 1)
      { 
        mantissa <<= seg - 1;
      }

      var output = (short)(logbuf > 127 ? mantissa : -mantissa);
      return output;
    }

    /// <summary>
    /// Example: 0x00 inverts to all ones, giving exponent 7 and mantissa 15, so 16384 + 15360 + 512
    /// - 132 = 32124, negated to -32124. 0xFF gives exponent 0 and mantissa 0, so 128 + 4 - 132 =
    /// 0.
    /// </summary>
    private static short ulaw_expand(byte sample)
    {
      short sign = (short)(sample < 128 ? -1 : 1);
      short uTemp = (short)~sample;
      short exponent = (short)((uTemp >> 4) & 0x0007);
      short exponentValue = (short)(exponent + 1);
      short mantissa = (short)(uTemp & 15);
      short mantissaVal = (short)(4 << exponentValue);

      short pcmTemp = (short)(
        sign * ((128 << exponent) + mantissaVal * mantissa + mantissaVal / 2 - 132)
      );
      return pcmTemp;
    }
  }
}
