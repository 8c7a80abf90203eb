using System.Security.Cryptography;

namespace SolneDor.Base.Cryptography
{
    /// <summary>
    /// DON'T USE FOR SECURITY FOCUSED OPERATIONS
    /// Use for equality checks or simple hashes
    /// </summary>
    public class Md5Algorithm : IHashAlgorithm
    {
        /// <summary>
        /// Created on first use and reused. MD5 instances are not safe to share across threads,
        /// hence the lock.
        /// </summary>
        private MD5 _hashAlgorithm;

        private readonly object _lock = new object();

        public byte[] CalculateHash(byte[] data)
        {
            // Serialises all callers of this instance.
            lock (_lock)
            {
                if (_hashAlgorithm == null)
                {
                    _hashAlgorithm = new MD5CryptoServiceProvider();
                }

                return _hashAlgorithm.ComputeHash(data);
            }
        }
    }
}
