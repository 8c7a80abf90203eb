using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Base helpers that the business logic calls as extension methods on sequences and byte arrays.
    /// </summary>
    internal static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        public static long ReadIntX(this byte[] buffer, int bytecount, ref int offset)
        {
            return ByteArraySerializer.ReadIntX(buffer, bytecount, ref offset);
        }

        public static long ReadIntX(this byte[] buffer, int bytecount, int offset)
        {
            return ByteArraySerializer.ReadIntX(buffer, bytecount, offset);
        }

        public static string ByteArrayToStringHex(this byte[] buffer)
        {
            return StringUtils.ByteArrayToStringHex(buffer);
        }

        public static int Expand(this byte[] data, out byte[] result)
        {
            return ZipUtils.Expand(data, out result);
        }

        /// <summary>Forwards to CountryCodeUtils.GetAbbreviation, which callers use as an extension.</summary>
        public static string GetAbbreviation(this CountryCode countryCode)
        {
            return CountryCodeUtils.GetAbbreviation(countryCode);
        }

        public static string ByteArrayToStringUTF8(this byte[] buffer)
        {
            return StringUtils.ByteArrayToStringUTF8(buffer);
        }
    }
}
