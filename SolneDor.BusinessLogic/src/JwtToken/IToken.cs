using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.JwtToken
{
    /// <summary>
    /// The Token holds the serialized response from the Login/RefreshToken  
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// Holds the payload of a token object.
        /// </summary>
        byte[]  SerializedToken { get; }

        /// <summary>
        /// Gets the expiration date.
        /// </summary>
        DateTime ExpirationDate { get; }

        /// <summary>
        /// unserialized payload part of the token
        /// </summary>
        TokenPayload Payload { get; }

        /// <summary>
        /// Gets the token identifier.
        /// </summary>
        TokenIdentifier GetIdentifier();

        /// <summary>
        /// Indicates whether this instance is expired.
        /// </summary>
        /// <returns><c>true</c> if this instance is expired; otherwise, <c>false</c>.</returns>
        bool IsExpired { get; }
    }
}
