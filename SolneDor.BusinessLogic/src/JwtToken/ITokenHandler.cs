namespace SolneDor.BusinessLogic.JwtToken
{
    /// <summary>
    /// Defines the token handler capabilities of a token.
    /// </summary>
    public interface ITokenHandler
    {
        /// <summary>
        /// Deserializes the specified token string.
        /// </summary>
        /// <param name="tokenString">The token holding the string.</param>
        /// <returns>The deserialized token</returns>
        IToken Deserialize(byte[] tokenString);
    }
}
