namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Define the word type for a request.<br />
    /// Word types are integrated in the header package.
    /// </summary>
    internal enum SrpcType : byte
    {
        /// <summary>
        /// Type no. 0: REQUEST-Word
        /// </summary>
        REQUEST = 0x00,

        /// <summary>
        /// Type no. 1: RESPONSE-Word
        /// </summary>
        RESPONSE = 0x01
    }
}
