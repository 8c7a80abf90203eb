using System;
using SolneDor.Base;
using SolneDor.DataAccess;

namespace SolneDor.BusinessLogic.JwtToken
{
    /// <summary>
    /// The AccessTokenAgent provides access to the security token.
    /// Security tokens are created by the user access management on login/refreshing and cannot be refreshed or created locally.
    /// </summary>
    public interface ITokenAgent : ITokenProvider, ISerializedTokenProvider, IServiceAgent, IDisposable
    {
        /// <summary>
        /// Validates the specified security token by testing the server.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>Returns ERROR_SUCCESS if the token is valid</returns>
        Error ValidateToken(byte[] token, VmsTimeout timeout);


        /// <summary>
        /// Refreshes the security token.
        ///  !!!Under no circumstances must the value of the token become empty!!!
        /// </summary>
        /// <param name="token">The token to be refreshed.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>The result of the refreshed token. If the new token is not changed, it is still returned as a MethodResult</returns>
        MethodResult<IToken> RefreshToken(IToken token, VmsTimeout timeout);

        /// <summary>
        /// TokenReferences that hold the current token as member can register for getting a notification when the token has been changed
        /// </summary>
        /// <param name="token"> the current token that shall be watched for a change</param>
        /// <param name="tokenHolder"> the token holder that holds the current token </param>
        void RegisterForTokenRefresh(IToken token, IRefreshToken tokenHolder);

        /// <summary>
        /// De-Registers to get informed about a new token.
        /// </summary>
        /// <param name="token"> the current token</param>
        /// <param name="tokenHolder">the token holder that holds the current token </param>
        void DeregisterForTokenRefresh(IToken token, IRefreshToken tokenHolder);

        /// <summary>Takes the given serialized token as the installation's token (the client's debug menu sets one).</summary>
        void SetToken(byte[] currentToken);
    }

}
