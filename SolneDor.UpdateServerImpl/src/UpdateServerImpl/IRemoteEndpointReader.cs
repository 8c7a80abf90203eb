namespace SolneDor.UpdateServerImpl
{
    /// <summary>
    /// Interface for getting the remote endpoint (client ip address)
    /// </summary>
    public interface IRemoteEndpointReader
    {
        /// <summary>
        /// Gets the client ip address out of the <see cref="System.ServiceModel.OperationContext"/> object.
        /// </summary>
        /// <returns>String: The IP address of the client as string.</returns>
        string GetIpAddress();
    }
}
