namespace SolneDor.BusinessLogic.NorneLia
{
    using System.Security.Cryptography.X509Certificates;

    using SolneDor; 

    /// <summary>
    /// Allows to communicate with the Lanratra Finder API.
    /// </summary>
    public interface INorneLiaAgent
    {
        /// <summary>
        /// Get the session id that is required to communicate with the Lanratra Finder API.
        /// </summary>
        /// <param name="restUrl">The web address for the REST api. 
        /// The URL is the path for the module section returned by the Rest API call http://[EMServerAddress]:9000/EM13/ where [EMServerAddress] is the IP address or server DNS name.</param>
        /// <param name="tokenBytes">The token bytes, that are required to communicate with the Lanratra Finder API</param>
        /// <returns>The session id for the Lanratra Finder</returns>
        string GetSessionId(string restUrl, byte[] tokenBytes);

        /// <summary>
        /// Allows to close a opened session to communicate with the Lanratra Finder API.
        /// </summary>
        /// <param name="restUrl">The web address for the REST api. 
        /// The URL is the path for the module section returned by the Rest API call http://[EMServerAddress]:9000/EM13/ where [EMServerAddress] is the IP address or server DNS name.</param>
        /// <param name="sessionId">The session id of the session to close.</param>
        void CloseSession(string restUrl, string sessionId);
    }
}
