using System;

namespace SolneDor.SEIFramework.Helper
{
    public static class ByteExtension
    {
        /// <summary>
        /// Get a bit at defined index
        /// </summary>
        /// <param name="theByte"></param>
        /// <param name="bitIndex">LSB starts with 0</param>
        /// <returns></returns>
        public static bool GetBit(this byte theByte, int bitIndex)
        {
            if (bitIndex < 0 || bitIndex > 7)
            {
                throw new ArgumentException($"Index out of range: {bitIndex}");
            }

            return (theByte & (1 << bitIndex)) != 0;
        }

        public static byte SetBit(this Byte theByte, int bitIndex, bool value)
        {
            // SetBit does no index check, unlike GetBit. The shift count is masked to 5 bits, and
            // then the cast to byte drops the high bits, so for example index 8 changes nothing.
            var bit = (byte)(1 << bitIndex);
            // Clearing uses ~bit, which is promoted to int. For bit 2 (0x04), 0xFF & ~0x04 gives
            // 0xFB after the cast.
            theByte = (byte)(value ? (theByte | bit) : (theByte & ~bit));
            return theByte;
        }
    }
}
