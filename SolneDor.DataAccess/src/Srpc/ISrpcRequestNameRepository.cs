namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Save and load request names.
    /// </summary>
    public interface ISrpcRequestNameRepository
    {
        /// <summary>
        /// Save a request name.
        /// </summary>
        /// <param name="requestName">The request name which will be saved.</param>
        void AddRequestName(string requestName);

        /// <summary>
        /// Receive a request name of a saved request.
        /// </summary>
        /// <param name="identifier">The identifier of a request name.</param>
        /// <returns>Returns the request name.</returns>
        string GetRequestName(byte[] identifier);
    }
}
