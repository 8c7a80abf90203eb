using SolneDor.Base;
using System;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Obtains a salt and derives an encryption key through the data access service.
    /// </summary>
    public interface CryptoProxy : IDisposable
    {
        /// <summary>
        /// Gets a salt from the data access service
        /// </summary>
        /// <param name="timeout">The timeout for the call</param>
        /// <returns>returns the Error in case of error, otherwise the salt</returns>
        MethodResult<string> GetSalt(VmsTimeout timeout);

        /// <summary>
        /// Gets an encryption key by "hashing" the given credentials with a salt.
        /// </summary>
        /// <param name="user"> The username or empty string if no credentials should be used. </param>
        /// <param name="pass"> The password or empty string if no credentials should be used. </param>
        /// <param name="pass2"> Another password that is combined with the regular password </param>
        /// <param name="primaryDomainControllerIP"> The IP adress of the pri. domain controller that will be used to authenticate these credentials </param>
        /// <param name="timeout">Timeout for the function call</param>
        /// <returns>Returns an Error if something goes wrong, otherwise the key.</returns>
        MethodResult<Tuple<string, byte[]>> GetEncryptionKey(String user, String pass, String pass2,
                                                            String primaryDomainControllerIP,
                                                            VmsTimeout timeout);
    }
}
