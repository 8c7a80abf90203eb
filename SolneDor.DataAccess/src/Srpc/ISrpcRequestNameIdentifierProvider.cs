namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Interface to create request name identifier.<br />
    /// The identifier of the request is used in the communication to reduce the data which
    /// is used for the request name.
    /// </summary>
    public interface ISrpcRequestNameIdentifierProvider
    {
        /// <summary>
        /// Create identifier for a specified request name.
        /// </summary>
        /// <param name="name">The request name.</param>
        /// <returns>Returns the identifier.</returns>
        byte[] Create(string name);
    }
}
