using System.Security.Cryptography;

namespace SolneDor.Base.Cryptography
{
    /// <summary>
    /// ONLY USE FOR TESTING, NOT PRODUCTION!
    ///            
    /// For hashing passwords, different algorithms are recommended.
    /// Since the product was already out in the field, we cannot change it.
    /// 
    /// For information about recommended algorithms, see see SolneDor.Base's Cryptography class.
    /// </summary>
    /// <see cref="Cryptography"/>
    public class Sha512Algorithm : IHashAlgorithm
    {
        /// <summary>
        /// Created on first use and reused. The lock keeps calls from sharing the instance
        /// concurrently.
        /// </summary>
        private SHA512 _hashAlgorithm;

        private readonly object _lock = new object();

        /// <summary>
        /// Returns a 64-byte digest. Its output is not interchangeable with Sha256Algorithm.
        /// </summary>
        public byte[] CalculateHash(byte[] data)
        {
            lock (_lock)
            {
                if (_hashAlgorithm == null)
                {
                    _hashAlgorithm = SHA512.Create();
                }

                return _hashAlgorithm.ComputeHash(data);
            }
        }
    }
}
