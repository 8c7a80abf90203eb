using System.Security.Cryptography;

namespace SolneDor.Base.Cryptography
{
    /// <summary>
    /// Recommended to be used. Was public available to the customers for some time, so can't be changed anymore.
    ///            
    /// For hashing passwords, different algorithms are recommended.
    /// Since the product was already out in the field, we cannot change it.
    /// 
    /// For information about recommended algorithms, see see SolneDor.Base's Cryptography class.
    /// </summary>
    /// <see cref="Cryptography"/>
    public class Sha256Algorithm : IHashAlgorithm
    {
        /// <summary>
        /// Created on first use and reused. The lock keeps calls from sharing the instance
        /// concurrently.
        /// </summary>
        private SHA256 _hashAlgorithm;

        private readonly object _lock = new object();

        /// <summary>
        /// Returns a 32-byte digest. The lock makes this instance usable from several threads.
        /// </summary>
        public byte[] CalculateHash(byte[] data)
        {
            lock (_lock)
            {
                if (_hashAlgorithm == null)
                {
                    _hashAlgorithm = SHA256.Create();
                }

                // The same input always gives the same digest, so stored hashes stay comparable.
                return _hashAlgorithm.ComputeHash(data);
            }
        }
    }
}
