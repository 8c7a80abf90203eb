/*
 * Keeps the latest token for one registration with a token agent: RegisterToken subscribes this
 * object for refreshes, the agent's callbacks replace Token, and Dispose ends the subscription.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using System;

namespace SolneDor.BusinessLogic
{
    internal class DefaultRefreshToken : IRefreshToken, IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DefaultRefreshToken));

        private ITokenAgent _tokenAgent;
        internal IToken Token { get; private set; }

        internal void RegisterToken(ITokenAgent agent, IToken token)
        {
            // A null token or agent leaves the current registration and Token unchanged.
            if (token == null || agent == null) return;
            // Asks the incoming agent to drop the currently held Token before the new token is
            // registered.
            agent.DeregisterForTokenRefresh(Token, this);
            _tokenAgent = agent;
            Token = token;
            agent.RegisterForTokenRefresh(token, this);
        }

        public void OnTokenRefreshed(IToken newToken)
        {
            Token = newToken;
        }

        public void OnInvalidToken()
        {
            Log.Warn(nameof(DefaultRefreshToken.OnInvalidToken), $"Invalid token callback");
        }

        public void Dispose()
        {
            _tokenAgent?.DeregisterForTokenRefresh(Token, this);
        }
    }
}
