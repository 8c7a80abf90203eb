namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Requirements to parse the general header of a Srpc request.
    /// </summary>
    internal interface ISrpcMessageHeaderParser
    {
        /// <summary>
        /// Try to parse the header.
        /// </summary>
        /// <param name="data">The array of bytes of the response or request.</param>
        /// <param name="header">Return the result of the next parse method.</param>
        /// <returns>Return true if the parse is successful, otherwise false if the parse fails.</returns>
        bool TryParse(byte[] data, out SrpcMessageHeader header);

        /// <summary>
        /// Parse the header of a request or response.
        /// </summary>
        /// <param name="data">The array of bytes of the response or request.</param>
        /// <returns>Returns the header of the response or request.</returns>
        SrpcMessageHeader Parse(byte[] data);

        /// <summary>
        /// Serialize the header to an array of bytes.
        /// </summary>
        /// <param name="header">The object to serialize.</param>
        /// <returns>Returns the array of bytes.</returns>
        byte[] ToByteArray(SrpcMessageHeader header);

        /// <summary>
        /// Returns the byte size of a header.
        /// </summary>
        /// <param name="header">The object which determine the size.</param>
        /// <returns>Returns the size.</returns>
        int GetHeaderSize(SrpcMessageHeader header);

        /// <summary>
        /// Create name identifier for a request.
        /// </summary>
        /// <param name="requestName">The request name for which the identifier is created.</param>
        /// <returns>Returns the identifier in an array of bytes.</returns>
        byte[] CreateRequestIdentifier(string requestName);
    }
}
