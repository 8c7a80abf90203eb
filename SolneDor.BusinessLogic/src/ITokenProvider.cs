using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Interface to obtain an IToken.
    /// </summary>
    public interface ITokenProvider
    {
        /// <summary>
        /// Returns an IToken instance.
        /// </summary>
        IToken Token { get; }
        
    }
}
