/*
 * Provides encryption keys once Init has been given a crypto proxy. A key can come from a user
 * name and two passwords, from an Active Directory login, or from single sign-on with a second
 * token. Each result is a tuple inside a MethodResult.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	public interface ICryptoAgent
	{
		string Salt { get; }

		Error Init(DataAccess.ICryptoProxy proxy);
		MethodResult<Tuple<string, byte[], byte[]>> GetEncryptionKey(string user, string pass, string pass2, VmsTimeout timeout);
		MethodResult<Tuple<string, byte[]>> GetEncryptionKeyForActiveDirectoryUserOld(string user, string pass, string pass2, VmsTimeout timeout);
		MethodResult<Tuple<string, byte[], byte[], byte[]>> GetEncryptionKeyForSingleSignOn(string method, byte[] secondToken, VmsTimeout timeout);

		void Dispose();
	}
}
