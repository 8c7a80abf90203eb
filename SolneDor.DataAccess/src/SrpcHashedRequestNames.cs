using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// A class containing all request names used with the SRPC framework and a method to generate hashes from them
    /// </summary>
    public static class SrpcHashedRequestNames
    {
        /// <summary>
        /// List of all known request names with their respective hashes
        /// </summary>
        private static List<Tuple<byte[], string>> RegisteredNames = new List<Tuple<byte[], string>>();

        /// <summary>
        /// Creates the hash for the given request name
        /// </summary>
        /// <param name="requestName">The name of the request to create the hash for</param>
        /// <returns>The hash id as byte array</returns>
        public static byte[] CreateHash(string requestName)
        {
            // Only the first 4 bytes of the MD5 digest are kept, to fit the 4-byte header field;
            // distinct names may therefore share a hash.
            byte[] md5Hash = CryptUtils.CreateMD5AsByteArray(requestName);
            byte[] result = new byte[4];
            Array.Copy(md5Hash, result, 4);
            return result;
        }

        /// <summary>
        /// Adds a request name to the internally used dictionary
        /// </summary>
        /// <param name="requestName">The name of the request to add</param>
        public static void AddRequestName(string requestName)
        {
            var hash = CreateHash(requestName);
            // A name with the same 4-byte hash replaces the earlier entry, so on a collision the
            // later registration wins.
            RegisteredNames.RemoveAll(tuple => tuple.Item1.EqualsContent(hash));
            RegisteredNames.Add(new Tuple<byte[], string>(hash, requestName));
        }

        /// <summary>
        /// Gets the request name for the given hash
        /// </summary>
        /// <param name="hash">The hash to get the name for</param>
        /// <returns>The name of the request or an empty string if it is not registered</returns>
        public static string GetRequestName(byte[] hash)
        {
            // Linear search with content comparison, since byte arrays do not compare by value.
            // The list has no locking, so names must be added before traffic starts.
            var res = RegisteredNames.Find(tuple => tuple.Item1.EqualsContent(hash));
            if (res == null)
                return string.Empty;
            return res.Item2;

        }
    }
}
