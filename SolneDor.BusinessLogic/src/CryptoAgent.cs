using SolneDor.Base;
using SolneDor.Base.Cryptography;
using SolneDor.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.BusinessLogic
{
    /// <summary>The standard implementation of <see cref="ICryptoAgent"/>.</summary>
    public class CryptoAgent : ICryptoAgent
	{
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CryptoAgent));
		private ICryptoProxy _proxy;
		private IHashAlgorithm _userNameHashAlgorithm;
        private ActiveDirectoryUtils _activeDirectoryUtils = new ActiveDirectoryUtils();

		/// <summary>Gets a salt to use for password hashing.</summary>
		/// <remarks>The value is fetched when <see cref="Init"/> is called. Consumers should not cache the data, as salts might change from time to time.</remarks>
		public string Salt { get; private set; }

		/// <summary>
		/// Initializes this instance and the underlying services with the specified settings.
		/// </summary>
		/// <param name="proxy">The proxy used to access the security service.</param>
		/// <returns>
		/// An <see cref="Error"/> code indicating whether the initialization was successful or not.
		/// </returns>
		public Error Init(ICryptoProxy proxy)
		{
			_proxy = proxy;
			_userNameHashAlgorithm = new Sha512Algorithm();
			MethodResult<string> res = _proxy.GetSalt(VmsTimeout.Default);
			if (res.Result != Error.OK)
			{
				Log.Info("Init", "GetSalt returned " + res.Result);
				return res.Result;
			}
			Salt = res.ReturnValue;
			return Error.OK;
		}

		/// <summary>
		/// Retrieves the encryption keys for a user name and password combination.
		/// </summary>
		/// <param name="user">The user name.</param>
		/// <param name="pass">The hashed password.</param>
		/// <param name="pass2">If necessary the extended hashed password, otherwise null.</param>
		/// <param name="timeout">The timeout of the service call.</param>
		/// <returns>
		/// A <see cref="MethodResult{T}"/> containing the requested data.
		/// </returns>
		public MethodResult<Tuple<string, byte[], byte[]>> GetEncryptionKey(string user, string pass, string pass2, VmsTimeout timeout)
		{
			string hashed = CreateHashFromSaltAndPass(Salt, pass);

			string hashed2 = null;
			if (!string.IsNullOrEmpty(pass2))
			{
				hashed2 = CreateHashFromSaltAndPass(Salt, pass2);
			}

			return _proxy.GetEncryptionKey(user, hashed, hashed2, timeout);
		}

		private string CreateHashFromSaltAndPass(string salt, string pass)
		{
			return _userNameHashAlgorithm.CalculateHash(salt + pass).ByteArrayToStringHex();
		}

		/// <summary>
		/// Retrieves the encryption key for an user name and password combination of an Active Directory user.
		/// </summary>
		/// <param name="user">The user name of the Active Directory user.</param>
		/// <param name="pass">The password of the Active Directory user.</param>
		/// <param name="pass2">
		/// An optional extended password. Leave <c>null</c> if not needed.
		/// </param>
		/// <param name="timeout">The timeout of the service call.</param>
		/// <returns>
		/// A <see cref="MethodResult{T}"/> whose <see cref="Tuple{T1,T2}.Item1"/> contains the name which identifies the user at the security service.
		/// The name will contain a domain name that matches the one of the specified <paramref name="user"/> parameter
		/// or the domain name of a domain controller of the installation's domain if the ones of <paramref name="user"/> is not appropriate.
		/// The second item contains the encryption key.
		/// If the result is not <see cref="Error.OK"/>, both values will be <c>null</c>.
		/// </returns>
		public MethodResult<Tuple<string, byte[]>> GetEncryptionKeyForActiveDirectoryUserOld(string user, string pass, string pass2, VmsTimeout timeout)
		{
			string domainControllerIP = _activeDirectoryUtils.GetDomainControllerIP();
			return GetEncryptionKeyForActiveDirectoryUserOld(user, pass, pass2, domainControllerIP, timeout);
		}
		
		/// <summary>
		/// Retrieves the encryption key for an user name and password combination of an Active Directory user.
		/// </summary>
		/// <param name="user">The user name of the Active Directory user.</param>
		/// <param name="pass">The password of the Active Directory user.</param>
		/// <param name="pass2">
		/// An optional extended password. Leave <c>null</c> if not needed.
		/// </param>
		/// <param name="domainControllerIP">
		/// The IP address of a domain controller the service for retrieving the encryption key
		/// uses for logging in the specified Active Directory user.
		/// </param>
		/// <param name="timeout">The timeout of the service call.</param>
		/// <returns>
		/// A <see cref="MethodResult{T}"/> whose <see cref="Tuple{T1,T2}.Item1"/> contains the name which identifies the user at the security service.
		/// The name will contain a domain name that matches the one of the specified <paramref name="user"/> parameter
		/// or the domain name of a domain controller of the installation's domain if the ones of <paramref name="user"/> is not appropriate.
		/// The second item contains the encryption key.
		/// If the result is not <see cref="Error.OK"/>, both values will be <c>null</c>.
		/// </returns>
		private MethodResult<Tuple<string, byte[]>> GetEncryptionKeyForActiveDirectoryUserOld(string user, string pass, string pass2, string domainControllerIP, VmsTimeout timeout)
		{
			if (string.IsNullOrWhiteSpace(domainControllerIP))
			{
				domainControllerIP = _activeDirectoryUtils.GetDomainControllerIP();
			}

			// Try the user name with the domain appended, with the domain prepended
			// and as it is (first, if it already holds a domain or is a CN=... name).
			List<string> userNames = new List<string>();
			userNames.Add(_activeDirectoryUtils.GetUserNameWithDomainAppended(user));
			userNames.Add(_activeDirectoryUtils.GetUserNameWithDomainPrepended(user));
			if (user.Contains('@') || user.Contains('\\') || user.StartsWith("CN="))
			{
				userNames.Insert(0, user);
			}
			else
			{
				userNames.Add(user);
			}
			MethodResult<Tuple<string, byte[]>> res = new MethodResult<Tuple<string, byte[]>>(Error.Unknown);
			foreach (string currentUser in userNames)
			{
				res = _proxy.GetEncryptionKeyOld(currentUser, pass, pass2, domainControllerIP, timeout);
				// if user exists in activeDirectory, stop the loop, otherwise try the next userName
				if (res.Result == Error.OK)
				{
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// Retrieves the encryption keys for a set of arbitrary user credentials.
		/// </summary>
		/// <param name="method">
		/// The authentification method name. Passed through from the installation discovery.
		/// Each source⋅server has its own implementation of <see cref="ISingleSignOnCrypt.GetCredentials(string, byte[], byte[])"/>
		/// </param>
		/// <param name="secondToken">
		/// The second authentification token. Passed through from the installation discovery.
		/// Each source⋅server has its own implementation of <see cref="ISingleSignOnCrypt.GetCredentials(string, byte[], byte[])"/>
		/// </param>
		/// <param name="timeout">The timeout of the service call.</param>
		/// <returns>
		/// A <see cref="MethodResult{T}"/> containing the requested data in <see cref="Tuple{T1,T2}"/>.
		/// </returns>
		public MethodResult<Tuple<string, byte[], byte[], byte[]>> GetEncryptionKeyForSingleSignOn(string method, byte[] secondToken, VmsTimeout timeout)
		{
			return _proxy.GetEncryptionKeyForSingleSignOn(method, secondToken, timeout);
		}

		/// <summary>
		/// Frees all ressources used.
		/// </summary>
		public void Dispose()
		{
			if (_proxy != null)
			{
				_proxy.Dispose();
			}
		}
	}
}
