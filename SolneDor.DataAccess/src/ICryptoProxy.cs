/*
 * Fetches a salt and encryption keys. The three key calls differ in their credentials: a user and
 * two passwords, the same plus a domain controller address, or a single sign-on method with a
 * token. Each key result is a tuple of a string and one to three byte arrays.
 */
using System;

using SolneDor.Base;

namespace SolneDor.DataAccess
{
    public interface ICryptoProxy : IDisposable
    {
        MethodResult<string> GetSalt(VmsTimeout timeout);

        MethodResult<Tuple<string, byte[]>> GetEncryptionKeyOld(string user, string pass, string pass2, string primaryDomainControllerIP, VmsTimeout timeout);

        MethodResult<Tuple<string, byte[], byte[], byte[]>> GetEncryptionKeyForSingleSignOn(string method, byte[] token, VmsTimeout timeout);

        MethodResult<Tuple<string, byte[], byte[]>> GetEncryptionKey(string user, string pass, string pass2, VmsTimeout timeout);
    }
}
