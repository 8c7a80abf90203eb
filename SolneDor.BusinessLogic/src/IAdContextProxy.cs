/*
 * Internal wrapper over an NSspi client context: it takes a credential, exposes the context's user
 * name, and Init turns a server token into a token to send back.
 */
using NSspi;
using NSspi.Credentials;

namespace SolneDor.BusinessLogic
{
	internal interface IAdContextProxy
	{
		void SetCredential(Credential cred);
		string ContextUserName { get; }
		SecurityStatus Init(byte[] byteArrayServerToken, out byte[] tokenForTheServerOnTheClient);
	}
}
