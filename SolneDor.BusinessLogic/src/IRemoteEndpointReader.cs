namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// A interface to obtain client related information
    /// </summary>
    public interface IRemoteEndpointReader
    {
        /// <summary>
        /// Gets the IP address across all network interfaces of the remote endpoints host.
        /// Multiple IP can be split with ';' character.
        /// </summary>
        /// <returns></returns>
        string GetIpAddress();
    }
}
