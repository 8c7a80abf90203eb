/*
 * Picks the login provider for one client login: an Active Directory provider when the login info
 * asks for it, otherwise a basic provider, both built with the crypto agent given at construction.
 */
namespace SolneDor.BusinessLogic
{
    public class LoginProviderBuilder
    {
        private readonly ICryptoAgent _agent;

        private ClientLoginInfo _loginInfo;

        public LoginProviderBuilder(ICryptoAgent agent)
        {
            _agent = agent;
        }

        public ILoginProvider Build(ClientLoginInfo loginInfo)
        {
            this._loginInfo = loginInfo;
            if (_loginInfo.UseActiveDirectory)
            {
                // Each Active Directory build gets its own new AD context proxy.
                var adProvider = new ActiveDirectoryLoginProvider(_agent, new AdContextProxy(), _loginInfo);
                return adProvider;
            }

            var loginProvider = new BasicLoginProvider(_agent, _loginInfo);

            return loginProvider;
        }
    }
}
