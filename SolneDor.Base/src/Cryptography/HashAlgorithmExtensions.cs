/*
 * Lets any IHashAlgorithm hash strings: text goes through StringUtils to bytes before hashing, and
 * the string variant converts the resulting hash bytes back with StringUtils.
 */
namespace SolneDor.Base.Cryptography
{
    public static class HashAlgorithmExtensions
    {
        public static byte[] CalculateHash(this IHashAlgorithm algorithm, string data)
        {
            return algorithm.CalculateHash(StringUtils.StringToByteArrayUTF8(data));
        }

        public static string CalculateHashAsString(this IHashAlgorithm algorithm, string data)
        {
            return StringUtils.ByteArrayToStringUTF8(algorithm.CalculateHash(data));
        }
    }
}
