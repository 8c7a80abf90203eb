/*
 * Logs in by passing the stored user, password and second password to the crypto agent's
 * GetEncryptionKey with the default timeout, and returns its result unchanged.
 */
using System;
using SolneDor.Base;
namespace SolneDor.BusinessLogic
{
	public class BasicLoginProvider: ILoginProvider
	{
		private readonly ICryptoAgent _agent;
		private readonly ClientLoginInfo _loginInfo;

		public BasicLoginProvider(ICryptoAgent agent, ClientLoginInfo loginInfo)
		{
			_agent = agent;
			_loginInfo = loginInfo;
		}

		public MethodResult<Tuple<string, byte[], byte[]>> Login()
		{
			// execute login
			return _agent.GetEncryptionKey(_loginInfo.User, _loginInfo.Password, _loginInfo.Password2, VmsTimeout.Default);
		}
	}
}
