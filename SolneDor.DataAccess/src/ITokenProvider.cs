namespace SolneDor.DataAccess
{
    /// <summary>
    ///     Provides a method to gather the connection
    ///     token for authentication by the VMS
    /// </summary>
    public interface ITokenProvider
    {
        /// <summary>
        ///     Returns a serialized token as a byte array. The serialization is specific to the VMS.
        /// </summary>
        /// <returns>byte[]</returns>
        byte[] GetSerializedToken();
    }
}
