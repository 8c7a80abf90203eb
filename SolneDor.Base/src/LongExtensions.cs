namespace SolneDor.Base
{
    public static class LongExtensions
    {
        #region fields

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LongExtensions));

        #endregion

        #region methods

        /// <summary>
        /// Reads the six bytes from index 2 to index 7 as the entity id. Bytes 0 and 1 carry the
        /// module offset.
        /// </summary>
        internal static bool TryGetID(byte[] bytes, out long id)
        {
            id = -1;

            if (bytes == null)
            {
                Log.Debug(nameof(TryGetID), "Return false, Argument bytes is null");
                return false;
            }

            // Only exactly eight bytes are accepted. Any other length leaves id at -1.
            if (bytes.Length != 8)
            {
                Log.Debug(nameof(TryGetID), "Return false, Argument " + nameof(bytes) + " is not of length 8, but " + bytes.Length);
                return false;
            }

            var iPos = 2;
            id = ByteArraySerializer.ReadIntX(bytes, 6, ref iPos);
            return true;
        }

        internal static bool TryGetModuleOffset(byte[] bytes, out int moduleOffset)
        {
            moduleOffset = -1;

            if (bytes == null)
            {
                Log.Debug(nameof(TryGetModuleOffset), "Return false, Argument bytes is null");
                return false;
            }

            if (bytes.Length != 8)
            {
                Log.Debug(nameof(TryGetModuleOffset), "Return false, Argument " + nameof(bytes) + " is not of length 8, but " + bytes.Length);
                return false;
            }

            // Values with the top bit of the first byte set are rejected. Their offset is reported
            // as -1.
            if ((bytes[0] & 128) != 0)
            {
                Log.Debug(nameof(TryGetModuleOffset), "Return false, first byte of argument " + nameof(bytes) + " is " + bytes[0].ToString("X2"));
                return false;
            }

            var iPos = 0;
            // Only the low six bits of byte 0 are kept; mask 63 also drops bit 6. Those bits and
            // byte 1 form the two-byte offset.
            moduleOffset = (int)ByteArraySerializer.ReadIntX(new[] { (byte)(bytes[0] & 63), bytes[1] }, 2, ref iPos);
            return true;
        }

        /// <summary>
        /// The layout of the eight bytes is set by ByteArraySerializer.PutInt8. TryGetID and
        /// TryGetModuleOffset depend on the same layout.
        /// </summary>
        internal static byte[] GetBytes(long value)
        {
            var vResult = new byte[8];

            var iPos = 0;
            ByteArraySerializer.PutInt8(ref vResult, ref iPos, value);

            return vResult;
        }

        /// <summary>
        /// The timestamp as local time, see TimeConversion.LongToDateTime.
        /// </summary>
        public static System.DateTime LongToDateTime(this long value)
        {
            return TimeConversion.LongToDateTime(value);
        }

        /// <summary>
        ///   Retrieve a formatted string that displays a SolneDor Analytics-related 8byte-id
        ///   in the format "ENTITY_OFFSET:ENTITY_ID" followed by the original value in brackets.
        /// </summary>
        public static string FormatAsIDWithOriginalValue(this long value)
        {
            return string.Format("{0} ({1})", FormatAsID(value), value);
        }

        /// <summary>
        ///   Retrieve a formatted string that displays a SolneDor Analytics-related 8byte-id
        ///   in the format "ENTITY_OFFSET:ENTITY_ID".
        /// </summary>
        public static string FormatAsID(this long value)
        {
            var bytes = GetBytes(value);

            int offset;

            // If the module offset is rejected, the raw number is returned with a marker instead
            // of throwing.
            if (!TryGetModuleOffset(bytes, out offset))
            {
                return string.Format("{0} (Invalid ID Format)", value);
            }

            long entityId;

            if (!TryGetID(bytes, out entityId))
            {
                return string.Format("{0} (Invalid ID Format)", value);
            }

            // The result looks like "offset:id", for example "3:1500".
            return string.Format("{0}:{1}", offset, entityId);
        }

        /// <summary>
        ///   Retrieve a formatted string that displays a SolneDor Analytics-related 8byte ticks-value
        ///   in the format yyyy/MM/dd HH:mm:ss.
        /// </summary>
        public static string FormatAsTime(this long value)
        {
            // In .NET format strings "/" is the culture's date separator, so the output can differ
            // between cultures.
            return TimeConversion.LongToDateTime(value).ToString("yyyy/MM/dd HH:mm:ss");
        }

        /// <summary>
        ///   Retrieve a formatted string that displays a SolneDor Analytics-related 8byte ticks-value
        ///   in the format yyyy/MM/dd HH:mm:ss followed by the original value in brackets.
        /// </summary>
        public static string FormatAsTimeWithOriginalValue(this long value)
        {
            return string.Format("{0} ({1})", FormatAsTime(value), value);
        }

        #endregion
    }
}
