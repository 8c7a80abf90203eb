/*
 * Logs in to the server with Windows Negotiate (SSPI) and returns the encryption data the server
 * hands back. The public Login picks either an explicit password credential or the current Windows
 * identity. The private Login then runs a token exchange: _adContextProxy.Init makes a client
 * token, _cryptoAgent sends it to the server and gets a server token back, and that token goes
 * into Init again. The loop ends once Init stops asking to continue and the server has returned a
 * non-empty key. If the server cannot find the AD user and a user name and password are set, an
 * older user-and-password key request is used instead.
 */
using System;
using System.Linq;
using NSspi;
using NSspi.Contexts;
using NSspi.Credentials;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    internal class ActiveDirectoryLoginProvider : ILoginProvider
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ActiveDirectoryLoginProvider));
        private readonly ICryptoAgent _cryptoAgent;
        private readonly IAdContextProxy _adContextProxy;
        private readonly ClientLoginInfo _loginInfo;

        public ActiveDirectoryLoginProvider(ICryptoAgent cryptoAgent, IAdContextProxy adContextProxy, ClientLoginInfo loginInfo)
        {
            _cryptoAgent = cryptoAgent;
            _adContextProxy = adContextProxy;
            _loginInfo = loginInfo;
        }

        public MethodResult<Tuple<string, byte[], byte[]>> Login()
        {
            string domain;
            string username;
            // Explicit credentials are used only when user, password and server are all non-blank.
            if (!string.IsNullOrWhiteSpace(_loginInfo.User) && !string.IsNullOrWhiteSpace(_loginInfo.Password) &&
                !string.IsNullOrWhiteSpace(_loginInfo.ActiveDirectoryServer))
            {
                var passwordCredential = new PasswordCredential(_loginInfo.ActiveDirectoryServer, _loginInfo.User, _loginInfo.Password,
                    "Negotiate", CredentialUse.Outbound);
                return Login(passwordCredential, out domain, out username);
            }
            // Out arguments pass these fields by reference, so _loginInfo.User becomes "Unknown"
            // and ActiveDirectoryServer becomes empty as soon as the private Login starts. They
            // receive the parsed name and domain only after a successful exchange.
            return Login(new ClientCurrentCredential("Negotiate"), out _loginInfo.User, out _loginInfo.ActiveDirectoryServer);
        }

        private MethodResult<Tuple<string, byte[], byte[]>> Login(Credential cred, out string username, out string domainName)
        {
            // These defaults are what callers see whenever the method returns before the context
            // user name is parsed.
            username = "Unknown";
            domainName = "";
            var result = new MethodResult<Tuple<string, byte[], byte[]>>(Error.Unknown);
            _adContextProxy.SetCredential(cred);
            byte[] tokenForTheServerOnTheClient;
            // The first round has no server token yet, so Init gets null.
            var status = _adContextProxy.Init(null, out tokenForTheServerOnTheClient);

            var methodResultEncryptionIdSecretKeyToken = new MethodResult<Tuple<string, byte[], byte[], byte[]>>(Error.Unknown);

            var firstLogin = true;
            // The flag keeps the loop running after Init reports OK, until the server has sent a
            // key. If this first Init does not ask to continue, the loop is skipped and the key
            // result stays at Error.Unknown.
            bool logInFinished = status == SecurityStatus.ContinueNeeded;
            while (status == SecurityStatus.ContinueNeeded || logInFinished)
            {
                methodResultEncryptionIdSecretKeyToken = _cryptoAgent.GetEncryptionKeyForSingleSignOn("Negotiate", tokenForTheServerOnTheClient, VmsTimeout.Default);

                if (methodResultEncryptionIdSecretKeyToken.Result != Error.OK)
                {
                    //Wenn SingleSignOn ad user nicht gefunden wird mit Name Password über ault encryption key gehen
                    if (methodResultEncryptionIdSecretKeyToken.Result.Code == VmsErrors.ActiveDirectory_UserNotFoundError && !String.IsNullOrWhiteSpace(_loginInfo.User) && !String.IsNullOrWhiteSpace(_loginInfo.Password))
                    {
                        // The fallback result carries no third item, so its third tuple element is
                        // null.
                        var methodResultEncryptionIdSecretKey = _cryptoAgent.GetEncryptionKeyForActiveDirectoryUserOld(_loginInfo.User, _loginInfo.Password, "", VmsTimeout.Default);
                        result.Result = methodResultEncryptionIdSecretKey.Result;

                        if (result.Result == Error.OK)
                        {
                            result.ReturnValue = new Tuple<string, byte[], byte[]>(methodResultEncryptionIdSecretKey.ReturnValue.Item1, methodResultEncryptionIdSecretKey.ReturnValue.Item2, null);
                        }

                        return result;
                    }

                    return new MethodResult<Tuple<string, byte[], byte[]>>(methodResultEncryptionIdSecretKeyToken.Result);
                }

                var byteArrayServerToken = methodResultEncryptionIdSecretKeyToken.ReturnValue.Item3;
                // A non-empty Item2 from the server clears the flag, so the loop ends once Init no
                // longer asks to continue.
                if (methodResultEncryptionIdSecretKeyToken.ReturnValue.Item2 != null &&
                    methodResultEncryptionIdSecretKeyToken.ReturnValue.Item2.Length != 0)
                {
                    logInFinished = false;
                }
                if (logInFinished || status == SecurityStatus.ContinueNeeded)
                {
                    // Item3 of the server reply is the token for the next client round.
                    status = _adContextProxy.Init(byteArrayServerToken, out tokenForTheServerOnTheClient);
                    Log.Debug("Login", String.Format("Initialized adContext, result: {0}", status));
                }
            }
            // Any status other than OK ends here, including LogonDenied, which AdContextProxy
            // returns when Init throws.
            if (status != SecurityStatus.OK)
            {
                Log.Error("Login", "status");
                return new MethodResult<Tuple<string, byte[], byte[]>>(new Error(VmsErrors.ActiveDirectory_CreateSecurityContextError));
            }

            var userNameAndDomain = _adContextProxy.ContextUserName;
            // For example, "CORP\jdoe" gives domain "CORP" and user "jdoe". A name without a
            // backslash puts the whole string into both.
            var split = userNameAndDomain.Split(new[] { "\\" }, StringSplitOptions.None);
            username = split.Last();
            domainName = split.First();

            if (methodResultEncryptionIdSecretKeyToken == Error.OK)
            {
                // Item1, Item2 and Item4 of the server reply make up the result. Item3, the
                // exchange token, is left out.
                result = new MethodResult<Tuple<string, byte[], byte[]>>(methodResultEncryptionIdSecretKeyToken.Result,
                    new Tuple<string, byte[], byte[]>(
                    methodResultEncryptionIdSecretKeyToken.ReturnValue.Item1,
                    methodResultEncryptionIdSecretKeyToken.ReturnValue.Item2,
                    methodResultEncryptionIdSecretKeyToken.ReturnValue.Item4));
            }
            return result;
        }
    }
}
