namespace SolneDor.BusinessLogic.JwtToken
{
    /// <summary>
    /// IRefreshToken identifies objects that can receive updated tokens
    /// 
    /// In most cases implemented by HeavyWeightEntities
    /// </summary>
    public interface IRefreshToken
    {
        /// <summary>
        /// The caller may hold a new token and should replace its stored copy. After OnInvalidToken
        /// no refresh is to be expected.
        /// </summary>
        void OnTokenRefreshed(IToken newToken);
        void OnInvalidToken();
    }
}
